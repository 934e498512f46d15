/*
 * Enemy behaviour with the same damage, death, sight and turning code as the other enemies here,
 * but with fixed tuning. Start sets HP and loops forever. While the player is visible it moves
 * along a jittered facing direction for 0.125 to 1 s, stops, turns toward the player for 0.25 s,
 * always fires a bullet, and waits 0.5 s. Otherwise it stands still. Writing 0 to HP calls Die,
 * and isDead keeps that to one run.
 */
using UnityEngine;
using System.Collections;

public class Rock : MonoBehaviour, Damageable {
	[SerializeField] protected Bullet bulletPrefab;
	[SerializeField] protected GameObject bloodPrefab;
	[SerializeField] protected GameObject deathPrefab;
	[SerializeField] protected float turnRate = 90.0f;
	[SerializeField] protected float moveSpeed = 5.0f;
	[SerializeField] protected float wallStopDistance = 1.0f;
	[SerializeField] protected LayerMask wallLayerMask = 1;
	[SerializeField] protected int startingHP = 2;
	
	protected Vector3 lastDamageVelocity;
	protected int _hp;
	protected bool isDead;
	protected Animator animator;

	/// <summary>
	/// Spawns blood one unit toward -z at the hit point for 1 s, stores the hit velocity, then
	/// lowers HP clamped at 0; reaching 0 goes through the setter into Die.
	/// </summary>
	public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived)
    {
		GameObject blood = Instantiate(bloodPrefab, position - Vector3.forward, Quaternion.identity) as GameObject;
		Destroy(blood.gameObject, 1.0f);

		lastDamageVelocity = velocity;
		int temporaryHealth = HP - damageReceived;

		if (temporaryHealth < 0)
        {
			temporaryHealth = 0;
		}
		HP = temporaryHealth;
		// subtract health
    }

	/// <summary>
	/// Clamps at 0 and calls Die on every write that leaves 0, including a startingHP of 0 or less.
	/// </summary>
	protected int HP { get { return _hp; } set {
		_hp = Mathf.Max(0, value);
		if (_hp == 0) {
			Die();
		}
		} }

	protected void Die() {
		// Destroy is deferred to the end of the frame, so repeated hits can land here; the flag
		// spawns the death effect once.
		if (isDead) return;
		isDead = true;
		GameObject death = Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
		Destroy(death.gameObject, 1.0f);

		Destroy(gameObject);
	}

	/// <summary>
	/// Sight holds when a ray toward the player's pivot hits nothing or first hits an object with
	/// Player; any other collider in between returns false.
	/// </summary>
	protected bool canSeePlayer {
		get {
			Vector3 toPlayer = Player.Current.transform.position - transform.position;
			RaycastHit hit;
			if (Physics.Raycast(transform.position, toPlayer, out hit, toPlayer.magnitude)) {
				// Raycast hit the player
				if (hit.collider.gameObject.GetComponent<Player>()) {
					return true;
				}
				else
					return false;
			} else {
				return true;
			}
		}
	}

	/// <summary>
	/// Turns at most turnRate * deltaTime degrees per frame, e.g. 1.5 degrees at 90 and 60 fps.
	/// </summary>
	protected void FacePlayer() {
		Quaternion lookAtRotation = transform.GetLookAt2DRotation(Player.Current.transform.position);
		
		transform.rotation = Quaternion.RotateTowards(transform.rotation, lookAtRotation, turnRate * Time.deltaTime);
	}

	IEnumerator Start() {
		HP = startingHP;
		
		animator = GetComponent<Animator>();
		
		while (true) {
			// Direction is the facing direction plus a random offset of length under 1,
			// normalized, so it can be up to nearly 90 degrees off where the rock points.
			if (canSeePlayer) {
				// pick a direction to go
				Vector3 dir = ((Vector3)Random.insideUnitCircle + transform.up).normalized;
				
				// default is to circle around the player in circles
				float duration = Random.Range(0.125f, 1.0f);

				// The wall ray is recast each frame along the fixed dir, so a blocked rock waits
				// in place and resumes if the path clears.
				for (float f = 0; f < duration; f += Time.deltaTime) {
					if (Physics.Raycast(transform.position, dir, wallStopDistance, wallLayerMask)) {
						rigidbody.velocity = Vector3.zero;
						animator.SetBool(AnimatorPropertyKeys.Moving, false);
						audio.enabled = false;
					} else {
						// run in the chosen direction
						rigidbody.velocity = dir * moveSpeed;
						animator.SetBool(AnimatorPropertyKeys.Moving, true);
						audio.enabled = true;
					}
					FacePlayer();

					// move
					yield return 0;
				}
				
				animator.SetBool(AnimatorPropertyKeys.Moving, false);
				audio.enabled = false;
				
				// stop before shooting
				rigidbody.velocity = Vector3.zero;
				
				// With turnRate 90 this 0.25 s window allows at most 22.5 degrees of turn before
				// the shot.
				for (float f = 0; f < 0.25f; f += Time.deltaTime) {
					// wait until facing the player, then start shooting
					FacePlayer();
					
					// wait
					yield return 0;
				}
				
				// fire!
				Instantiate(bulletPrefab, transform.position, transform.rotation);
				// A fixed 0.5 s gap before the next decision, plus the one-frame yield below.
				yield return new WaitForSeconds(0.5f);
			} else {
				rigidbody.velocity = Vector3.zero;
				animator.SetBool(AnimatorPropertyKeys.Moving, false);
				audio.enabled = false;
			}
			yield return 0;
		}
	}
		
	/// <summary>
	/// Zeroed every frame so collisions cannot spin the body.
	/// </summary>
	void Update() {
		rigidbody.angularVelocity = Vector3.zero;
	}
}
