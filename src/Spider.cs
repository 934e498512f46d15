/*
 * Enemy behaviour that combines the ranged AI loop with contact damage and a scattering death.
 * Start sets HP and loops: while the player is visible it picks a direction by the aggressive,
 * defensive or default rule and moves for a random time unless stationary. It then stops, turns
 * toward the player for timeToWaitBeforeFacingPlayer seconds, fires if enabled, and waits. Update
 * advances a timer that OnCollisionStay reads, so a touching Player or Sidekick is hit at most
 * once per damageInterval. At zero HP, Die turns each non-shadow sprite into a physics piece and
 * then destroys the body.
 */
using UnityEngine;
using System.Collections;

public class Spider : MonoBehaviour, Damageable {
	[SerializeField] protected Bullet bulletPrefab;
	[SerializeField] protected GameObject bloodPrefab;
	[SerializeField] protected GameObject deathPrefab;
	[SerializeField] protected float turnRate = 90.0f;
	[SerializeField] protected float moveSpeed = 5.0f;

	/// <summary>
	/// Length of the aim window after each move; with turnRate 90, a value of 0.25 allows at most
	/// 22.5 degrees of turn.
	/// </summary>
	[SerializeField] protected float timeToWaitBeforeFacingPlayer = 0.25f;

	[SerializeField] protected float wallStopDistance = 1.0f;
	[SerializeField] protected LayerMask wallLayerMask = 1;
	[SerializeField] protected int startingHP = 2;
	/// <summary>
	/// Damage per contact hit; 0 or less turns contact damage off.
	/// </summary>
	[SerializeField] protected int damageInflictedOnTouch = 1;
	/// <summary>
	/// The check is strictly greater, so with 2 a contact hit needs more than 2 s since the last
	/// reset.
	/// </summary>
	public float damageInterval = 2.0f;
	
	[SerializeField] protected float durationRangeLow = 0.125f;
	[SerializeField] protected float durationRangeHigh = 1.0f;

	[SerializeField] protected bool isEnemyAggressive;
	[SerializeField] protected bool isEnemyDefensive;
	/// <summary>
	/// Starts at 0, so no contact hit lands within the first damageInterval after spawn.
	/// </summary>
	float secondsSinceLastDamage = 0;
	[SerializeField] protected bool isEnemyStationary;

	[SerializeField] protected float delayInSecondsBetweenShots = 0.5f;
	[SerializeField] protected bool shoots = true;
	
	protected Vector3 lastDamageVelocity;
	protected int _hp;
	protected bool isDead;
	protected Animator animator;

