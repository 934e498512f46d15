/*
 * Loads the scene named by sceneName as soon as the left mouse button is pressed, checked every
 * frame.
 */
using UnityEngine;

public class AnarchyButtonPress : MonoBehaviour {
	public string sceneName;
	
	private void Start () {
	}
	
	private void Update () {
		if (Input.GetMouseButtonDown(0) ) {
			Debug.Log("Pressed left click.");
			
			Application.LoadLevel(sceneName);
		}
	}
}
