/*
 * Runs the title screen as a coroutine. After 0.5 s it waits for a left click, hides the title
 * card, and shows each message in turn, waiting 0.25 s and then for a click after each. Finally it
 * loads scene index 1.
 */
using UnityEngine;
using System.Collections;

public class Title : MonoBehaviour {
	[SerializeField] protected SpriteRenderer titleCardSprite;
	[SerializeField] protected string[] messages;
	[SerializeField] protected TextMesh textMesh;
	
	IEnumerator Start () {
		textMesh.text = string.Empty;
		
		yield return new WaitForSeconds(0.5f);
		
		while (!Input.anyKey || !Input.GetMouseButtonDown(0)) yield return 0;
		
		titleCardSprite.enabled = false;
		
		for (int i = 0; i < messages.Length; i++) {
			textMesh.text = messages[i];
		
			yield return new WaitForSeconds(0.25f);
			
			while (!Input.anyKey || !Input.GetMouseButtonDown(0)) yield return 0;
		}
		
		yield return new WaitForSeconds(0.5f);

		Application.LoadLevel(1);
	}
}
