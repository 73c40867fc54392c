/*
 * Drives GameMgr through whole staged scenes, covering audio, scoring and labels, timed enemy and
 * item spawns, victory and per-stage totals. Each test calls Play.Stage, which rebuilds the scene
 * with a fixed random seed and a chosen stage, best score and alive count. It then advances the
 * engine by frames or seconds. Results are read from GameMgr fields, label texts, PlayerPrefs and
 * the live objects. currentEnemyNum gates spawning: a high value blocks new enemies, and lowering
 * it lets them come.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameMgrTests {
	[Fact]
	public void MusicLoopsAndSfxLastsOneClipUnlessMuted () {
		GameMgr gm = Play.Stage ();
		AudioSource music = gm.GetComponent<AudioSource> ();
		Assert.Equal (gm.GetComponent<AudioMgr> ().music, music.clip);
		Assert.True (music.loop && music.isPlaying);

		// PlaySfx creates an Sfx object at the given position with the sfx volume; for this clip
		// it lives between 0.48 and 0.52 s, and while muted none is made.
		gm.sfxVolumn = 0.5f;
		gm.PlaySfx (new Vector3 (1, 2, 3), gm.appearSfx);
		GameObject sfx = Play.Sfx (gm.appearSfx).Single ();
		Assert.Equal (new Vector3 (1, 2, 3), sfx.transform.position);
		Assert.True (sfx.GetComponent<AudioSource> ().isPlaying);
		Assert.Equal (0.5f, sfx.GetComponent<AudioSource> ().volume);
		Engine.Run (0.48f);
		Assert.NotEmpty (Play.Sfx (gm.appearSfx));
		Engine.Run (0.04f);
		Assert.Empty (Play.Sfx (gm.appearSfx));

		gm.isSfxMute = true;
		gm.PlaySfx (Vector3.zero, gm.appearSfx);
		Assert.Empty (Play.Named ("Sfx"));
	}

	[Fact]
	public void HitsAndKillsScoreByDistanceAndBestFollows () {
		// Stage 0 with a stored best of 60.
		GameMgr gm = Play.Stage (0, 60);
		Assert.Equal ("60", gm.labelHiScore.text);
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 0, 9, 90).GetComponent<MarineCtrl> ();
		Engine.Step ();
		object[] hit = { Vector3.zero, 1 };
		// One hit on a marine 9 m away scores 5, below the best of 60, so the best label stays;
		// the kill brings the score to 100, the best label follows, and 2 of 3 marines remain.
		marine.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.Equal (new[] { "5", "60" }, new[] { gm.labelScore.text, gm.labelHiScore.text });
		marine.hp = 1;
		marine.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.Equal (new[] { "100", "100", "2 / 3" }, new[] { gm.labelScore.text, gm.labelHiScore.text, gm.labelMarine.text });
	}

	[Fact]
	public void EnemiesSpawnAtChildPointsUpToTheStageTotals () {
		GameMgr gm = Play.Stage ();
		Play.Player.hp = 1000000;
		// Skip(1) drops the SpawnPoint parent's own transform, which GetComponentsInChildren
		// includes, leaving only the child points.
		Vector3[] points = GameObject.Find ("SpawnPoint").GetComponentsInChildren<Transform> ().Skip (1).Select (t => t.position).ToArray ();
		var seen = new HashSet<GameObject> ();
		var fresh = new List<GameObject> ();
		// Four thousand frames give the timer room to spawn every stage enemy, and killing each on
		// its first frame keeps the alive count from blocking later spawns.
		for (int i = 0; i < 4000; i++) {
			Engine.Step ();
			// Each is killed on its first frame, as a grenade would.
			foreach (GameObject e in fresh) {
				if (e.tag == "Marine") e.GetComponent<MarineCtrl> ().MonsterDie ();
				else e.GetComponent<MonsterCtrl> ().MonsterDie ();
			}
			// HashSet.Add returns false for objects already recorded, so fresh holds only this
			// frame's new spawns.
			fresh = Play.Named ("Marine(Clone)").Concat (Play.Named ("Firebat(Clone)")).Where (seen.Add).ToList ();
			foreach (GameObject e in fresh) Assert.Contains (e.transform.position, points);
			if (fresh.Count > 0) Assert.NotEmpty (Play.Sfx (gm.appearSfx));
		}
		// Stage 0 totals are three marines and two firebats, and no more appear.
		Assert.Equal (3, seen.Count (e => e.name == "Marine(Clone)"));
		Assert.Equal (2, seen.Count (e => e.name == "Firebat(Clone)"));
	}

	[Fact]
	public void NoSpawnIsOnItsWayAtTheCap () {
		// With alive = 3 nothing spawns in 20 s; dropping it to 2 brings an enemy within 3.7 to 8
		// s.
		GameMgr gm = Play.Stage (alive: 3);
		Engine.Run (20);
		Assert.Empty (Play.Named ("Marine(Clone)").Concat (Play.Named ("Firebat(Clone)")));
		gm.currentEnemyNum = 2;
		float wait = Play.Until (() => Play.Named ("Marine(Clone)").Concat (Play.Named ("Firebat(Clone)")).Any (), 8);
		Assert.InRange (wait, 3.7f, 8);
	}

	static GameObject Item () {
		// Only one item is expected on the map at a time, of either kind.
		return GameObject.Find ("BulletItem(Clone)") ?? GameObject.Find ("GranadeItem(Clone)");
	}

	[Fact]
	public void ItemsComeOneAtATimeAndArePickedUp () {
		GameMgr gm = Play.Stage (alive: 99);
		PlayerCtrl player = Play.Player;
		Vector3[] points = GameObject.Find ("ItemPoints").GetComponentsInChildren<Transform> ().Skip (1).Select (t => t.position).ToArray ();
		var kinds = new HashSet<string> ();
		// Rounds repeat until both kinds have been picked up, with at most ten rounds allowed.
		for (int round = 0; kinds.Count < 2; round++) {
			Assert.True (round < 10);
			// Each item appears 6 to 14 s after the previous pickup, at one of the ItemPoints
			// children, and no duplicate appears within the next second.
			Assert.InRange (Play.Until (() => Item () != null, 15), 5.98f, 14.06f);
			GameObject item = Item ();
			Assert.Contains (item.transform.position, points);
			Engine.Run (1);
			Assert.Single (Play.Named (item.name));
			bool bullets = item.name == "BulletItem(Clone)";
			int before = bullets ? player.bulletNum : player.grenadeNum;
			AudioClip sfx = bullets ? item.GetComponent<BulletItem> ().getItemSfx : item.GetComponent<GranadeItem> ().getItemSfx;
			// Stepping onto the item adds 50 bullets or 3 grenades, updates the matching label,
			// plays its pickup sound and removes it.
			player.transform.position = item.transform.position;
			Engine.Step ();
			Assert.Equal (before + (bullets ? 50 : 3), bullets ? player.bulletNum : player.grenadeNum);
			Assert.Equal ((before + (bullets ? 50 : 3)).ToString (), bullets ? gm.labelBullet.text : gm.labelGrenade.text);
			Assert.NotEmpty (Play.Sfx (sfx));
			Assert.Null (Item ());
			player.transform.position = Vector3.zero;
			kinds.Add (item.name);
		}
	}

	[Fact]
	public void VictoryShowsAfterTheLastKillAndCarriesTheScore () {
		GameMgr gm = Play.Stage ();
		// Leaving one firebat as the last enemy makes its death the final kill; the best score of
		// 100 is saved at once, and the victory object shows between 1.48 and 1.52 s later.
		gm.marineNumber = 0;
		gm.firebatNumber = 1;
		MonsterCtrl firebat = Play.Spawn (gm.monsterPrefabs, 0, 10, 0).GetComponent<MonsterCtrl> ();
		Engine.Step ();
		firebat.MonsterDie ();
		Assert.Equal (100, PlayerPrefs.GetInt ("Best Score"));
		Engine.Run (1.48f);
		Assert.False (gm.victoryObj.activeSelf);
		Engine.Run (0.04f);
		Assert.True (gm.victoryObj.activeSelf);

		// GoVictory loads scVictory, and the next stage's scene built afterwards shows the carried
		// score of 100.
		gm.gameObject.SendMessage ("GoVictory", null, SendMessageOptions.DontRequireReceiver);
		Engine.Step ();
		Assert.Equal ("scVictory", Application.loadedLevelName);
		ScStage.SelectStage (1);
		GameMgr next = StageScene.Build ();
		Engine.Step ();
		Assert.Equal ("100", next.labelScore.text);
	}

	[Fact]
	public void EachStageGivesItsTotalsAndLabels () {
		// Expected marine and firebat label texts for stages 0, 1 and 2.
		string[,] labels = { { "3 / 3", "2 / 2" }, { "6 / 6", "4 / 4" }, { "0", "0" } };
		GameMgr gm = null;
		for (int stage = 0; stage < 3; stage++) {
			gm = Play.Stage (stage);
			Assert.Equal (new[] { labels[stage, 0], labels[stage, 1] }, new[] { gm.labelMarine.text, gm.labelFirebat.text });
			// Each stage's totals come from ScStage.terranNum.
			Assert.Equal (new[] { ScStage.terranNum[stage, 0], ScStage.terranNum[stage, 1] }, new[] { gm.marineNumber, gm.firebatNumber });
		}
		// From stage 2 on the labels count the kills.
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 0, 10, 0).GetComponent<MarineCtrl> ();
		Engine.Step ();
		marine.MonsterDie ();
		Assert.Equal ("1", gm.labelMarine.text);
	}
}
