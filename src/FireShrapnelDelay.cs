using UnityEngine;
using System.Collections;
using PathologicalGames;

//added for Shotgun Guy
public class FireShrapnelDelay : MonoBehaviour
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

	/// <summary>
	/// Seconds waited after each bullet before the next.
	/// </summary>
	[SerializeField] protected float delayBetweenShots = .001f; // how many seconds between shots are fired
	
	protected int BulletsToShoot
	{
		get
		{
			return bulletsToShoot;
		}
	}
	
	// Use this for initialization
	IEnumerator Start ()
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
		
		// A single bullet or none fires nothing at all.
		if(bulletsToShoot>1)
		{
			for(int i = 0; i < bulletsToShoot; i++) 
			{
					// Each bullet turns the muzzle by an equal step, e.g. a radius of 90 across 8
					// bullets gives 11.25 degrees apart.
					muzzle.Rotate(new Vector3(0,0,multiShotRadius/bulletsToShoot));
					Instantiate(bulletPrefab, transform.position, muzzle.rotation);
			          yield return new WaitForSeconds(delayBetweenShots);
				
					if(speakSFX.Length > 0)
					{
						AudioSource.PlayClipAtPoint(speakSFX[Random.Range(0, speakSFX.Length)], transform.position);
					}
			}
			
			// Destroyed only after the last bullet, since destroying the object ends this coroutine.
			if(killGameObject)
			{
				Destroy (gameObject);
			}
		}
		
	
	}
}
