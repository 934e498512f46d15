/*
 * Makes a sprite blink by swinging its color between colorStart and colorEnd every frame.
 */
using UnityEngine;
using System.Collections;

public class FadeOut : MonoBehaviour {

	private SpriteRenderer _spriteRenderer;

	public Color colorStart = new Color( 1f , 1f , 1f , 1f );
	public Color colorEnd = new Color( 1f , 1f , 1f , 0f );
	public float duration = 0.1F;

	public float startFading = 3.5f;

	void Awake () {
		_spriteRenderer = GetComponent<SpriteRenderer>();

		StartCoroutine( blinkManager() );
	}
	
	void Update () {
		// PingPong climbs from 0 to duration and back, so t runs from 0 to 1 and back; with
		// duration 0.1, one full blink takes 0.2 seconds.
		float t = Mathf.PingPong(Time.time, duration) / duration;
		_spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
	}

	IEnumerator blinkManager(){
		// After startFading seconds, both colors are set to opaque white and transparent white.
		yield return new WaitForSeconds(startFading);

		colorStart = new Color( 1f , 1f , 1f , 1f );
		colorEnd = new Color( 1f , 1f , 1f , 0f );
	}
}
