/*
 * Drives a companion character that follows the player's lead: it moves with the left stick, aims
 * at the player's reticle, fires whichever weapon type is current, takes damage, and on death
 * breaks into loose physics pieces. FixedUpdate picks one movement mode each physics step: idle
 * after reaching the exit, idle while still a prisoner, following a pathfinding route back to the
 * player, or direct stick control. Update runs aiming, shot timing and the power-up timers, which
 * live in static fields shared by every Sidekick and are switched on by other code. Changing HP
 * drives the hurt flash and death, and a prisoner is unlocked by a collision. Awake stores each
 * new sidekick in a static instance, so the static accessors reach whichever one woke last.
 */
using UnityEngine;
using System.Collections;
using InControl;
using System.Collections.Generic;
using PathologicalGames;
using TileSystem;

public class Sidekick : MonoBehaviour, Damageable
{
  [SerializeField]
  protected float moveSpeed = 5f;

  /// <summary>
  /// Cached in Awake. Both movement modes write its velocity directly every physics step, rather
  /// than adding forces.
  /// </summary>
  private Rigidbody _rigidbody;

  /// <summary>
  /// When true, Update still advances the shot timer but skips Fire, and freeing a prisoner leaves
  /// the gun object hidden.
  /// </summary>
  [SerializeField]
  protected bool sidekickHasNoWeapons = false;
  [SerializeField]
  protected LineRenderer lineRenderer; 
  [SerializeField]
  protected ParticleSystem muzzleSmoke;
  [SerializeField]
  protected Transform bulletSpawnPointLeft;
  [SerializeField]
  protected Transform bulletSpawnPointLeftCenter;
  [SerializeField]
  protected Transform bulletSpawnPoint;
  [SerializeField]
  protected Transform bulletSpawnPointRightCenter; 
  [SerializeField]
  protected Transform bulletSpawnPointRight;
  public bool isBrassBitPrefabPooled = true; 
  [SerializeField]
  protected GameObject brassBit;
  [SerializeField]
  protected Transform brassSpawnPoint;
  [SerializeField]
  protected GameObject sidekickGunGameObject;
  /// <summary>
  /// Picks how the blood effect is made: a spawn from the "Projectiles" pool, or an Instantiate
  /// that is destroyed after 1 second.
  /// </summary>
  [SerializeField]
  protected bool isBloodPrefabPooled = true;
  [SerializeField]
  protected GameObject bloodPrefab;
  [SerializeField]
  protected bool isDeathPrefabPooled = true;
  [SerializeField]
  protected GameObject deathPrefab;
  /// <summary>
  /// Each of the five flash cycles holds red this long, then white for 0.033 s. With 0.05 the whole
  /// flash lasts about 5 × (0.05 + 0.033) = 0.415 s.
  /// </summary>
  [SerializeField]
  protected float timeObjectTurnsRedOnTakeDamage = 0.05f;
  [SerializeField]
  protected float timeTillDestroyDeathPrefab = 1f;
  /// <summary>
  /// Copied into both HP and maxHP in Awake, so it must be above zero. A value of 0 makes the Awake
  /// assignment reach zero HP and call Die at once.
  /// </summary>
  [SerializeField]
  protected int startingHP;
  /// <summary>
  /// Overwritten by startingHP in Awake, so the inspector value here has no effect at runtime. It
  /// is the denominator of the health meter.
  /// </summary>
  public int maxHP = 10;

  [SerializeField]
  protected AudioClip[] hurtSFX;
  [SerializeField]
  protected AudioSource hurtSource;

  public float damageInterval = 2f;
  float secondsSinceLastDamage = 0;

  /// <summary>
  /// The power-up flags, durations and rates are static, so every sidekick reads the same values.
  /// Each instance keeps its own elapsed-time counter.
  /// </summary>
  public static bool rapidFireEnabled = false;
  public static float lengthOfRapidFireInSeconds = 5f;
  float secondsSinceRapidFireBegan = 0f;

  public static bool rapidSpeedEnabled = false;
  public static float lengthOfRapidSpeedInSeconds = 5f;
  float secondsSinceRapidSpeedBegan = 0f;
  /// <summary>
  /// Divides the weapon's fire interval while rapid fire is on. For example, 0.5 s / 2 gives a shot
  /// every 0.25 s.
  /// </summary>
  public static float adjustableFireRate = 1f;
  /// <summary>
  /// Multiplies the stick velocity while rapid speed is on.
  /// </summary>
  public static float adjustableSpeedRate = 1f;

  public static bool invincibilityEnabled = false;
  public static float lengthOfInvincibilityInSeconds = 5f;
  float secondsSinceInvincibilityBegan = 0f;

