/*
 * Draws a whole-number frames-per-second readout in the top-left corner, using a smoothed frame
 * time.
 */
using UnityEngine;


public class FPSDisplay : MonoBehaviour
{
	private float deltaTime = 0.0f;
	
	void Update()
	{
		// Each frame moves the average 10% of the way toward the latest frame time, so a single
		// spike fades over roughly ten frames.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
	}

	void OnGUI()
	{
		int w = Screen.width, h = Screen.height;
		
		GUIStyle style = new GUIStyle();
		
		Rect rect = new Rect(18, 8, w, h * 2 / 100);
		style.alignment = TextAnchor.UpperLeft;
		style.fontSize = 64;
		style.normal.textColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
		float msec = deltaTime * 1000.0f;
		float fps = 1.0f / deltaTime;
		string text = string.Format("{1:0.} FPS", msec, fps);

		GUI.Label(rect, text, style);
	}
}
