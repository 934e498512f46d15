/*
 * Destroys itself after DestroyInSeconds, and at start spawns deathPrefab one unit along negative
 * z, removing that effect after one second.
 */
using UnityEngine;

public class ExplodeAfterSomeTimeOut : MonoBehaviour
{
	public float DestroyInSeconds;
	[SerializeField] protected GameObject deathPrefab;
	
	// Use this for initialization
	void Start ()
	{
		Destroy(gameObject, DestroyInSeconds);
		
		GameObject death = (GameObject)Object.Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
		Destroy(death.gameObject, 1);
	}
}
