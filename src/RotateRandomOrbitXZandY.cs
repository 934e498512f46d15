/*
 * Moves the object around its starting position on an XZ ellipse, with x scaled by stretch, while
 * y oscillates YTimeBoost times faster with amplitude Yradius. Speed and radii are drawn at random
 * in Start.
 */
using UnityEngine;

public class RotateRandomOrbitXZandY : MonoBehaviour {

	private Vector3 centerPosition;
	private float time;
	public float speed = 2f;
	public float radius = 2f;
	public float stretch = 1f;

	public float minSpeed = 2f;
	public float maxSpeed = 3f;

	public float minRadius = 3;
	public float maxRadius = 4;

	public float Yspeed = 2f;
	public float Yradius = 2f;
	public float Ystretch = 1f;

	public float YminSpeed = 2f;
	public float YmaxSpeed = 3f;

	public float YminRadius = 3;
	public float YmaxRadius = 4;
	public float YTimeBoost = 10f;

	// Use this for initialization
	protected void Start()
	{
		centerPosition = transform.position;

		speed = Random.Range (minSpeed, maxSpeed);
		radius = Random.Range (minRadius, maxRadius);

		Yspeed = Random.Range (YminSpeed, YmaxSpeed);
		Yradius = Random.Range (YminRadius, YmaxRadius);

	}

	// Update is called once per frame
	protected void Update()
	{

		// Example: a stretch of 2 and a radius of 3 give an ellipse that reaches 6 on x and 3 on
		// z.
		transform.position = new Vector3(Mathf.Sin(time) * radius * stretch, Mathf.Sin(time*YTimeBoost)*Yradius, Mathf.Cos(time) * radius) + centerPosition;
		time = time + speed * Time.deltaTime;

	}
}
