/*
 * Destroys its object at start unless a random roll hits the top value.
 */
using UnityEngine;

public class DestroyOnChance : MonoBehaviour{
	public int DestroyChance = 3;
        void Start()
        {
        	// The integer Range excludes its upper bound, so rolls run from 1 to DestroyChance.
        	// With 3, rolls of 1 and 2 destroy the object, so it survives one time in three. With
        	// 1 it always survives.
        	int tmpRand = Random.Range(1, DestroyChance +1);
        
        	if ( tmpRand < DestroyChance)
        	{
        		Destroy(gameObject);
        	}
        }
}
