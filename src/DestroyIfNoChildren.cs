/*
 * Checks every frame and destroys its object once it has no child transforms left.
 */
using UnityEngine;

public class DestroyIfNoChildren : MonoBehaviour{
	
	void Update()
	{
		int numberOfChildren = transform.childCount;
		if(numberOfChildren < 1)
		{
			Destroy(gameObject);
		}
	}
}
