/*
 * Builds spawner components with their fields set by name, advances simulated time and counts live
 * objects by tag to check when, where and how many objects each spawner creates. Most tests step
 * to just before and just after a spawn time, so each assertion pins down one moment on a
 * spawner's timer.
 */
using UnityEngine;
using Xunit;

public class SpawnerTests : GameTest
{
	static Transform Spawnable(string name, string tag, int layer = 9)
	{
		GameObject prefab = Kit.Prefab(name, tag);
		prefab.layer = layer;
		return prefab.transform;
	}

	static GameObject[] All(string tag) { return GameObject.FindGameObjectsWithTag(tag); }

	static T Spawner<T>(Vector3 at, params object[] fields) where T : MonoBehaviour
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.position = at;
		// The object is named after its component type and placed before the fields are set, so
		// spawn positions can be compared with it.
		return Kit.With(go.AddComponent<T>(), fields);
	}

	[Fact]
	public void SpawnerSpawnsOnItsTimerUpToItsCapAndRefillsFreedSlots()
	{
		Host.BuildScene(() => Spawner<PrefabSpawner>(new Vector3(2f, 3f, 0f), "delayUntilSpawnerBecomesActiveInSeconds", 1f,
			"spawnFrequencyInSeconds", 1f, "maximumSpawnCount", 2, "prefab", Spawnable("Grunt", "Enemy")));
		// With a 1 s delay and a 1 s interval, nothing exists at 0.9 s, one spawn appears by 1.1 s
		// at the spawner's own position, and by 3.1 s the cap of 2 holds.
		Host.StepSeconds(0.9f);
		Assert.Empty(All("Enemy"));
		Host.StepSeconds(0.2f);
		Assert.Equal(new Vector3(2f, 3f, 0f), Assert.Single(All("Enemy")).transform.position);
		Host.StepSeconds(2f);
		Assert.Equal(2, All("Enemy").Length);

		// Destroy takes effect at the end of a frame, hence the step before counting; within the
		// next second the freed slot is filled back up to 2.
		Object.Destroy(All("Enemy")[0]);
		Host.Step();
		Assert.Single(All("Enemy"));
		Host.StepSeconds(1f);
		Assert.Equal(2, All("Enemy").Length);
	}

	[Fact]
	public void SpawnersSkipATakenSpotAndResetRestartsTheirDelay()
	{
		GameObject blocker = null;
		Host.BuildScene(() =>
		{
			Spawner<PrefabSpawner>(Vector3.zero, "delayUntilSpawnerBecomesActiveInSeconds", 1f, "spawnFrequencyInSeconds", 0.5f,
				"prefab", Spawnable("Grunt", "Enemy"));
			Spawner<PowerUpSpawner>(new Vector3(5f, 0f, 0f), "delayUntilSpawnerBecomesActiveInSeconds", 1f, "spawnFrequencyInSeconds", 0.5f,
				"myPrefabs", new[] { Spawnable("Medkit", "PowerUp"), Spawnable("Ammo", "PowerUp") });
			// The overlap circle looks one layer below the prefab's.
			blocker = new GameObject("Blocker");
			blocker.layer = 8;
			// A CircleCollider2D, radius 0.5 by default, at x 0.8 covers the spot at the origin
			// but is far from the power-up spawner at x 5.
			blocker.transform.position = new Vector3(0.8f, 0f, 0f);
			blocker.AddComponent<CircleCollider2D>();
		});
		// At 1.1 s the enemy spawn is skipped, while the power-up spawner places one of its two
		// prefabs and logs a line starting with flipcoin =.
		Host.StepSeconds(1.1f);
		Assert.Empty(All("Enemy"));
		Assert.Single(All("PowerUp"));
		Assert.Contains(Host.Logs, l => l.StartsWith("flipcoin = "));

		Object.Destroy(blocker);
		// The blocker is destroyed before the resets, so the next enemy spawn waits only on the
		// restarted 1 s delay.
		PrefabSpawner.ResetSpawners();
		PowerUpSpawner.ResetSpawners();
		// Without the reset both would spawn again at 1.5 s.
		Host.StepSeconds(0.9f);
		Assert.Empty(All("Enemy"));
		Assert.Single(All("PowerUp"));
		Host.StepSeconds(0.2f);
		Assert.Single(All("Enemy"));
		Assert.Equal(2, All("PowerUp").Length);
	}

	[Fact]
	public void NewSpawnerSpawnsAtMarkedSpawnPointsUntilItsLifetimeOrTimeLimit()
	{
		Vector3[] points = { new Vector3(-6f, 4f, 0f), new Vector3(6f, -4f, 0f) };
		Host.BuildScene(() =>
		{
			// Equal min and max values leave no spread, so spawns come at 1 s and 2 s.
			PrefabSpawnerNew counted = Spawner<PrefabSpawnerNew>(Vector3.zero, "minDelayUntilSpawnerBecomesActiveInSeconds", 1f,
				"maxDelayUntilSpawnerBecomesActiveInSeconds", 1f, "minSpawnFrequencyInSeconds", 1f, "maxSpawnFrequencyInSeconds", 1f,
				"stopSpawningAtLifetimeMax", true, "lifetimeMaxSpawned", 2, "prefab", Spawnable("Grunt", "Enemy"));
			Transform[] spawnPoints = { new GameObject("PointA").transform, new GameObject("PointB").transform };
			for (int i = 0; i < 2; i++) spawnPoints[i].position = points[i];
			Kit.With(counted.gameObject.AddComponent<MoveMeToSpawnPoints>(), "spawnPoints", spawnPoints,
				"spawnIdentifierPrefab", Kit.Prefab("Marker", "Marker"));
			// Stops once 1.5 s of spawning have passed after its 1 s delay.
			Spawner<PrefabSpawnerNew>(Vector3.zero, "minDelayUntilSpawnerBecomesActiveInSeconds", 1f,
				"maxDelayUntilSpawnerBecomesActiveInSeconds", 1f, "minSpawnFrequencyInSeconds", 1f, "maxSpawnFrequencyInSeconds", 1f,
				"stopSpawningAfterTime", true, "minLengthOfSpawningInSeconds", 1.5f, "maxLengthOfSpawningInSeconds", 1.5f,
				"movePrefabsToSpawnPoints", false, "prefab", Spawnable("Runner", "Runner"));
		});
		Host.StepSeconds(2.1f);
		GameObject[] grunts = All("Enemy"), markers = All("Marker");
		// By 2.1 s the lifetime cap of 2 is reached, and each grunt stands on one of the points
		// with a marker at the same spot.
		Assert.Equal(2, grunts.Length);
		for (int i = 0; i < 2; i++)
		{
			Assert.Contains(grunts[i].transform.position, points);
			Assert.Equal(grunts[i].transform.position, markers[i].transform.position);
		}
		Assert.Equal(2, All("Runner").Length);

		foreach (GameObject grunt in grunts) Object.Destroy(grunt);
		// No grunt comes back after the destroys, unlike the slot refill in PrefabSpawner; the
		// marker count still rises to 4, and Runner, past its 1.5 s window, stays at 2.
		Host.StepSeconds(2f);
		Assert.Empty(All("Enemy"));
		Assert.Equal(4, All("Marker").Length);
		Assert.Equal(2, All("Runner").Length);
	}

	// The blink swings between its colours every 0.1 s: five frames see both ends.
	static float LeastGreenOverFiveFrames(SpriteRenderer sprite)
	{
		float least = 1f;
		for (int i = 0; i < 5; i++)
		{
			Host.Step();
			least = Mathf.Min(least, sprite.color.g);
		}
		return least;
	}

	[Fact]
	public void ShrapnelSpawnerBlinksAWarningThenBurstsAndGoes()
	{
		Bullet pellet = Kit.BulletPrefab("Pellet");
		pellet.tag = "Pellet";
		GameObject burst = Kit.Prefab("Burst");
		Kit.With(burst.AddComponent<FireShrapnel>(), "muzzle", Kit.Child(burst, "Muzzle").transform, "minBulletsToShoot", 2,
			"maxBulletsToShoot", 2, "multiShotRadius", 90f, "bulletPrefab", pellet, "explodePrefab", Kit.Prefab("Boom"), "speakSFX", new AudioClip[0]);
		ShrapnelExplodeAfterSomeTime spawner = null;
		Host.BuildScene(() =>
		{
			GameObject go = new GameObject("Shrapnel");
			go.AddComponent<SpriteRenderer>();
			spawner = Kit.With(go.AddComponent<ShrapnelExplodeAfterSomeTime>(), "minDelayUntilSpawnerBecomesActive", 2f,
				"maxDelayUntilSpawnerBecomesActive", 2f, "warnBlink", 1f, "myPrefabs1", burst.transform, "myPrefabs2", Kit.Prefab("Shard", "Shard").transform);
		});
		SpriteRenderer sprite = spawner.GetComponent<SpriteRenderer>();
		// With a 2 s delay and a 1 s warning, green stays at 1 until about 1 s and then dips below
		// 0.5 within five frames.
		Host.StepSeconds(0.8f);
		Assert.Equal(1f, LeastGreenOverFiveFrames(sprite));
		Host.StepSeconds(0.2f);
		Assert.True(LeastGreenOverFiveFrames(sprite) < 0.5f);

		Host.StepSeconds(0.9f);
		// By about 2 s the spawner is destroyed, which Unity's bool conversion reports as false,
		// and the burst has left 2 pellets plus one Shard.
		Assert.False(spawner);
		Assert.Equal(2, All("Pellet").Length);
		Assert.Single(All("Shard"));
	}

	[Fact]
	public void AfterItsSecondsAnObjectLeavesItsPrefabMadeOrPooled()
	{
		GameObject smoke = Kit.Prefab("Smoke");
		Host.BuildScene(() =>
		{
			Kit.Pool(smoke);
			Spawner<InstantiateAfterXSeconds>(new Vector3(1f, 1f, 0f), "afterXSeconds", 0.5f, "afterDeathPrefab", Kit.Prefab("Corpse"));
			Spawner<InstantiateAfterXSeconds>(new Vector3(2f, 2f, 0f), "afterXSeconds", 0.5f, "afterDeathPrefab", smoke,
				"isAfterDeathPrefabPooled", true);
		});
		// At 0.4 s neither spawner has acted; by 0.6 s each has placed its prefab at its own x and
		// y with z set to -1, and the pooled smoke sits under the Pool object.
		Host.StepSeconds(0.4f);
		Assert.Null(GameObject.Find("Corpse(Clone)"));
		Assert.Null(GameObject.Find("Smoke(Clone)"));
		Host.StepSeconds(0.2f);
		Assert.Equal(new Vector3(1f, 1f, -1f), GameObject.Find("Corpse(Clone)").transform.position);
		Assert.Equal(new Vector3(2f, 2f, -1f), GameObject.Find("Smoke(Clone)").transform.position);
		Assert.Equal("Pool", GameObject.Find("Smoke(Clone)").transform.parent.name);
	}
}
