/*
 * A spinning grenade pickup: on contact with a Player-tagged collider, it plays its sound, grants
 * three grenades, updates the HUD and destroys itself.
 */
using UnityEngine;
[RequireComponent (typeof(AudioClip))]
public class GranadeItem : MonoBehaviour {
	
	private GameObject grenade; 
	private PlayerCtrl _playerCtrl;
	private GameMgr _gameMgr;
	
	public AudioClip getItemSfx;
	
	void Start () {
		Transform _grenade = transform.FindChild ("Grenade");
		_playerCtrl = GameObject.Find ("Player").GetComponent<PlayerCtrl> ();
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		grenade = _grenade.gameObject;
	}

	void Update () {
	
		grenade.transform.Rotate (Vector3.up * Time.deltaTime * 150, Space.World);
	}
	//충돌판정
	void OnTriggerEnter(Collider coll){
		if (coll.gameObject.tag == "Player") {
			
			_gameMgr.PlaySfx(this.transform.position , getItemSfx );
			_playerCtrl.grenadeNum += 3;
			// Lowering itemNum lets GameMgr.CreateItem, which only spawns while itemNum is 0,
			// place another pickup.
			_gameMgr.itemNum--;
			_gameMgr.ChangeLabel();
			Destroy(this.gameObject);
		}
	}
}
