/*
 * Moves the object around its starting position along a path traced by two sines. The x offset has
 * amplitude radius times stretch, the y offset has amplitude Yradius and runs YTimeBoost times
 * faster than x, and z is offset by fixedZ. Speed and radii come from random draws in Start.
 */
using UnityEngine;

public class RotateRandomOrbitXYfixedZ : MonoBehaviour {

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

	public float fixedZ = .1f;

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

		// With YTimeBoost set to 10, y completes ten up-and-down cycles during one full x cycle,
		// while z stays at the starting z plus fixedZ on every frame.
		transform.position = new Vector3(Mathf.Sin(time) * radius * stretch, Mathf.Sin(time*YTimeBoost)*Yradius, fixedZ) + centerPosition;
		time = time + speed * Time.deltaTime;

	}
}
