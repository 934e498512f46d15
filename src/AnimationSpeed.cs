/*
 * Plays the named legacy animation at a random speed, picked once in Awake between minMySpeed and
 * maxMySpeed.
 */
using UnityEngine;

public class AnimationSpeed : MonoBehaviour
{		
    public string myAnimationName;
    public float mySpeed = 1f;
    public float minMySpeed = 1f;
	public float maxMySpeed = 1f;
	
    void Awake(){
		mySpeed = Random.Range(minMySpeed, maxMySpeed);
        animation[myAnimationName].speed = mySpeed;
    }
}
