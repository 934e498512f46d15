/*
 * Keeps this object's world rotation at identity every frame, after Update.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
	void LateUpdate () {
		transform.rotation = Quaternion.identity;
	}
}
