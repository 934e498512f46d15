using UnityEngine;

public class ScaleByZPosition : MonoBehaviour {

	public float myNumber = 1.1f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		// Scale is proportional to local Z; at Z of 0 the object shrinks to nothing, and negative
		// Z mirrors it.
		transform.localScale = new Vector3((transform.localPosition.z * myNumber), (transform.localPosition.z * myNumber), (transform.localPosition.z * myNumber));
	
	}
}
