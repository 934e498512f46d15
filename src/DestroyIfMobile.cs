/*
 * Has only an empty Start, so it does nothing at run time.
 */
using UnityEngine;

public class DestroyIfMobile : MonoBehaviour {
	void Start () {
	}
}
