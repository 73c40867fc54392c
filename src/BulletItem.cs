/*
 * A spinning ammo pickup: when a Player-tagged collider enters its trigger, it plays a sound, adds
 * 50 bullets, refreshes the HUD and destroys itself.
 */
using UnityEngine;
[RequireComponent (typeof(AudioClip))]
public class BulletItem : MonoBehaviour {
	
	private GameObject bullet; 
	private PlayerCtrl _playerCtrl;
	private GameMgr _gameMgr;
	
	public AudioClip getItemSfx;
	
	void Start () {
		Transform _bullet = transform.FindChild ("Bullet");
		_playerCtrl = GameObject.Find ("Player").GetComponent<PlayerCtrl> ();
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		bullet = _bullet.gameObject;
	}
	
	void Update () {
	
		bullet.transform.Rotate (Vector3.up * Time.deltaTime * 150, Space.World);
	}
	//충돌판정
	void OnTriggerEnter(Collider coll){
		if (coll.gameObject.tag == "Player") {
			
			_gameMgr.PlaySfx(this.transform.position , getItemSfx );
			_playerCtrl.bulletNum+=50;
			// Lowering itemNum lets GameMgr.CreateItem, which spawns only while itemNum is 0,
			// place the next pickup.
			_gameMgr.itemNum--;
			_gameMgr.ChangeLabel();
			Destroy(this.gameObject);
		}
	}
}
