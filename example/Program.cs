// The start: does the engine's and the scene's part. It chooses a stage (0 unless one is given),
// builds the stage scene, and plays it as a user would until a panel shows, printing the HUD each
// time it changes and the scene that the game asks the engine to load.
using System;
using UnityEngine;

ScStage.SelectStage (args.Length > 0 ? int.Parse (args[0]) : 0);
UnityEngine.Random.seed = 29;
GameMgr gameMgr = StageScene.Build ();
Transform player = GameObject.Find ("Player").transform;
string hud = "";
float throwAt = -1;

while (Time.time < 600) {
	GameObject enemy = GameObject.FindWithTag ("Marine") ?? GameObject.FindWithTag ("Enemy");
	GameObject item = GameObject.Find ("BulletItem(Clone)") ?? GameObject.Find ("GranadeItem(Clone)");
	// Fire toward the spawn points while an enemy is out; charge a grenade for 0.5 s at the first
	// one that appears; walk back onto an item, then forward again.
	Input.SetButton ("Fire1", enemy != null);
	if (throwAt < 0 && enemy != null) {
		throwAt = Time.time;
	}
	Input.SetButton ("Fire2", throwAt >= 0 && Time.time < throwAt + 0.5f);
	float z = player.position.z;
	Input.SetAxis ("Vertical", item != null && z > item.transform.position.z ? -1 : item == null && z < -0.2f ? 1 : 0);

	Engine.Step ();

	string now = string.Format ("score {0} | best {1} | bullets {2} | grenades {3} | marines {4} | firebats {5}",
		gameMgr.labelScore.text, gameMgr.labelHiScore.text, gameMgr.labelBullet.text,
		gameMgr.labelGrenade.text, gameMgr.labelMarine.text, gameMgr.labelFirebat.text);
	if (now != hud) {
		Console.WriteLine ("{0,7:F2}s  {1}", Time.time, now);
		hud = now;
	}
	bool victory = gameMgr.victoryObj.activeSelf;
	if (victory || gameMgr.gameoverObj.activeSelf) {
		Console.WriteLine ("{0,7:F2}s  {1} panel shows; its button is pressed", Time.time, victory ? "victory" : "game-over");
		gameMgr.gameObject.SendMessage (victory ? "GoVictory" : "GoGameover", null, SendMessageOptions.DontRequireReceiver);
		Engine.Step ();
		Console.WriteLine ("the game asks for the scene \"{0}\"", Application.loadedLevelName);
		return 0;
	}
}
Console.WriteLine ("no panel showed in 600 s");
return 1;
