using UnityEngine;

public class FollowCam : MonoBehaviour {

	public Transform targetTr;
	private float height;

	public float dist = 10.0f;
	public float dampRotate = 5.0f;
	private float speed = 10.0f;
	
	private Transform tr;
	private PlayerCtrl _playerCtrl;
	// Use this for initialization
	void Start () {
	
		tr = GetComponent<Transform>();
		_playerCtrl = GameObject.Find ("Player").GetComponent<PlayerCtrl> ();
	}
	
	// Update is called once per frame
	void LateUpdate() {
		
		if (!_playerCtrl.isDie) {
						// Example: with dist 10 and height 4, the camera sits 10 m behind along
						// the smoothed yaw and 4 m up.
						height = 4;
				
			float _currAngle = Mathf.LerpAngle (tr.eulerAngles.y, targetTr.eulerAngles.y, dampRotate * Time.deltaTime);
			//	현재쿼터니안을 얻어내기위해서 Euler를 이용해 방향을 변경시킴
			//	y 로만 회전시키겠다.
			Quaternion _rot = Quaternion.Euler (0, _currAngle, 0);
			//	카메라 위치를 계산 (타겟 위치 - 회전 쿼터니안 * 앞방향 * 거리 + 위쪽 * 높이)
			tr.position = targetTr.position - (_rot * Vector3.forward * dist) + (Vector3.up * height);
		} else {
			//Lerp()공식  : 현재 위치 * (1.0f - t) + 다음위치 * t
			tr.position = Vector3.Lerp(tr.position, targetTr.position + (Vector3.up * 2.0f) - Vector3.forward * 0.1f, Time.deltaTime * 1.0f);
		}
		//	타겟을 바라본다. 
		tr.LookAt (targetTr);
	}
}
