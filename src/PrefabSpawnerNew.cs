/*
 * Spawns one prefab on a repeating timer whose start delay, interval and active window are drawn
 * at random from min/max pairs in Awake. On each tick the spawner may first ask a sibling
 * MoveMeToSpawnPoints for a spawn identifier, and it then rerolls its random values. It skips the
 * spawn when the live cap, the optional lifetime cap or the optional time window is reached, or
 * when the spot is occupied. Update adds up the elapsed time for the window.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabSpawnerNew : MonoBehaviour
{
	public static readonly HashSet<PrefabSpawnerNew> Register = new HashSet<PrefabSpawnerNew>();

	public float delayUntilSpawnerBecomesActiveInSeconds    = 5f;
	public float minDelayUntilSpawnerBecomesActiveInSeconds    = 5f;
	public float maxDelayUntilSpawnerBecomesActiveInSeconds    = 5f;

	public bool stopSpawningAtLifetimeMax;
	public int lifetimeMaxSpawned;
	/// <summary>
	/// Counts every spawn ever made, unlike the live list, so destroyed spawns still count toward
	/// lifetimeMaxSpawned.
	/// </summary>
	private int lifetimeSpawnCount;

	public bool stopSpawningAfterTime;
	private float lengthOfSpawningInSeconds;
	public float minLengthOfSpawningInSeconds;
	public float maxLengthOfSpawningInSeconds;
	private float secondsSinceSpawningBegan;

	public bool ifDestroyedThenDestroyPrefabs;

	public float spawnFrequencyInSeconds                = 5f;
	public float minSpawnFrequencyInSeconds                = 5f;
	public float maxSpawnFrequencyInSeconds                = 5f;
	public int maximumSpawnCount                        = 5;

	public bool movePrefabsToSpawnPoints = true;

	public Transform prefab;

	public static void ResetSpawners()
	{
		foreach (var spawner in Register)
		{
			spawner.CancelInvoke("CheckSpawnPrefabs");
			spawner.InvokeRepeating("CheckSpawnPrefabs", spawner.delayUntilSpawnerBecomesActiveInSeconds,
				spawner.spawnFrequencyInSeconds);
		}
	}

	private readonly List<Transform> _activeInstances = new List<Transform>();


	void Awake()
	{
		// Float Random.Range includes both bounds, so when min and max are equal, as in the
		// defaults, the delay is a fixed 5 seconds.
		delayUntilSpawnerBecomesActiveInSeconds = Random.Range (minDelayUntilSpawnerBecomesActiveInSeconds, maxDelayUntilSpawnerBecomesActiveInSeconds);
		spawnFrequencyInSeconds = Random.Range (minSpawnFrequencyInSeconds, maxSpawnFrequencyInSeconds);
		lengthOfSpawningInSeconds = Random.Range (minLengthOfSpawningInSeconds, maxLengthOfSpawningInSeconds);

		InvokeRepeating("CheckSpawnPrefabs", delayUntilSpawnerBecomesActiveInSeconds, spawnFrequencyInSeconds);
	}

	private void OnEnable()
	{
		Register.Add(this);
	}

	private void OnDisable()
	{
		Register.Remove(this);
	}

	void OnDestroy()
	{
		foreach (var instance in _activeInstances)
		{
			// Spawns that are still alive outlive this spawner unless
			// ifDestroyedThenDestroyPrefabs is set.
			if (instance != null && ifDestroyedThenDestroyPrefabs)
			{
				Destroy(instance.gameObject);
			}
		}

		_activeInstances.Clear();
	}

	void Update()
	{
		if (stopSpawningAfterTime)
		{
			// Time is counted from the first frame, so the window check in CheckSpawnPrefabs adds
			// the start delay to the window length.
			secondsSinceSpawningBegan = secondsSinceSpawningBegan + Time.deltaTime;
		}
	}

	void CheckSpawnPrefabs()
	{

		if (movePrefabsToSpawnPoints) {
			//call to instantiate spawn identifier then apply any new prefab to it
			MoveMeToSpawnPoints moveMeToSpawnPoints = GetComponent<MoveMeToSpawnPoints>();
			// A MoveMeToSpawnPoints must sit on the same object whenever movePrefabsToSpawnPoints
			// is true.
			moveMeToSpawnPoints.InstantiateSpawnIdentifier ();
		}

		// The interval given to InvokeRepeating stays fixed, so this new value takes effect only
		// through ResetSpawners.
		spawnFrequencyInSeconds = Random.Range (minSpawnFrequencyInSeconds, maxSpawnFrequencyInSeconds);
		lengthOfSpawningInSeconds = Random.Range (minLengthOfSpawningInSeconds, maxLengthOfSpawningInSeconds);

		_activeInstances.RemoveAll((instance) => instance == null);

		if (_activeInstances.Count >= maximumSpawnCount)
		{
			return;
		}

		if (stopSpawningAtLifetimeMax && lifetimeSpawnCount >= lifetimeMaxSpawned)
		{
			return;
		}

		// Example: with a delay of 5 and a drawn length of 10, spawning stops once more than 15
		// seconds have passed, and because the length is redrawn on each tick, this cutoff can
		// move. Without stopSpawningAfterTime the counter stays 0, so this never returns.
		if (secondsSinceSpawningBegan > (lengthOfSpawningInSeconds + delayUntilSpawnerBecomesActiveInSeconds))
		{
			return;
		}

		if (Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y), 0.5f, 1 << (prefab.gameObject.layer - 1)) == null)
		{
			var instance = (Transform)Instantiate(
				prefab,
				transform.position,
				Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

			spawnFrequencyInSeconds = Random.Range (minSpawnFrequencyInSeconds, maxSpawnFrequencyInSeconds);

			_activeInstances.Add(instance);
			lifetimeSpawnCount++;
		}
	}
}
