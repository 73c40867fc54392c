using UnityEngine;

/// <summary>
/// The player: moves and turns from the axes, fires while Fire1 is held, and dies once when hp
/// reaches 0, which stops the enemies (OnPlayerDie) and ends the game.
/// </summary>
public class PlayerCtrl : MonoBehaviour {

	public delegate void PlayerDieHandler();
	public static event PlayerDieHandler OnPlayerDie;

	public int hp = 100;
	public int bulletNum = 100;
	public int grenadeNum = 3;
	public bool isFire = false;
	public bool isDie = false;

	public float moveSpeed = 10.0f;
	public float rotSpeed = 100.0f;

	private Transform tr;
	private GameMgr _gameMgr;

	void Start () {
		tr = GetComponent<Transform> ();
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
	}

	void Update () {
		if (isDie) return;
		if (hp <= 0) {
			PlayerDie ();
			return;
		}
		isFire = Input.GetButton ("Fire1");
		tr.Translate (Vector3.forward * Input.GetAxis ("Vertical") * moveSpeed * Time.deltaTime);
		tr.Rotate (Vector3.up * Input.GetAxis ("Horizontal") * rotSpeed * Time.deltaTime, Space.World);
	}

	void PlayerDie () {
		isDie = true;
		isFire = false;
		_gameMgr.isGameOver = true;
		if (OnPlayerDie != null) {
			OnPlayerDie ();
		}
		_gameMgr.Gameover ();
	}
}
