// The start: in Unity the engine loads a scene and runs its scripts; here this host does. It
// registers a title and a small level built from the game's own components, with blank
// placeholders for art and sound, then feeds scripted input: clicks through the title, then aims
// at the enemies and shoots until the level is complete.
using System;
using System.Collections.Generic;
using PathologicalGames;
using Rotorz.PixelCameraKit;
using UnityEngine;

/// <summary>
/// Builds the Title and Level1 scenes from code, then plays them with scripted mouse input,
/// printing on-screen text, enemy hits and kills to the console. The scene builders fill the two
/// static fields, and the frame loop in Main reads them.
/// </summary>
public static class Program
{
	/// <summary>
	/// Set by BuildTitle. Main reads its text every frame while the title is loaded.
	/// </summary>
	static TextMesh titleText;
	/// <summary>
	/// Set by BuildLevel. Main reads the first of its private waveTextMeshes every frame of the
	/// level.
	/// </summary>
	static HUD hud;

	public static void Main()
	{
		// Title is registered first and loaded as index 0. The loop below treats
		// Application.loadedLevel 0 as the title screen, so changing this order changes which
		// branch runs.
		Host.RegisterScene("Title", BuildTitle);
		Host.RegisterScene("Level1", BuildLevel);
		Host.LoadScene(0);
		Console.WriteLine("== Title");

		bool playedLevel = false;
		string shownText = null;
		// Last HP seen for each enemy. It lives across frames so a drop between two frames can be
		// reported as a hit.
		Dictionary<GenericEnemy, int> health = new Dictionary<GenericEnemy, int>();
		// The cap of 10000 frames only stops a run that never returns to the title. A normal run
		// breaks out once the level has been played and level 0 is loaded again.
		for (int frame = 0; frame < 10000; frame++)
		{
			if (Application.loadedLevel == 0)
			{
				// Back at the title after the level means the level's gotoSceneNameOnComplete took
				// effect, so the run is over.
				if (playedLevel) break;
				// A click every half second, held for one frame.
				Host.SetMouseButton(0, frame % 25 == 0);
				Show(titleText.text, ref shownText);
			}
			else
			{
				if (!playedLevel) Console.WriteLine("== Level 1");
				playedLevel = true;
				Show(Host.Get<TextMesh[]>(hud, "waveTextMeshes")[0].text, ref shownText);
				AimAndShoot(health);
			}
			// Input is set before Step, so the scripts see this frame's click or aim during the
			// step.
			Host.Step();
		}
		Console.WriteLine(playedLevel && Application.loadedLevel == 0 ? "== Level complete, back at the title" : "== Stopped");
	}

	/// <summary>
	/// Prints a screen text only when it changes. Empty text is neither printed nor stored, so "A",
	/// then "", then "A" prints "A" once.
	/// </summary>
	static void Show(string text, ref string shown)
	{
		if (!string.IsNullOrEmpty(text) && text != shown) Console.WriteLine("[screen] " + text);
		if (!string.IsNullOrEmpty(text)) shown = text;
	}

