/*
 * Checks the sliding door pair: with the player at x = 8 it opens to ±0.45, killing a marine there
 * keeps it open while the player stays, and with the player back at the origin it closes to ±0.75.
 */
using UnityEngine;
using Xunit;

public class DoorTests {
	[Fact]
	public void DoorOpensForTheFirstAndClosesAfterTheLastEvenDead () {
		GameMgr gm = Play.Stage (alive: 99);
		Transform right = GameObject.Find ("DoorRight").transform, left = GameObject.Find ("DoorLeft").transform;
		Transform player = Play.Player.transform;
		player.position = new Vector3 (8, 0, 0);
		Engine.Run (0.5f);
		Assert.Equal (-0.45f, right.localPosition.x, 3);
		Assert.Equal (0.45f, left.localPosition.x, 3);
		MarineCtrl marine = Play.Spawn (gm.marinePrefabs, 8, 0.5f, 0).GetComponent<MarineCtrl> ();
		Engine.Step ();
		marine.MonsterDie ();
		Engine.Run (0.5f);
		Assert.Equal (-0.45f, right.localPosition.x, 3);
		// Only the dead marine's body is left near the door now.
		player.position = Vector3.zero;
		Engine.Run (0.5f);
		Assert.Equal (0.75f, right.localPosition.x, 3);
		Assert.Equal (-0.75f, left.localPosition.x, 3);
	}
}
