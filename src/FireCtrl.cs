using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class FireCtrl : MonoBehaviour {

	private GameMgr _gameMgr;
	
	public AudioClip fireSfx;
	public AudioClip emptyFireSfx;
	public MeshRenderer _renderer;
	private bool isFire;
	public Transform firePos;
	private PlayerCtrl _playerCtrl;
	public Transform _rayStartPos;
// Use this for initialization
	void Start () {
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		_playerCtrl = GetComponent<PlayerCtrl> ();
		_renderer.enabled = false;
		StartCoroutine (FireRoutine ());
	}
	//	발사체 제어루틴
	IEnumerator FireRoutine(){
		// The loop ends for good once the game is over, and firing stops with it.
		while(!_gameMgr.isGameOver){
	//	    총알 발사입력시 동작
			if (_playerCtrl.isFire && _playerCtrl.bulletNum > 0) {
				_playerCtrl.bulletNum--;
				_gameMgr.ChangeLabel();
				//	발사 이벤트 함수 호출
				Fire ();
				
				//	RayCast 사거리와 충돌여부를 판단
				RaycastHit hit;
				// The ray starts at _rayStartPos but follows this object's forward, with a 100 m
				// range.
				if (Physics.Raycast(_rayStartPos.position, gameObject.transform.forward,out hit , 100.0f)){
					//	충돌체의 태그 이름을 판단하여 태그명이 "Enemy" 또는 "Marine" 이면 데미지를 준다.
				 	if(hit.collider.tag == "Enemy" || hit.collider.tag == "Marine"){
						//  충돌체의 OnDamage 함수를 SendMessage로 호출
						//  전달값: 충돌지점 정보, 데미지는 1
						object[] _params = new object[2];
						_params[0] = hit.point;	//  충돌지점 정보
						_params[1] = 1;	//  데미지
						hit.collider.gameObject.SendMessage("OnDamage", _params, SendMessageOptions.DontRequireReceiver);
					}
					// Scenery gets the muzzle position and the hit point instead of a damage
					// value, so its OnDamage receives a different payload.
					if(hit.collider.tag == "BARREL" || hit.collider.tag == "Wall" || hit.collider.tag == "Column"){
						object[] _params = new object[2];
						_params[0] = firePos.position;
						_params[1] = hit.point;
						hit.collider.gameObject.SendMessage("OnDamage", _params, SendMessageOptions.DontRequireReceiver);
					}
				}	
				// The 0.15 s wait plus the frame at the loop end keeps the fire rate under about
				// 6.7 shots per second.
				yield return new WaitForSeconds(0.15f);
			}
			else if(_playerCtrl.isFire && _playerCtrl.bulletNum <= 0){
//				총알 입력시 발사안됨 - 빈총쏘는 소리
				StartCoroutine(PlaySfx(emptyFireSfx ));
				// While fire is held with no ammo, the empty click repeats every 0.25 s.
				yield return new WaitForSeconds(0.25f);
				
			}
			yield return null;
		}
	}
	
	void Update () {
	
	}
	
	void Fire(){
		//	총소리 Event 발생
		StartCoroutine(PlaySfx( fireSfx ));
		//	Muzzle Flash 연출 루틴 호출
		StartCoroutine (ShowMuzzleFire ());
	}
	
	//	총구 화염 Flash 연출 Routine
	IEnumerator ShowMuzzleFire(){
		float _scale = Random.Range (1.0f, 1.8f);
		_renderer.transform.localScale = new Vector3 (_scale, _scale, 1.0f);
		_renderer.transform.localRotation = Quaternion.Euler (0, 300.0f, Random.Range (0, 360));
		_renderer.enabled = true;
		
		yield return new WaitForSeconds (Random.Range (0.01f, 0.2f));
		_renderer.enabled = false;
	}
	
	IEnumerator PlaySfx(AudioClip _clip ){
		_gameMgr.PlaySfx(firePos.position, _clip);
		yield return null;
	}
}