	/// <summary>Holds fire with the mouse on the nearest enemy, and reports hits and kills.</summary>
	static void AimAndShoot(Dictionary<GenericEnemy, int> health)
	{
		Player player = Player.Current;
		GenericEnemy target = null;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			GenericEnemy enemy = go.GetComponent<GenericEnemy>();
			int hp = Host.Get<int>(enemy, "_hp");
			int before;
			// The first frame an enemy is seen has no earlier entry, so only later drops in _hp
			// are reported, e.g. "HP 2 -> 1".
			if (health.TryGetValue(enemy, out before) && hp < before) Console.WriteLine("[host] hit " + go.name + ", HP " + before + " -> " + hp);
			health[enemy] = hp;
			// Keeps the enemy closest to the player. With no Player.Current the target stays null
			// and the gun is released below.
			if (player != null && (target == null || Vector3.Distance(go.transform.position, player.transform.position) < Vector3.Distance(target.transform.position, player.transform.position))) target = enemy;
		}
		// Iterates over a copy of the keys because removing from the dictionary while enumerating
		// it would throw. Dictionary keys are never null references, so the null test can only
		// pass through an overloaded == on the key's type.
		foreach (GenericEnemy enemy in new List<GenericEnemy>(health.Keys))
		{
			if (enemy == null)
			{
				Console.WriteLine("[host] killed, kills on this level: " + LevelControl.killsOnThisLevel);
				health.Remove(enemy);
			}
		}
		Host.SetMouseButton(0, target != null);
		if (target == null) return;
		Camera camera = Camera.main;
		Vector3 offset = target.transform.position - camera.transform.position;
		float height = camera.orthographicSize * 2f;
		// Maps the world offset from the camera to pixels, assuming an unrotated orthographic
		// camera. The view is 2 × orthographicSize high and height × aspect wide, and 0.5 centres
		// it. With orthographicSize 5, an enemy 5 units above the camera gives (0.5 + 0.5) ×
		// Screen.height, the top edge. The z offset is dropped.
		Host.SetMousePosition(new Vector3((offset.x / (height * camera.aspect) + 0.5f) * Screen.width, (offset.y / height + 0.5f) * Screen.height, 0f));
	}

	static GameObject Child(GameObject parent, string name, Vector3 local)
	{
		// new GameObject always registers itself in Host.objects as an active scene object. Under
		// a parent that is inactive or outside the scene, the child comes from Host.Prefab
		// instead. When parenting makes inScene differ, SetParentLocal moves the child through
		// Host.MoveIntoScene.
		GameObject go = parent.activeSelf && Host.Get<bool>(parent, "inScene") ? new GameObject(name) : Host.Prefab(name);
		// The parent setter keeps the world position, so localPosition must be set after
		// parenting, not before.
		go.transform.parent = parent.transform;
		go.transform.localPosition = local;
		return go;
	}

	static void BuildTitle()
	{
		GameObject title = new GameObject("Title");
		titleText = Child(title, "Text", Vector3.zero).AddComponent<TextMesh>();
		SpriteRenderer card = Child(title, "Card", Vector3.zero).AddComponent<SpriteRenderer>();
		card.sprite = new Sprite { name = "title card" };
		// AddComponent hands the script to Host.Awaken before the Host.Set calls below, because
		// the title object is active and in the scene. Anything it reads at that point sees these
		// fields unset.
		Title script = title.AddComponent<Title>();
		Host.Set(script, "titleCardSprite", card);
		Host.Set(script, "textMesh", titleText);
		Host.Set(script, "messages", new[] { "Free the prisoners.", "Clear the waves. Click to begin." });
	}

	static void BuildLevel()
	{
		GameObject cameraObject = new GameObject("Main Camera");
		cameraObject.tag = "MainCamera";
		cameraObject.transform.position = new Vector3(0f, 0f, -10f);
		// PixelCamera carries RequireComponent(Camera), so AddComponent adds a Camera first. That
		// is why GetComponent<Camera> on the next line finds one.
		cameraObject.AddComponent<PixelCamera>();
		Host.Set(cameraObject.AddComponent<CameraController>(), "cam", cameraObject.GetComponent<Camera>());

		// The pool of player bullets; each goes back to it after two seconds in flight.
		GameObject bullet = Host.Prefab("Bullet");
		bullet.AddComponent<SphereCollider>();
		Bullet bulletScript = bullet.AddComponent<Bullet>();
		Host.Set(bulletScript, "isBulletPooled", true);
		// -1 sets every bit of the mask, so the bullet's layerMask covers every layer.
		Host.Set(bulletScript, "layerMask", (LayerMask)(-1));
		Host.Set(bullet.AddComponent<DespawnAfterSomeTimeOut>(), "DespawnInSeconds", 2f);
		SpawnPool pool = new GameObject("Pool").AddComponent<SpawnPool>();
		pool.poolName = "Projectiles";
		pool.prefabList.Add(bullet.transform);

		GameObject playerObject = new GameObject("Player");
		playerObject.tag = "Player";
		playerObject.AddComponent<Rigidbody>();
		playerObject.AddComponent<SphereCollider>();
		playerObject.AddComponent<Animator>();
		Child(playerObject, "Body", Vector3.zero).AddComponent<SpriteRenderer>();
		// One AudioSource serves both the gun and the hurt sounds.
		AudioSource sfx = playerObject.AddComponent<AudioSource>();
		Player player = playerObject.AddComponent<Player>();
		// Five hit points, matching the five heart icons given to the HUD below.
		Host.Set(player, "startingHP", 5);
		Host.Set(player, "bulletPrefab", bulletScript);
		Host.Set(player, "gunFireSFX", sfx);
		Host.Set(player, "hurtSource", sfx);
		Host.Set(player, "hurtSFX", new[] { new AudioClip { name = "hurt" } });
		Host.Set(player, "bloodPrefab", Host.Prefab("Blood"));
		Host.Set(player, "deathPrefab", Host.Prefab("Death"));
		Host.Set(player, "reticule", new GameObject("Reticule").transform);
		Host.Set(player, "lineRenderer", Child(playerObject, "Aim", Vector3.zero).AddComponent<LineRenderer>());
		Host.Set(player, "muzzleSmoke", Child(playerObject, "Smoke", Vector3.zero).AddComponent<ParticleSystem>());
		Host.Set(player, "bloodSpawnPoint", Child(playerObject, "BloodPoint", Vector3.zero).transform);
		// The muzzle sits 0.6 units above the player's origin, so bullets start there.
		Host.Set(player, "bulletSpawnPoint", Child(playerObject, "Muzzle", new Vector3(0f, 0.6f, 0f)).transform);

		GameObject hudObject = new GameObject("HUD");
		hud = hudObject.AddComponent<HUD>();
		SpriteRenderer[] hearts = new SpriteRenderer[5];
		for (int i = 0; i < hearts.Length; i++) hearts[i] = Child(hudObject, "Heart", Vector3.zero).AddComponent<SpriteRenderer>();
		Host.Set(hud, "heartIcons", hearts);
		Host.Set(hud, "goodHeart", new Sprite { name = "heart" });
		Host.Set(hud, "badHeart", new Sprite { name = "empty heart" });
		// A one-element array. Main shows the text of element 0 as the wave message.
		Host.Set(hud, "waveTextMeshes", new[] { Child(hudObject, "Wave", Vector3.zero).AddComponent<TextMesh>() });
		Host.Set(hud, "enemiesKillText", Child(hudObject, "Kills", Vector3.zero).AddComponent<TextMesh>());

		// One enemy stands in the level; the wave brings two more of the same.
		GameObject enemyPrefab = Host.Prefab("Grunt");
		// The prefab's components are added outside the scene and are not awakened. Only instances
		// spawned by the wave are.
		BuildEnemy(enemyPrefab);
		GameObject standing = new GameObject("Sentry");
		standing.transform.position = new Vector3(-4f, 3f, 0f);
		BuildEnemy(standing);

		GameObject levelObject = new GameObject("Level");
		LevelControl level = levelObject.AddComponent<LevelControl>();
		level.winConditionType = LevelControl.WinConditions.DefeatWavesAndKillEnemies;
		level.thisLevelNumberIs = 1;
		level.timeToWaitBeforeCountingBegins = 1f;
		level.gotoSceneNameOnComplete = "Title";
		// Level sits at the origin, so the spawn point is at (5, 2) in world space, across from
		// the Sentry at (-4, 3).
		Transform spawnPoint = Child(levelObject, "SpawnPoint", new Vector3(5f, 2f, 0f)).transform;
		Host.Set(level, "spawnPoint", spawnPoint);
		Host.Set(level, "hud", hud);
		Host.Set(level, "spawnEffect", Host.Prefab("SpawnEffect"));
		Host.Set(level, "levelCompleteAnimation", levelObject.AddComponent<Animator>());
		Host.Set(level, "gameOverText", Child(levelObject, "GameOver", Vector3.zero).AddComponent<TextMesh>());
		Host.Set(level, "gameOverTextDropShadow", Child(levelObject, "GameOverShadow", Vector3.zero).AddComponent<TextMesh>());
		GameObject keys = new GameObject("Keys");
		Host.Set(keys.AddComponent<KeyInventory>(), "keyList", new[] { Child(keys, "BlueKey", Vector3.zero) });
		// A single wave of two Grunts. With the Sentry, three enemies must die to meet
		// DefeatWavesAndKillEnemies.
		Host.Set(level, "waves", new[] { new Wave { text = "Here they come!", prefabEnemy1 = enemyPrefab, numEnemy1 = 2 } });
	}

	/// <summary>
	/// Tags the object Enemy so AimAndShoot finds it. Two HP means two registered hits kill it. The
	/// enemy stands still and never shoots, so the player takes no damage.
	/// </summary>
	static void BuildEnemy(GameObject go)
	{
		go.tag = "Enemy";
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		GenericEnemy enemy = go.AddComponent<GenericEnemy>();
		Host.Set(enemy, "startingHP", 2);
		Host.Set(enemy, "isEnemyStationary", true);
		Host.Set(enemy, "shoots", false);
		Host.Set(enemy, "addToKillTotalOnDeath", true);
		Host.Set(enemy, "bloodPrefab", Host.Prefab("EnemyBlood"));
		Host.Set(enemy, "deathPrefab", Host.Prefab("EnemyDeath"));
	}
}
