/*
 * On Awake, sets the local position to zero on x and y and to a random z between minZ and maxZ.
 */
using UnityEngine;

public class RandomizeMyZLocation : MonoBehaviour {


	public float minZ = 1;
	public float maxZ = 100;

	void Awake()
	{	
		transform.localPosition = new Vector3 (0, 0, Random.Range (minZ, maxZ));
	}
}
