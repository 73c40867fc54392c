/*
 * Plays fireSfx once at this effect's position through the scene's GameMgr when it starts.
 */
using UnityEngine;

public class ExplosionEffCtrl : MonoBehaviour {

	private GameMgr _gameMgr;
	
	public AudioClip fireSfx;
	
	void Start () {
		
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		_gameMgr.PlaySfx(gameObject.transform.position , fireSfx );
	}
}
