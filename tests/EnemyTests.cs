/*
 * Exercises marine and firebat behaviour through the Play helpers. Spawn positions and yaws place
 * each enemy at a chosen distance and facing from the player at the origin. Engine steps or
 * OnDamage messages then drive its state. Quiet stages a scene where no enemies spawn on their own
 * and the player is very hard to kill, so only the spawned enemies act. Assertions read public
 * state fields, tags, GameMgr counters and which objects are still live.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests {
	/// <summary>
	/// Shared OnDamage argument of a hit point and an amount of 1; in these tests ten such messages
	/// end a marine and twenty end a firebat.
	/// </summary>
	static readonly object[] hit = { new Vector3 (0, 1.2f, 9.5f), 1 };

	/// <summary>
	/// Raising player hp to 100000 keeps enemy attacks from killing the player during a test.
	/// </summary>
	static GameMgr Quiet () {
		GameMgr gm = Play.Stage (alive: 99);
		Play.Player.hp = 100000;
		return gm;
	}

	[Fact]
	public void MarineIdlesPatrolsTracesAndAttacks () {
		GameMgr gm = Quiet ();
		MarineCtrl far = Play.Spawn (gm.marinePrefabs, -20, 20, 0).GetComponent<MarineCtrl> ();
		// Twelve metres ahead and facing back toward the player, this one traces, while the one at
		// (-20, 20) stays idle.
		MarineCtrl seeing = Play.Spawn (gm.marinePrefabs, 0, 12, 180).GetComponent<MarineCtrl> ();
		MarineCtrl behind = Play.Spawn (gm.marinePrefabs, 0, -2, 180).GetComponent<MarineCtrl> ();
		Engine.Run (0.3f);
		Assert.Equal (MarineCtrl.MonsterState.idle, far.monsterState);
		Assert.Equal (MarineCtrl.MonsterState.trace, seeing.monsterState);
		// Within 2.5 m it attacks unseen, and turns to the player.
		Assert.Equal (MarineCtrl.MonsterState.attack, behind.monsterState);
		Play.Near (Vector3.forward, behind.transform.forward);

		// It closes in and switches to attack between 5 and about 6 m from the player.
		Play.Until (() => seeing.monsterState == MarineCtrl.MonsterState.attack, 3);
		Assert.InRange (seeing.transform.position.z, 5, 6.01f);

		Vector3 before = far.transform.position;
		// One hit on the idle marine sends it to patrol, and it moves more than 1 m within half a
		// second.
		far.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Engine.Run (0.5f);
		Assert.Equal (MarineCtrl.MonsterState.patrol, far.monsterState);
		Assert.True (Vector3.Distance (before, far.transform.position) > 1);
	}

	[Fact]
	public void MarineBleedsAndDiesOnceAfterTenDamage () {
		GameMgr gm = Quiet ();
		GameObject marine = Play.Spawn (gm.marinePrefabs, 0, 10, 90);
		Engine.Step ();
		// After nine of ten hits, blood effects and decals appear but the marine keeps its Marine
		// tag.
		for (int i = 0; i < 9; i++) marine.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.NotEmpty (Play.Named ("BloodEffect(Clone)"));
		Assert.NotEmpty (Play.Named ("BloodDecal(Clone)"));
		Assert.Equal ("Marine", marine.tag);
		marine.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		// A second bullet in the same frame finds the body dead.
		marine.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		// The player keeps firing at the body, yet the counters below still show exactly one
		// death.
		Input.SetButton ("Fire1", true);
		Engine.Run (0.5f);
		Assert.Equal ("Dead", marine.tag);
		// Stage 0 starts with 3 marines, and alive is 99, so one death leaves 2, 1 killed and 98
		// alive; a double count would show 1, 2 and 97.
		Assert.Equal (new[] { 2, 1, 98 }, new[] { gm.marineNumber, gm.killedMarine, gm.currentEnemyNum });
		Assert.Equal (-10, marine.GetComponent<CapsuleCollider> ().center.y);
		// The body stays live until between 4.4 and 4.6 s after death, then is removed.
		Engine.Run (4.4f);
		Assert.Contains (marine, Engine.Live ());
		Engine.Run (0.2f);
		Assert.DoesNotContain (marine, Engine.Live ());
	}

	[Fact]
	public void MarineLaserDrainsAHpAFrameAndFlashesAfterWindUp () {
		GameMgr gm = Play.Stage (alive: 99);
		GameObject marine = Play.Spawn (gm.marinePrefabs, 0, 5, 180);
		MarineLaserBeam laser = marine.GetComponentsInChildren<MarineLaserBeam> ()[0];
		LineRenderer beam = laser.GetComponent<LineRenderer> ();
		// For forty frames the beam and muzzle stay off while the player's hp drains to 60; the
		// flash then shows within half a second.
		for (int i = 0; i < 40; i++) {
			Engine.Step ();
			Assert.False (beam.enabled || laser.muzzle.activeSelf);
		}
		Assert.Equal (60, Play.Player.hp);
		Play.Until (() => beam.enabled && laser.muzzle.activeSelf, 0.5f);

		// A box collider between the marine at z = 5 and the player blocks the laser, so hp stops
		// dropping.
		BoxCollider wall = new GameObject ("Wall").AddComponent<BoxCollider> ();
		wall.transform.position = new Vector3 (0, 1, 2.5f);
		int hp = Play.Player.hp;
		Engine.Run (0.2f);
		Assert.Equal (hp, Play.Player.hp);
	}

	/// <summary>
	/// True only when all four torch emitters are emitting.
	/// </summary>
	static bool Lit (MonsterCtrl f) {
		return new[] { f.torch0In, f.torch0Out, f.torch1In, f.torch1Out }.All (t => t.particleEmitter.emit);
	}

	[Fact]
	public void FirebatTorchesLightInAttackAndBreakWhenHit () {
		GameMgr gm = Quiet ();
		MonsterCtrl firebat = Play.Spawn (gm.monsterPrefabs, 0, 2, 180).GetComponent<MonsterCtrl> ();
		// After attack begins, the torches light only after a wind-up of more than half a second.
		Play.Until (() => firebat.monsterState == MonsterCtrl.MonsterState.attack, 0.3f);
		Engine.Run (0.5f);
		Assert.False (Lit (firebat));
		Play.Until (() => Lit (firebat), 0.2f);

		// A hit puts the torches out at once; they stay off for 0.26 s and relight within another
		// 0.1 s.
		firebat.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.False (Lit (firebat));
		Engine.Run (0.26f);
		Assert.False (Lit (firebat));
		Play.Until (() => Lit (firebat), 0.1f);

		// Moving the player 10 m behind makes the firebat trace, and the torches go out.
		Play.Player.transform.position = new Vector3 (0, 0, -10);
		Play.Until (() => firebat.monsterState == MonsterCtrl.MonsterState.trace, 0.3f);
		Engine.Step ();
		Assert.False (Lit (firebat));
	}

	[Fact]
	public void FirebatTracesFrom20mAndDiesAfterTwentyDamage () {
		GameMgr gm = Quiet ();
		// Both enemies stand 17.5 m ahead, 6 m apart; at this range the firebat traces while the
		// marine stays idle.
		MonsterCtrl firebat = Play.Spawn (gm.monsterPrefabs, 3, 17.5f, 180).GetComponent<MonsterCtrl> ();
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, -3, 17.5f, 180).GetComponent<MarineCtrl> ();
		Engine.Run (0.3f);
		Assert.Equal (MonsterCtrl.MonsterState.trace, firebat.monsterState);
		Assert.Equal (MarineCtrl.MonsterState.idle, marine.monsterState);

		for (int i = 0; i < 19; i++) firebat.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.Equal ("Enemy", firebat.tag);
		firebat.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		// This is the score after the kill; an extra hit on the dead firebat must add neither
		// points nor a second kill.
		int score = gm.score;
		firebat.gameObject.SendMessage ("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		Assert.Equal ("Dead", firebat.tag);
		Assert.Equal (new[] { 1, 1, score }, new[] { gm.firebatNumber, gm.killedFirebat, gm.score });
	}
}
