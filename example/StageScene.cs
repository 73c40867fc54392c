/*
 * Assembles one stage entirely in code and returns its game manager for the caller to drive.
 * Templates come first, because the enemy, item and grenade setups, and then the manager, hold
 * references to the blood, explosion and item objects they copy at run time. The manager then gets
 * its HUD labels and two hidden end panels. The player with its firing, throwing and sight parts
 * follows, then the camera, the marker groups, the door and the floor.
 */
using UnityEngine;

/// <summary>
/// Builds the stage scene as its scene file would: the prefabs, the game manager, the player, the
/// camera, the spawn and item points, a door and the floor. There is no scene file; every clip is
/// a silent placeholder. Choose the stage through ScStage first.
/// </summary>
public static class StageScene {

	/// <summary>
	/// The caller gets only the manager back; it and the scripts reach the other objects through
	/// names such as GameManager and Player.
	/// </summary>
	public static GameMgr Build () {
		GameObject blood = Prefab ("BloodEffect", "Untagged");
		GameObject decal = Prefab ("BloodDecal", "Untagged");

		GameObject marine = Enemy ("Marine", "Marine");
		MarineCtrl marineCtrl = marine.AddComponent<MarineCtrl> ();
		marineCtrl.bloodEffect = blood;
		marineCtrl.bloodDecal = decal;
		marineCtrl.fireSfx = Clip ("MarineFire");
		marineCtrl.hitSfx = Clip ("MarineHit");
		marineCtrl.dieSfx = Clip ("MarineDie");
		// The laser's -up is the marine's forward.
		GameObject laser = Obj ("Laser", marine.transform, new Vector3 (0, 1.2f, 0.3f));
		// Turning -90 degrees about x sends the local up (0,1,0) to (0,0,-1), so -up points along
		// the marine's +z.
		laser.transform.localRotation = Quaternion.Euler (-90, 0, 0);
		laser.AddComponent<LineRenderer> ();
		MarineLaserBeam beam = laser.AddComponent<MarineLaserBeam> ();
		// Here playerTr is the laser's own transform, unlike the player's sight further down,
		// which gets the player.
		beam.playerTr = laser.transform;
		beam._marine = marine;
		beam.muzzle = Obj ("Muzzle", laser.transform, Vector3.zero);
		beam.muzzle.SetActive (false);
		marineCtrl.laser = laser;

		GameObject firebat = Enemy ("Firebat", "Enemy");
		MonsterCtrl monsterCtrl = firebat.AddComponent<MonsterCtrl> ();
		monsterCtrl.bloodEffect = blood;
		monsterCtrl.bloodDecal = decal;
		monsterCtrl.fireSfx = Clip ("FirebatFire");
		monsterCtrl.hitSfx = Clip ("FirebatHit");
		monsterCtrl.dieSfx = Clip ("FirebatDie");
		monsterCtrl.torch0In = Torch (firebat, "Torch0In");
		monsterCtrl.torch0Out = Torch (firebat, "Torch0Out");
		monsterCtrl.torch1In = Torch (firebat, "Torch1In");
		monsterCtrl.torch1Out = Torch (firebat, "Torch1Out");

		// Program looks up spawned items as BulletItem(Clone) and GranadeItem(Clone), so these
		// names must stay in step with it.
		GameObject bulletItem = Item ("BulletItem", "Bullet");
		bulletItem.AddComponent<BulletItem> ().getItemSfx = Clip ("GetBullet");
		GameObject grenadeItem = Item ("GranadeItem", "Grenade");
		grenadeItem.AddComponent<GranadeItem> ().getItemSfx = Clip ("GetGrenade");

		GameObject explosion = Prefab ("Explosion", "Untagged");
		explosion.AddComponent<ExplosionEffCtrl> ().fireSfx = Clip ("Explosion");
		GameObject grenade = Prefab ("Grenade", "Untagged");
		// The grenade is left non-kinematic, so Physics.Step drops a thrown grenade under gravity
		// until it meets a solid collider such as the floor.
		grenade.AddComponent<Rigidbody> ();
		grenade.AddComponent<AudioSource> ();
		grenade.AddComponent<GrenadeCtrl> ().bomb = explosion;

		// PlayerCtrl and ThrowCtrl find this object by the name GameManager in Start, so renaming
		// it breaks them.
		GameObject manager = Obj ("GameManager", null, Vector3.zero);
		manager.AddComponent<AudioSource> ();
		manager.AddComponent<AudioMgr> ().music = Clip ("Music");
		GameMgr gameMgr = manager.AddComponent<GameMgr> ();
		gameMgr.marinePrefabs = marine;
		gameMgr.monsterPrefabs = firebat;
		gameMgr.bulletPrefabs = bulletItem;
		gameMgr.grenadePrefabs = grenadeItem;
		gameMgr.appearSfx = Clip ("Appear");
		gameMgr.labelScore = Label (manager, "LabelScore");
		gameMgr.labelHiScore = Label (manager, "LabelHiScore");
		gameMgr.labelBullet = Label (manager, "LabelBullet");
		gameMgr.labelGrenade = Label (manager, "LabelGrenade");
		gameMgr.labelMarine = Label (manager, "LabelMarine");
		gameMgr.labelFirebat = Label (manager, "LabelFirebat");
		// Both panels start hidden; Program ends its run when either one's activeSelf turns true.
		gameMgr.victoryObj = Obj ("Victory", null, Vector3.zero);
		gameMgr.victoryObj.SetActive (false);
		gameMgr.gameoverObj = Obj ("Gameover", null, Vector3.zero);
		gameMgr.gameoverObj.SetActive (false);

		GameObject player = Obj ("Player", null, Vector3.zero);
		player.tag = "Player";
		// With the default radius 0.5 and height 2, this box spans y 0 to 2 and 0.5 either side on
		// x and z.
		player.AddComponent<CapsuleCollider> ().center = new Vector3 (0, 1, 0);
		player.AddComponent<PlayerCtrl> ();
		FireCtrl fireCtrl = player.AddComponent<FireCtrl> ();
		fireCtrl.fireSfx = Clip ("Fire");
		fireCtrl.emptyFireSfx = Clip ("EmptyFire");
		// Both points sit past the capsule's front face at local z 0.5 (at 0.8 and 0.6), so rays
		// from them begin outside the player's own box.
		fireCtrl.firePos = Obj ("FirePos", player.transform, new Vector3 (0, 1.2f, 0.8f)).transform;
		fireCtrl._rayStartPos = Obj ("RayStartPos", player.transform, new Vector3 (0, 1.2f, 0.6f)).transform;
		fireCtrl._renderer = Obj ("MuzzleFlash", fireCtrl.firePos, Vector3.zero).AddComponent<MeshRenderer> ();
		ThrowCtrl throwCtrl = player.AddComponent<ThrowCtrl> ();
		throwCtrl.grenade = grenade;
		throwCtrl.throwPos = Obj ("ThrowPos", player.transform, new Vector3 (0, 1.5f, 1.0f)).transform;
		GameObject sight = Obj ("LaserBeam", player.transform, Vector3.zero);
		sight.AddComponent<LineRenderer> ();
		LaserBeam laserBeam = sight.AddComponent<LaserBeam> ();
		laserBeam.playerTr = player.transform;
		laserBeam._rayStartPos = fireCtrl._rayStartPos;

		Obj ("Main Camera", null, new Vector3 (0, 4, -10)).AddComponent<FollowCam> ().targetTr = player.transform;

		// The children end up at world z 14 and 18, ahead of a player that starts at the origin
		// and faces +z.
		Transform spawnPoint = Obj ("SpawnPoint", null, new Vector3 (0, 0, 12)).transform;
		Obj ("Point1", spawnPoint, new Vector3 (0, 0, 2));
		Obj ("Point2", spawnPoint, new Vector3 (0, 0, 6));
		// These children end up at world z -4 and -6, behind the player's start.
		Transform itemPoints = Obj ("ItemPoints", null, new Vector3 (0, 0, -3)).transform;
		Obj ("Point1", itemPoints, new Vector3 (0, 0, -1));
		Obj ("Point2", itemPoints, new Vector3 (0, 0, -3));

		// The trigger box spans x 6.5 to 9.5, y 0 to 3 and z -1 to 1 in world space.
		GameObject door = Obj ("Door", null, new Vector3 (8, 0, 0));
		BoxCollider doorTrigger = door.AddComponent<BoxCollider> ();
		doorTrigger.isTrigger = true;
		doorTrigger.center = new Vector3 (0, 1.5f, 0);
		doorTrigger.size = new Vector3 (3, 3, 2);
		DoorCtrl doorCtrl = door.AddComponent<DoorCtrl> ();
		doorCtrl.doorRight = Obj ("DoorRight", door.transform, new Vector3 (0.75f, 0, 0));
		doorCtrl.doorLeft = Obj ("DoorLeft", door.transform, new Vector3 (-0.75f, 0, 0));

		// A centre of -0.5 with height 1 puts the top face at y 0, and 200 by 200 covers x and z
		// from -100 to 100.
		BoxCollider floor = Obj ("Floor", null, Vector3.zero).AddComponent<BoxCollider> ();
		floor.center = new Vector3 (0, -0.5f, 0);
		floor.size = new Vector3 (200, 1, 200);
		return gameMgr;
	}

