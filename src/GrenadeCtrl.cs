/*
 * Launches a grenade with a force scaled by ThrowCtrl's elaspedTime. 0.8 seconds after a
 * collision, it kills marines and firebats within 3 metres, applies an explosion force to them,
 * spawns the blast effect and removes itself.
 */
using UnityEngine;
using System.Collections;
[RequireComponent (typeof(AudioClip))]
public class GrenadeCtrl : MonoBehaviour {

	//	Variables for GrenadeBomb
	private float speed ;
	public int damage= 100;
	public GameObject bomb;
	
	public Vector3 throwPos = Vector3.zero;

	private Transform _camPos;
	private ThrowCtrl _throwCtrl;
	
	void Start () {
		_throwCtrl = GameObject.Find ("Player").GetComponent<ThrowCtrl> ();
		//	Initial 'Grenade' Damage Value = 20
		damage = 20;
		
		// The force rises by 500 per unit of elaspedTime from a base of 100 and is capped at 1000;
		// for example, 1.2 gives 700, and anything from 1.8 up gives 1000.
		speed = 100 + _throwCtrl.elaspedTime * 500;
		if (speed > 1000)
			speed = 1000;
		//	수류탄을 앞쪽과 위쪽으로 던져 포물선을 그리게 함
		rigidbody.AddForce (transform.forward * speed 
		                    + transform.up * speed);
		
		throwPos = transform.position;
	}

	void LateUpdate () {
		// Removes grenades that have fallen below y = -1.
		if (gameObject.transform.position.y < -1.0f) {
			Destroy (this.gameObject);
		}
	}

	void OnCollisionEnter(Collision coll){
		StartCoroutine (Explosion ());
	}

	IEnumerator PlaySfx(AudioClip _clip ){
		Debug.Log ("PlaySfx =");
		yield return new WaitForSeconds(0.6f);
		audio.PlayOneShot (_clip, 1.9f);
		yield return null;
	}
	IEnumerator Explosion(){
		yield return new WaitForSeconds (0.8f);
		//	수류탄 위치에서 반경 3m 내의 모든 Collider 객체를 가져옴
		Collider[] colls = Physics.OverlapSphere (this.gameObject.transform.position, 3.0f);
		foreach (Collider coll in colls) {
			if (coll.rigidbody != null) {
				if (coll.gameObject.tag == "Marine" || coll.gameObject.tag == "Enemy") {
					//	외력으로 관성을 가해
					coll.rigidbody.mass = 1.0f;
					if(coll.gameObject.tag == "Enemy"){
						MonsterCtrl _monsterCtrl = coll.gameObject.GetComponent<MonsterCtrl>();
						_monsterCtrl.MonsterDie();
					}
					else{
						MarineCtrl _marineCtrl = coll.gameObject.GetComponent<MarineCtrl>();
						_marineCtrl.MonsterDie();
					}
					//	(폭발력, 수류탄의 위치, 반경, 위쪽 보정값)
					coll.rigidbody.AddExplosionForce(-800.0f , this.gameObject.transform.position,10.0f , 300.0f);
				}
				
			}
		}
		//	수류탄이 터지는 이펙트 생성
		Instantiate(bomb , this.gameObject.transform.position , Quaternion.identity);
		Destroy (this.gameObject);
		yield return null;
	}
}
