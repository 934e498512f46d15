/*
 * Makes the mouse cursor visible when the object starts.
 */
using UnityEngine;

public class ShowMouseCursor : MonoBehaviour {
	
	void Start () {

		Screen.showCursor = true;
	
	}
}
