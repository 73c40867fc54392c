/*
 * Draws a marine's laser as a line from this object along the player transform's downward axis,
 * ending at the first hit within 100 units. Each frame that this ray touches a collider named
 * Player, that PlayerCtrl's hp drops by one. The line and muzzle flash appear only in brief random
 * bursts while the linked MarineCtrl is attacking.
 */
using UnityEngine;
using System.Collections;

public class MarineLaserBeam : MonoBehaviour {
	private Transform tr;
	private LineRenderer _line;
	
	public Transform playerTr;
	private PlayerCtrl _playerCtrl;
	
	public GameObject _marine;
	private MarineCtrl _marineCtrl;
	
	
	public GameObject muzzle;
	
	Ray ray;
	// Use this for initialization
	void Start () {
		tr = GetComponent<Transform>();
		_line = GetComponent<LineRenderer>();
		
		_marineCtrl = _marine.GetComponent<MarineCtrl>();
		_playerCtrl = GameObject.Find("Player").GetComponent<PlayerCtrl>();
		
		_line.enabled = false;
		_line.SetWidth(0.1f, 0.01f);	//(하부 시작위치, 상부 끝 위치)
	}
	
	// Update is called once per frame
	void Update () {
		ray = new Ray(tr.position, -playerTr.up);
		Debug.DrawRay(ray.origin, ray.direction*100.0f, Color.blue);
		_line.SetPosition(0, ray.origin);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit, 100.0f)){
			_line.SetPosition(1, hit.point);
			if(hit.collider.name == "Player"){
				_playerCtrl.hp -= 1;
			}
		}
		else{
			//실제 지점까지 거리 구하기
			_line.SetPosition(1, ray.GetPoint(100.0f));
		}
		
		// Uses the same 0.65 s delayTime threshold as MarineCtrl's fire sound, so the flashes
		// start together with it.
		if(_marineCtrl.monsterState == MarineCtrl.MonsterState.attack && _marineCtrl.delayTime > 0.65f){
			StartCoroutine(ShowLaserBeam());
		}
		
	}
	
	void OnTriggerEnter(Collider coll){
		Debug.Log("Hit Object : ");
	}
	
	void OnCollisionEnter(Collision coll){
		Debug.Log("Hit Object : 1");
	}
	
	IEnumerator ShowLaserBeam(){
		_line.enabled = true;
		muzzle.SetActive(true);
		yield return new WaitForSeconds(Random.Range(0.01f, 0.2f));
		_line.enabled = false;
		muzzle.SetActive(false);
	}
}
