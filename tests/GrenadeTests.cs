/*
 * Tests grenade throwing. Holding Fire2 and releasing it throws a grenade; a longer hold throws it
 * farther, up to a cap, and each throw spends one grenade. The grenade explodes after landing,
 * killing enemies within 3 m while sparing those farther off, and one that falls off the floor is
 * removed without exploding. Range measures the z of the newest Explosion so throws can be
 * compared.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class GrenadeTests {
	/// <summary>
	/// Holds Fire2 for the given seconds, releases it, and steps once more so the release is read.
	/// </summary>
	static void Throw (float hold) {
		Input.SetButton ("Fire2", true);
		Engine.Run (hold);
		Input.SetButton ("Fire2", false);
		Engine.Step ();
	}

	// Where a grenade held so long explodes.
	static float Range (float hold) {
		int before = Play.Named ("Explosion(Clone)").Length;
		Throw (hold);
		Play.Until (() => Play.Named ("Explosion(Clone)").Length > before, 8);
		return Play.Named ("Explosion(Clone)").Last ().transform.position.z;
	}

	[Fact]
	public void LongerHoldThrowsFartherUpToTheCap () {
		GameMgr gm = Play.Stage (alive: 99);
		PlayerCtrl player = Play.Player;
		// Four grenades cover the four measured throws, so the fifth throw finds none and spawns
		// nothing.
		player.grenadeNum = 4;
		float mid = Range (1), near = Range (0.2f), capped = Range (1.8f), over = Range (3);
		Assert.True (near < mid && mid < capped);
		// Holds of 1.8 and 3 s land at the same z to two decimals.
		Assert.Equal (capped, over, 2);
		Assert.Equal (new[] { "0", "0" }, new[] { player.grenadeNum.ToString (), gm.labelGrenade.text });
		Throw (0.2f);
		Assert.Empty (Play.Named ("Grenade(Clone)"));
	}

	[Fact]
	public void GrenadeExplodesAfterLandingAndKillsWithin3m () {
		GameMgr gm = Play.Stage (alive: 99);
		float z = Range (0.4f);
		// Enemies at x = 2 and -2 stand inside the blast and are killed, while the one at 4.5
		// survives.
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 2, z, 0).GetComponent<MarineCtrl> ();
		MonsterCtrl firebat = Play.Spawn (gm.monsterPrefabs, -2, z, 0).GetComponent<MonsterCtrl> ();
		MarineCtrl away = Play.Spawn (gm.marinePrefabs, 4.5f, z, 0).GetComponent<MarineCtrl> ();
		Throw (0.4f);
		Transform grenade = Play.Named ("Grenade(Clone)").Single ().transform;
		Play.Until (() => grenade.position.y < 0.01f, 3);
		// The count includes the explosion left by the Range call, so 2 means this grenade has
		// exploded, 0.78 to 0.82 s after touching down.
		Assert.InRange (Play.Until (() => Play.Named ("Explosion(Clone)").Length == 2, 1), 0.78f, 0.82f);
		Engine.Step ();
		Assert.Equal (new[] { "Dead", "Dead", "Marine" }, new[] { marine.tag, firebat.tag, away.tag });
		Assert.NotEmpty (Play.Sfx (Play.Named ("Explosion(Clone)").Last ().GetComponent<ExplosionEffCtrl> ().fireSfx));
		Assert.Empty (Play.Named ("Grenade(Clone)"));
	}

	[Fact]
	public void GrenadeFallingOffTheFloorIsRemovedUnexploded () {
		Play.Stage (alive: 99);
		// Without the floor the grenade falls, is removed within 3 s, and never explodes.
		GameObject.Find ("Floor").SetActive (false);
		Throw (0.2f);
		Play.Until (() => Play.Named ("Grenade(Clone)").Length == 0, 3);
		Engine.Run (1);
		Assert.Empty (Play.Named ("Explosion(Clone)"));
	}
}
