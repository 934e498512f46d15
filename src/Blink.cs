/*
 * Sets the sprite color each frame by ping-ponging between colorStart and colorEnd. A coroutine
 * started in Awake swaps those colors on a timer, so the sprite stays opaque for startBlinking
 * seconds, blinks through transparency for blinkThisLong seconds, then is opaque again.
 */
using UnityEngine;
using System.Collections;

public class Blink : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;

    public Color colorStart = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public Color colorEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public float duration = 0.1f;
    public float startBlinking = 3.5f;
    public float blinkThisLong = 1.5f;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        StartCoroutine(blinkManager());
    }

    private void Update()
    {
        // Time.time is global game time, so the blink phase does not start at zero when this
        // object appears.
        float t = Mathf.PingPong(Time.time, duration) / duration;

        _spriteRenderer.color = Color.Lerp(colorStart, colorEnd, t);
    }

    IEnumerator blinkManager()
    {
        yield return new WaitForSeconds(startBlinking);

        colorStart = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        colorEnd = new Color(1.0f, 1.0f, 1.0f, 0.0f);

        yield return new WaitForSeconds(blinkThisLong);

        
        colorStart = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        colorEnd = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    }
}
