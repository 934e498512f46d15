/*
 * Moves the object on a circle in the XZ plane around its starting position, advancing the angle
 * by speed radians per second. At time 0 it sits at the center plus (0, 0, radius).
 */
using UnityEngine;

public class RotateOrbitXZ : MonoBehaviour {

    private Vector3 centerPosition;
    private float time;
    public float speed = 2f;
    public float radius = 2f;
    
    // Use this for initialization
    protected void Start()
    {
        centerPosition = transform.position;
    }
    
    // Update is called once per frame
    protected void Update()
    {
		
        transform.position = new Vector3(Mathf.Sin(time) * radius, 0,Mathf.Cos(time) * radius) + centerPosition;
        time = time + speed * Time.deltaTime;

    }
}
