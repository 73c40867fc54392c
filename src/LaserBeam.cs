using UnityEngine;
using System.Collections;

public class LaserBeam : MonoBehaviour {

	private Transform tr;
	private LineRenderer _line;
	
	public Transform playerTr;
	private GameMgr _gameMgr;
	private bool isFire;
	private PlayerCtrl _playerCtrl;
	public Transform _rayStartPos;
	
	// Use this for initialization
	void Start () {
		tr = GetComponent<Transform> ();
		_line = GetComponent<LineRenderer> ();
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		_playerCtrl = GameObject.Find ("Player").GetComponent<PlayerCtrl> ();
		
		_line.enabled = false;
		_line.SetWidth (0.3f, 0.01f);
		
		StartCoroutine (FireRoutine ());
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	IEnumerator FireRoutine () {
		
		while(!_gameMgr.isGameOver){
			// The beam shows only while ammo is left, matching the shot check in FireCtrl.
			if(_playerCtrl.bulletNum > 0){
				//	방향성과 발사체 위치를 나타내는 Ray 객체
				Ray ray = new Ray (_rayStartPos.position, playerTr.forward);
				Debug.DrawRay (ray.origin, ray.direction * 100, Color.blue);
				
				if(_playerCtrl.isFire) { 
					//	LineRenderer 선분의 시작점 지정
					_line.SetPosition(0, ray.origin);
					RaycastHit hit;
					
					if (Physics.Raycast(ray, out hit, 100.0f)) {
						//	레이캐스트 충돌한 지점
						_line.SetPosition(1, hit.point);
					}else{
						//	벽이나 장애물에 부딫히지 않는경우 사거리 최대 100m 에 끝점을 대입시킴
						_line.SetPosition (1, ray.GetPoint(100.0f));
					}
					StartCoroutine(ShowLaserBeam());
					
					// This uses the same 0.15 s cadence as FireCtrl so that the flashes keep step
					// with the shots.
					yield return new WaitForSeconds(0.15f);
				}
			}
			yield return null;
		}
	}
	IEnumerator ShowLaserBeam () {
		
		_line.enabled = true;
		// Each flash lasts a random 0.01 to 0.2 s.
		yield return new WaitForSeconds(Random.Range(0.01f, 0.2f));
		_line.enabled = false;
	}
}
