/*
 * Follows the Player-tagged object every frame. On start it spawns five shuriken prefabs 0.05
 * seconds apart, each turned a further 72 degrees about z. Hitting an object that has GenericEnemy
 * deals damageInflicted to it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Shurikens : MonoBehaviour {
	
	[SerializeField] protected LayerMask layerMask;
	[SerializeField] protected TrailRenderer tracer;

	[SerializeField] protected bool bulletSurvivesEnemyHit;
	[SerializeField] protected Transform centerPoint;
	[SerializeField] protected Transform shurikenPrefab;
	
	[SerializeField] protected float speed = 20;
	[SerializeField] protected int damageInflicted = 1;
	
	GameObject findPlayer;
	
	public float Speed
	{
		get { return speed; }
		set { speed = value;}
	}

	void Start()
	{
		findPlayer = GameObject.FindWithTag("Player");
		StartCoroutine(SpawnMultiples());
	}
	
	void OnCollisionEnter(Collision collisionInfo)
	{
		print("Detected collision between " + gameObject.name + " and " + collisionInfo.collider.name );

		GenericEnemy enemy = collisionInfo.gameObject.GetComponent<GenericEnemy>();
		if (enemy != null)
			enemy.TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
	}

    IEnumerator SpawnMultiples()
    {
	    int shurikens = 5;
	    
	    for (int i = 0; i < shurikens; i++)
	    {
		    // 360/5 is integer division and gives 72. Because centerPoint's rotation accumulates,
		    // the five spawns are spread around a full circle.
		    centerPoint.Rotate(new Vector3(0,0,(360/shurikens)));
		    Instantiate(shurikenPrefab, transform.position, centerPoint.rotation);
		    
		    yield return new WaitForSeconds(0.05f);
	    }
    }

	void Update()
	{
		// findPlayer is looked up only once, in Start.
		transform.position = findPlayer.transform.position;
	}
}
