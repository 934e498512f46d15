/*
 * Hurts the current Player while this object stays in contact with something tagged Enemy, at most
 * once per damageInterval seconds. Each hit spawns a blood effect at the player's position, which
 * lasts one second.
 */
using UnityEngine;

public class EnemyHurtsPlayerOnTouch : MonoBehaviour
{

	[SerializeField] protected GameObject bloodPrefab;
	public int damageInterval = 2;

	private float secondsSinceLastDamage;
	
	void OnCollisionEnter (Collision collisionInfo)
	{

		
	}
	
	void OnCollisionStay(Collision collisionInfo)
	{
		if (secondsSinceLastDamage > damageInterval) 
		{
			if(collisionInfo.gameObject.CompareTag("Enemy"))
			{
				Debug.Log("Damage Enemy Touched Player!!!");
				Vector3 startPoint = Player.Current.transform.position;
			print ("Transform=" + startPoint);
			GameObject blood = (GameObject)Object.Instantiate(bloodPrefab, startPoint, Quaternion.identity);		
			Destroy(blood.gameObject, 1);
			
			// Each hit costs one HP, and resetting the timer starts the next cooldown.
			Player.Current.HP--;
			
			secondsSinceLastDamage = 0;
										
				
				
				
			}
		}
	}
	
	void OnCollisionExit(Collision collisionInfo)
	{
		
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		
			secondsSinceLastDamage += Time.deltaTime;		
	
	}
	
}
