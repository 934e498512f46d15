/*
 * Shared test scaffolding. GameTest records every assignable static of the game assembly once,
 * then before each test deletes the prefs file, resets Host and writes those values back; tests
 * run one at a time because this state is process-wide. Kit builds players, enemies, cameras,
 * pools, HUDs and levels, and sets their private fields by name through Host.Set as name/value
 * pairs. Child builds a live object under an in-scene active parent, and a prefab otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using PathologicalGames;
using Rotorz.PixelCameraKit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty scene, fresh prefs and the scripts' statics as they were at
/// load.
/// </summary>
public abstract class GameTest
{
	/// <summary>
	/// Each static field paired with the value it held when the game assembly was first scanned.
	/// </summary>
	static readonly List<KeyValuePair<FieldInfo, object>> statics = new List<KeyValuePair<FieldInfo, object>>();

	static GameTest()
	{
		foreach (Type type in typeof(Player).Assembly.GetTypes())
		{
			foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Constants and readonly fields are skipped, so only assignable statics are
				// recorded and restored.
				if (!f.IsLiteral && !f.IsInitOnly) statics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
		}
	}

	protected GameTest()
	{
		Host.Echo = false;
		Host.PrefsPath = Path.Combine(Path.GetTempPath(), "game-tests.prefs");
		// File.Delete does nothing when the file is missing, so the first test starts cleanly too.
		File.Delete(Host.PrefsPath);
		Host.Reset();
		// Statics are restored after Host.Reset, so the recorded values are the last ones written.
		foreach (KeyValuePair<FieldInfo, object> s in statics) s.Key.SetValue(null, s.Value);
	}
}

/// <summary>Builds the objects a scene would hold, with the fields the scripts need set.</summary>
public static class Kit
{
	public static GameObject Child(GameObject parent, string name)
	{
		// Under an inactive or prefab parent the child is also made as a prefab, keeping a
		// prefab's hierarchy out of the scene.
		GameObject go = parent.activeSelf && Host.Get<bool>(parent, "inScene") ? new GameObject(name) : Host.Prefab(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	public static T With<T>(T target, params object[] fields)
	{
		// Entries alternate name, value, name, value; each pair is applied in order, so the list
		// must have an even length.
		for (int i = 0; i < fields.Length; i += 2) Host.Set(target, (string)fields[i], fields[i + 1]);
		return target;
	}

	public static GameObject Prefab(string name, string tag = "Untagged")
	{
		GameObject go = Host.Prefab(name);
		go.tag = tag;
		return go;
	}

	public static Bullet BulletPrefab(string name, bool pooled = false, float speed = 20f)
	{
		Bullet bullet = Prefab(name).AddComponent<Bullet>();
		bullet.gameObject.AddComponent<SphereCollider>();
		// Equal speed, minSpeed and maxSpeed leave no random roll, and a layer mask of −1 hits
		// every layer.
		return With(bullet, "isBulletPooled", pooled, "speed", speed, "minSpeed", speed, "maxSpeed", speed, "layerMask", (LayerMask)(-1));
	}

	public static CameraController Camera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0f, 0f, -10f);
		go.AddComponent<PixelCamera>();
		// The controller's cam field gets this object's Camera component.
		return With(go.AddComponent<CameraController>(), "cam", go.GetComponent<UnityEngine.Camera>());
	}

	public static SpawnPool Pool(params GameObject[] prefabs)
	{
		SpawnPool pool = new GameObject("Pool").AddComponent<SpawnPool>();
		// Named Projectiles so that code drawing from that pool finds it.
		pool.poolName = "Projectiles";
		foreach (GameObject prefab in prefabs) pool.prefabList.Add(prefab.transform);
		return pool;
	}

	public static Player Player(Vector3 at, int hp = 3, WeaponType weapon = WeaponType.Gun)
	{
		GameObject go = new GameObject("Player");
		go.tag = "Player";
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		go.AddComponent<Animator>();
		go.AddComponent<SpriteRenderer>();
		Player player = go.AddComponent<Player>();
		AudioSource sfx = go.AddComponent<AudioSource>();
		// A single AudioSource serves both as the hurt source and, below, as every weapon's fire
		// sound.
		With(player, "startingHP", hp, "weaponType", weapon,
			"reticule", new GameObject("Reticule").transform,
			"lineRenderer", Child(go, "Aim").AddComponent<LineRenderer>(),
			"muzzleSmoke", Child(go, "Smoke").AddComponent<ParticleSystem>(),
			"bloodSpawnPoint", Child(go, "BloodPoint").transform,
			"bloodPrefab", Prefab("Blood"), "deathPrefab", Prefab("PlayerDeath"),
			"hurtSource", sfx, "hurtSFX", new[] { new AudioClip { name = "ouch" } });
		foreach (string point in new[] { "bulletSpawnPointLeft", "bulletSpawnPointLeftCenter", "bulletSpawnPoint", "bulletSpawnPointRightCenter", "bulletSpawnPointRight" })
		{
			GameObject spawn = Child(go, point);
			// All five spawn points sit 0.5 above the player, just outside its 0.5 radius sphere.
			spawn.transform.localPosition = new Vector3(0f, 0.5f, 0f);
			Host.Set(player, point, spawn.transform);
		}
		foreach (string weaponName in new[] { "gun", "machineGun", "shotgun", "superShotgun", "rocketLauncher", "flamethrower", "grenade", "lightning", "knife", "chainsaw" })
		{
			Host.Set(player, weaponName + "FireSFX", sfx);
		}
		return player;
	}

	/// <summary>A GenericEnemy that neither moves nor shoots until its fields say so.</summary>
	public static GenericEnemy Enemy(Vector3 at, int hp = 2, string name = "Enemy")
	{
		GameObject go = new GameObject(name);
		go.tag = "Enemy";
		go.transform.position = at;
		go.AddComponent<Rigidbody>();
		go.AddComponent<SphereCollider>();
		go.AddComponent<SpriteRenderer>();
		// Stationary, not shooting and with a move speed of zero, so a test must opt in to each
		// behaviour.
		return With(go.AddComponent<GenericEnemy>(), "startingHP", hp, "isEnemyStationary", true, "shoots", false,
			"bloodPrefab", Prefab("EnemyBlood"), "deathPrefab", Prefab("EnemyDeath"), "bulletPrefab", BulletPrefab("EnemyBullet"),
			"minMoveSpeed", 0f, "maxMoveSpeed", 0f);
	}

	public static HUD Hud()
	{
		GameObject go = new GameObject("HUD");
		SpriteRenderer[] hearts = new SpriteRenderer[3];
		for (int i = 0; i < hearts.Length; i++) hearts[i] = Child(go, "Heart" + i).AddComponent<SpriteRenderer>();
		return With(go.AddComponent<HUD>(), "heartIcons", hearts, "goodHeart", new Sprite { name = "good" }, "badHeart", new Sprite { name = "bad" },
			"waveTextMeshes", new[] { Child(go, "Wave").AddComponent<TextMesh>() },
			"enemiesKillText", Child(go, "Kills").AddComponent<TextMesh>(),
			"sidekicksRescuedText", Child(go, "Rescues").AddComponent<TextMesh>(),
			"meterGameObject", Child(go, "Meter"));
	}

	public static LevelControl Level(LevelControl.WinConditions win, HUD hud = null, params Wave[] waves)
	{
		GameObject go = new GameObject("Level");
		LevelControl level = go.AddComponent<LevelControl>();
		level.winConditionType = win;
		// The level waits 1 s before it starts counting.
		level.timeToWaitBeforeCountingBegins = 1f;
		// Level complete and death reset the keys, so a level holds a key inventory.
		With(go.AddComponent<KeyInventory>(), "keyList", new[] { Child(go, "BlueKey") });
		// hud may be null, for tests that build a level without a HUD.
		return With(level, "waves", waves, "hud", hud, "spawnPoint", Child(go, "SpawnPoint").transform,
			"spawnEffect", Prefab("SpawnEffect"), "levelCompleteAnimation", go.AddComponent<Animator>(),
			"gameOverText", Child(go, "GameOver").AddComponent<TextMesh>(),
			"gameOverTextDropShadow", Child(go, "GameOverShadow").AddComponent<TextMesh>());
	}
}
