/*
 * Opens a door when an object tagged Player or Sidekick keeps touching it, and can require a key
 * held in KeyInventory. Start turns the chosen key into a number, and Update advances a timer.
 * OnCollisionStay checks the key on every contact frame, but acts only after damageInterval
 * seconds have passed. OpenDoor then spawns an effect. With animation enabled it drops the
 * collider and starts the opening coroutine; otherwise it destroys the door.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

public class DoorTouchToOpen : MonoBehaviour
{
	[SerializeField] protected float turnRate = 90;
	[SerializeField] protected float moveSpeed = 5;
	[SerializeField] protected float wallStopDistance = 1;
	[SerializeField] protected LayerMask wallLayerMask = 1;
	[SerializeField] protected GameObject bloodPrefab;
	[SerializeField] protected GameObject deathPrefab;
	[SerializeField] protected int startingHP = 2;
	[SerializeField] protected bool playAnimationOnOpen;
	public int damageInterval = 2;

	
	// is the door locked?
	[SerializeField]	private bool doorRequiresKey = false;
	private bool playerHasTheRightKey = false;
	public enum Keys {BlueKey,GreenKey,RedKey,YellowKey,Key05,Key06,Key07,Key08,Key09,Key10,Key11,Key12,Key13,Key14,Key15,Key16};
	public Keys keyTypeRequiredToOpen;
	/// <summary>
	/// Holds 1 to 16, one more than the key's position in Keys, so BlueKey is 1; it stays 0 if the
	/// switch matches nothing.
	/// </summary>
	private int keyTypeRequiredIs;

	/// <summary>
	/// Counts from zero at start, so a door cannot open until damageInterval seconds after it
	/// appears, nor again within that time.
	/// </summary>
	private float secondsSinceLastDamage;
	
	
	protected Animator animator;
	
	
	
	
	// Use this for initialization
	void Start ()
	{
		animator = GetComponent<Animator>();
		
	switch(keyTypeRequiredToOpen)
		{
		case Keys.BlueKey: keyTypeRequiredIs=1; break;
		case Keys.GreenKey: keyTypeRequiredIs=2; break;
		case Keys.RedKey: keyTypeRequiredIs=3; break;
		case Keys.YellowKey: keyTypeRequiredIs=4; break;
		case Keys.Key05: keyTypeRequiredIs=5; break;
		case Keys.Key06: keyTypeRequiredIs=6; break;
		case Keys.Key07: keyTypeRequiredIs=7; break;
		case Keys.Key08: keyTypeRequiredIs=8; break;
		case Keys.Key09: keyTypeRequiredIs=9; break;
		case Keys.Key10: keyTypeRequiredIs=10; break;
		case Keys.Key11: keyTypeRequiredIs=11; break;
		case Keys.Key12: keyTypeRequiredIs=12; break;
		case Keys.Key13: keyTypeRequiredIs=13; break;
		case Keys.Key14: keyTypeRequiredIs=14; break;
		case Keys.Key15: keyTypeRequiredIs=15; break;			
		case Keys.Key16: keyTypeRequiredIs=16; break;		
			
		default: break;
		}
		
	}
	
	// Update is called once per frame
	void Update ()
	{

		secondsSinceLastDamage += Time.deltaTime;		
		
	}
	
	
	
	
	IEnumerator DoorIsOpening()
	{
		// IsOpening is set first and Open half a second later, so the animator plays the opening
		// before it holds the open state.
		animator.SetBool("IsOpening", true);
		yield return new WaitForSeconds(0.5f);
		animator.SetBool("Open", true);

	}
	
	
	/// <summary>
	/// Each key number is checked against inventory slot number minus one. The flag is only ever
	/// set to true, never cleared.
	/// </summary>
	void DoesPlayerHaveTheRightKey()
	{
		// Each key number maps to inventory slot number minus one; for example, RedKey is 3 and
		// reads slot 2.
		if((keyTypeRequiredIs == 4)&&(KeyInventory.myListOfKeyValues[3]))
		{
			playerHasTheRightKey = true;
		}
		else if((keyTypeRequiredIs == 3)&&(KeyInventory.myListOfKeyValues[2]))
		{
			playerHasTheRightKey = true;
		}
		else if((keyTypeRequiredIs == 2)&&(KeyInventory.myListOfKeyValues[1]))
		{
			playerHasTheRightKey = true;
		}
		else if((keyTypeRequiredIs == 1)&&(KeyInventory.myListOfKeyValues[0]))
		{
			playerHasTheRightKey = true;
		}
		else if((keyTypeRequiredIs > 4)&&(KeyInventory.myListOfKeyValues[keyTypeRequiredIs - 1]))
		{
			playerHasTheRightKey = true;
		}
	}
	
	
	private void OpenDoor ()
	{
		// The effect spawns one unit along negative z from the door and is removed after one
		// second.
		GameObject death = (GameObject)Object.Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);		
		Destroy(death.gameObject, 1);
		if(playAnimationOnOpen)
		{
			// Only the collider goes, so the door stays visible for its animation but stops
			// producing collisions, and this check stops firing.
			Destroy (collider);
			if(animator != null)
			{
				StartCoroutine(DoorIsOpening());
			}

		}
		else
		{
			Destroy (this.gameObject);
		}


		secondsSinceLastDamage = 0;
	}
	
	void OnCollisionEnter (Collision collisionInfo)
	{

		
	}
	
	void OnCollisionStay(Collision collisionInfo)
	{
		// This runs on every contact frame with any object, before the timer and tag checks.
		DoesPlayerHaveTheRightKey();
		if (secondsSinceLastDamage > damageInterval) 
		{
			if(collisionInfo.gameObject.CompareTag("Player")||collisionInfo.gameObject.CompareTag("Sidekick"))
			{
				// A locked door opens only once the key flag is set; an unlocked door opens for
				// either tag.
				if(doorRequiresKey&&playerHasTheRightKey==true)
				{
					OpenDoor();

					
				}
				else if(doorRequiresKey==false)
				{
					OpenDoor();
				}
				else
				{
					Debug.Log("The door is locked!");
				}

			}
		}
	}
	
	void OnCollisionExit(Collision collisionInfo)
	{
		
	}
	

	
}
