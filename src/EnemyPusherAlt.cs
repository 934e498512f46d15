/*
 * Makes its box collider a trigger and, each physics step, pushes any rigidbody inside it along
 * this object's forward axis by pushForce.
 */
using UnityEngine;


[RequireComponent (typeof (BoxCollider))]
public class EnemyPusherAlt : MonoBehaviour 
{
	public float pushForce;
	private float counter;
	
	void Awake ()
	{
		collider.isTrigger = true;
	}
	
	void OnTriggerStay (Collider other)
	{
		if(other.rigidbody)
			other.rigidbody.AddForce(transform.forward * pushForce, ForceMode.Force);
	}
	
	void OnTriggerExit(Collider other)
	{
		if(other.CompareTag("Player"))
		{
			counter = 0f;
		}
	}
}
