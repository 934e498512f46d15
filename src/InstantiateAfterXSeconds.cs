/*
 * Waits afterXSeconds after Start, then creates afterDeathPrefab at this object's position moved
 * one unit along -Z. It spawns from the "Projectiles" pool when isAfterDeathPrefabPooled is set
 * and uses plain Instantiate otherwise. Nothing is created if no prefab is assigned.
 */
using UnityEngine;
using System.Collections;

public class InstantiateAfterXSeconds : MonoBehaviour {

	[SerializeField]
	protected bool isAfterDeathPrefabPooled = false;
	[SerializeField]
	protected GameObject afterDeathPrefab;
	[SerializeField]
	public float afterXSeconds;

	// Use this for initialization
	void Start () {
		StartCoroutine(InstantiateAfterDelay());
	}

	IEnumerator InstantiateAfterDelay() {
		yield return new WaitForSeconds(afterXSeconds);
		
		if (afterDeathPrefab != null) {
			if (isAfterDeathPrefabPooled) {
				// spawn with pool
				PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(afterDeathPrefab,transform.position-Vector3.forward,Quaternion.identity);
			} else {
				// do our normal instantiate
				Instantiate(afterDeathPrefab,transform.position-Vector3.forward,Quaternion.identity);
			}
			
		}
	}
}
