/*
 * Runs a stage. Two coroutines spawn marines and firebats at random SpawnPoint children, up to
 * per-stage limits read from ScStage. A third coroutine keeps one ammo or grenade pickup at a time
 * at ItemPoints children. Pickups and firing call ChangeLabel to refresh the HUD. Score and best
 * score are carried between scenes in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
[RequireComponent (typeof(AudioClip))]
public class GameMgr : MonoBehaviour {

	
	private PlayerCtrl _playerCtrl;
	
	/// <summary>
	/// GetComponentsInChildren also returns the SpawnPoint object's own Transform at index 0, so
	/// the spawners draw indices from 1 to use only the child points.
	/// </summary>
	private Transform[] points;
	private Transform[] itemPoints;
	
	public GameObject monsterPrefabs;
	public GameObject marinePrefabs;
	public GameObject bulletPrefabs;
	public GameObject grenadePrefabs;
	
	public int killedFirebat = 0;
	public int killedMarine = 0;
	public int currentEnemyNum= 0;
	
	public bool isGameOver = false;
	public bool isSfxMute = false;
	
	public int itemNum;
	
	//	HUD에 사용할 Label 객체를 연결해줄 레퍼런스 변수
	public UILabel labelScore;
	public UILabel labelHiScore;
	public UILabel labelBullet;
	public UILabel labelGrenade;
	public UILabel labelMarine;
	public UILabel labelFirebat;
	
	public int marineNumber;		//	마린 수
	public int firebatNumber;		//	파이어뱃 수
	public int score = 0;
	private int hiScore = 0;		//	최고 점수
	
	public GameObject gameoverObj;
	public GameObject victoryObj;
	
	private GameMgr _gameMgr;
	
	public AudioClip appearSfx;
	
// StageScript 
	public float createFirebatTime = 3.0f;
	public float createMarineTime = 1.7f;
	/// <summary>
	/// Field initializers run when the component is created, so ScStage.stageNum must already be
	/// set by then. Column 0 holds the marine limit, column 1 the firebat limit, and column 2 the
	/// cap compared with currentEnemyNum.
	/// </summary>
	private int maxFirebat = ScStage.terranNum [ScStage.stageNum, 1];
	private int maxMarine = ScStage.terranNum [ScStage.stageNum, 0];
	private int maxEnemyNum = ScStage.terranNum [ScStage.stageNum, 2];
	
	public float sfxVolumn = 1.0f;
	// Use this for initialization
	void Start () {
		itemNum =0;
		_gameMgr = GameObject.Find ("GameManager").GetComponent<GameMgr> ();
		
		points = GameObject.Find ("SpawnPoint").GetComponentsInChildren<Transform> ();
		if (points.Length > 0) {
			StartCoroutine (CreateMarine ());
			StartCoroutine (CreateFirebat());
		}
		
		itemPoints = GameObject.Find ("ItemPoints").GetComponentsInChildren<Transform> ();
		if (itemPoints.Length > 0) {
			StartCoroutine (CreateItem ());
		}
		//	씬 전환 필요한경우 사용했던 Preference 사용(save)
		_playerCtrl = GameObject.Find ("Player").GetComponent<PlayerCtrl> ();
		// Reads back the score that GoVictory or GoGameover stored before the scene load.
		score = PlayerPrefs.GetInt ("Score");
		InitLabel ();
	}
	void InitLabel(){
		hiScore = PlayerPrefs.GetInt("Best Score");
		
		marineNumber = ScStage.marineNumber;
		firebatNumber = ScStage.firebatNumber;
		
		labelBullet.text = "100";
		labelGrenade.text = "3";
		labelHiScore.text = hiScore.ToString ();
		labelScore.text = PlayerPrefs.GetInt("Score").ToString ();
		
		if(ScStage.stageNum >= 2) {
			labelMarine.text = "0";
			labelFirebat.text = "0";
		}else{
			labelMarine.text = marineNumber + " / " + ScStage.terranNum[ScStage.stageNum , 0];
			labelFirebat.text = firebatNumber + " / " + ScStage.terranNum [ScStage.stageNum , 1];
		}
	}
	public void ChangeLabel(){
		
		if (score > hiScore) {
			hiScore = score;
			labelHiScore.text = score.ToString ();
			Debug.Log ("h = " + hiScore + "s = " + score);
		}
		labelScore.text = score.ToString ();
		labelBullet.text = _playerCtrl.bulletNum.ToString ();
		labelGrenade.text = _playerCtrl.grenadeNum.ToString ();
		
		if(ScStage.stageNum >= 2) {
			// On these stages each label shows 9999 minus the remaining count; for example, a
			// marineNumber of 9990 shows 9.
			labelMarine.text = "" + (9999 - marineNumber) ;
			labelFirebat.text = "" + (9999 - firebatNumber);
		}else{
			labelMarine.text = marineNumber + " / " + ScStage.terranNum[ScStage.stageNum , 0];
			labelFirebat.text = firebatNumber + " / " + ScStage.terranNum [ScStage.stageNum , 1];
		}
		// Victory is checked on every HUD refresh: once both remaining counts are at or below 0,
		// VictoryBlack starts.
		if (marineNumber <= 0 && firebatNumber <= 0) {
			StartCoroutine (VictoryBlack ());
		}
	}

	IEnumerator CreateItem(){
		while (!isGameOver) {
			if(itemNum == 0){
				// Waits 6 to 14 seconds, because the integer Random.Range(1, 10) yields 1 to 9.
				yield return new WaitForSeconds(5.0f + Random.Range (1, 10));
				int idx = Random.Range (1, itemPoints.Length);
				// The integer Random.Range(1, 5) yields 1 to 4, so a grenade pickup appears one
				// time in four and ammo otherwise.
				if(Random.Range (1, 5) == 3){
					Instantiate (grenadePrefabs, itemPoints[idx].position, Quaternion.Euler(0, Random.Range(0, 360), 0));
					
				}else{
					Instantiate (bulletPrefabs, itemPoints[idx].position, Quaternion.Euler(0, Random.Range(0, 360), 0));
				}
				// Blocks further spawns until a pickup's OnTriggerEnter lowers itemNum again.
				itemNum ++;
			}
			yield return null;
		}
	}

	IEnumerator CreateMarine(){
		while(!isGameOver){
			if(currentEnemyNum < maxEnemyNum){
				// Spawning stops once killed marines plus the living ones found by tag reach
				// maxMarine.
				int marineCount = GameObject.FindGameObjectsWithTag("Marine").Length;
				if(killedMarine + marineCount < maxMarine){
					// With the default createMarineTime of 1.7, adding 2.0 to 3.9 gives a delay of
					// 3.7 to 5.6 seconds.
					float waitTime = createMarineTime + Random.Range (20, 40) * 0.1f;
					yield return new WaitForSeconds(waitTime);
					// The other spawner may have taken the last slot during the wait.
					if(currentEnemyNum >= maxEnemyNum) continue;
					int idx = Random.Range (1, points.Length);
					Instantiate (marinePrefabs, points[idx].position, Quaternion.Euler(0, Random.Range(0, 360), 0));
					currentEnemyNum++;
					StartCoroutine(PlaySfx(appearSfx));
				}
				yield return null;
			}	
			else{
				yield return null;
			}
		}
	}
	IEnumerator CreateFirebat(){
		while(!isGameOver){
			if(currentEnemyNum < maxEnemyNum){
				Debug.Log ("num = 0");
				int monsterCount = GameObject.FindGameObjectsWithTag("Enemy").Length;
				if(killedFirebat + monsterCount < maxFirebat){
					Debug.Log ("num = 1");
					// With the default createFirebatTime of 3.0, the delay is 6.0 to 7.9 seconds,
					// since Random.Range(30, 50) yields 30 to 49.
					float waitTime = createFirebatTime + Random.Range (30, 50) * 0.1f;
					yield return new WaitForSeconds(waitTime);
					// The other spawner may have taken the last slot during the wait.
					if(currentEnemyNum >= maxEnemyNum) continue;
					Debug.Log ("num = 2");
					int idx = Random.Range (1, points.Length);
					
					Instantiate (monsterPrefabs, points[idx].position, Quaternion.Euler(0, Random.Range(0, 360), 0));
					Debug.Log ("num = 3");
					currentEnemyNum++;
					StartCoroutine(PlaySfx(appearSfx));
					Debug.Log ("num = 4");
				}
				yield return null;
			}	
			else{
				yield return null;
			}
		}
	}
	//	효과음을 실행하는 함수 (게임Object위치, 재생할 Sfx)
	public void PlaySfx(Vector3 pos, AudioClip sfx) {
		if(isSfxMute) return;
		//	빈객체를 하나 생성해서 AudioSource를 붙인후 재생하고 끝날때까지 붙여있다가 Object를 제거함
		GameObject soundObj = new GameObject("Sfx");
		soundObj.transform.position = pos;
		//	AudioSource 컴포넌트를 추가
		AudioSource aSource = soundObj.AddComponent<AudioSource>();
		aSource.clip = sfx;
		//	근접거리 재생구간 최대거리 (m)
		aSource.minDistance = 10;
		aSource.maxDistance = 30;
		aSource.volume = sfxVolumn;
		//	Audio 재생
		aSource.Play();
		
		//	소리가 재생된 시간만큼 대기한 다음 빈 객체를 제거
		Destroy(soundObj, sfx.length);
	}
	/// <summary>
	/// Find returns only the first object named Sfx. That may be any effect PlaySfx spawned, not
	/// necessarily one playing this clip.
	/// </summary>
	public void StopSfx(AudioClip sfx){
		GameObject soundObj = GameObject.Find("Sfx");
		
		if(soundObj != null) {
			AudioSource aSource = soundObj.GetComponent<AudioSource>();
			aSource.clip = sfx;
			aSource.Stop();
			Destroy(soundObj);
		}
	}
	IEnumerator VictoryBlack(){
		// 데이터를 플레이어 프래프 파일에 업데이트
		PlayerPrefs.SetInt("Best Score", hiScore);
		
		// Shows victoryObj 1.5 seconds after the best score has been saved.
		yield return new WaitForSeconds(1.5f);
		victoryObj.SetActive(true);
		
	}
	/// <summary>
	/// Stores score under "Score" so the next scene's Start can read it back.
	/// </summary>
	public void GoVictory(){
		Application.LoadLevel("scVictory");
		PlayerPrefs.SetInt("Score", score);
	}
	
	public void Gameover()
	{
		PlayerPrefs.SetInt("Best Score", hiScore);	
		gameoverObj.SetActive(true);
	}
	
	public void GoGameover(){
		
		Application.LoadLevel("scGameover");
		PlayerPrefs.SetInt("Score", score);
	}
	/// <summary>
	/// Lets the spawners start a clip as a coroutine; it plays through the GameManager's GameMgr at
	/// this object's position.
	/// </summary>
	IEnumerator PlaySfx(AudioClip _clip ){
		_gameMgr.PlaySfx(this.transform.position, _clip);
		yield return null;
	}
}