  public static bool playerScaleEnabled = false;
  public static float lengthOfPlayerScaleInSeconds = 5f;
  float secondsSincePlayerScaleBegan = 0f;
  /// <summary>
  /// Applied to x and y only. z keeps defaultPlayerScale.
  /// </summary>
  public static float newPlayerScale = 1f;
  public static float defaultPlayerScale = 1f;

  /// <summary>
  /// On expiry, Update puts currentWeaponType back to the type captured in Start.
  /// </summary>
  public static bool changeWeaponEnabled = false;
  public static float lengthOfChangeWeaponInSeconds = 5f;
  float secondsSinceChangeWeaponBegan = 0f;

  /// <summary>
  /// The Time.time value after which the next shot may fire.
  /// </summary>
  private float nextFire = 0f;
  /// <summary>
  /// Refreshed from the current weapon's rate by setFireRate just before each shot.
  /// </summary>
  private float fireRate = 0.5f;
  public bool isBulletPrefabsPooled = true;
  /// <summary>
  /// Inspector choice. Start copies it into defaultWeaponType, which power-up expiry restores, and
  /// into currentWeaponType, which Fire and setFireRate read.
  /// </summary>
  public WeaponType weaponType;
  private WeaponType defaultWeaponType;
  private WeaponType currentWeaponType;

  public float gunFireRate = 0.5f;
  [SerializeField]
  protected Bullet bulletPrefab;
  [SerializeField]
  protected AudioSource gunFireSFX;
  public float gunKickBack = 0.1f;

  public float machineGunFireRate = 0.1f;
  [SerializeField]
  protected Bullet machineGunBulletPrefab;
  [SerializeField]
  protected AudioSource machineGunFireSFX;
  public float machineGunKickBack = 0.1f;

  public float shotgunFireRate = 0.5f;
  [SerializeField]
  protected Bullet shotgunBulletPrefab;
  [SerializeField]
  protected AudioSource shotgunFireSFX;
  public float shotgunKickBack = 0.2f;

  public float superShotgunFireRate = 0.5f;
  [SerializeField]
  protected Bullet superShotgunBulletPrefab;
  [SerializeField]
  protected AudioSource superShotgunFireSFX;
  public float superShotgunKickBack = 0.3f;

  public float rocketLauncherFireRate = 0.5f;
  [SerializeField]
  protected Bullet rocketLauncherBulletPrefab;
  [SerializeField]
  protected AudioSource rocketLauncherFireSFX;
  public float rocketLauncherKickBack = 0.1f;

  public float flamethrowerFireRate = 0.1f;
  [SerializeField]
  protected Bullet flamethrowerBulletPrefab;
  [SerializeField]
  protected AudioSource flamethrowerFireSFX;
  /// <summary>
  /// Half-width of the random spread in degrees. 30 gives a z rotation anywhere from -30 to 30
  /// around the spawn point's facing.
  /// </summary>
  public float flameArc = 30f;
  public float flamethrowerKickBack = 0f;

  public float grenadeFireRate = 0.5f;
  [SerializeField]
  protected Bullet grenadeBulletPrefab;
  [SerializeField]
  protected AudioSource grenadeFireSFX;
  public float grenadeArc = 30f;
  public float grenadeKickBack = 0.1f;

  public float lightningFireRate = 0.5f;
  [SerializeField]
  protected Bullet lightningBulletPrefab;
  [SerializeField]
  protected AudioSource lightningFireSFX;
  public float lightningArc = 15f;
  public float lightningKickBack = 0.1f;

  /// <summary>
  /// Stays true after freeing. It is sidekickHasBeenFreedByPlayerTouch that unlocks firing and
  /// movement.
  /// </summary>
  public bool isPrisoner;
  private bool sidekickHasBeenFreedByPlayerTouch = false;
  [SerializeField]
  protected GameObject prisonerFreedPrefab;
  [SerializeField]
  protected GameObject prisonerPopupPrefab;
  [SerializeField]
  protected AudioSource prisonerFreedSFX;
  /// <summary>
  /// Public mirror of the freed state. Start sets it false for prisoners and any freeing branch
  /// sets it true.
  /// </summary>
  [HideInInspector]
  public bool sidekickIsFree = true;

  /// <summary>
  /// When true, FixedUpdate runs only the empty exit handler, so the sidekick stops being driven.
  /// </summary>
  public bool sidekickHasMadeItToTheExit = false;

  [SerializeField]
  protected bool showHealthMeter = true;
  [SerializeField]
  protected GameObject healthMeterGameObject;
  private float percentHP;

