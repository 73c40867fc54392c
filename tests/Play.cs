using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine and the scripts keep static state.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Builds the stage scene of the start and plays it.
static class Play {
	static Play () {
		Console.SetError (TextWriter.Null);
	}

	// With alive at the cap or above, no enemy spawns.
	public static GameMgr Stage (int stage = 0, int best = 0, int alive = 0) {
		Engine.End ();
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.SetInt ("Best Score", best);
		ScStage.SelectStage (stage);
		UnityEngine.Random.seed = 1;
		GameMgr gameMgr = StageScene.Build ();
		gameMgr.currentEnemyNum = alive;
		Engine.Step ();
		return gameMgr;
	}

	public static PlayerCtrl Player { get { return GameObject.Find ("Player").GetComponent<PlayerCtrl> (); } }

	public static GameObject Spawn (GameObject prefab, float x, float z, float yaw) {
		return (GameObject)UnityEngine.Object.Instantiate (prefab, new Vector3 (x, 0, z), Quaternion.Euler (0, yaw, 0));
	}

	public static GameObject[] Named (string name) {
		return Engine.Live ().Where (g => g.name == name).ToArray ();
	}

	public static GameObject[] Sfx (AudioClip clip) {
		return Named ("Sfx").Where (g => g.GetComponent<AudioSource> ().clip == clip).ToArray ();
	}

	public static void Near (Vector3 expected, Vector3 actual, float within = 0.01f) {
		Assert.True (Vector3.Distance (expected, actual) <= within, "expected " + expected + ", got " + actual);
	}

	// Steps until the condition holds, and gives the seconds it took; fails after the limit.
	public static float Until (Func<bool> done, float limit) {
		float start = Time.time;
		while (!done ()) {
			Assert.True (Time.time - start < limit, "not within " + limit + " s");
			Engine.Step ();
		}
		return Time.time - start;
	}
}
