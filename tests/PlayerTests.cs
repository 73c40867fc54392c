/*
 * Tests the player controls with scripted Input: walking and turning, firing with and without
 * ammo, the laser sight, the follow camera and the death sequence. Each test stages a scene, sets
 * axes or buttons, and advances the engine. It then compares positions, ammo, labels, enemy hp and
 * sound objects, with Play.Near allowing 0.01 of error for vectors.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests {
	[Fact]
	public void PlayerWalksAlongItsForwardAndTurns () {
		Play.Stage (alive: 99);
		Transform player = Play.Player.transform;
		// Full Vertical input for 1 s moves the player 10 m along +z; full Horizontal for 0.9 s
		// turns its forward a quarter turn to +x.
		Input.SetAxis ("Vertical", 1);
		Engine.Run (1);
		Play.Near (new Vector3 (0, 0, 10), player.position);
		Input.SetAxis ("Vertical", 0);
		Input.SetAxis ("Horizontal", 1);
		Engine.Run (0.9f);
		Play.Near (new Vector3 (1, 0, 0), player.forward);
	}

	[Fact]
	public void FiringSpendsAmmoAndDamagesWhatIsAhead () {
		GameMgr gm = Play.Stage ();
		PlayerCtrl player = Play.Player;
		FireCtrl fire = player.GetComponent<FireCtrl> ();
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 0, 8, 90).GetComponent<MarineCtrl> ();
		Engine.Step ();
		Input.SetButton ("Fire1", true);
		bool flashed = false;
		// Fifty frames of held fire spend 5 to 7 of the 100 bullets, each hitting the marine
		// ahead; for example, 6 shots leave 94 bullets and marine hp 4 of 10.
		for (int i = 0; i < 50; i++) {
			Engine.Step ();
			flashed |= fire._renderer.enabled;
		}
		int shots = 100 - player.bulletNum;
		Assert.InRange (shots, 5, 7);
		Assert.Equal (player.bulletNum.ToString (), gm.labelBullet.text);
		Assert.Equal (10 - shots, marine.hp);
		// Blood appears at the hit height of 1.2 m.
		Assert.Equal (1.2f, Play.Named ("BloodEffect(Clone)")[0].transform.position.y, 3);
		Assert.True (flashed);
		Assert.NotEmpty (Play.Sfx (fire.fireSfx));
		Input.SetButton ("Fire1", false);
		// The muzzle flash renderer is off 0.4 s after release.
		Engine.Run (0.4f);
		Assert.False (fire._renderer.enabled);
	}

	[Fact]
	public void WithoutAmmoFireClicksEmptyAndHitsNothing () {
		GameMgr gm = Play.Stage ();
		PlayerCtrl player = Play.Player;
		FireCtrl fire = player.GetComponent<FireCtrl> ();
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 0, 8, 90).GetComponent<MarineCtrl> ();
		player.bulletNum = 0;
		Input.SetButton ("Fire1", true);
		var clicks = new HashSet<GameObject> ();
		// Over 50 frames exactly four distinct empty-click sound objects appear, with no hit, no
		// score and no fire sound.
		for (int i = 0; i < 50; i++) {
			Engine.Step ();
			clicks.UnionWith (Play.Sfx (fire.emptyFireSfx));
		}
		Assert.Equal (4, clicks.Count);
		Assert.Equal (10, marine.hp);
		Assert.Equal (0, gm.score);
		Assert.Empty (Play.Sfx (fire.fireSfx));
	}

	[Fact]
	public void LaserSightEndsAtTheHitOr100mAndFlashesOnlyWithAmmo () {
		Play.Stage ();
		LineRenderer line = GameObject.Find ("LaserBeam").GetComponent<LineRenderer> ();
		Vector3 start = GameObject.Find ("RayStartPos").transform.position;
		Input.SetButton ("Fire1", true);
		Engine.Step ();
		Assert.True (line.enabled);
		Play.Near (start, line.positions[0]);
		// With nothing ahead, the sight reaches 100 m along +z from RayStartPos.
		Play.Near (start + Vector3.forward * 100, line.positions[1]);
		new GameObject ("Wall").AddComponent<BoxCollider> ().transform.position = new Vector3 (0, 1, 10);
		Engine.Run (0.2f);
		// A default unit box centred at z = 10 has its near face at 9.5, where the sight now ends.
		Play.Near (new Vector3 (0, 1.2f, 9.5f), line.positions[1]);
		bool off = false;
		// With ammo the sight goes off at least once in 25 frames; without ammo it stays off every
		// frame.
		for (int i = 0; i < 25; i++) {
			Engine.Step ();
			off |= !line.enabled;
		}
		Assert.True (off);
		Play.Player.bulletNum = 0;
		Engine.Run (0.3f);
		for (int i = 0; i < 25; i++) {
			Engine.Step ();
			Assert.False (line.enabled);
		}
	}

	[Fact]
	public void CameraFollowsBehindThenDriftsAboveTheBody () {
		Play.Stage (alive: 99);
		Transform cam = GameObject.Find ("Main Camera").transform, player = Play.Player.transform;
		// Facing +x for 3 s, the camera settles at (-10, 4, 0), 10 m behind and 4 m up, looking at
		// the player.
		player.rotation = Quaternion.Euler (0, 90, 0);
		Engine.Run (3);
		Play.Near (new Vector3 (-10, 4, 0), cam.position);
		Play.Near ((player.position - cam.position).normalized, cam.forward);
		// After death the camera drifts to 2 m above the body and 0.1 m back along z.
		Play.Player.hp = 0;
		Engine.Run (10);
		Play.Near (player.position + Vector3.up * 2 - Vector3.forward * 0.1f, cam.position);
	}

	[Fact]
	public void PlayerDeathStopsTheGameOnceAndGameoverLeaves () {
		GameMgr gm = Play.Stage ();
		PlayerCtrl player = Play.Player;
		int deaths = 0;
		// Counts OnPlayerDie raises; the handler is removed before the assertions so the static
		// event does not carry it into later tests.
		PlayerCtrl.PlayerDieHandler counter = () => deaths++;
		PlayerCtrl.OnPlayerDie += counter;
		// A marine 5 m ahead and facing the player kills it within 3 s, and the score of 42
		// becomes the best score.
		Transform marine = Play.Spawn (gm.marinePrefabs, 0, 5, 180).transform;
		gm.score = 42;
		gm.ChangeLabel ();
		Play.Until (() => player.isDie, 3);
		PlayerCtrl.OnPlayerDie -= counter;
		Assert.True (gm.isGameOver && gm.gameoverObj.activeSelf);
		Assert.Equal (42, PlayerPrefs.GetInt ("Best Score"));
		// After game over, 30 s of held fire change nothing: there is no second death, no bullet
		// is spent, the marine stays put, and the live objects are the same at 15 and 30 s.
		Vector3 at = marine.position;
		Input.SetButton ("Fire1", true);
		Engine.Run (15);
		string[] left = Engine.Live ().Select (g => g.name).ToArray ();
		Engine.Run (15);
		Assert.Equal (1, deaths);
		Assert.False (player.isFire);
		Assert.Equal (100, player.bulletNum);
		Assert.Equal (at, marine.position);
		Assert.Equal (left, Engine.Live ().Select (g => g.name).ToArray ());

		// GoGameover loads scGameover, the score is saved as Score, and the player object is gone.
		gm.gameObject.SendMessage ("GoGameover", null, SendMessageOptions.DontRequireReceiver);
		Engine.Step ();
		Assert.Equal ("scGameover", Application.loadedLevelName);
		Assert.Equal (42, PlayerPrefs.GetInt ("Score"));
		Assert.Null (GameObject.Find ("Player"));
	}
}