  /// <summary>
  /// Beyond this distance from the player, direct control hands over to pathfinding or teleporting.
  /// </summary>
  public float maximumRangeFromPlayer = 6f;
  /// <summary>
  /// While following a path, stick input only cancels it once the sidekick is this close to the
  /// player.
  /// </summary>
  public float interruptNavigatingToPlayerWithinRange = 3f;
  public float navigatingToPlayerSpeed = 5f;
  /// <summary>
  /// Filled by Pathfinder.FindPath and consumed from the front. Each waypoint is removed as it is
  /// reached.
  /// </summary>
  private List<Vector3> _pathToPlayer = new List<Vector3>();
  private bool isNavigatingToPlayer = false;

  /// <summary>
  /// The last Sidekick to run Awake. The static Transform property and StaticHP read through it.
  /// </summary>
  protected static Sidekick instance;

  public float reticleMultiplier = 1f;
  public float reticleZ = -1f;
  public float lineLength =  8f;
  /// <summary>
  /// Stored by TakeDamage so Die can fling the body pieces along the last hit's direction.
  /// </summary>
  protected Vector3 lastDamageVelocity;
  protected Animator animator;
  protected int _hp;
  protected bool isDead;

  /// <summary>
  /// Returns null when no sidekick has woken. Unity's overloaded == also reports a destroyed
  /// instance as null.
  /// </summary>
  public static Transform Transform
  {
    get
    {
      if (instance == null)
      {
        return null;
      }
      return instance.transform;

    }
  }