	/// <summary>
	/// The stored velocity is what Die later uses to push the pieces.
	/// </summary>
	public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived) {
		GameObject blood = Instantiate(bloodPrefab, position - Vector3.forward, Quaternion.identity) as GameObject;
		Destroy(blood.gameObject, 1.0f);

		lastDamageVelocity = velocity;
		int temporaryHealth = HP - damageReceived;
		
		if (temporaryHealth < 0) {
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
		// Destroy is deferred to the end of the frame, so repeated hits can reach here; the flag
		// keeps the scatter to one run.
		if (isDead) return;
		isDead = true;
		// Instantiate the hidden corpse
		GameObject death = Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
		Destroy(death.gameObject, 1.0f);

		{
			// get all renders
			SpriteRenderer[] renders = GetComponentsInChildren<SpriteRenderer>();
			
			// toss all bits except shadow
			foreach (SpriteRenderer render in renders) {
				// Sprites carrying Shadow stay attached and go away with the body; each other
				// sprite becomes a loose piece.
				if (!render.GetComponent<Shadow>()) {
					// Detaching comes first because destroying the body below also destroys its
					// children.
					render.transform.parent = null;
					
					render.gameObject.AddComponent(typeof(SphereCollider));
					
					Rigidbody rigid = render.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
					rigid.gameObject.layer = LayerMask.NameToLayer("Brass");
					rigid.angularDrag = 1.0f;
					// Rotation stays free only about z, so pieces spin in the 2D plane.
					rigid.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
					// A random unit direction times 50 plus the last hit velocity times 10: a hit
					// at (2, 0, 0) adds (20, 0, 0), so the pieces lean along the shot.
					rigid.AddForce(Random.onUnitSphere * 50.0f + lastDamageVelocity * 10.0f);

					render.color = Color.red;
				}
			}
		}

		Destroy(gameObject);
	}

	/// <summary>
	/// True when a ray toward the player's pivot hits nothing or first hits an object with Player;
	/// any other collider in between hides the player.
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
			if (canSeePlayer) {
				Vector3 toPlayer = Player.Current.transform.position - transform.position;

				// pick a direction to go
				Vector3 dir = ((Vector3)Random.insideUnitCircle + transform.up).normalized;
				// toPlayer is unnormalized, so at 10 units the jitter (under 1) leaves aggressive
				// within about 6 degrees of the player. Defensive (minus twice toPlayer) heads
				// nearly straight away, and the default may be up to nearly 90 degrees off the
				// facing.
				if (isEnemyAggressive) {
					dir = ((Vector3)Random.insideUnitCircle - toPlayer*(-1.0f)).normalized;
				} else if (isEnemyDefensive) {
					dir = ((Vector3)Random.insideUnitCircle - toPlayer*(2.0f)).normalized;
				} else {
					dir = ((Vector3)Random.insideUnitCircle + transform.up).normalized;
				}

				// default is to circle around the player in circles
				float duration = Random.Range(durationRangeLow, durationRangeHigh);

				// Range(0, 0) returns 0, so the move loop is skipped and the spider only aims and
				// shoots.
				if (isEnemyStationary) {
					duration = Random.Range(0.0f, 0.0f);
				}

				// f sums frame times. The wall ray is recast each frame, so movement resumes if
				// the path clears.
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
				
				// facing towards player before shooting!
				for (float f = 0; f < timeToWaitBeforeFacingPlayer; f += Time.deltaTime) {
					// wait until facing the player, then start shooting
					FacePlayer();
					
					// wait
					yield return 0;
				}
				
				// fire!
				if (shoots) {
					Instantiate(bulletPrefab, transform.position, transform.rotation);
				}
				
				yield return new WaitForSeconds(delayInSecondsBetweenShots);
			} else {
				// Out of sight: stop, show the idle animation and silence the audio each frame.
				rigidbody.velocity = Vector3.zero;
				animator.SetBool(AnimatorPropertyKeys.Moving, false);
				audio.enabled = false;
			}
			yield return 0;
		}
	}
	
	void Update() {
		rigidbody.angularVelocity = Vector3.zero;

		// The timer runs every frame, touching or not.
		secondsSinceLastDamage += Time.deltaTime;
	}
	
	void OnCollisionEnter(Collision collisionInfo) {
	}
	
	/// <summary>
	/// Runs each physics step while touching, but does nothing until the timer exceeds
	/// damageInterval.
	/// </summary>
	void OnCollisionStay(Collision collisionInfo) {
		if (secondsSinceLastDamage > damageInterval) {
			// The target is found by tag, then by component; the hit passes this spider's position
			// and the contact's relative velocity.
			if (collisionInfo.gameObject.CompareTag("Player") && damageInflictedOnTouch > 0) {
				Debug.Log("Damage Enemy Touched Player!!!");
				collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
			} else if (collisionInfo.gameObject.CompareTag("Sidekick") && damageInflictedOnTouch > 0) {
				Debug.Log("Damage Enemy Touched Sidekick!!!");
				collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
			}
			
			// The reset happens whenever the interval has passed, even when the contact has
			// neither tag, so touching any other collider also restarts the wait.
			secondsSinceLastDamage = 0;// reset timer for damage interval/ delay
		}
	}
	
	void OnCollisionExit(Collision collisionInfo) {
	}
	
}
