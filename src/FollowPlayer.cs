/*
 * Snaps onto the position of the object tagged Player every frame; that object is looked up once
 * at start.
 */
using UnityEngine;

public class FollowPlayer : MonoBehaviour
{
   
	private GameObject findPlayer;
   
	
	void Start ()
	{
		findPlayer = GameObject.FindWithTag ("Player");
	}

	void Update ()
	{
		if (findPlayer != null)
			transform.position = findPlayer.transform.position;

	}
	
}
