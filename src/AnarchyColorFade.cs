/*
 * Fades the sprite's color back and forth between colorStart and colorEnd, one sweep every
 * duration seconds.
 */
using UnityEngine;

public class AnarchyColorFade : MonoBehaviour {
	private SpriteRenderer _spriteRenderer;
	
	public Color colorStart  = Color.red;
	public Color colorEnd = Color.red;
	public float duration  = 1.0f;
	
	private void Start () {
		_spriteRenderer = GetComponent<SpriteRenderer>();
	}
	
	private void Update () {
		// PingPong runs Time.time up to duration and back down, so with duration 1 at 1.3 seconds
		// t is 0.7.
		float t = Mathf.PingPong(Time.time, duration) / duration; 
		_spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
	}
}
