/*
 * Enemy behaviour that takes hits, dies once, and runs an endless AI coroutine. Start sets HP and
 * then loops: while the player is in line of sight it moves in a random direction for a random
 * time, stops, turns toward the player for 0.25 s, fires a bullet if enabled, and waits. Otherwise
 * it stands still. TakeDamage lowers HP, whose setter calls Die at zero. Die's isDead flag keeps
 * the death effect to one spawn. Update clears angular velocity every frame, so in this class only
 * FacePlayer sets the rotation.
 */
using UnityEngine;
using System.Collections;

public class Ghost : MonoBehaviour, Damageable {
	[SerializeField] protected Bullet bulletPrefab;
	[SerializeField] protected GameObject bloodPrefab;
	[SerializeField] protected GameObject deathPrefab;
	[SerializeField] protected float turnRate = 90.0f;
	[SerializeField] protected float moveSpeed = 5.0f;
	/// <summary>
	/// Start replaces moveSpeed with a value picked between these two, ends included; the equal
	/// defaults keep it at 5.
	/// </summary>
	[SerializeField] protected float moveSpeedMin = 5.0f;
	[SerializeField] protected float moveSpeedMax = 5.0f;
	
	/// <summary>
	/// A wall on wallLayerMask within this distance along the move direction halts movement for
	/// that frame.
	/// </summary>
	[SerializeField] protected float wallStopDistance = 1.0f;
	[SerializeField] protected LayerMask wallLayerMask = 1;
	[SerializeField] protected int startingHP = 2;
	
	/// <summary>
	/// Bounds in seconds of each random move burst; they have no effect when isEnemyStationary is
	/// set.
	/// </summary>
	[SerializeField] protected float durationRangeLow = 0.125f;
	[SerializeField] protected float durationRangeHigh = 1.0f;

	/// <summary>
	/// Aggressive wins over defensive when both are set, because Start checks it first.
	/// </summary>
	[SerializeField] protected bool isEnemyAggressive;
	[SerializeField] protected bool isEnemyDefensive;
	[SerializeField] protected bool isEnemyStationary;

	[SerializeField] protected float delayInSecondsBetweenShots = 0.5f;
	[SerializeField] protected bool shoots = true;
	
	protected Vector3 lastDamageVelocity;
	protected int _hp;
	protected bool isDead;
	protected Animator animator;
	
	/// <summary>
	/// Spawns blood one unit toward -z at the hit point and removes it after 1 s. Then it stores
	/// the hit velocity and lowers HP, clamped at 0; reaching 0 goes through the HP setter into
	/// Die.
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
	/// The setter clamps at 0 and calls Die on every write that leaves 0, so a startingHP of 0 or
	/// less kills the enemy in Start.
	/// </summary>
	protected int HP { get { return _hp; } set {
		_hp = Mathf.Max(0, value);
		if (_hp == 0) {
			Die();
		}
		} }
	
	protected void Die() {
		// Destroy only takes effect at the end of the frame, so several hits in one frame can
		// reach here; the flag keeps the death effect to one.
		if (isDead) return;
		isDead = true;
		GameObject death = Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
		Destroy(death.gameObject, 1.0f);
		
		Destroy(gameObject);
	}

	/// <summary>
	/// True when a ray toward the player, as long as the distance to the player's pivot, hits
	/// nothing or first hits an object carrying Player; any other collider in between blocks sight.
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
			} else {
				return true;
			}
			return false;
		} 
	}
	
	/// <summary>
	/// Turns at most turnRate * deltaTime degrees per frame: at 90 and 60 fps that is 1.5 degrees,
	/// so a 180 degree turn takes 2 s.
	/// </summary>
	protected void FacePlayer() {
		Quaternion lookAtRotation = transform.GetLookAt2DRotation(Player.Current.transform.position);
		
		transform.rotation = Quaternion.RotateTowards(transform.rotation, lookAtRotation, turnRate * Time.deltaTime);
	}
	
	IEnumerator Start() {
		moveSpeed = Random.Range(moveSpeedMin, moveSpeedMax);

		HP = startingHP;
		
		animator = GetComponent<Animator>();
		
		while (true) {
			if (canSeePlayer) {
				Vector3 toPlayer = Player.Current.transform.position - transform.position;

				// pick a direction to go
				Vector3 dir = ((Vector3)Random.insideUnitCircle + transform.up).normalized;
				
				// toPlayer is not normalized, so the jitter (length under 1) matters less the
				// farther the player is. With the player 10 units away, aggressive heads within
				// about 6 degrees of straight at them, and defensive (minus twice toPlayer) heads
				// almost straight away.
				if (isEnemyAggressive) {
					dir = ((Vector3)Random.insideUnitCircle - toPlayer*(-1.0f)).normalized;
				} else if (isEnemyDefensive) {
					dir = ((Vector3)Random.insideUnitCircle - toPlayer*(2.0f)).normalized;
				} else {
					// Jitter is added to the facing direction, which FacePlayer turns toward the
					// player, so the path can bend up to nearly 90 degrees off it.
					dir = ((Vector3)Random.insideUnitCircle + transform.up).normalized;
				}
				
				// default is to circle around the player in circles
				float duration = Random.Range(durationRangeLow, durationRangeHigh);
				
				// Range(0, 0) returns 0, so the move loop never runs and the enemy only turns and
				// shoots.
				if (isEnemyStationary) {
					duration = Random.Range(0.0f, 0.0f);
				}

				// f sums frame times. The wall check is redone each frame, so movement resumes if
				// the path clears before the time runs out.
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
				
				// With turnRate 90 the body turns at most 22.5 degrees in this 0.25 s window, and
				// the shot uses whatever rotation has been reached.
				for (float f = 0; f < 0.25f; f += Time.deltaTime) {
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
				// Out of sight: stop, show the idle animation and silence the audio each frame
				// until the player is seen again.
				rigidbody.velocity = Vector3.zero;
				animator.SetBool(AnimatorPropertyKeys.Moving, false);
				audio.enabled = false;
			}
			// Yields one frame per pass, so the endless loop always hands control back.
			yield return 0;
		}
	}
	
	void Update() {
		rigidbody.angularVelocity = Vector3.zero;
	}
}