	// Half a second of silence.
	static AudioClip Clip (string name) {
		return AudioClip.Create (name, 22050, 1, 44100, false, false);
	}

	/// <summary>
	/// The parent is set first because the parent setter keeps the world position; assigning
	/// localPosition afterwards makes the offset relative to the parent.
	/// </summary>
	static GameObject Obj (string name, Transform parent, Vector3 localPosition) {
		GameObject go = new GameObject (name);
		go.transform.parent = parent;
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject Prefab (string name, string tag) {
		GameObject go = new GameObject (name);
		go.tag = tag;
		// Controllers keep this object in fields and copy it with Instantiate, as ThrowCtrl does
		// with the grenade.
		Engine.MakePrefab (go);
		return go;
	}

	// The engine parts that a marine and a firebat share.
	static GameObject Enemy (string name, string tag) {
		GameObject go = Prefab (name, tag);
		go.AddComponent<NavMeshAgent> ();
		go.AddComponent<Animator> ();
		go.AddComponent<CapsuleCollider> ().center = new Vector3 (0, 1, 0);
		// It is kinematic, so Physics.Step leaves it still and AddForce does nothing; the
		// NavMeshAgent does the moving.
		go.AddComponent<Rigidbody> ().isKinematic = true;
		return go;
	}

	static GameObject Torch (GameObject firebat, string name) {
		GameObject torch = Obj (name, firebat.transform, new Vector3 (0, 1, 0.5f));
		torch.AddComponent<ParticleEmitter> ();
		return torch;
	}

	// An item is a trigger with a spinning child.
	static GameObject Item (string name, string child) {
		GameObject go = Prefab (name, "Untagged");
		// With the default size 1 and a centre 0.5 up, the trigger spans y 0 to 1 and 0.5 either
		// side on x and z.
		BoxCollider trigger = go.AddComponent<BoxCollider> ();
		trigger.isTrigger = true;
		trigger.center = new Vector3 (0, 0.5f, 0);
		Obj (child, go.transform, new Vector3 (0, 0.5f, 0));
		return go;
	}

	static UILabel Label (GameObject manager, string name) {
		return Obj (name, manager.transform, Vector3.zero).AddComponent<UILabel> ();
	}
}
