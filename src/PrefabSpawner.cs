/*
 * Spawns one fixed prefab on a repeating timer: after the initial delay, and then every
 * spawnFrequencyInSeconds, it places a copy here if the spot is clear and fewer than
 * maximumSpawnCount copies are alive. The static Register of enabled spawners lets ResetSpawners
 * restart all timers, and OnDestroy removes leftover spawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabSpawner : MonoBehaviour
{
	public static readonly HashSet<PrefabSpawner> Register = new HashSet<PrefabSpawner>();

	public float delayUntilSpawnerBecomesActiveInSeconds    = 5f;
	public float spawnFrequencyInSeconds                = 5f;
	public int maximumSpawnCount                        = 5;

	public Transform prefab;

	public static void ResetSpawners()
	{
		foreach (var spawner in Register)
		{
			// Cancelling first stops a second repeating timer from stacking on the one started in
			// Awake.
			spawner.CancelInvoke("CheckSpawnPrefabs");
			spawner.InvokeRepeating("CheckSpawnPrefabs", spawner.delayUntilSpawnerBecomesActiveInSeconds,
				spawner.spawnFrequencyInSeconds);
		}
	}

	private readonly List<Transform> _activeInstances = new List<Transform>();


	void Awake()
	{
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
			if (instance != null)
			{
				Destroy(instance.gameObject);
			}
		}

		_activeInstances.Clear();
	}

	void CheckSpawnPrefabs()
	{
		_activeInstances.RemoveAll((instance) => instance == null);

		if (_activeInstances.Count >= maximumSpawnCount)
		{
			return;
		}

		// Only the spawner's x and y are tested, within a 0.5 radius, against the bit for the
		// prefab's layer minus one.
		if (Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y), 0.5f, 1 << (prefab.gameObject.layer - 1)) == null)
		{
			// Integer Random.Range gives a whole-degree z rotation from 0 to 359.
			var instance = (Transform)Instantiate(
				prefab,
				transform.position,
				Quaternion.Euler(0f, 0f, Random.Range(0, 360)));

			_activeInstances.Add(instance);
		}
	}
}