  /// <summary>
  /// Does nothing while the Player class's invincibility flag is set or the level is complete. It
  /// reads Player.invincibilityEnabled, not Sidekick.invincibilityEnabled.
  /// </summary>
  public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived)
  {
    if (!Player.invincibilityEnabled && !LevelControl.isLevelComplete)
    {
      if (isBloodPrefabPooled)
      {
        // The blood effect spawns one unit lower on z than the hit point.
        PoolManager.Pools["Projectiles"].Spawn(bloodPrefab, position - Vector3.forward, Quaternion.identity);
      }
      else
      {
        GameObject blood = (GameObject)Instantiate(bloodPrefab, position - Vector3.forward, Quaternion.identity);
        Destroy(blood.gameObject, 1f);
      }

      lastDamageVelocity = velocity;

      // Example: HP 3 with 5 damage gives -2, so HP becomes 0 and the setter calls Die.
      int newHP = HP - damageReceived;
      if (newHP < 0)
      {
        HP = 0;
      }
      else
      {
        HP = newHP;
      }
    }
  }

  /// <summary>
  /// An instance property that forwards to the static instance. Any Sidekick therefore reads and
  /// writes the HP of the one that woke last, and access throws when instance is null.
  /// </summary>
  public int StaticHP
  {
    get
    {
      return instance.HP;
    }
    set
    {
      instance.HP = value;
    }
  }

  public int HP
  {
    get
    {
      return _hp;
    }
    set
    {
      // Hurt feedback runs only when HP drops. Heals and equal values skip it. hurtSFX must not be
      // empty, because Random.Range(0, 0) returns 0 and indexing an empty array throws.
      if (value < _hp)
      {
        hurtSource.clip = hurtSFX[Random.Range(0, hurtSFX.Length)];
        hurtSource.Play();
        // Every hit starts a new flash coroutine, so rapid hits run several flashes at once that
        // overwrite each other's colours.
        StartCoroutine(flashHurt());
      }

      // HP is clamped at zero, and reaching zero calls Die. Setting 0 again on an already dead
      // object calls Die again, which acts only the first time.
      _hp = Mathf.Max(0, value);

      if (_hp == 0)
      {
        Die();
      }
    }
  }

  protected IEnumerator flashHurt()
  {
    // The renderer list is taken once when the flash starts. Parts tagged
    // DestroyThisBodyPartOnDeath keep their colour throughout.
    SpriteRenderer[] spriteRendererComponents = GetComponentsInChildren<SpriteRenderer>();

    for( int i = 0; i < 5; i++ )
    {
      foreach (SpriteRenderer spriteRenderer in spriteRendererComponents)
      {
        if (!spriteRenderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
        {
          spriteRenderer.color = Color.red;
        }
      }

      yield return new WaitForSeconds(timeObjectTurnsRedOnTakeDamage);

      foreach (SpriteRenderer spriteRenderer in spriteRendererComponents)
      {
        if (!spriteRenderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
        {
          spriteRenderer.color = Color.white;
        }
      }

      yield return new WaitForSeconds(0.033f);
    }
  }

  void Awake()
  {
    instance = this;
    // HP is set before maxHP. Since _hp starts at 0, this assignment never counts as damage, so no
    // hurt sound or flash plays.
    HP = startingHP;
    maxHP = startingHP;

    _rigidbody = GetComponent<Rigidbody>();
  }

  void Start()
  {
    // The animator is fetched in Start, so Fire and the movement code rely on Start having run
    // first.
    animator = GetComponent<Animator>();

    // Remembers the starting weapon so the change-weapon power-up can restore it.
    defaultWeaponType = weaponType;
    currentWeaponType = weaponType;
    setFireRate();

    // A prisoner starts with its gun and the health bar's parent hidden. A freeing collision shows
    // them again.
    if (isPrisoner)
    {
      sidekickGunGameObject.SetActive(false);
      if (healthMeterGameObject != null)
      {
        healthMeterGameObject.transform.parent.gameObject.SetActive(false);
      }
    }

    if (isPrisoner)
    {
      // Prisoners use layer 18 until freed, when OnCollisionEnter switches them to layer 11.
      gameObject.layer = 18;
      sidekickIsFree = false;
    }
  }

  /// <summary>
  /// Maps currentWeaponType to its inspector fire interval. An unmatched type logs an error and
  /// leaves fireRate at its previous value.
  /// </summary>
  void setFireRate()
  {
    switch (currentWeaponType)
    {
      case WeaponType.Gun:
        fireRate = gunFireRate;
        break;
      case WeaponType.MachineGun:
        fireRate = machineGunFireRate;
        break;
      case WeaponType.Shotgun:
        fireRate = shotgunFireRate;
        break;
      case WeaponType.SuperShotgun:
        fireRate = superShotgunFireRate;
        break;
      case WeaponType.RocketLauncher:
        fireRate = rocketLauncherFireRate;
        break;
      case WeaponType.Flamethrower:
        fireRate = flamethrowerFireRate;
        break;
      case WeaponType.Grenade:
        fireRate = grenadeFireRate;
        break;
      case WeaponType.Lightning:
        fireRate = lightningFireRate;
        break;
      default:
        Debug.LogError(string.Format("Unexpected gun type '{0}.", currentWeaponType));
        break;
    }
  }

  /// <summary>
  /// The checks run in priority order. Reaching the exit overrides everything, an unfreed prisoner
  /// stays still, and an active route beats stick input.
  /// </summary>
  void FixedUpdate()
  {
    if (sidekickHasMadeItToTheExit)
    {
      FixedUpdate_WhilstHasReachedExit();
    }
    else if (isPrisoner && !sidekickHasBeenFreedByPlayerTouch)
    {
      FixedUpdate_WhilstHeldPrisoner();
    }
    else if (isNavigatingToPlayer)
    {
      FixedUpdate_WhilstNavigatingToPlayer();
    }
    else
    {
      FixedUpdate_WhilstUnderPlayerControl();
    }
  }

  void FixedUpdate_WhilstHasReachedExit()
  {
  }

  void FixedUpdate_WhilstHeldPrisoner()
  {
    //don't do anything as this is just waiting for the player to free the sidekick
  }

  void FixedUpdate_WhilstNavigatingToPlayer()
  {
    var device = InputManager.ActiveDevice;

    if (Player.Current == null)
    {
      return;
    }

    var sidekickPosition = transform.position;
    // A waypoint closer than 3 units counts as reached and is dropped. If that empties the list,
    // navigation ends and the next step returns to stick control.
    var waypoint = _pathToPlayer[0];

    if (Vector3.Distance(sidekickPosition, waypoint) < 3f)
    {
      _pathToPlayer.RemoveAt(0);
      if (_pathToPlayer.Count == 0)
      {
        isNavigatingToPlayer = false;
        return;
      }

      waypoint = _pathToPlayer[0];
    }

    // If the sidekick's position is solid according to Pathfinder, it jumps onto the player
    // instead of steering.
    if (Pathfinder.IsPointSolid(sidekickPosition))
    {
      TeleportToPlayer();
      return;
    }

    // The velocity is set each step straight at the current waypoint, always at
    // navigatingToPlayerSpeed whatever the distance.
    var direction = (waypoint - sidekickPosition).normalized;

    _rigidbody.angularVelocity = Vector3.zero;
    _rigidbody.velocity = direction * navigatingToPlayerSpeed;

    // Stick input cancels the route only within interruptNavigatingToPlayerWithinRange of the
    // player. Farther away, the route continues regardless of input.
    if (Vector3.Distance(sidekickPosition, Player.Current.transform.position) <= interruptNavigatingToPlayerWithinRange)
    {
      if (!Mathf.Approximately(device.LeftStickX, 0f) || !Mathf.Approximately(device.LeftStickY, 0f))
      {
        isNavigatingToPlayer = false;
        return;
      }
    }
  }

  void FixedUpdate_WhilstUnderPlayerControl()
  {
    if (Player.Current == null)
    {
      return;
    }
    var sidekickPosition = transform.position;
    var playerPos = Player.Current.transform.position;

    var device = InputManager.ActiveDevice;

    // The stick's Vector2 converts to a Vector3 with z at 0, so motion stays in the x-y plane. A
    // full deflection gives speed moveSpeed.
    var moveDirection = device.LeftStick.Value;

    if (Sidekick.rapidSpeedEnabled)
    {
      // Example: moveSpeed 5, adjustableSpeedRate 2 and a full stick give 10 units per second.
      _rigidbody.velocity = moveDirection * moveSpeed * Sidekick.adjustableSpeedRate;
      _rigidbody.angularVelocity = Vector3.zero;
      animator.SetBool(AnimatorPropertyKeys.Moving, moveDirection.magnitude != 0);
    }
    else
    {
      _rigidbody.velocity = moveDirection * moveSpeed;
      _rigidbody.angularVelocity = Vector3.zero;
      animator.SetBool(AnimatorPropertyKeys.Moving, moveDirection.magnitude != 0);
    }

    // Stick movement is applied first and the leash checked afterwards. Past the range, a found
    // path switches the next FixedUpdate to route-following with its first entry discarded, and a
    // failed search teleports the sidekick onto the player.
    if (Vector3.Distance(sidekickPosition, playerPos) > maximumRangeFromPlayer)
    {
      isNavigatingToPlayer = Pathfinder.FindPath(sidekickPosition, playerPos, _pathToPlayer);
      if (isNavigatingToPlayer)
      {
        _pathToPlayer.RemoveAt(0);
      }
      else
      {
        TeleportToPlayer();
      }
    }
  }

  /// <summary>
  /// Needs Player.Current to be non-null, which both callers check first. Only the position
  /// changes, so the rigidbody keeps its velocity until the next step overwrites it.
  /// </summary>
  void TeleportToPlayer()
  {
    transform.position = Player.Current.transform.position;
    isNavigatingToPlayer = false;
  }

  void Update()
  {    
    var device = InputManager.ActiveDevice;

    // Redraws the aim line lineLength units along transform.up every frame, because the sidekick
    // rotates every frame.
    lineRenderer.SetPosition(0, lineRenderer.transform.position );
    lineRenderer.SetPosition(1, lineRenderer.transform.position + (transform.up * lineLength));

    // Turns the sidekick toward the player's reticle, so every sidekick aims where the player
    // aims.
    if (Player.Current != null)
      transform.rotation = transform.GetLookAt2DRotation(Player.Current.ReticuleTransform.position);
    
    // Unfreed prisoners cannot fire. Non-prisoners and freed prisoners can.
    if ((!isPrisoner) || sidekickHasBeenFreedByPlayerTouch)
    {
      if (device.Action1.IsPressed || device.LeftTrigger.IsPressed || device.RightTrigger)
      { 
        // Example: at Time.time 10.2 with fireRate 0.5, nextFire becomes 10.7. With rapid fire at
        // rate 2 it becomes 10.45.
        if (Time.time > nextFire)
        {
          // Called per shot so a weapon change by the power-up takes effect on the next shot.
          setFireRate();

          if (rapidFireEnabled)
          {
            nextFire = Time.time + (fireRate / adjustableFireRate);
          }
          else
          {
            nextFire = Time.time + fireRate;
          }

          // The timer advances even without weapons, so enabling weapons later does not release a
          // queued shot.
          if (!sidekickHasNoWeapons) Fire(); 
        }
      }
    }

    secondsSinceLastDamage += Time.deltaTime;

    // Each power-up below is timed by this instance. On expiry it resets the shared static flags
    // and durations, which affects every reader of those statics; the other sidekicks then see the
    // flag off and start their own timers afresh.
    if (rapidSpeedEnabled)
    {
      if (lengthOfRapidSpeedInSeconds > secondsSinceRapidSpeedBegan)
      {
        secondsSinceRapidSpeedBegan += Time.deltaTime;
      }
      else
      {
        rapidSpeedEnabled = false;
        adjustableSpeedRate = 1f;
        lengthOfRapidSpeedInSeconds = 5f;
        secondsSinceRapidSpeedBegan = 0f;
      }
    }
    else
    {
      secondsSinceRapidSpeedBegan = 0f;
    }

    if (rapidFireEnabled)
    {
      if (lengthOfRapidFireInSeconds > secondsSinceRapidFireBegan)
      {
        secondsSinceRapidFireBegan += Time.deltaTime;
      }
      else
      {
        rapidFireEnabled = false;
        adjustableFireRate = 1f;
        lengthOfRapidFireInSeconds = 5f;
        secondsSinceRapidFireBegan = 0f;
      }
    }
    else
    {
      secondsSinceRapidFireBegan = 0f;
    }

    if (invincibilityEnabled)
    {
      if (lengthOfInvincibilityInSeconds > secondsSinceInvincibilityBegan)
      {
        secondsSinceInvincibilityBegan += Time.deltaTime;
      }
      else
      {
        invincibilityEnabled = false;
        // On expiry, the first object tagged "Damager" is destroyed, and the duration resets to 0
        // rather than 5.
        GameObject damageObject = GameObject.FindWithTag("Damager");
        Destroy(damageObject);
        lengthOfInvincibilityInSeconds = 0f;
        secondsSinceInvincibilityBegan = 0f;
      }
    }
    else
    {
      secondsSinceInvincibilityBegan = 0f;
    }

    if (playerScaleEnabled)
    {
      // The counter is 0 only on the first active frame, so the new scale is applied once. z stays
      // at the default: newPlayerScale 2 with default 1 gives (2, 2, 1).
      if (secondsSincePlayerScaleBegan == 0f)
      {
        transform.localScale = new Vector3(newPlayerScale, newPlayerScale, defaultPlayerScale);
      }

      if (lengthOfPlayerScaleInSeconds > secondsSincePlayerScaleBegan)
      {
        secondsSincePlayerScaleBegan += Time.deltaTime;
      }
      else
      {
        
        transform.localScale = new Vector3(defaultPlayerScale, defaultPlayerScale, defaultPlayerScale);
        playerScaleEnabled = false;
        newPlayerScale = 1f;
        lengthOfPlayerScaleInSeconds = 5f;
        secondsSincePlayerScaleBegan = 0f;
      }
    }
    else if (secondsSincePlayerScaleBegan > 0f)
    {
      transform.localScale = new Vector3(defaultPlayerScale, defaultPlayerScale, defaultPlayerScale);
      secondsSincePlayerScaleBegan = 0f;
    }

    if (changeWeaponEnabled)
    {
      if (lengthOfChangeWeaponInSeconds > secondsSinceChangeWeaponBegan)
      {
        secondsSinceChangeWeaponBegan += Time.deltaTime;
      }
      else
      {
        currentWeaponType = defaultWeaponType;
        changeWeaponEnabled = false;
        lengthOfChangeWeaponInSeconds = 0f;
        secondsSinceChangeWeaponBegan = 0f;
      }
    }
    else if (secondsSinceChangeWeaponBegan > 0f)
    {
      currentWeaponType = defaultWeaponType;
      secondsSinceChangeWeaponBegan = 0f;
    }

    if (showHealthMeter)
    {
      // The meter's x scale is HP / maxHP, capped at 1. For example, 7 of 10 HP gives 0.7.
      percentHP = ((HP * 1f) / (maxHP * 1f));
      if (percentHP > 1) percentHP = 1f;

      if (healthMeterGameObject != null)
      {
        healthMeterGameObject.transform.localScale = new Vector3(percentHP, 1, 1);
      }
    }
  }

  void Fire()
  {
    //force muzzle flash to emit E.G every shot...
    muzzleSmoke.Emit(10);

    // Flamethrower and grenade shots fire without the Fire animator trigger.
    if (currentWeaponType != WeaponType.Flamethrower && currentWeaponType != WeaponType.Grenade)
    {
      animator.SetTrigger(AnimatorPropertyKeys.Fire);
    }

    switch (currentWeaponType)
    {
      case WeaponType.Gun:
        gunFireSFX.Play();
        CameraController.AddScreenShake(transform.up * gunKickBack);
        if (isBulletPrefabsPooled)
        {
          // Gun, MachineGun, Shotgun and SuperShotgun look up the pooled prefab under the bullet
          // name plus " (Pooled)". RocketLauncher, Flamethrower, Grenade and Lightning use the
          // bare name, so the pool must register each one under the matching key.
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[bulletPrefab.name + " (Pooled)"];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        else
        {
          Instantiate(bulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        break;
      case WeaponType.MachineGun:
        machineGunFireSFX.Play();
        CameraController.AddScreenShake(transform.up * machineGunKickBack);
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[machineGunBulletPrefab.name + " (Pooled)"];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        else
        {
          Instantiate(machineGunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        break;
      case WeaponType.Shotgun:
        shotgunFireSFX.Play();
        CameraController.AddScreenShake(transform.up * shotgunKickBack);
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name + " (Pooled)"];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        else
        {
          Instantiate(shotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        break;
      case WeaponType.SuperShotgun:
        superShotgunFireSFX.Play();    
        CameraController.AddScreenShake(transform.up * superShotgunKickBack);
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name + " (Pooled)"];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        else
        {
          Instantiate(superShotgunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        break;
      case WeaponType.RocketLauncher:
        rocketLauncherFireSFX.Play();
        CameraController.AddScreenShake(transform.up * rocketLauncherKickBack);
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[rocketLauncherBulletPrefab.name];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        else
        {
          Instantiate(rocketLauncherBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
        }
        break;
      case WeaponType.Flamethrower:
        // Below a 0.1 s interval, the sound plays with probability fireRate / 0.1 (0.05 plays on
        // about half the shots). This keeps the looped sound from restarting every frame.
        if (fireRate < 0.1)
        {
          float shouldPlaySoundRandom = Random.Range(0f, 0.1f);
          if (shouldPlaySoundRandom < fireRate)
          {
            flamethrowerFireSFX.Play();
          }
        }
        else
        {
          flamethrowerFireSFX.Play();
        }
        CameraController.AddScreenShake(transform.up * flamethrowerKickBack);
        // The random z rotation is multiplied on the right, so the spread is measured from the
        // spawn point's own facing.
        Quaternion randomFlameRotationDegrees = Quaternion.Euler(0, 0, Random.Range(-flameArc, flameArc));
        Quaternion weaponSpraySpawnRotation = bulletSpawnPoint.rotation * randomFlameRotationDegrees;
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[flamethrowerBulletPrefab.name];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, weaponSpraySpawnRotation);
        }
        else
        {
          Instantiate(flamethrowerBulletPrefab, bulletSpawnPoint.position, weaponSpraySpawnRotation);
        }
        break;
      case WeaponType.Grenade:
        grenadeFireSFX.Play();
        CameraController.AddScreenShake(transform.up * grenadeKickBack);
        Quaternion randomGunRotationDegrees = Quaternion.Euler(0, 0, Random.Range(-grenadeArc, grenadeArc));
        Quaternion weaponSpawnRotation = bulletSpawnPoint.rotation * randomGunRotationDegrees;
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[grenadeBulletPrefab.name];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, weaponSpawnRotation);
        }
        else
        {
          Instantiate(grenadeBulletPrefab, bulletSpawnPoint.position, weaponSpawnRotation);
        }
        break;
      case WeaponType.Lightning:
        lightningFireSFX.Play();
        CameraController.AddScreenShake(transform.up * lightningKickBack);
        Quaternion randomLightningRotationDegrees = Quaternion.Euler(0, 0, Random.Range(-lightningArc, lightningArc));
        Quaternion lightningSpawnRotation = bulletSpawnPoint.rotation * randomLightningRotationDegrees;
        if (isBulletPrefabsPooled)
        {
          Transform gunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[lightningBulletPrefab.name];
          PoolManager.Pools["Projectiles"].Spawn(gunBulletPrefab, bulletSpawnPoint.position, lightningSpawnRotation);
        }
        else
        {
          Instantiate(lightningBulletPrefab, bulletSpawnPoint.position, lightningSpawnRotation);
        }
        break;
      default:
        break;
    }

    // The switch already fired the centre pellet. The shotgun adds two more at the inner side
    // points, for three in all.
    if (currentWeaponType == WeaponType.Shotgun)
    {
      if (isBulletPrefabsPooled)
      {
        Transform newGunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);

        Transform newGunBulletPrefab2 = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab2, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
      }
      else
      {
        Instantiate(shotgunBulletPrefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
        Instantiate(shotgunBulletPrefab, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
      }
    }

    // The super shotgun adds four pellets at all side points, for five in all with the centre one.
    if (currentWeaponType == WeaponType.SuperShotgun)
    {
      if (isBulletPrefabsPooled)
      {
        Transform newGunBulletPrefab = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab, bulletSpawnPointLeft.position, bulletSpawnPointLeft.rotation);

        Transform newGunBulletPrefab2 = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab2, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);

        Transform newGunBulletPrefab3 = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab3, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);

        Transform newGunBulletPrefab4 = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name + " (Pooled)"];
        PoolManager.Pools["Projectiles"].Spawn(newGunBulletPrefab4, bulletSpawnPointRight.position, bulletSpawnPointRight.rotation);
      }
      else
      {
        Instantiate(superShotgunBulletPrefab, bulletSpawnPointLeft.position, bulletSpawnPointLeft.rotation);
        Instantiate(superShotgunBulletPrefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
        Instantiate(superShotgunBulletPrefab, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
        Instantiate(superShotgunBulletPrefab, bulletSpawnPointRight.position, bulletSpawnPointRight.rotation);
      }
    }

  }

  /// <summary>
  /// A death effect spawns one unit lower on z. The screen then shakes, and the sprite body breaks
  /// apart before the root object is destroyed.
  /// </summary>
  protected void Die()
  {
    if (isDead) return;
    isDead = true;
    if (isDeathPrefabPooled)
    {
      PoolManager.Pools["Projectiles"].Spawn(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
    }
    else
    {
      GameObject death = (GameObject)Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
      Destroy(death.gameObject, timeTillDestroyDeathPrefab);
    }

    CameraController.AddScreenShakeOverTime(0.5f, 1f);
    // Every child sprite without a Shadow component and not tagged DestroyThisBodyPartOnDeath is
    // detached, given a collider and rigidbody on the "Brass" layer, and pushed by a random force
    // of 100 plus ten times the last hit velocity. A hit of (5,0,0) adds (50,0,0).
    foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
    {
      if (!spriteRenderer.GetComponent<Shadow>() && !spriteRenderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
      {
        //take off of parent
        spriteRenderer.transform.parent = null;
        //add component 
        spriteRenderer.gameObject.AddComponent(typeof(SphereCollider));
        // add rigid body
        Rigidbody unparentedComponent = (Rigidbody)spriteRenderer.gameObject.AddComponent(typeof(Rigidbody));
        //add to layer
        unparentedComponent.gameObject.layer = LayerMask.NameToLayer("Brass"); 
        //add angular drag
        unparentedComponent.angularDrag = 1f;
        //add constraints to fix vertically
        unparentedComponent.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
        //then add a force so it flys outwards
        unparentedComponent.AddForce(Random.onUnitSphere * 100f + lastDamageVelocity * 10f);

        spriteRenderer.color = Color.red;
      }
    }

    // Runs after the pieces are unparented, so they outlive the destroyed root while shadows and
    // tagged parts go with it.
    Destroy(gameObject);
  }

  /// <summary>
  /// A prisoner is freed by touching a Player-tagged object, a non-prisoner sidekick, or a prisoner
  /// that has already been freed, so rescues can chain through a group. The flag check in every
  /// branch means the rescue total increments once per sidekick.
  /// </summary>
  void OnCollisionEnter(Collision collisionInfo)
  {
    if (isPrisoner)
    {
      if (!sidekickHasBeenFreedByPlayerTouch && collisionInfo.gameObject.CompareTag("Player"))
      {
        sidekickHasBeenFreedByPlayerTouch = true;
        sidekickIsFree = true;
        gameObject.layer = 11;
        //increment level control save data
        LevelControl.IncrementRescueTotal();
        //play some flashy stuff
        GameObject freed = (GameObject)Instantiate(prisonerFreedPrefab, transform.position - Vector3.forward, Quaternion.identity);

        if (prisonerPopupPrefab != null)
        {
          // Activates an existing object rather than spawning a copy, so it stays active after the
          // first rescue that uses it.
          prisonerPopupPrefab.gameObject.SetActive(true);
        }

        Destroy(freed.gameObject, 1f);

        prisonerFreedSFX.Play();

        if (!sidekickHasNoWeapons)
        {
          sidekickGunGameObject.SetActive(true);
        }

        if (healthMeterGameObject != null)
        {
          healthMeterGameObject.transform.parent.gameObject.SetActive(true);
        }
      }
      else if (!sidekickHasBeenFreedByPlayerTouch && (collisionInfo.gameObject.CompareTag("Sidekick")) && (!collisionInfo.gameObject.GetComponent<Sidekick>().isPrisoner))
      {
        sidekickHasBeenFreedByPlayerTouch = true;
        sidekickIsFree = true;
        gameObject.layer = 11;
        //increment level control save data
        LevelControl.IncrementRescueTotal();
        //play some flashy stuff
        GameObject freed = (GameObject)Instantiate(prisonerFreedPrefab, transform.position - Vector3.forward, Quaternion.identity);

        if (prisonerPopupPrefab != null)
        {
          prisonerPopupPrefab.gameObject.SetActive(true);
        }

        Destroy(freed.gameObject, 1f);

        prisonerFreedSFX.Play();

        if (!sidekickHasNoWeapons)
        {
          sidekickGunGameObject.SetActive(true);
        }

        if (healthMeterGameObject != null)
        {
          healthMeterGameObject.transform.parent.gameObject.SetActive(true);
        }
      }
      else if (!sidekickHasBeenFreedByPlayerTouch
        && (collisionInfo.gameObject.CompareTag("Sidekick"))
        && collisionInfo.gameObject.GetComponent<Sidekick>().sidekickHasBeenFreedByPlayerTouch)
      {
        sidekickHasBeenFreedByPlayerTouch = true;
        sidekickIsFree = true;
        gameObject.layer = 11;
        //increment level control save data
        LevelControl.IncrementRescueTotal();
        //play some flashy stuff
        GameObject freed = (GameObject)Instantiate(prisonerFreedPrefab, transform.position - Vector3.forward, Quaternion.identity);

        if (prisonerPopupPrefab != null)
        {
          prisonerPopupPrefab.gameObject.SetActive(true);
        }

        Destroy(freed.gameObject, 1f);

        prisonerFreedSFX.Play();

        if (!sidekickHasNoWeapons)
        {
          sidekickGunGameObject.SetActive(true);
        }

        if (healthMeterGameObject != null)
        {
          healthMeterGameObject.transform.parent.gameObject.SetActive(true);
        }
      }
    }
  }

  void OnCollisionStay(Collision collisionInfo)
  {

  }

  void OnCollisionExit(Collision collisionInfo)
  {

  }
}
