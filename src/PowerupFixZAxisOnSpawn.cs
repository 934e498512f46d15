/*
 * Starting at once and then every second, forces this object's z position to zAxisPosition and
 * leaves x and y unchanged.
 */
using UnityEngine;

public class PowerupFixZAxisOnSpawn : MonoBehaviour {

	public float zAxisPosition = .75f;

	// Use this for initialization
	void Start () 
	{
		InvokeRepeating ("fixZTransform", 0f, 1f);
	}

	void fixZTransform () {
		transform.position = new Vector3(transform.position.x, transform.position.y, zAxisPosition);
	}
}
