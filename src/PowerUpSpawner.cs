/*
 * Every spawnFrequencyInSeconds, after an initial delay, CheckSpawnPowerUp picks a random prefab
 * from myPrefabs and spawns it here, unless something on the layer derived from that prefab
 * overlaps the spot, and it caps live spawns at maximumSpawnCount. Awake starts the timer,
 * OnEnable and OnDisable keep the static Register of enabled spawners whose timers ResetSpawners
 * restarts, and OnDestroy destroys surviving spawns.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowerUpSpawner : MonoBehaviour
{
	public static readonly HashSet<PowerUpSpawner> Register = new HashSet<PowerUpSpawner>();

	public float delayUntilSpawnerBecomesActiveInSeconds    = 5f;
	public float spawnFrequencyInSeconds                = 5f;
	public int maximumSpawnCount                        = 5;

	public Transform[] myPrefabs;
	public int flipCoin;

	public static void ResetSpawners()
	{
		foreach (var spawner in Register)
		{
			spawner.CancelInvoke("CheckSpawnPowerUp");
			spawner.InvokeRepeating("CheckSpawnPowerUp", spawner.delayUntilSpawnerBecomesActiveInSeconds,
				spawner.spawnFrequencyInSeconds);
		}
	}

	private readonly List<Transform> _activeInstances = new List<Transform>();


	void Awake()
	{
		InvokeRepeating("CheckSpawnPowerUp", delayUntilSpawnerBecomesActiveInSeconds, spawnFrequencyInSeconds);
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

	void CheckSpawnPowerUp()
	{
		// Unity objects destroyed elsewhere compare equal to null, so pruning them frees slots
		// under the cap.
		_activeInstances.RemoveAll((instance) => instance == null);

		if (_activeInstances.Count >= maximumSpawnCount)
		{
			return;
		}
	
		// Integer Random.Range excludes its upper bound, so the index stays within myPrefabs when
		// the array is not empty.
		flipCoin = Random.Range(0,myPrefabs.Length);	//flip a coin. if heads is 0 spawn x. if tails is 1 spawn y
		Debug.Log ("flipcoin = " + flipCoin);

		// The mask is a single bit for the prefab's layer minus one: for example, layer 9 gives 1
		// << 8, which is 256.
		if (Physics2D.OverlapCircle(new Vector2(transform.position.x, transform.position.y), 0.5f, 1 << (myPrefabs[flipCoin].gameObject.layer - 1)) == null)
		{
			// Random.Range(0, 0) returns 0, so every spawn from here has zero rotation.
			var instance = (Transform)Instantiate(
				myPrefabs[flipCoin],
				transform.position,
				Quaternion.Euler(0f, 0f, Random.Range(0, 0)));

			_activeInstances.Add(instance);
			Debug.Log ("new prefab = " + myPrefabs[flipCoin]);
		}
	}
}
