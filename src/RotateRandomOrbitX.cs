/*
 * Swings the object back and forth along x around its starting position, with the speed and
 * amplitude drawn once in Start from their min/max ranges.
 */
using UnityEngine;

public class RotateRandomOrbitX : MonoBehaviour {

    private Vector3 centerPosition;
    private float time;
    public float speed = 2f;
    public float radius = 2f;

    public float minSpeed = 2f;
    public float maxSpeed = 3f;

    public float minRadius = 3;
    public float maxRadius = 4;
    
    // Use this for initialization
    protected void Start()
    {
        centerPosition = transform.position;

        speed = Random.Range (minSpeed, maxSpeed);
        radius = Random.Range (minRadius, maxRadius);

    }
    
    // Update is called once per frame
    protected void Update()
    {
		
        // Starting at the center, x reaches its peak of radius when time reaches pi/2, a quarter
        // of a full 2*pi cycle.
        transform.position = new Vector3(Mathf.Sin(time) * radius, 0, 0) + centerPosition;
        time = time + speed * Time.deltaTime;

    }
}
