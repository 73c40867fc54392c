using UnityEngine;

/// <summary>
/// Charges a grenade while Fire2 is held and throws it on release. GrenadeCtrl reads elaspedTime
/// in its Start to size the throw, so it keeps its value until the next press.
/// </summary>
public class ThrowCtrl : MonoBehaviour {

	public GameObject grenade;
	public Transform throwPos;
	public float elaspedTime = 0.0f;

	private PlayerCtrl _playerCtrl;
	private GameMgr _gameMgr;

	void Start () {
		_playerCtrl = GetComponent<PlayerCtrl> ();
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
	}

	void Update () {
		if (Input.GetButtonDown ("Fire2")) {
			elaspedTime = 0.0f;
		}
		if (Input.GetButton ("Fire2")) {
			elaspedTime += Time.deltaTime;
		}
		if (Input.GetButtonUp ("Fire2") && !_playerCtrl.isDie && _playerCtrl.grenadeNum > 0) {
			Instantiate (grenade, throwPos.position, throwPos.rotation);
			_playerCtrl.grenadeNum--;
			_gameMgr.ChangeLabel ();
		}
	}
}
