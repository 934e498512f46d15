/*
 * Bobs the object up and down along y with a random speed and amplitude, and adds the bob on top
 * of whatever else moves the object.
 */
using UnityEngine;

public class RotateRandomOrbitY : MonoBehaviour {

    private Vector3 offsetPosition;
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
        speed = Random.Range(minSpeed, maxSpeed);
        radius = Random.Range(minRadius, maxRadius);
        
    }
    
    // Update is called once per frame
    protected void Update()
    {
        // Removing last frame's offset recovers the position set by other movement, so the new
        // offset is applied on top of it instead of pinning the object in place.
        var otherObjectsDelta = transform.position - offsetPosition;
        offsetPosition = new Vector3(0, Mathf.Sin(time) * radius, 0);
        transform.position = otherObjectsDelta + offsetPosition;
        time = time + speed * Time.deltaTime;
        
    }
}
