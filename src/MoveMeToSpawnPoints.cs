using UnityEngine;

/// <summary>
/// Moves its spawner to one of the spawn points, chosen at random, and marks the spot with the
/// spawn identifier, so the spawner's next prefab appears there.
/// </summary>
public class MoveMeToSpawnPoints : MonoBehaviour
{
	[SerializeField] protected Transform[] spawnPoints;
	[SerializeField] protected GameObject spawnIdentifierPrefab;

	public void InstantiateSpawnIdentifier()
	{
		transform.position = spawnPoints[Random.Range(0, spawnPoints.Length)].position;
		Instantiate(spawnIdentifierPrefab, transform.position, Quaternion.identity);
	}
}
