/*
 * Fires a single spread of bullets when the object starts. It first spawns an explosion effect,
 * either from the Projectiles pool or by plain instantiation, and then picks a bullet count. Next
 * it turns the muzzle step by step, spawning one bullet at each angle and playing an optional
 * random voice clip.
 */
using UnityEngine;
using PathologicalGames;

//added for Shotgun Guy
public class FireShrapnel : MonoBehaviour
{
	
	[SerializeField] protected AudioClip shootSfx;
	[SerializeField] protected Transform muzzle;
	
	[SerializeField] protected int bulletsToShoot =8;
	[SerializeField] protected int minBulletsToShoot =8;
	[SerializeField] protected int maxBulletsToShoot =8;
	[SerializeField] protected AudioClip[] speakSFX;
	[SerializeField] protected float multiShotRadius;
	[SerializeField] protected Bullet bulletPrefab;
	[SerializeField] protected bool isExplodePrefabPooled;
	[SerializeField] protected GameObject explodePrefab;
	[SerializeField] protected bool killGameObject = true;

	protected int BulletsToShoot
	{
		get
		{
			return bulletsToShoot;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		
			// add an explosion when firing
		if(isExplodePrefabPooled)
		{
				PoolManager.Pools["Projectiles"].Spawn(explodePrefab, transform.position,muzzle.rotation);

		}
		else
		{
				 Instantiate(explodePrefab, transform.position,muzzle.rotation);
		}
		
			// enemies fire a  bullet
		bulletsToShoot = Random.Range(minBulletsToShoot, maxBulletsToShoot + 1);
		
		// A count of one or less fires no bullets at all.
		if(bulletsToShoot>1)
		{
			for(int i = 0; i < bulletsToShoot; i++) 
			{
					// Turns accumulate, each adding multiShotRadius divided by the count; for
					// example, 80 degrees over 8 bullets places them 10 degrees apart.
					muzzle.Rotate(new Vector3(0,0,multiShotRadius/bulletsToShoot));
					Instantiate(bulletPrefab, transform.position, muzzle.rotation);
				
					if(speakSFX.Length > 0)
					{
						AudioSource.PlayClipAtPoint(speakSFX[Random.Range(0, speakSFX.Length)], transform.position);
					}
					
					if(killGameObject)
					{
						Destroy (gameObject);
					}
			}
		}
	}

}
