/*
 * Drives the player-controlled character in a top-down scene. FixedUpdate turns the left stick
 * into rigidbody velocity and animation. Update draws an aim line, fires the current weapon when a
 * fire input is held and the cooldown has passed, ticks the timed power-ups and then places the
 * reticule. UpdateInput moves the reticule from mouse or right-stick input and rotates the player
 * to face it. Incoming hits go through TakeDamage into the HP setter, which plays hurt feedback
 * and calls Die at zero. Power-up state lives in public static fields that outlive this instance;
 * Update counts them down and restores defaults, and Die and Awake overwrite several of them.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using InControl;
using Rotorz.PixelCameraKit;

public class Player : MonoBehaviour, Damageable
{
	/// <summary>
	/// Set in Awake to the instance that woke last, and read through Current.
	/// </summary>
	private static Player s_Current;

	[SerializeField]
	protected GameObject legacyCharacter;

    [SerializeField]
    protected float moveSpeed = 5.0f;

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

    [SerializeField]
    protected Transform bloodSpawnPoint;

    [SerializeField]
    protected GameObject brassBit;

    [SerializeField]
    protected Transform brassSpawnPoint;

    [SerializeField]
    protected Transform reticule;

    [SerializeField]
    protected float timeObjectTurnsRedOnTakeDamage = 0.05f;

    [SerializeField]
    protected bool isBloodPrefabPooled = false;

    [SerializeField]
    protected GameObject bloodPrefab;

    [SerializeField]
    protected bool isDeathPrefabPooled = false;

    [SerializeField]
    protected GameObject deathPrefab;

    [SerializeField]
    protected int startingHP;

    [SerializeField]
    protected AudioClip[] hurtSFX;

    [SerializeField]
    protected AudioSource hurtSource;

    /// <summary>
    /// Static copy of startingHP written in Awake, so it stays readable after Die destroys the
    /// player object.
    /// </summary>
    public static int maxHP = 0;

    /// <summary>
    /// When above zero, Enemy or Prop objects touched take this much damage, at most once per
    /// damageInterval. At zero, touch damage is off because the timer below never advances.
    /// </summary>
    [SerializeField]
    protected int damageInflictedOnTouch = 0;
    /// <summary>
    /// Grows only while damageInflictedOnTouch is positive. Each collision callback that passes the
    /// interval check resets it.
    /// </summary>
    private float secondsSinceLastDamage = 0.0f;
    public float damageInterval = 2;

    /// <summary>
    /// Each power-up uses a flag, a duration and an elapsed counter. Update adds Time.deltaTime to
    /// the counter until it reaches the duration, then clears the flag and resets the values.
    /// adjustableFireRate divides the weapon cooldown, so a value of 2 halves it.
    /// </summary>
    public static bool rapidFireEnabled = false;
    public static float lengthOfRapidFireInSeconds = 0.0f;
    public static float secondsSinceRapidFireBegan = 0.0f;
    public static float adjustableFireRate = 1;

    /// <summary>
    /// adjustableSpeedRate multiplies movement speed while the flag is set; for example, moveSpeed
    /// 5 and rate 1.5 give a speed of 7.5.
    /// </summary>
    public static bool rapidSpeedEnabled = false;
    public static float lengthOfRapidSpeedInSeconds = 0.0f;
    public static float secondsSinceRapidSpeedBegan = 0.0f;
    public static float adjustableSpeedRate = 1;

    public static bool invincibilityEnabled = false;
    public static float lengthOfInvincibilityInSeconds = 0.0f;
    public static float secondsSinceInvincibilityBegan = 0.0f;

    /// <summary>
    /// newPlayerScale is applied to X and Y on the first frame of the power-up, with Z kept at
    /// defaultPlayerScale. All three axes return to defaultPlayerScale when it ends.
    /// </summary>
    public static bool playerScaleEnabled = false;
    public static float lengthOfPlayerScaleInSeconds = 0.0f;
    public static float secondsSincePlayerScaleBegan = 0.0f;
    public static float newPlayerScale = 1f;
    public static float defaultPlayerScale = 1f;

    /// <summary>
    /// While set, currentWeaponType may differ from defaultWeaponType, and expiry puts the default
    /// back.
    /// </summary>
    public static bool changeWeaponEnabled = false;
    public static float lengthOfChangeWeaponInSeconds = 0.0f;
    public static float secondsSinceChangeWeaponBegan = 0.0f;

    /// <summary>
    /// Time.time before which Update will not fire again.
    /// </summary>
    private float nextFire = 0.0f;
    /// <summary>
    /// Cooldown of the current weapon, refreshed by setFireRate just before each shot.
    /// </summary>
    private float fireRate = 0.5f;

	/// <summary>
	/// Scales the mouse's world point before the player position is subtracted. At 1 the reticule
	/// sits under the cursor unless the offset gets clamped.
	/// </summary>
	public float reticleMultiplier = 1.0f;
	/// <summary>
	/// World Z that the reticule is forced to on every update.
	/// </summary>
	public float reticleZ = -1f;

    /// <summary>
    /// Length in world units of the aim line drawn each frame along the player's up axis.
    /// </summary>
    public float lineLength = 8f;

	public static Player Current
	{
		get
		{
			return s_Current;
		}
	}

	[SerializeField]
	public WeaponType weaponType;
	/// <summary>
	/// Captured from weaponType in Start, so the change-weapon power-up can revert to it.
	/// </summary>
	private WeaponType defaultWeaponType;
	/// <summary>
	/// Public and static, this is the weapon that Fire and setFireRate actually use, rather than
	/// weaponType.
	/// </summary>
	public static WeaponType currentWeaponType;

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

    public float flamethrowerKickBack;
    public float flamethrowerFireRate = 0.1f;
    [SerializeField]
    protected Bullet flamethrowerBulletPrefab;
    [SerializeField]
    protected AudioSource flamethrowerFireSFX;
    /// <summary>
    /// Half-width in degrees of the random spread around the spawn point's rotation; 30 gives
    /// headings from -30 to +30.
    /// </summary>
    public float flameArc = 30f;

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

    public float knifeFireRate = 0.1f;
    [SerializeField]
    protected Bullet knifeBulletPrefab;
    [SerializeField]
    protected AudioSource knifeFireSFX;
    public float knifeKickBack;

    public float chainsawFireRate = 0.25f;
    [SerializeField]
    protected Bullet chainsawBulletPrefab;
    [SerializeField]
    protected AudioSource chainsawFireSFX;
    public float chainsawKickBack;

	/// <summary>
	/// Guards Die so the body-part break-up, death prefab and game-over run once, even if HP is set
	/// to zero again.
	/// </summary>
	private bool stopDoingThis = false;
    /// <summary>
    /// Velocity of the last accepted hit, added to the launch force of body parts in Die.
    /// </summary>
    protected Vector3 lastDamageVelocity;

    protected int _hp = 0;
    protected Animator animator;

    public Transform ReticuleTransform
    {
        get { return reticule; }
    }

    /// <summary>
    /// Hits are ignored while invincibility is on or the level is complete. Otherwise blood is
    /// spawned from the pool, or instantiated and destroyed after one second. HP then drops by
    /// damageReceived, clamped at zero; for example, HP 3 and damage 5 give 0, which makes the
    /// setter call Die.
    /// </summary>
    public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived)        
    {
        if(!invincibilityEnabled && !LevelControl.isLevelComplete)
        {
	        if(isBloodPrefabPooled)
	        {
	            PoolManager.Pools["Projectiles"].Spawn(bloodPrefab, bloodSpawnPoint.position, bloodSpawnPoint.rotation);
	        }
	        else
	        {
	            GameObject blood = (GameObject) Instantiate(bloodPrefab, bloodSpawnPoint.position, bloodSpawnPoint.rotation);
	            Destroy(blood.gameObject, 1f);
	        }

            lastDamageVelocity = velocity;
            int remainingHealth = HP - damageReceived;
            if(remainingHealth < 0)
            {
                HP = 0;
            }
            else
            {
                HP = remainingHealth;
            }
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
            // Only a decrease plays a hurt clip and starts the red flash. The int form of
            // Random.Range excludes its upper bound, so any index of hurtSFX can be picked, and
            // the array needs at least one clip.
            if (value < _hp)
            {
                hurtSource.clip = hurtSFX[UnityEngine.Random.Range(0, hurtSFX.Length)];
                hurtSource.Play();
                StartCoroutine(flashHurt());
            }
            // Clamped before the zero test, so any negative value also counts as death.
            _hp = Mathf.Max(0, value);
            if (_hp == 0)
            {
                Die();
            }
        }
    }

    /// <summary>
    /// Flashes five times. Each cycle tints sprites red for timeObjectTurnsRedOnTakeDamage, then
    /// white for 0.033 s, so the default 0.05 gives about 0.415 s in all. Sprites tagged
    /// DestroyThisBodyPartOnDeath are skipped, and the renderer list is taken once at the start.
    /// </summary>
    protected IEnumerator flashHurt()
    {
        SpriteRenderer[] spriteRendererComponents = GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < 5; i++)
        {
            foreach (SpriteRenderer renderer in spriteRendererComponents)
            {
                if(!renderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
                {
                    renderer.color = Color.red;
                }
            }
            yield return new WaitForSeconds(timeObjectTurnsRedOnTakeDamage);
            foreach (SpriteRenderer renderer in spriteRendererComponents)
            {
                if(!renderer.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
                {
                    renderer.color = Color.white;
                }
            }
            yield return new WaitForSeconds(0.033f);
        }
    }

    /// <summary>
    /// Power-up durations and keys are reset on every call, before the guard; everything after the
    /// guard runs once.
    /// </summary>
    protected void Die()
    {
        lengthOfChangeWeaponInSeconds = 0.0f;
        lengthOfRapidFireInSeconds = 0.0f;
        lengthOfInvincibilityInSeconds = 0.0f;
        lengthOfRapidSpeedInSeconds = 0.0f;
        KeyInventory.ResetAllKeys();
	    if(stopDoingThis == false)
	    {
		    stopDoingThis = true;
	        Debug.Log("------------------DIED!");
	        // Spawned one unit along negative Z from the player.
	        GameObject.Instantiate(deathPrefab, (transform.position - Vector3.forward), Quaternion.identity);
	        CameraController.AddScreenShakeOverTime(0.5f, 1f);
	        foreach(SpriteRenderer renderer in GetComponentsInChildren<SpriteRenderer>())
	        {
	            // Unity objects convert to bool, so this holds when there is no Shadow component.
	            // Shadow sprites stay parented and are destroyed along with the player object.
	            if(renderer.GetComponent<Shadow>() == false)
	            {
	                // Detached so the part survives Destroy(gameObject) below, then given a
	                // collider and rigidbody so it flies apart.
	                renderer.transform.parent = null;
	                renderer.gameObject.AddComponent(typeof(SphereCollider));
	                Rigidbody body = (Rigidbody)renderer.gameObject.AddComponent(typeof(Rigidbody));
	                body.gameObject.layer = LayerMask.NameToLayer("Brass");
	                body.angularDrag = 1;
	                // Only Z rotation is left free, so parts spin in the 2D plane.
	                body.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY;
	                // A random push of magnitude 100 plus ten times the last hit velocity; a hit
	                // of (5, 0, 0) adds (50, 0, 0).
	                body.AddForce((UnityEngine.Random.onUnitSphere * 100) + (lastDamageVelocity * 10));
	                renderer.color = Color.red;
	            }
	        }
            Destroy(gameObject);
            // Rapid fire is switched on with a tiny divisor: a 0.5 s weapon would then wait 0.5 /
            // 0.000666, about 750 s, between shots, for a duration of 666 s.
            rapidFireEnabled = true;
            adjustableFireRate = 0.000666f;
            lengthOfRapidFireInSeconds = 666;
            LevelControl.GameOver();
	    }
    }

    /// <summary>
    /// The cursor is hidden while the player is enabled and shown again when it is disabled or
    /// destroyed.
    /// </summary>
    void OnEnable()
    {
        Screen.showCursor = false;
    }

    void OnDisable()
    {
        Screen.showCursor = true;
    }

    /// <summary>
    /// HP is assigned before maxHP, so with startingHP at zero or below the setter runs Die here.
    /// Clearing rapidFireEnabled undoes the static state that Die leaves behind.
    /// </summary>
    void Awake()
    {
        s_Current = this;
        HP = startingHP;
        maxHP = startingHP;
        rapidFireEnabled = false; 
    }
    
    void Start()
    {
        animator = GetComponent<Animator>();
        // Detached from the player so its world position, set in UpdateInput, is not carried along
        // when the player rotates to face it.
        reticule.parent = null;
        Debug.Log(weaponType);
        defaultWeaponType = weaponType;
        // Both start as the Inspector weapon. In this class, only currentWeaponType is written
        // again later.
        currentWeaponType = weaponType;
        Debug.Log("DefaultWeaponType=" + defaultWeaponType);
        setFireRate();
    }

    /// <summary>
    /// Maps currentWeaponType to its cooldown field. An unknown type logs an error and keeps the
    /// previous fireRate.
    /// </summary>
    private void setFireRate()
    {
        switch(currentWeaponType)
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
            case WeaponType.Knife:
                fireRate = knifeFireRate;
                break;
            case WeaponType.Chainsaw:
                fireRate = chainsawFireRate;
                break;
            default:
                Debug.LogError(string.Format("Unexpected gun type '{0}.", currentWeaponType));
            break;
        }
    }
    
    /// <summary>
    /// Movement runs in the physics step. The left stick's 2D value becomes the velocity with Z at
    /// zero, and angular velocity is cleared so collisions cannot spin the body. With rapid speed
    /// on, speed is scaled and the legacy model always plays Run. Otherwise it plays Walk when
    /// moving, a strike while a fire input is held, and Idle when neither applies.
    /// </summary>
    void FixedUpdate()
    {
        InputDevice device = InputManager.ActiveDevice;

        Vector2 direction = device.LeftStick.Value;
	    if(rapidSpeedEnabled)
	    {
	        rigidbody.velocity = direction * moveSpeed * adjustableSpeedRate;
	        rigidbody.angularVelocity = Vector3.zero;
	
	        animator.SetBool(AnimatorPropertyKeys.Moving, direction.magnitude != 0);
	        
	        if(legacyCharacter != null)
	        {
	            legacyCharacter.animation.CrossFade("Run");
	        }
	    }
	    else
	    {
	        // Update the rigidbody velocity.
	        if(direction.magnitude != 0)
	        {
                rigidbody.velocity = direction * moveSpeed;
                rigidbody.angularVelocity = Vector3.zero;

                animator.SetBool(AnimatorPropertyKeys.Moving, direction.magnitude != 0);

                if(legacyCharacter != null)
                {
                    legacyCharacter.animation.CrossFade("Walk");
                }
	        }
	        else
	        {
	            // Zero stick input still writes a zero velocity, so the body stops at once instead
	            // of sliding.
	            rigidbody.velocity = direction * moveSpeed;
                rigidbody.angularVelocity = Vector3.zero;
	            animator.SetBool(AnimatorPropertyKeys.Moving, direction.magnitude != 0);
                if(device.Action1.IsPressed || device.LeftTrigger.IsPressed || device.RightTrigger)
                {
                    if(legacyCharacter != null)
                    {
                        legacyCharacter.animation.CrossFade("Dagger Strike 1");
                    }
                }
                else if(legacyCharacter != null)
                {
                    legacyCharacter.animation.CrossFade("Idle");
                }
	        }
	    }
    }

    /// <summary>
    /// Order each frame: aim line, firing, touch-damage timer, power-up timers, then reticule
    /// placement and facing.
    /// </summary>
    void Update()
    {
        InputDevice device = InputManager.ActiveDevice;

        // Draws from the renderer's position along the player's up axis for lineLength units.
        lineRenderer.SetPosition(0, lineRenderer.transform.position);
        lineRenderer.SetPosition(1, lineRenderer.transform.position + (transform.up * lineLength));

        // Are we pressing fire?
        if (device.Action1.IsPressed || device.LeftTrigger.IsPressed || device.RightTrigger.IsPressed)
		{
		    // Can we fire yet.
		    if (Time.time > nextFire)
		    {
		        // Wait for next fire interval.
                setFireRate();
		        // Rapid fire divides the cooldown: a 0.5 s gun with adjustableFireRate 2 fires
		        // every 0.25 s.
		        if(rapidFireEnabled)
		        {
                    nextFire = Time.time + fireRate/adjustableFireRate;
		        }
		        else
		        {
                    nextFire = Time.time + fireRate;
		        }

		        Fire();
		    }
		}

        // Check for damage interval
        if (damageInflictedOnTouch > 0)
            secondsSinceLastDamage += Time.deltaTime;
            
        // - Power-Ing Up! -
        // check rapid speed power up status
        if(rapidSpeedEnabled)
        {
            // The counter ticks until it reaches the duration, so expiry lands on the first frame
            // at or past it. The length is then reset to 5 s.
            if(lengthOfRapidSpeedInSeconds > secondsSinceRapidSpeedBegan)
            {
                secondsSinceRapidSpeedBegan += Time.deltaTime;
            }
            else
            {
                rapidSpeedEnabled = false;
                adjustableSpeedRate = 1;
                lengthOfRapidSpeedInSeconds = 5.0f;
                secondsSinceRapidSpeedBegan = 0.0f;
            }
        }
        

        // check rapid fire power up status
        if(rapidFireEnabled)
        {
            if(lengthOfRapidFireInSeconds > secondsSinceRapidFireBegan)
            {
                secondsSinceRapidFireBegan += Time.deltaTime;
            }
            else
            {
                rapidFireEnabled = false;
                adjustableFireRate = 1;
                lengthOfRapidFireInSeconds = 5.0f;
                secondsSinceRapidFireBegan = 0.0f;
            }
        }

        // check invincibility power up status
        if(invincibilityEnabled)
        {
            if(lengthOfInvincibilityInSeconds > secondsSinceInvincibilityBegan)
            {
                secondsSinceInvincibilityBegan += Time.deltaTime;
            }
            else
            {
                invincibilityEnabled = false;
                // Ending invincibility destroys the object that FindWithTag returns for the
                // Damager tag.
                GameObject damager = GameObject.FindWithTag("Damager");
                Destroy(damager);
                lengthOfInvincibilityInSeconds = 0.0f;
                secondsSinceInvincibilityBegan = 0.0f;
            }
        }

        // check player scale power up status
        if(playerScaleEnabled)
        {
            // True only on the first frame after the power-up starts, because the counter is
            // advanced just below.
            if(secondsSincePlayerScaleBegan == 0.0f)
            {
                transform.localScale = new Vector3(newPlayerScale, newPlayerScale, defaultPlayerScale);
            }
            if(lengthOfPlayerScaleInSeconds > secondsSincePlayerScaleBegan)
            {
                secondsSincePlayerScaleBegan += Time.deltaTime;
            }
            else
            {
                transform.localScale = new Vector3(defaultPlayerScale, defaultPlayerScale, defaultPlayerScale);
                playerScaleEnabled = false;
                newPlayerScale = 1f;
                lengthOfPlayerScaleInSeconds = 5.0f;
                secondsSincePlayerScaleBegan = 0.0f;
            }
        }

        // check change weapon power up status
        if(changeWeaponEnabled)
        {
            if(lengthOfChangeWeaponInSeconds > secondsSinceChangeWeaponBegan)
            {
                secondsSinceChangeWeaponBegan += Time.deltaTime;
            }
            else
            {
                // Reverting relies on defaultWeaponType captured in Start. fireRate follows on the
                // next shot through setFireRate.
                currentWeaponType = defaultWeaponType;
                changeWeaponEnabled = false;
                lengthOfChangeWeaponInSeconds = 0.0f;
                secondsSinceChangeWeaponBegan = 0.0f;
            }
        }

        // Update reticle position.
        UpdateInput();
	}

    /// <summary>
    /// Records which input last steered the reticule. It changes only when that input moves past
    /// 0.2, so the last used device stays in control.
    /// </summary>
    private enum ReticuleMode
    {
        MouseInput,
        AnalogueInput
    }

    private ReticuleMode _reticuleMode = ReticuleMode.MouseInput;
    
    [SerializeField]
    private float _minimumAnalogueThreshold = 0.35f;
    
    [SerializeField]
    private float _maximumAnalogueDistanceToReticule = 4.0f;
    
    [SerializeField]
    private float _analogueReticuleMovementSpeed = 100.0f;
    
    [SerializeField]
    private float _finalMouseLimiter = 1.4f;

    /// <summary>
    /// Reticule position relative to the player, kept between frames so the analogue reticule stays
    /// put when the stick is released.
    /// </summary>
    private Vector2 _reticuleOffset;

    /// <summary>
    /// Updates the player's reticule position
    /// </summary>
    private void UpdateInput()
    {
        InputDevice device = InputManager.ActiveDevice;

        // Auto-select reticule mode depending on the active input device.
        if (Mathf.Abs(Input.GetAxis("Mouse X")) > 0.2f || Mathf.Abs(Input.GetAxis("Mouse Y")) > 0.2f)
        {
            // Mouse motion wins over the stick when both move in the same frame. With neither
            // moving, the previous mode stays.
            _reticuleMode = ReticuleMode.MouseInput;
        }
        else if (device.RightStick.Value.magnitude > 0.2f)
        {
            _reticuleMode = ReticuleMode.AnalogueInput;
        }
        
        // Get size of camera viewport.
        Vector2 viewportSize = PixelCamera.MainInstance.ViewportSizeInWorld;
        // For a 16 by 9 viewport this is 9, so the default limiter caps the mouse offset at 12.6
        // units.
        float viewportMinSize = Mathf.Min(viewportSize.x, viewportSize.y);
        
        switch (_reticuleMode)
        {
            case ReticuleMode.MouseInput:
            // Any mode other than analogue falls through to mouse handling.
            default:
                // Convert screen space mouse position to viewport position.
                Vector3 viewportPoint = Camera.main.ScreenToViewportPoint(Input.mousePosition);
                
                // Convert point to world space.
                Vector3 worldPoint = Camera.main.ViewportToWorldPoint(viewportPoint) * reticleMultiplier;

                // Get offset of reticule relative to player.
                _reticuleOffset = worldPoint - transform.position;
                // The Vector3 difference was stored as a Vector2, dropping Z. An offset at or past
                // the cap is scaled back onto it, keeping its direction.
                if (_reticuleOffset.magnitude >= viewportMinSize * _finalMouseLimiter)
                {
                    _reticuleOffset = _reticuleOffset.normalized * viewportMinSize * _finalMouseLimiter;
                }
                break;
            
            case ReticuleMode.AnalogueInput:
                // Stick movement below the threshold leaves the offset unchanged rather than
                // pulling it back.
                if (device.RightStick.Value.magnitude > _minimumAnalogueThreshold)
                {
                    // Move reticule some distance in the specified direction each second.
                    _reticuleOffset += device.RightStick.Value * _analogueReticuleMovementSpeed * Time.deltaTime;
                    
                    // Constrain offset with maximum distance.
                    if (_reticuleOffset.magnitude >= _maximumAnalogueDistanceToReticule)
                    {
                        _reticuleOffset = _reticuleOffset.normalized * _maximumAnalogueDistanceToReticule;
                    }
                }
                break;
        }
        
        // Apply reticule offset to player position.
        Vector3 reticulePos = transform.position + new Vector3(_reticuleOffset.x, _reticuleOffset.y, 0.0f);
        
        // Constrain reticule Z.
        reticulePos.z = reticleZ;

        // Move the reticle and turn the player towards it.
        reticule.position = reticulePos;
        // The player faces the reticule every frame. This also sets the transform.up used by the
        // aim line and camera kick.
        transform.rotation = TransformExt.GetLookAt2DRotation(transform, reticulePos);
    }

    /// <summary>
    /// Shared steps come first: ten smoke particles and an animator trigger, which is FireKnife for
    /// the knife, none for flamethrower or grenade, and Fire for the rest. The switch then plays
    /// the weapon's sound, shakes the camera along the facing by its kick-back, and spawns one
    /// projectile. Pooled weapons look their prefab up by name in the Projectiles pool, so it has
    /// to be registered there; knife and chainsaw are instantiated instead.
    /// </summary>
    private void Fire()
    {
        muzzleSmoke.Emit(10);

        if(currentWeaponType == WeaponType.Knife)
        {
            animator.SetTrigger("FireKnife");
        }
        else if(currentWeaponType != WeaponType.Flamethrower && currentWeaponType != WeaponType.Grenade)
        {
            animator.SetTrigger(AnimatorPropertyKeys.Fire);
        }

        switch(currentWeaponType)
        {
            case WeaponType.Gun:
            {
                gunFireSFX.Play();
                CameraController.AddScreenShake(transform.up * gunKickBack);
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[bulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                break;
            }
            
            case WeaponType.MachineGun:
            {
                machineGunFireSFX.Play();
                CameraController.AddScreenShake(transform.up * machineGunKickBack);
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[machineGunBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                break;
            }
            
            case WeaponType.Shotgun:
            {
                shotgunFireSFX.Play();
                CameraController.AddScreenShake(transform.up * shotgunKickBack);
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                break;
            }
            
            case WeaponType.SuperShotgun:
            {
                superShotgunFireSFX.Play();
                CameraController.AddScreenShake(transform.up * superShotgunKickBack);
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[superShotgunBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                break;
            }
            
            case WeaponType.RocketLauncher:
            {
                rocketLauncherFireSFX.Play();
                CameraController.AddScreenShake(transform.up * rocketLauncherKickBack);
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[rocketLauncherBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                break;
            }
            
            case WeaponType.Knife:
                knifeFireSFX.Play();
                CameraController.AddScreenShake(transform.up * knifeKickBack);
                Instantiate(knifeBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                
                break;
            
            case WeaponType.Chainsaw:
                chainsawFireSFX.Play();
                CameraController.AddScreenShake(transform.up * chainsawKickBack);
                Instantiate(chainsawBulletPrefab, bulletSpawnPoint.position, bulletSpawnPoint.rotation);
                
                break;
            
            case WeaponType.Flamethrower:
            {
                // Fast flamethrower cooldowns thin out the sound. It plays with chance fireRate /
                // 0.1, so 0.05 plays on about half the shots; at the default 0.1 it always plays.
                if(fireRate < 0.1)
                {
                    float shouldPlaySoundRandom = UnityEngine.Random.Range(0.0f, 0.1f);
                    if(shouldPlaySoundRandom < fireRate)
                    {
                        flamethrowerFireSFX.Play();
                    }
                }
                else
                {
                    flamethrowerFireSFX.Play();
                }
                
                CameraController.AddScreenShake(transform.up * flamethrowerKickBack);
                // Random spread about Z within plus or minus flameArc degrees, applied on top of
                // the spawn point's rotation.
                Quaternion flameRotation = Quaternion.Euler( 0f, 0f, UnityEngine.Random.Range(-flameArc, flameArc) );
                Quaternion direction = bulletSpawnPoint.rotation * flameRotation;
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[flamethrowerBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, direction);
                break;
            }

            case WeaponType.Grenade:
            {
                grenadeFireSFX.Play();
                CameraController.AddScreenShake(transform.up * grenadeKickBack);
                // Same spread as the flamethrower, bounded by grenadeArc.
                Quaternion grenadeRotation = Quaternion.Euler( 0f, 0f, UnityEngine.Random.Range(-grenadeArc, grenadeArc) );
                Quaternion direction = bulletSpawnPoint.rotation * grenadeRotation;
                Transform prefab = PoolManager.Pools["Projectiles"].prefabs[grenadeBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPoint.position, direction);
                break;
            }
            
            case WeaponType.Lightning:
                lightningFireSFX.Play();
                CameraController.AddScreenShake(transform.up * lightningKickBack);
                // Spread bounded by lightningArc; the default 15 gives headings from -15 to +15
                // degrees.
                Quaternion lightningRotation = Quaternion.Euler( 0f, 0f, UnityEngine.Random.Range(-lightningArc, lightningArc) );
                Quaternion ligDirection = bulletSpawnPoint.rotation * lightningRotation;
                
                Transform weaponPre = PoolManager.Pools["Projectiles"].prefabs[lightningBulletPrefab.name];
                PoolManager.Pools["Projectiles"].Spawn(weaponPre, bulletSpawnPoint.position, ligDirection);
                break;
        }

        // Handle triple shot special
		if(currentWeaponType == WeaponType.Shotgun)
		{
		    // Together with the centre shot from the switch, the shotgun fires three projectiles.
		    Transform prefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
		    PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
		    Transform prefab1 = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
		    PoolManager.Pools["Projectiles"].Spawn(prefab1, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
		}
        
        // Handle quad shot special
		if(currentWeaponType == WeaponType.SuperShotgun)
		{
		    // The super shotgun adds four shotgun projectiles, from the outer and inner side
		    // points, to its own centre one, for five in all.
		    Transform prefab = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
		    PoolManager.Pools["Projectiles"].Spawn(prefab, bulletSpawnPointLeft.position, bulletSpawnPointLeft.rotation);
		    Transform prefab1 = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
		    PoolManager.Pools["Projectiles"].Spawn(prefab1, bulletSpawnPointLeftCenter.position, bulletSpawnPointLeftCenter.rotation);
		    Transform prefab2 = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
		    PoolManager.Pools["Projectiles"].Spawn(prefab2, bulletSpawnPointRightCenter.position, bulletSpawnPointRightCenter.rotation);
			Transform prefab3 = PoolManager.Pools["Projectiles"].prefabs[shotgunBulletPrefab.name];
			PoolManager.Pools["Projectiles"].Spawn(prefab3, bulletSpawnPointRight.position, bulletSpawnPointRight.rotation);
		}
    }

	/// <summary>
	/// Touch damage fires at most once per damageInterval. The timer resets after any contact that
	/// passes the check, even with an object that is neither Enemy nor Prop. Enemy and Prop objects
	/// need GenericEnemy and Sandbag components respectively.
	/// </summary>
	private void OnCollisionEnter( Collision collisionInfo )
	{
		if(secondsSinceLastDamage > damageInterval)
		{
			// Player deals damage to objects touched.
			if(collisionInfo.gameObject.CompareTag("Enemy") && damageInflictedOnTouch > 0)
				collisionInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(gameObject.transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            else if(collisionInfo.gameObject.CompareTag("Prop") && damageInflictedOnTouch > 0)
                collisionInfo.gameObject.GetComponent<Sandbag>().TakeDamage(gameObject.transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);

			secondsSinceLastDamage = 0.0f;

		}
	}
	
	/// <summary>
	/// Runs the same check on every physics step while contact lasts, so a held contact deals
	/// damage again once the interval has passed.
	/// </summary>
	private void OnCollisionStay( Collision collisionInfo )
	{
		if(secondsSinceLastDamage > damageInterval)
		{
			// Player deals damage to objects touched.
			if(collisionInfo.gameObject.CompareTag("Enemy") && damageInflictedOnTouch > 0)
				collisionInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(gameObject.transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            else if(collisionInfo.gameObject.CompareTag("Prop") && damageInflictedOnTouch > 0)
                collisionInfo.gameObject.GetComponent<Sandbag>().TakeDamage(gameObject.transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);

			secondsSinceLastDamage = 0.0f;

		}
	}
}
