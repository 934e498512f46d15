using UnityEngine;

public class GetJoystickNames : MonoBehaviour {

	// Use this for initialization
	void Start () {

		// Logs each connected joystick name once when the scene starts, for checking controller
		// detection.
		foreach (string name in Input.GetJoystickNames()) {
			Debug.Log(name);
		}

		Debug.Log("hi!");


	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
