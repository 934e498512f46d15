/*
 * Runs one enemy's whole life: moving, sighting the player, shooting, taking damage, dying and
 * dropping items. Start runs as an endless coroutine. Each pass checks sight, moves in a random
 * burst that stops at walls, turns to face the player, fires and then pauses. TakeDamage spawns
 * hit effects, calls AlarmMe to raise sight range and aggression, and lowers HP, whose setter
 * calls Die at zero; Die spawns effects, rolls a drop and either destroys the enemy or scatters
 * its sprites as physics debris. FixedUpdate adds optional JPS path following once the enemy is
 * alarmed. Update runs timed item drops and the health meter, and the collision callbacks deal
 * touch damage on a shared cooldown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

/// <summary>
/// Implements Damageable through TakeDamage. Every pooled spawn in the class goes through the
/// PoolManager pool named Projectiles, and every non-pooled spawn goes through Instantiate.
/// </summary>
public class GenericEnemy : MonoBehaviour, Damageable
{
	/// <summary>
	/// When true, AlarmMe only doubles moveSpeed. It never sets thisEnemyHasAlreadyBeenAlarmed, so
	/// the JPS gate in FixedUpdate stays shut unless alwaysUseJPS is set, and OnTriggerEnter can
	/// alarm this enemy again on every Alarm trigger.
	/// </summary>
	[SerializeField] protected bool enemyHasNoWeapons = false;
	
	/// <summary>
	/// Optional object driven through the legacy Animation API. Start's loop cross-fades it between
	/// Idle, Walk and Dagger Strike 1 alongside the Animator parameters.
	/// </summary>
	[SerializeField] protected GameObject legacyCharacter = null;

	
    #region audio floodgates start
    [SerializeField] protected AudioClip shootSfx = null;
    #endregion  audio floodgates end


    #region Move Settings start
    /// <summary>
    /// Degrees per second passed to RotateTowards in FacePlayer; with 90 and a 0.02 second frame,
    /// the enemy turns at most 1.8 degrees that frame.
    /// </summary>
    [SerializeField] protected float turnRate = 90;
	/// <summary>
	/// Replaced in Start with 0 for stationary enemies or a random value between minMoveSpeed and
	/// maxMoveSpeed, so the inspector value is not used for movement; AlarmMe doubles it for
	/// unarmed enemies.
	/// </summary>
	[SerializeField] protected float moveSpeed = 5;
	[SerializeField] protected float minMoveSpeed = 5;
	[SerializeField] protected float maxMoveSpeed = 5;
    #endregion Move Settings end


    #region Shooting Settings start
    /// <summary>
    /// Only the multi-shot path uses it: each bullet turns it further about z, and the turn carries
    /// over into the next volley.
    /// </summary>
    [SerializeField] protected Transform muzzle = null;
    /// <summary>
    /// During a multi-shot volley it alternates red and white per bullet and is reset to white
    /// afterward.
    /// </summary>
    [SerializeField] protected SpriteRenderer mainSpriteforMultiShotColorChange = null;
    /// <summary>
    /// Seconds spent only turning toward the player, after a move burst has stopped and before
    /// firing.
    /// </summary>
    [SerializeField] protected float timeToWaitBeforeFacingPlayer = 0.25f;
	/// <summary>
	/// Length of the forward raycast made every frame of a move burst; a hit within this distance
	/// halts the enemy for that frame.
	/// </summary>
	[SerializeField] protected float wallStopDistance = 1f;
	/// <summary>
	/// A mask value of 1 selects only layer 0 for the wall check.
	/// </summary>
	[SerializeField] protected LayerMask wallLayerMask = 1;
	/// <summary>
	/// When false the enemy still moves, faces the player and pauses between cycles, but spawns no
	/// projectile.
	/// </summary>
	[SerializeField] protected bool shoots = true;
	/// <summary>
	/// Only read when not firing a player weapon: values above 1 take the spread path, while 1 or
	/// less, including 0, fires a single bullet.
	/// </summary>
	[SerializeField] protected int  bulletsToShoot = 1;
	[SerializeField] protected AudioClip[] speakSFX = null;
	/// <summary>
	/// Total degrees the muzzle turns over one volley, in steps of multiShotRadius /
	/// bulletsToShoot; 90 over 3 bullets turns 30 degrees before each bullet.
	/// </summary>
	[SerializeField] protected float multiShotRadius = 0f;
	[SerializeField] protected bool useMultiShotDelay = true;
	/// <summary>
	/// Pause after each multi-shot bullet when useMultiShotDelay is set; it is read through the
	/// cached MultiShotDelayEntry.
	/// </summary>
	[SerializeField] protected float multiShotDelay = 0.5f;
	/// <summary>
	/// How long the damage flash keeps sprites red before changeColorOnTakeDamage sets them back to
	/// white.
	/// </summary>
	[SerializeField] protected float timeObjectTurnsRedOnTakeDamage = 0.05f;
	/// <summary>
	/// Lifetime of a non-pooled death effect only; pooled death effects are handed to the pool and
	/// not timed here.
	/// </summary>
	[SerializeField] protected float timeTillDestroyDeathPrefab = 1;
	/// <summary>
	/// Projectile for enemies that do not fire a player weapon; it spawns at the enemy's own
	/// position, not at the muzzle.
	/// </summary>
	[SerializeField] protected Bullet bulletPrefab = null;
    #endregion Shooting Settings end


    #region HP and Damage and Death Settings start
    /// <summary>
    /// Assigned to HP in Start and used as the denominator of the health meter fraction in Update.
    /// </summary>
    [SerializeField] protected int startingHP = 2;
    /// <summary>
    /// Non-pooled blood is instantiated and destroyed after one second; pooled blood is only
    /// spawned from the Projectiles pool.
    /// </summary>
    [SerializeField] protected bool isBloodPrefabPooled = false;
    [SerializeField] protected GameObject bloodPrefab = null;
    [SerializeField] protected bool isDeathPrefabPooled = false;
    [SerializeField] protected GameObject deathPrefab = null;
	#endregion HP and Damage and Death Settings end


    #region Enemy Visions and Alert Settings start
    
	/// <summary>
	/// Checked before isEnemyDefensive in both movement routines, so an enemy with both set
	/// approaches the player; AlarmMe forces it on for armed enemies.
	/// </summary>
	[SerializeField] protected bool isEnemyAggressive = false;
	/// <summary>
	/// Makes the random move direction point away from the player instead of toward it.
	/// </summary>
	[SerializeField] protected bool isEnemyDefensive = false;
	/// <summary>
	/// When true, canSeePlayer counts a ray blocked by any collider as a sighting; AlarmMe turns it
	/// on.
	/// </summary>
	[SerializeField] protected bool seeThroughObjects = false;
	/// <summary>
	/// The distance limit applies only after a ray hit passes the player-or-see-through test; a ray
	/// that hits nothing reports the player visible at any distance.
	/// </summary>
	[SerializeField] protected bool enemyVisionLimitedToDistanceOfPlayer = false;
	/// <summary>
	/// Compared with strict less-than, so a player exactly this far away is not seen.
	/// </summary>
	[SerializeField] protected float maxDisatanceEnemyCanSeePlayer = 10;
	/// <summary>
	/// Awake replaces this initializer with twice the inspector sight range, and AlarmMe copies it
	/// into maxDisatanceEnemyCanSeePlayer: a range of 10 becomes 20 once alarmed.
	/// </summary>
	private float maxDistanceEnhanced = 1.23f;
	/// <summary>
	/// Set only by AlarmMe's armed branch. It opens the JPS movement in FixedUpdate and stops Alarm
	/// triggers from alarming this enemy again.
	/// </summary>
	private bool thisEnemyHasAlreadyBeenAlarmed = false;
	/// <summary>
	/// When set, each hit also spawns soundAlarmPrefab at the enemy's position, in addition to
	/// alarming the enemy itself.
	/// </summary>
	[SerializeField] protected bool soundAlarmWhenHit = false;
	[SerializeField] protected bool isSoundAlarmPrefabPooled = false;
	[SerializeField] protected GameObject soundAlarmPrefab = null;

    #endregion Enemy Visions and Alert Settings end

    
    #region Death Parts Settings start
    
	/// <summary>
	/// When false, Die just destroys the enemy. When true, its sprites are first detached and
	/// turned into loose physics bodies.
	/// </summary>
	[SerializeField] protected bool leaveDeadBodyBehind = false;
	/// <summary>
	/// Radius of the SphereCollider added to each detached body part.
	/// </summary>
	[SerializeField] protected float radiusOfTheDeadBodyPartsCollider = 0.1f;
	/// <summary>
	/// Adds DestroyBodyPartsAfterSomeRandomTimeOut to each detached part.
	/// </summary>
	[SerializeField] protected bool bodyPartsDisappearAfterSomeTime = false;
	/// <summary>
	/// Linear drag given to each detached part's Rigidbody, so higher values stop the scattered
	/// pieces sooner.
	/// </summary>
	[SerializeField] protected float dragOnBodyParts = 1;
	[SerializeField] protected bool dontMakeExplodedPartsRed = false;
	
    #endregion Death Parts Settings end

    
    #region Inflict Damage start

    /// <summary>
    /// A value of 0 or less disables touch damage, but a collision past the interval still resets
    /// the cooldown.
    /// </summary>
    [SerializeField] protected int damageInflictedOnTouch = 1; 
    public float damageInterval = 2f; //seconds between damages
    /// <summary>
    /// Starts at 0 and grows in Update, so with an interval of 2 no touch damage lands during the
    /// first 2 seconds after spawn.
    /// </summary>
    private float secondsSinceLastDamage = 0f;

    #endregion Inflict Damage end

    
    #region Enemy Lazy Timeout between shots Settings start
    [Tooltip("'Time Move Between Shots' is the length in seconds the enemy will attempt to move towards the player, if within sight and agressive. For something like rapid-fire machinegun, this should be very small like 0.05 - note: this is further affected by each weapon's fire rate")]
	[SerializeField] public float timeMoveBetweenShots = 0f;
	/// <summary>
	/// Lower bound of the random move-burst length that Start draws every cycle.
	/// </summary>
	[SerializeField] protected float timeMoveBetweenShotsMin = 0.125f;
	/// <summary>
	/// Upper bound of the random move-burst length; with 0.125 and 1 a burst lasts somewhere in
	/// that span of seconds.
	/// </summary>
	[SerializeField] protected float timeMoveBetweenShotsMax = 1f;
	/// <summary>
	/// Overwritten by setFireRate when enemyFiresPlayerWeapon is set; Start's loop reads it through
	/// DelayInSecondsBetweenShotsEntry.
	/// </summary>
	[SerializeField] protected float delayInSecondsBetweenShots = 0.5f; //the 'lazy' pause between shots - should be kept higher for boss-fights than normal enemies - 0.5f = 2 shots a second
    /// <summary>
    /// Stationary enemies get moveSpeed 0 and a zero-length move burst, so they only turn and
    /// shoot.
    /// </summary>
    [SerializeField] protected bool isEnemyStationary = false;
    #endregion Enemy Lazy Timeout between shots Settings end

    
    #region DropItem After Some Delay Settings start
	/// <summary>
	/// Turns on Update's timer, which spawns dropItemAfterSomeTimePrefab each time it passes
	/// secondsItemInSeconds.
	/// </summary>
	[SerializeField] protected bool dropItemAfterSomeTime = false;
	/// <summary>
	/// When false, the first timed drop clears keepRepeatingTheItemDrop, and Update stops dropping
	/// for the rest of the enemy's life.
	/// </summary>
	[SerializeField] protected bool repeatDropingItem = false;
	/// <summary>
	/// Drop threshold in seconds, compared with strict greater-than against
	/// secondsSinceLastItemDrop.
	/// </summary>
	[SerializeField] protected float secondsItemInSeconds = 5f;
    private bool keepRepeatingTheItemDrop = true;
    [SerializeField] protected bool isDropItemPrefabPooled = false;
    [SerializeField] protected GameObject dropItemAfterSomeTimePrefab = null;
    /// <summary>
    /// Shared with Die, which zeroes it after a death drop.
    /// </summary>
    private float secondsSinceLastItemDrop = 0f;
    #endregion DropItem After Some Delay Settings end


    #region Drop Item on Death Settings start
    [SerializeField] protected bool dropItemOnDeath = false;
	/// <summary>
	/// Percent chance. Die rolls 1 to 100 and drops when the roll is at most this value, so 25
	/// drops on 25 of the 100 rolls, 0 never drops and 100 always drops.
	/// </summary>
	[SerializeField] protected int chanceToDropItemOnDeath = 25;
    [SerializeField] protected bool isDropItemDeathPrefabPooled = false;
    [SerializeField] protected GameObject dropItemOnDeathPrefab = null;
	#endregion Drop Item on Death Settings end


    #region PlayerWeapon Fire Rate and Kick Back Settings

    /// <summary>
    /// Routes firing through the player-weapon switch keyed by currentWeaponType, and lets Start
    /// call setFireRate to replace delayInSecondsBetweenShots.
    /// </summary>
    [SerializeField] protected bool enemyFiresPlayerWeapon = false;
    /// <summary>
    /// Outer-left point, used only by the super shotgun.
    /// </summary>
    [SerializeField] protected Transform bulletSpawnPointLeft = null;
    /// <summary>
    /// Used by both shotgun types for the extra pellet left of center.
    /// </summary>
    [SerializeField] protected Transform bulletSpawnPointLeftCenter = null;
    /// <summary>
    /// Every player-weapon projectile spawns here with this rotation, and the arc weapons add their
    /// random spread to it.
    /// </summary>
    [SerializeField] protected Transform bulletSpawnPoint = null;    //('gun barrel' position)
    /// <summary>
    /// Used by both shotgun types for the extra pellet right of center.
    /// </summary>
    [SerializeField] protected Transform bulletSpawnPointRightCenter = null;
    /// <summary>
    /// Outer-right point, used only by the super shotgun.
    /// </summary>
    [SerializeField] protected Transform bulletSpawnPointRight = null;
    public bool isBrassBitPrefabPooled = false;
    [SerializeField] protected GameObject brassBit = null;
    [SerializeField] protected Transform brassSpawnPoint = null;
    /// <summary>
    /// Pooled player-weapon projectiles are looked up in the Projectiles pool's prefabs by the
    /// bullet prefab's name before spawning, so that name must match a pool entry.
    /// </summary>
    public bool isBulletPrefabsPooled = false;
    /// <summary>
    /// Copied into currentWeaponType once in Start, so changing it later changes neither the weapon
    /// nor its fire rate.
    /// </summary>
    public WeaponType weaponType;
    private WeaponType currentWeaponType;
    /// <summary>
    /// When set, each player-weapon shot calls CameraController.AddScreenShakeOverTime with the two
    /// values below.
    /// </summary>
    public bool enemyHasWeaponKickBack = false;
    public float weaponCameraShake = 0f;
    public float lengthOfCameraShakeInSeconds = 0f;

    // Gun 
    [SerializeField] protected Bullet gunBulletPrefab = null;
    [SerializeField] protected AudioSource gunFireSFX = null;
    /// <summary>
    /// Like every FireRate field below, setFireRate copies it into delayInSecondsBetweenShots; 0.5
    /// allows at most two shots a second, fewer once move and facing time are added.
    /// </summary>
    public float gunFireRate = 0.5f; //lower is faster fire

    // Machine Gun
    [SerializeField] protected Bullet machineGunBulletPrefab = null;
    [SerializeField] protected AudioSource machineGunFireSFX = null;
    public float machineGunFireRate = 0.1f; //lower is faster fire

    // Shotgun        
    [SerializeField] protected Bullet shotgunBulletPrefab = null;
    [SerializeField] protected AudioSource shotgunFireSFX = null;
    public float shotgunFireRate = 0.5f; //lower is faster fire

    // Super Shotgun
    [SerializeField] protected Bullet superShotgunBulletPrefab = null;
    [SerializeField] protected AudioSource superShotgunFireSFX = null;
    public float superShotgunFireRate = 0.5f; //lower is faster fire

    // Rocket Launcher
    [SerializeField] protected Bullet rocketLauncherBulletPrefab = null;
    [SerializeField] protected AudioSource rocketLauncherFireSFX = null;
    public float rocketLauncherFireRate = 0.5f; //lower is faster fire

    // Flamethrower
    [SerializeField] protected Bullet flamethrowerBulletPrefab = null;
    [SerializeField] protected AudioSource flamethrowerFireSFX = null;
    public float flamethrowerFireRate = 0.1f; //lower is faster fire
    /// <summary>
    /// Half-width in degrees of the random spread about z; 30 gives a rotation anywhere from -30 to
    /// 30 degrees added to the spawn point's rotation.
    /// </summary>
    public float flameArc = 30f;

    // Grenade
    [SerializeField] protected Bullet grenadeBulletPrefab = null;
    [SerializeField] protected AudioSource grenadeFireSFX = null;
    public float grenadeFireRate = 0.5f; //lower is faster fire
    public float grenadeArc = 30f;

    // Lightning
    [SerializeField] protected Bullet lightningBulletPrefab = null;
    [SerializeField] protected AudioSource lightningFireSFX = null;
    public float lightningFireRate = 0.5f; //lower is faster fire
    public float lightningArc = 15f;

    // Knife
    public float knifeKickBack = 0f;
    [SerializeField] protected Bullet knifeBulletPrefab = null;
    [SerializeField] protected AudioSource knifeFireSFX = null;
    public float knifeFireRate = 0.1f; //lower is faster fire

    // Chainsaw
    public float chainsawKickBack = 0f;
    [SerializeField] protected Bullet chainsawBulletPrefab = null;
    [SerializeField] protected AudioSource chainsawFireSFX = null;
    public float chainsawFireRate = 0.25f; //lower is faster fire

    #endregion PlayerWeapon Fire Rate and Kick Back Settings

    #region Misc Settings

    /// <summary>
    /// When set, Die calls LevelControl.IncrementKillTotal.
    /// </summary>
    [SerializeField] protected bool addToKillTotalOnDeath = false;
    [SerializeField] protected bool showHealthMeter = false;
    /// <summary>
    /// Update sets this object's x scale to the fraction of HP left.
    /// </summary>
    [SerializeField] protected GameObject healthMeterGameObject = null;
    /// <summary>
    /// HP as a fraction of startingHP, recomputed every frame the meter is shown.
    /// </summary>
    private float percentHP;

    #endregion Misc Settings



    #region JPS Settings Start
    /// <summary>
    /// JPS movement in FixedUpdate runs only when this is set and the enemy is alarmed or
    /// alwaysUseJPS is set.
    /// </summary>
    public bool useJPS = false;
    /// <summary>
    /// Opens JPS movement without waiting for an alarm.
    /// </summary>
    public bool alwaysUseJPS = false;
    /// <summary>
    /// True while _pathToPlayer holds waypoints to follow; FixedUpdate chooses navigation or
    /// roaming by it.
    /// </summary>
    private bool isNavigatingToPlayer = false;
    /// <summary>
    /// Roaming asks the pathfinder for a route only when the player is farther away than this.
    /// </summary>
    public float maximumRangeFromPlayer = 6f;
    public float interruptNavigatingToPlayerWithinRange = 3f;
    /// <summary>
    /// Speed applied toward each waypoint, separate from moveSpeed.
    /// </summary>
    public float navigatingToPlayerSpeed = 5f;
    /// <summary>
    /// One list reused for every path: FindPath is given it and the code then reads it as the path,
    /// consuming it from the front.
    /// </summary>
    private List<Vector3> _pathToPlayer = new List<Vector3>();
    #endregion JPS Settings End

    #region Cached Components
    /// <summary>
    /// Animator, AudioSource and Rigidbody are fetched once in Awake; Update and the movement code
    /// use the Rigidbody without a null check, so the object needs one.
    /// </summary>
    private Animator _animator;
    private AudioSource _audio;
    private Rigidbody _rigidbody;

    /// <summary>
    /// Cached WaitForSeconds objects paired with the delay each was built for; the value fields
    /// start at 0.
    /// </summary>
    private object _delayInSecondsBetweenShotsEntry;
    private float _delayInSecondsBetweenShotsEntryValue;
    private object _multiShotDelayEntry;
    private float _multiShotDelayEntryValue;
    #endregion Cached Components

    
    #region Kill Enemy and ChangeColors

    /// <summary>
    /// Velocity of the most recent hit, read only by Die.
    /// </summary>
    protected Vector3 lastDamageVelocity;
	
	/// <summary>
	/// Order of work: blood, optional sound alarm, AlarmMe, record the velocity, lower HP (which
	/// may call Die), then the red flash. The position parameter only places the blood.
	/// </summary>
	public void TakeDamage (Vector3 position, Vector3 velocity, int damageReceived)
    {

        if (isBloodPrefabPooled != true)
        {
            // Placed one unit toward negative z from the hit point.
            GameObject Blood = (GameObject)Instantiate(bloodPrefab, position - Vector3.forward, transform.rotation);
            Destroy(Blood.gameObject, 1);
        }
        else
        {
            // The pool receives the pooled blood without a destroy timer.
            PoolManager.Pools["Projectiles"].Spawn(bloodPrefab, position - Vector3.forward , transform.rotation);
            
        }

        if (soundAlarmWhenHit == true)
        {        
            // Same split as blood: a non-pooled alarm object lives one second, and a pooled one
            // goes to the Projectiles pool.
            if (isSoundAlarmPrefabPooled != true)
            {
                GameObject soundAlarm = (GameObject)Instantiate(soundAlarmPrefab, transform.position, Quaternion.identity);
                Destroy(soundAlarm.gameObject, 1);
            }
            else
            {                
                PoolManager.Pools["Projectiles"].Spawn(soundAlarmPrefab, transform.position, Quaternion.identity);
                
            }
        }

        // Every hit alarms, whatever thisEnemyHasAlreadyBeenAlarmed holds. For armed enemies the
        // repeat writes the same values; for unarmed ones it doubles the speed again.
        AlarmMe();
		
        
		// Kept for Die, which scales it by 10 into the push on detached body parts.
		lastDamageVelocity = velocity;
        
        // Example: HP 2 with 3 damage gives -1, which is stored as 0, and the setter then calls
        // Die.
        int newHP = HP - damageReceived;
        if (newHP < 0)
        {
            HP = 0;
        }
        else
        {
            HP = newHP;
        }
        
		// Starts the flash even when this hit has just killed the enemy.
		StartCoroutine (changeColorOnTakeDamage ());
	}
	
	/// <summary>
	/// Armed enemies get doubled sight range, aggression and sight through blockers. Unarmed
	/// enemies only double speed on each call, so three hits turn 5 into 40.
	/// </summary>
	public void AlarmMe()
	{        
		if (enemyHasNoWeapons == false)
		{			
			// Assigns rather than multiplies, so repeat alarms keep the range at the value Awake
			// computed.
			maxDisatanceEnemyCanSeePlayer = maxDistanceEnhanced;			
			isEnemyAggressive = true;			
			seeThroughObjects = true;
			thisEnemyHasAlreadyBeenAlarmed = true;
		}
		else
		{
			moveSpeed = moveSpeed * 2f;
		}
	}
	
	/// <summary>
	/// Collects the sprites once, so both loops touch the same renderers. Parts tagged
	/// DestroyThisBodyPartOnDeath keep their color throughout.
	/// </summary>
	private IEnumerator changeColorOnTakeDamage()
	{              
        SpriteRenderer[] spriteRendererComponents = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer spriteRenderer in spriteRendererComponents)
        {

            if (!spriteRenderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
            {
                if (dontMakeExplodedPartsRed == false)
                {
                    spriteRenderer.color = Color.red;
                }
                else
                {
                    spriteRenderer.color = Color.red;
                }
            }
        }
        
        // The sprites stay red for timeObjectTurnsRedOnTakeDamage seconds.
        yield return new WaitForSeconds(timeObjectTurnsRedOnTakeDamage);
        
        foreach (SpriteRenderer spriteRenderer in spriteRendererComponents)
        {
            if (!spriteRenderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
            {
                // Restores plain white, not whatever tint the sprite had before the hit.
                spriteRenderer.color = Color.white;
            }
        }
	}

    #endregion Kill Enemy and ChangeColors
    // Interface Damageable end
    

	protected int HP 
	{ 
		// HP is stored in _hp, which the setter below clamps and checks for death.
		get { return _hp; }
		set 
		{ 
			// Every assignment that lands on 0 calls Die, including repeat hits in the same frame
			// before the Destroy takes effect; Die acts only on the first. Negative values are
			// clamped, so HP never goes below 0.
			_hp = Mathf.Max(0,value); 
			if (_hp == 0)
			{
				Die();
			}
		} 
	}
	/// <summary>
	/// Stays 0 until Start assigns startingHP through HP, so a startingHP of 0 or less kills the
	/// enemy there.
	/// </summary>
	protected int _hp = 0;
	/// <summary>
	/// Set on the first Die call, so later calls return at once.
	/// </summary>
	protected bool isDead = false;
	
	/// <summary>
	/// Order: death effect, optional kill count, drop roll, then either destroy or scatter the
	/// sprites and destroy. TakeDamage reaches it through the HP setter.
	/// </summary>
	public void Die ()
    {
        if (isDead) return;
        isDead = true;
        if (isDeathPrefabPooled != true) // If the kill wont use Pooling then we do this routine
        {
            // The effect is placed one unit toward negative z from the enemy and kept for
            // timeTillDestroyDeathPrefab seconds.
            GameObject Boom = (GameObject)Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
            Destroy(Boom.gameObject, timeTillDestroyDeathPrefab);
        }
        else
        {
            PoolManager.Pools["Projectiles"].Spawn(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
        }

        if (addToKillTotalOnDeath == true)
        {
            LevelControl.IncrementKillTotal();
        }

        if (dropItemOnDeath == true)
        {
            // The integer Range excludes its upper bound, so the roll runs from 1 to 100.
            int getDropChance = UnityEngine.Random.Range(1, 101);
                        
            if (chanceToDropItemOnDeath >= getDropChance)
            {
                if (isDropItemDeathPrefabPooled != true)
                {
                    // A non-pooled drop is instantiated and given no destroy timer.
                    Instantiate(dropItemOnDeathPrefab, transform.position - Vector3.forward, Quaternion.identity);
                }
                else
                {                                    
                    
                    PoolManager.Pools["Projectiles"].Spawn(dropItemOnDeathPrefab, transform.position - Vector3.forward, Quaternion.identity);
                    

                }
                secondsSinceLastItemDrop = 0f; // So we dont have both items deadbody with Item and Item drop at same time, we add this
            }                       
        }

        if (leaveDeadBodyBehind == false) 
        { 
            // Without dead-body debris the whole enemy, child sprites included, is destroyed.
            Destroy(gameObject);              
        }
        else
        {
            // Only sprites without a Shadow component and without the DestroyThisBodyPartOnDeath
            // tag become debris; the rest are destroyed with the enemy.
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()) 
            {
                // Unity's Object-to-bool conversion makes GetComponent<Shadow>() == false true
                // when no Shadow is attached.
                if (sr.GetComponent<Shadow>() == false && sr.gameObject.CompareTag("DestroyThisBodyPartOnDeath") == false)
                {
                    // Detaching the part from its parent before Destroy(gameObject) keeps it in
                    // the scene after the enemy is removed.
                    sr.transform.parent = null;
                    sr.renderer.enabled = true;
                    // Each part gets its own SphereCollider of radiusOfTheDeadBodyPartsCollider
                    // and its own Rigidbody.
                    SphereCollider deadSpriteCollider = (SphereCollider)sr.gameObject.AddComponent(typeof(SphereCollider));                                        
                    deadSpriteCollider.radius = radiusOfTheDeadBodyPartsCollider;
                    Rigidbody deadSpriteBody = (Rigidbody)sr.gameObject.AddComponent(typeof(Rigidbody));
                    // Moved to the Brass layer, so layer collision settings apply to the debris.
                    deadSpriteBody.gameObject.layer = LayerMask.NameToLayer ("Brass");                    
                    deadSpriteBody.angularDrag = 1f;
                    deadSpriteBody.drag = dragOnBodyParts;
                    // Freezing X and Y rotation leaves spin only about z.
                    deadSpriteBody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
                    // Force is a random unit direction times -10 plus ten times the last hit's
                    // velocity; a hit at (2,0,0) adds 20 along x to the random push.
                    deadSpriteBody.AddForce((UnityEngine.Random.onUnitSphere * -10) + (lastDamageVelocity * 10));
                    
                    // Parts tagged BlownOffHead stay white; other parts turn red unless
                    // dontMakeExplodedPartsRed is set.
                    if (sr.gameObject.CompareTag("BlownOffHead"))
                    {                        
                        sr.color = Color.white;                        
                    }
                    else
                    {
                        if (dontMakeExplodedPartsRed != true)
                        {
                            sr.color = Color.red;
                        }
                        else
                        {
                            sr.color = Color.white;
                        }
                    }
                    
                    if (bodyPartsDisappearAfterSomeTime == true)
                    {
                        sr.gameObject.AddComponent<DestroyBodyPartsAfterSomeRandomTimeOut>();
                    }
                }
            }
            // Runs after the loop, so only the parts that were not detached are destroyed with the
            // enemy.
            Destroy(gameObject);  
        }
        
        

	}
	
	/// <summary>
	/// Casts a ray from the enemy to the player, and the result decides whether Start's loop moves
	/// and shoots or idles.
	/// </summary>
	protected bool canSeePlayer 
	{
		get 
		{
            // With no player present, the enemy never sees anyone and idles.
            if (Player.Current == null)
            {
                return false;
            }

			Vector3 vectorToTarget = Player.Current.transform.position - transform.position;			
			RaycastHit hit;

            // The ray is exactly as long as the gap. A miss means nothing lies between, and it
            // returns true without applying the distance limit.
            if (!Physics.Raycast(transform.position, vectorToTarget, out hit, vectorToTarget.magnitude))
            {
                return true;
            }
            // seeThroughObjects lets any collider hit count the same as hitting the player.
            if (hit.collider.transform == Player.Current.transform || seeThroughObjects == true)
            {                
                if (enemyVisionLimitedToDistanceOfPlayer == true)
                {
                    // Example: with a range of 10, a player 9 units away is seen and one 12 units
                    // away is not.
                    if (vectorToTarget.magnitude < maxDisatanceEnemyCanSeePlayer)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                
                return true;

            }
            return false;
		}
	}

	/// <summary>
	/// Turns toward the player at turnRate. With no player, the target is the current rotation, so
	/// the angle is 0 and Moving is set false.
	/// </summary>
	protected void FacePlayer() 
	{
        Quaternion targetRotation = transform.rotation;
        if (Player.Current != null)
        {
            targetRotation = transform.GetLookAt2DRotation(Player.Current.transform.position);
        }
        
        float degreesLeftToRotate = Quaternion.Angle(targetRotation, transform.rotation);

		// Moving stays true while any turn remains, so the walk animation plays even while the
		// enemy only turns.
		if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, degreesLeftToRotate > 0);
        
        // RotateTowards caps the step at turnRate * deltaTime, so the turn never overshoots the
        // target.
        transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, turnRate * Time.deltaTime);
	}

	#region Movement and Fire Routines
    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _audio = GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody>();
        // Computed here from the inspector range before any alarm can change it; AlarmMe later
        // copies it in.
        maxDistanceEnhanced = maxDisatanceEnemyCanSeePlayer * 2f;
    }

    /// <summary>
    /// Builds a new WaitForSeconds only when the delay has changed, so shots reuse one object. If
    /// the delay has been 0 from the start, this returns null, and yielding null waits one frame.
    /// </summary>
    private object DelayInSecondsBetweenShotsEntry
    {
        get
        {
            if (_delayInSecondsBetweenShotsEntryValue != delayInSecondsBetweenShots)
            {
                _delayInSecondsBetweenShotsEntryValue = delayInSecondsBetweenShots;
                _delayInSecondsBetweenShotsEntry = new WaitForSeconds(delayInSecondsBetweenShots);
            }
            return _delayInSecondsBetweenShotsEntry;
        }
    }

    /// <summary>
    /// Same caching as DelayInSecondsBetweenShotsEntry, for the pause between multi-shot bullets.
    /// </summary>
    private object MultiShotDelayEntry
    {
        get
        {
            if (_multiShotDelayEntryValue != multiShotDelay)
            {
                _multiShotDelayEntryValue = multiShotDelay;
                _multiShotDelayEntry = new WaitForSeconds(multiShotDelay);
            }
            return _multiShotDelayEntry;
        }
    }

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine, so this setup and endless loop live as long
    /// as the component is enabled.
    /// </summary>
    private IEnumerator Start()
    {
		// Start invoked after all Awake so we're ready to set up.		

		if (isEnemyStationary == true)
		{
			moveSpeed = 0;
		}
		else
		{
        	// Float Range includes both ends; with min and max both 5, every enemy moves at 5.
        	moveSpeed = UnityEngine.Random.Range(minMoveSpeed, maxMoveSpeed);
		}
        // Goes through the HP setter, so the death check runs here too.
        HP = startingHP;
        
        if (enemyFiresPlayerWeapon == true)
        {
            currentWeaponType = weaponType;
            // Must follow the copy of weaponType above, since setFireRate switches on
            // currentWeaponType.
            setFireRate();
        }

		// Each seen-player cycle is move burst, stop, face, fire, pause; unseen frames just stop
		// the enemy.
		while (true) 
        {

			if (canSeePlayer)
            {

                Vector3 toPlayer = transform.position;
                if (Player.Current != null)
                {
                    toPlayer = Player.Current.transform.position - transform.position;
                }
                Vector3 dir = ((Vector3)UnityEngine.Random.insideUnitCircle + transform.up).normalized;

                if (isEnemyAggressive == true)
                {
                    // Subtracting the negated offset adds it, so the direction points toward the
                    // player plus up to one unit of random jitter.
                    dir = ((Vector3)UnityEngine.Random.insideUnitCircle - toPlayer * -1).normalized;
                }
                else if (isEnemyDefensive == true)
                {
                    // Subtracting twice the offset points away: a player 5 units along +x gives a
                    // direction close to -x with small jitter.
                    dir = ((Vector3)UnityEngine.Random.insideUnitCircle - toPlayer * 2).normalized;
                }
                else
                {
                    // Neutral enemies wander along their own up axis with up to one unit of random
                    // jitter.
                    dir = ((Vector3)UnityEngine.Random.insideUnitCircle + transform.up).normalized;
                }


                //  Avoid walls, there could be a better way
                //	than raycasting even if it's just a bit.
                timeMoveBetweenShots = UnityEngine.Random.Range(timeMoveBetweenShotsMin, timeMoveBetweenShotsMax);
				if (isEnemyStationary == true)
				{
					// The integer Range(0, 0) returns 0, so stationary enemies skip the move loop
					// and go straight to facing.
					timeMoveBetweenShots = UnityEngine.Random.Range(0, 0);
				}

                // dir stays fixed for the whole burst, and the counter adds each frame's
                // deltaTime, so a 0.5 second burst at 50 frames per second runs about 25 frames.
                for(float f = 0; f < timeMoveBetweenShots; f += Time.deltaTime)
                {
                    // The wall check repeats every frame, so the enemy halts at the wall and
                    // resumes if the path clears within the same burst.
                    if (Physics.Raycast(transform.position, dir, wallStopDistance, wallLayerMask))
                    {
                        _rigidbody.velocity = Vector3.zero;
                        if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, false);
                        if (_audio != null) _audio.enabled = false;
                        if (legacyCharacter != null) legacyCharacter.animation.CrossFade("Idle");
                    }
                    else
                    {
						_rigidbody.velocity = dir * moveSpeed;                        
                        if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, true);
                        if (_audio != null) _audio.enabled = true;
                        if (legacyCharacter != null) legacyCharacter.animation.CrossFade("Walk");        
                    }                   
                    
                    // The enemy turns toward the player while it moves, independent of the
                    // movement direction.
                    FacePlayer();                
                
                    yield return null;
                }
                // Stops movement, walk animation and footstep audio once the burst ends, before
                // the facing phase.
                if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, false);
                if (_audio != null) _audio.enabled = false;
                if (legacyCharacter != null) legacyCharacter.animation.CrossFade("Idle");
                _rigidbody.velocity = Vector3.zero;
                
                // Only turns for timeToWaitBeforeFacingPlayer seconds, so aim depends on turnRate
                // having enough time to finish.
                for(float f = 0; f < timeToWaitBeforeFacingPlayer; f += Time.deltaTime)
                {                    
                    FacePlayer();                
                    
                    yield return null;
                }                
				
                

                 if (shoots) 
                 {
					
                     if(enemyFiresPlayerWeapon == true)
                     {
                        // Knife uses its own FireKnife trigger, flamethrower and grenade set no
                        // trigger, and all other weapons use the shared Fire trigger.
                        if (currentWeaponType == WeaponType.Knife)
                        {                             
                             _animator.SetTrigger("FireKnife");
                        }
                        else if (currentWeaponType == WeaponType.Flamethrower || currentWeaponType == WeaponType.Grenade)
                        {
                            
                        }                         
                         else
                         {                             
                            _animator.SetTrigger(AnimatorPropertyKeys.Fire);
                         }
						// The legacy character plays the same strike clip for every player-weapon
						// shot.
						if (legacyCharacter != null) legacyCharacter.animation.CrossFade("Dagger Strike 1");

                        // Each case plays its sound and spawns one projectile at bulletSpawnPoint;
                        // arc weapons first add random spread about z.
                        switch (currentWeaponType)
                        {
                            case WeaponType.Gun:
                                gunFireSFX.Play();
                                
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                }
                                else
                                {
                                    // The pool is keyed by prefab name, so the pooled prefab is
                                    // looked up by the bullet prefab's name before spawning.
                                    Transform enemyBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[gunBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                }
                                
                                break;
                            case WeaponType.MachineGun:
                                
                                machineGunFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(machineGunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                else
                                {
                                    Transform myMachineGunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[machineGunBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myMachineGunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.Shotgun:
                                
                                shotgunFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(shotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                    
                                }
                                else
                                {
                                    Transform myShotgunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myShotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.SuperShotgun:
                                
                                superShotgunFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(superShotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                    
                                }
                                else
                                {
                                    Transform mySuperShotgunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(mySuperShotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.RocketLauncher:
                                
                                rocketLauncherFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(rocketLauncherBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                    
                                }
                                else
                                {
                                    Transform myRocketLauncherBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[rocketLauncherBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myRocketLauncherBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.Knife:
                                
                                knifeFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(knifeBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                    
                                }
                                else
                                {
                                    Transform myKnifeBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[knifeBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myKnifeBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.Chainsaw:
                                
                                chainsawFireSFX.Play();
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(chainsawBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                    
                                }
                                else
                                {
                                    Transform myChainsawBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[chainsawBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myChainsawBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                                    
                                }
                                break;
                            case WeaponType.Flamethrower:
                                // At delays under 0.1 the sound plays with chance delay / 0.1: at
                                // 0.05 a roll in 0 to 0.1 falls below 0.05 about half the time.
                                if (delayInSecondsBetweenShots < 0.1f)
                                {
                                    float randomFireSoundFx = UnityEngine.Random.Range(0f, 0.1f);
                                    if (randomFireSoundFx < delayInSecondsBetweenShots)
                                    {
                                    	flamethrowerFireSFX.Play();
                                    }
                                }
                                else
                                {
                                	flamethrowerFireSFX.Play();
                                }
                                
                                // A random z rotation within plus or minus flameArc is composed
                                // with the spawn point's rotation.
                                Quaternion randomArcRotationFlamethrower = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-flameArc, flameArc));
                                Quaternion arcSpreadFlamethrower = bulletSpawnPoint.rotation * randomArcRotationFlamethrower;
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(flamethrowerBulletPrefab, bulletSpawnPoint.position, arcSpreadFlamethrower);
                                    
                                    
                                }
                                else
                                {
                                    Transform myFlamethrowerBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[flamethrowerBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myFlamethrowerBulletPrefab, bulletSpawnPoint.position, arcSpreadFlamethrower);
                                    
                                }
                                break;
                            case WeaponType.Grenade:
                                
                                grenadeFireSFX.Play();
                                Quaternion randomArcRotationGrenade = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-grenadeArc, grenadeArc));
                                Quaternion arcSpreadGrenade = bulletSpawnPoint.rotation * randomArcRotationGrenade;
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(grenadeBulletPrefab, bulletSpawnPoint.position, arcSpreadGrenade);
                                    
                                    
                                }
                                else
                                {
                                    Transform myGrenadeBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[grenadeBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myGrenadeBulletPrefab, bulletSpawnPoint.position, arcSpreadGrenade);
                                    
                                }
                                break;
                            case WeaponType.Lightning:
                                
                                lightningFireSFX.Play();
                                Quaternion randomArcRotationLightning = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-lightningArc, lightningArc));
                                Quaternion arcSpreadLightning = bulletSpawnPoint.rotation * randomArcRotationLightning;
                                if (isBulletPrefabsPooled != true)
                                {
                                    Instantiate(lightningBulletPrefab, bulletSpawnPoint.position, arcSpreadLightning);
                                    
                                    
                                }
                                else
                                {
                                    Transform myLightningBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[lightningBulletPrefab.name];
                                    PoolManager.Pools["Projectiles"].Spawn(myLightningBulletPrefab, bulletSpawnPoint.position, arcSpreadLightning);
                                    
                                }
                                break;
                            default:
                                // An unmatched weapon type only logs, and the loop continues with
                                // the pause.
                                Debug.LogError(string.Format("Unexpected weapon type '{0}'.", currentWeaponType));
                                break;
                        }


                        // The center pellet already came from the switch, so these two make three
                        // in total.
                        if (currentWeaponType == WeaponType.Shotgun) // We need to do different firepattern for shotgun which has a weird pellet pattern - this MAY be somewhere else better
                        {
                            if (isBulletPrefabsPooled != true)
                            {
                                Instantiate(shotgunBulletPrefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
                                Instantiate(shotgunBulletPrefab, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
                                
                                
                            }
                            else
                            {
                                Transform enemyBulletPrefabLeft = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabLeft, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
                                
                                Transform enemyBulletPrefabRight = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabRight, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
                            }
                        }
                        // The super shotgun adds four more pellets to the center one, five in
                        // total.
                        if (currentWeaponType == WeaponType.SuperShotgun) // We need to do different firepattern for shotgun which has a weird pellet pattern - this MAY be somewhere else better
                        {
                            if (isBulletPrefabsPooled != true)
                            {
                                Instantiate(superShotgunBulletPrefab, bulletSpawnPointLeft.position, bulletSpawnPointLeft.rotation);
                                Instantiate(superShotgunBulletPrefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
                                Instantiate(superShotgunBulletPrefab, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
                                Instantiate(superShotgunBulletPrefab, bulletSpawnPointRight.position, bulletSpawnPointRight.rotation);
                                
                            }
                            else
                            {
                                Transform enemyBulletPrefabLeft = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabLeft, bulletSpawnPointLeft.position, bulletSpawnPointLeft.rotation);
                                
                                Transform enemyBulletPrefabLeftCenter = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabLeftCenter, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
                                
                                Transform enemyBulletPrefabRightCenter = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabRightCenter, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
                                
                                Transform enemyBulletPrefabRight = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                                PoolManager.Pools["Projectiles"].Spawn(enemyBulletPrefabRight, bulletSpawnPointRight.position, bulletSpawnPointRight.rotation);
                            }
                        }

                        // Shake applies once per shot, after all pellets have spawned.
                        if (enemyHasWeaponKickBack == true)
                        {
                            CameraController.AddScreenShakeOverTime(weaponCameraShake, lengthOfCameraShakeInSeconds);
                        }
                    }

                    else if(bulletsToShoot > 1) 
                    {
                        

                        // Rotation accumulates, so the volley fans out by multiShotRadius in total
                        // from wherever the muzzle was left last time.
                        for(int i = 0; i < bulletsToShoot; i ++) 
                        {
                            // The muzzle turns before each spawn, so the first bullet already
                            // carries one step of rotation.
                            muzzle.Rotate(new Vector3(0, 0, multiShotRadius / bulletsToShoot));
                            // Spawns at the enemy's position with only the muzzle's rotation, not
                            // the muzzle's position.
                            Instantiate(bulletPrefab, transform.position, muzzle.rotation);

                            if (useMultiShotDelay == true)
                            {
                                // Yields inside the for loop, so the volley spreads over several
                                // frames while the enemy stands still.
                                yield return MultiShotDelayEntry;
                            }
                            if (mainSpriteforMultiShotColorChange != null)
                            {
                               // Even indexes show red and odd ones white, giving a flicker across
                               // the volley.
                               mainSpriteforMultiShotColorChange.color = i % 2 == 0 ? Color.red : Color.white;
                            }
                            // A random clip from speakSFX plays at the enemy for each bullet.
                            if (speakSFX.Length > 0)
                            {
                                AudioSource.PlayClipAtPoint(speakSFX[UnityEngine.Random.Range(0, speakSFX.Length)], transform.position);
                            }
                            
                        }
                        if (mainSpriteforMultiShotColorChange != null)
                        {
                            // Resets the sprite to white even when the volley ended on a red
                            // bullet.
                            mainSpriteforMultiShotColorChange.color = Color.white;
                        }
                    }
                    else
                    {
                        // A single shot uses the enemy's own rotation, which FacePlayer has just
                        // turned toward the player.
                        Instantiate(bulletPrefab, transform.position, transform.rotation);
                        if (shootSfx != null)
                        {
                            AudioSource.PlayClipAtPoint(shootSfx, transform.position);
                        }
                    }
                }
                
                // The pause between shots; it runs even when shoots is false.
                yield return DelayInSecondsBetweenShotsEntry;
            }
            else
            {
				// If he can't see the player.
                _rigidbody.velocity = Vector3.zero;
                // Idle state while the player is out of sight; the loop checks again next frame.
                if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, false);
                if (_audio != null) _audio.enabled = false;
                if (legacyCharacter != null) legacyCharacter.animation.CrossFade("Idle");
            }

            // Yields once more after every branch, so even an immediate repeat of the cycle waits
            // a frame.
            yield return null;
        }
    }

    #region Weapon Firerate
    /// <summary>
    /// Maps the current weapon to its fire rate as the pause between cycles. Types not listed keep
    /// the inspector delay.
    /// </summary>
    private void setFireRate()
    {
        switch (currentWeaponType)
        {
            case WeaponType.Gun:
                delayInSecondsBetweenShots = gunFireRate;
                break;
            case WeaponType.MachineGun:
                delayInSecondsBetweenShots = machineGunFireRate;
                break;
            case WeaponType.Shotgun:
                delayInSecondsBetweenShots = shotgunFireRate;
                break;
            case WeaponType.SuperShotgun:
                delayInSecondsBetweenShots = superShotgunFireRate;
                break;
            case WeaponType.RocketLauncher:
                delayInSecondsBetweenShots = rocketLauncherFireRate;
                break;
            case WeaponType.Flamethrower:
                delayInSecondsBetweenShots = flamethrowerFireRate;
                break;
            case WeaponType.Grenade:
                delayInSecondsBetweenShots = grenadeFireRate;
                break;
            case WeaponType.Lightning:
                delayInSecondsBetweenShots = lightningFireRate;
                break;
            case WeaponType.Knife:
                delayInSecondsBetweenShots = knifeFireRate;
                break;
            case WeaponType.Chainsaw:
                delayInSecondsBetweenShots = chainsawFireRate;
                break;
        }
    }
    #endregion Weapon Firerate
    #endregion Movement and Fire Routines

    #region JPS Movement

    /// <summary>
    /// Start's loop sets the same Rigidbody velocity, so while JPS is active both movement sources
    /// write it.
    /// </summary>
    private void FixedUpdate()
    {
        if (useJPS == true)
        {
            if (thisEnemyHasAlreadyBeenAlarmed == true || alwaysUseJPS == true)
            {
                if (isNavigatingToPlayer == true)
                {
                    //If isNavigatingToPlayer go towards next waypoint in path
                    FixedUpdate_WhilstNavigatingToPlayer();
                }
                else
                {
                    //Point and move in random direction ignoring things.
                    FixedUpdate_WhilstRoaming();
                }

            }
        }
    }

    /// <summary>
    /// Follows _pathToPlayer front to back at navigatingToPlayerSpeed, and does nothing while there
    /// is no player.
    /// </summary>
    private void FixedUpdate_WhilstNavigatingToPlayer()
    {
        if (Player.Current == null) { return; }

        Vector3 myPosition = transform.position;

        // Reads the head waypoint first; a waypoint counts as reached within 3 units.
        Vector3 targetPosition = _pathToPlayer[0];

        // A waypoint counts as reached within 3 units. Reaching the last one ends navigation, and
        // the random roaming in FixedUpdate_WhilstRoaming takes over again.
        if (Vector3.Distance(myPosition, targetPosition) < 3f)
        {
            _pathToPlayer.RemoveAt(0);
            if (_pathToPlayer.Count == 0)
            {
                isNavigatingToPlayer = false;
                return;
            }

            targetPosition = _pathToPlayer[0];
        }

        // The direction is recomputed each physics step from the current position, so the enemy
        // corrects its course as it moves.
        Vector3 dir = (targetPosition - myPosition).normalized;
        // Clearing angular velocity keeps collisions from spinning the body while it follows the
        // path.
        _rigidbody.angularVelocity = Vector3.zero;
        _rigidbody.velocity = dir * navigatingToPlayerSpeed;
    }

    /// <summary>
    /// Drifts with the same aggressive, defensive or neutral direction rule as Start, and switches
    /// to path following once the player is farther than maximumRangeFromPlayer.
    /// </summary>
    private void FixedUpdate_WhilstRoaming()
    {
        if (Player.Current == null) { return; }

        Vector3 myPosition = transform.position;
        Vector3 targetPosition = Player.Current.transform.position;

        Vector3 dir = ((Vector3)UnityEngine.Random.insideUnitCircle + transform.up).normalized;

        if (isEnemyAggressive == true)
        {
            // Jitter is redrawn every physics step here, unlike Start's fixed direction per burst.
            dir = ((Vector3)UnityEngine.Random.insideUnitCircle - (targetPosition - myPosition) * -1).normalized;
        }
        else if (isEnemyDefensive == true)
        {
            dir = ((Vector3)UnityEngine.Random.insideUnitCircle - (targetPosition - myPosition) * 2).normalized;
        }
        else
        {
            dir = ((Vector3)UnityEngine.Random.insideUnitCircle + transform.up).normalized;
        }

        _rigidbody.velocity = dir * moveSpeed;

        // Moving is set true every step, whatever the velocity.
        if (_animator != null) _animator.SetBool(AnimatorPropertyKeys.Moving, true);

        if (Vector3.Distance(myPosition, targetPosition) > maximumRangeFromPlayer)
        {
            // FindPath's result becomes the navigation flag, and the list given to it is then read
            // as the path.
            isNavigatingToPlayer = Pathfinder.FindPath(myPosition, targetPosition, _pathToPlayer);
            if (isNavigatingToPlayer == true)
            {
                //remove the first result because it is where we currently are
                _pathToPlayer.RemoveAt(0);
            }
            
        }
    }

    /// <summary>
    /// Moves the enemy onto the player and ends navigation; it needs Player.Current to be set.
    /// </summary>
    private void TeleportToPlayer()
    {
        transform.position = Player.Current.transform.position;
        isNavigatingToPlayer = false;
    }
    #endregion JPS Movement


    #region Update Loop
    private void Update()
    {
        // Clears angular velocity every frame, so collisions cannot leave the body spinning.
        _rigidbody.angularVelocity = Vector3.zero;
		// Touch-damage cooldown; the collision callbacks reset it.
		secondsSinceLastDamage += Time.deltaTime;
        

        if (dropItemAfterSomeTime == true && keepRepeatingTheItemDrop == true)
        {
            // Example: with 5 seconds the drop spawns on the first frame after the count passes 5,
            // then the count restarts from 0.
            if (secondsSinceLastItemDrop > secondsItemInSeconds)
            {
                if (isDropItemPrefabPooled == false)
                {	
                    Instantiate(dropItemAfterSomeTimePrefab, transform.position - Vector3.forward, Quaternion.identity);
                }
                else
                {

                    PoolManager.Pools["Projectiles"].Spawn(dropItemAfterSomeTimePrefab, transform.position - Vector3.forward, Quaternion.identity);

                }
                secondsSinceLastItemDrop = 0f; // So we dont have both items deadbody with Item and Item drop at same time, we add this
                if (repeatDropingItem == false)
                {
                    keepRepeatingTheItemDrop = false;
                }
            }
            else
            {
                // The frame that drops adds no time, so each cycle starts counting on the next
                // frame.
                secondsSinceLastItemDrop += Time.deltaTime;
            }  
        }

        if (showHealthMeter == true)
        {
            // Example: HP 1 of 2 gives 0.5, halving the meter's x scale.
            percentHP = (HP * 1f / (startingHP * 1f));
            if (healthMeterGameObject != null)
            {
                healthMeterGameObject.transform.localScale = new Vector3(percentHP, 1, 1);
            }
            else
            {
                // Logs every frame while the meter is enabled but unassigned.
                Debug.Log("Hiding Enemy health meter because it was not assigned.");
            }
        }
    }
    #endregion Update Loop
	
	#region Touch and Damage Player on collision Routines
   
    /// <summary>
    /// First contact damages a Player, Sidekick or ArmorShard object through its own TakeDamage,
    /// passing this enemy's position and the collision's relative velocity.
    /// </summary>
    private void OnCollisionEnter(Collision collisionInfo)
    {
        if (secondsSinceLastDamage > damageInterval)
        {
            if (collisionInfo.gameObject.CompareTag("Player") && damageInflictedOnTouch > 0)
            {
                collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            } 
            else if (collisionInfo.gameObject.CompareTag("Sidekick") && damageInflictedOnTouch > 0)
		    {
                collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
		    }
            else if (collisionInfo.gameObject.CompareTag("ArmorShard") && damageInflictedOnTouch > 0)
            {
                collisionInfo.gameObject.GetComponent<ArmorShardDamager>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            // Resets on any collision once the interval has passed, including hits on walls or
            // other untagged objects.
            secondsSinceLastDamage = 0f;
        }
    }

	
	/// <summary>
	/// Repeats the contact damage while touching, on the same cooldown as OnCollisionEnter.
	/// </summary>
	private void OnCollisionStay(Collision collisionInfo)
    {
        if (secondsSinceLastDamage > damageInterval)
        {
            if (collisionInfo.gameObject.CompareTag("Player") && damageInflictedOnTouch > 0)
            {
                collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);                
                // Only an object named exactly Enemy-Alligator also plays the FireKnife trigger on
                // a bite.
                if (gameObject.name == "Enemy-Alligator")
                {
                    _animator.SetTrigger("FireKnife");
                }
            }
            else if (collisionInfo.gameObject.CompareTag("Sidekick") && damageInflictedOnTouch > 0)
            {
                collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
                if (gameObject.name == "Enemy-Alligator")
                {
                    _animator.SetTrigger("FireKnife");
                }
            }
            else if (collisionInfo.gameObject.CompareTag("ArmorShard") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Sidekick!!!");               
            }
            secondsSinceLastDamage = 0f;
        }
    }

    private void OnCollisionExit(Collision collisionInfo)
    {        
    }


    /// <summary>
    /// An Alarm trigger alarms this enemy only while the alarmed flag is unset; unarmed enemies
    /// never set it, so each entry doubles their speed again.
    /// </summary>
    private void OnTriggerEnter(Collider colliderInfo)
    {
        if (colliderInfo.gameObject.CompareTag("Alarm") && thisEnemyHasAlreadyBeenAlarmed == false)
        {
            AlarmMe();
        }
    }
    #endregion Touch and Damage Player on collision Routines
}
