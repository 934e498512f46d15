// Replacement for PathologicalGames' PoolManager: named pools that reuse despawned instances
// instead of making new ones.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		/// <summary>Each SpawnPool registers itself here under its poolName when it wakes.</summary>
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";

		/// <summary>The prefabs set on the pool in the scene.</summary>
		public List<Transform> prefabList = new List<Transform>();

		/// <summary>The pool's prefabs by name.</summary>
		public readonly Dictionary<string, Transform> prefabs = new Dictionary<string, Transform>();

		readonly Dictionary<Transform, Transform> prefabOfInstance = new Dictionary<Transform, Transform>();
		readonly Dictionary<Transform, List<Transform>> despawned = new Dictionary<Transform, List<Transform>>();

		void Awake()
		{
			foreach (Transform prefab in prefabList) prefabs[prefab.name] = prefab;
			PoolManager.Pools[poolName] = this;
		}

		void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) PoolManager.Pools.Remove(poolName);
		}

		/// <summary>
		/// Reuses a despawned instance of the prefab, or makes a new one; places and activates it.
		/// </summary>
		public Transform Spawn(Transform prefab, Vector3 position, Quaternion rotation)
		{
			if (!prefabs.ContainsKey(prefab.name)) prefabs[prefab.name] = prefab;
			List<Transform> free;
			if (!despawned.TryGetValue(prefab, out free)) despawned[prefab] = free = new List<Transform>();
			free.RemoveAll(instance => instance == null);
			if (free.Count == 0)
			{
				Transform instance = (Transform)Instantiate(prefab, position, rotation);
				instance.parent = transform;
				prefabOfInstance[instance] = prefab;
				return instance;
			}
			Transform reused = free[0];
			free.RemoveAt(0);
			reused.position = position;
			reused.rotation = rotation;
			reused.gameObject.SetActive(true);
			return reused;
		}

		public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			return Spawn(prefab.transform, position, rotation);
		}

		/// <summary>Deactivates the instance and keeps it for the next Spawn of its prefab.</summary>
		public void Despawn(Transform instance)
		{
			Transform prefab;
			if (!prefabOfInstance.TryGetValue(instance, out prefab))
			{
				Debug.LogError(poolName + " has no instance " + instance.name + " to despawn.");
				return;
			}
			if (!instance.gameObject.activeSelf) return;
			instance.gameObject.SetActive(false);
			despawned[prefab].Add(instance);
		}

		public void Despawn(Transform instance, float seconds)
		{
			StartCoroutine(DespawnLater(instance, seconds));
		}

		IEnumerator DespawnLater(Transform instance, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			if (instance != null) Despawn(instance);
		}
	}
}
