/*
 * Moves a projectile along its local up axis and raycasts ahead each frame by the distance it is
 * about to travel. It damages whatever Damageable the ray hits, then returns to the Projectiles
 * pool or is destroyed. Grenades ignore those ray hits and fly until a timer runs out. They then
 * switch on their collider for one frame, so OnTriggerEnter deals the blast damage, and are
 * removed on the next frame. Land mines and lightning deal damage through OnCollisionEnter
 * instead, and the inspector flags choose which of these paths apply.
 */
using PathologicalGames;
using UnityEngine;

public class Bullet : MonoBehaviour
{

    #region Instance variables
    [SerializeField]
    protected bool isBulletPooled = false;
    [SerializeField]
    protected LayerMask layerMask;   // Projectiles can only hit things that this layer mask includes.
    [SerializeField]
    protected TrailRenderer tracer;
    [SerializeField]
    protected bool bulletSurvivesEnemyHit = false;

    [SerializeField]
    protected bool isGrenade = false;
    /// <summary>
    /// Counts up from zero in Update, and the grenade goes off once it reaches
    /// timeUntilGrenadeExplodes; ResetGrenade puts it back to zero before a pooled grenade is
    /// despawned.
    /// </summary>
    private float secondsSinceGrenadeThrowBegan;
    [SerializeField]
    protected bool isGrenadeExplosionPooled = false;
    [SerializeField]
    protected GameObject grenadeExplodeAnimPrefab;

    [SerializeField]
    protected bool isLightning = false;

    [SerializeField]
    protected bool doDamageToPlayer = false;
    [SerializeField]
    protected bool isLandMine = false;
    [SerializeField]
    protected GameObject landMineExplodeAnimPrefab;
    [SerializeField]
    protected bool canEnemyStepOnLandMine = false;
    [SerializeField]
    protected bool canLandMineExplodeFromGrenade = false;

    [SerializeField]
    protected bool isWallFxPooled = false;
    [SerializeField]
    protected GameObject hitWallFxPrefab;
    [SerializeField]
    protected float speed = 20f;  // Projectile travel speed in Unity units/second.
    [SerializeField]
    protected float minSpeed = 20f;  // Projectile travel speed in Unity units/second.
    [SerializeField]
    protected float maxSpeed = 20f;  // Projectile travel speed in Unity units/second.
    [SerializeField]
    protected int damageInflicted = 1; // How much damage to inflict when hitting a Damageable object.
    [SerializeField]
    protected float timeUntilGrenadeExplodes = 1f;
    [SerializeField]
    protected float timeTilGrenadeExplodePrefabDestroyed = 1f;
    [SerializeField]
    protected bool doDamageToEnemy = true;
    public float waitSecondsBeforeDestroyWallHit = 1f;

    #endregion

    #region Properties

    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Puts a grenade back in its thrown state before it returns to the pool. Awake, which first
    /// disabled the collider, does not run again when a pooled object is reused. Without this, a
    /// respawned grenade would start with its collider on and its timer already expired.
    /// </summary>
    private void ResetGrenade()
    {
        secondsSinceGrenadeThrowBegan = 0f;
        collider.enabled = false;
    }

    private void Awake()
    {
        // Picked once per instance, so a pooled bullet keeps the same speed each time it is
        // reused.
        Speed = Random.Range(minSpeed, maxSpeed);

        if (isGrenade)
        {
            // The collider stays off in flight, so the grenade touches nothing until the explosion
            // frame enables it.
            collider.enabled = false;
        }

        // Matches the projectile's x and y scale to the player's current scale, while z keeps the
        // default.
        if (Player.playerScaleEnabled)
        {
            transform.localScale = new Vector3(Player.newPlayerScale, Player.newPlayerScale, Player.defaultPlayerScale);
        }
        else
        {
            transform.localScale = new Vector3(Player.defaultPlayerScale, Player.defaultPlayerScale, Player.defaultPlayerScale);
        }
    }

    private void Update()
    {
        // How far the bullet moves this frame: speed 20 at 0.02 seconds per frame gives 0.4 units.
        // The ray checks exactly that stretch, so a fast bullet can't skip past a thin collider
        // between frames. A speed of zero or less skips both the move and the check.
        float distanceToTravelBeforeChecking = Speed * Time.deltaTime;
        if (distanceToTravelBeforeChecking > 0f)
        {
            RaycastHit hit;
            bool checkForCollisions = Physics.Raycast(
                                        transform.position,
                                        transform.up,
                                        out hit,
                                        distanceToTravelBeforeChecking,
                                        layerMask);

            // If it's a grenade then don't care about -
            // Physics.Raycast...
            if (checkForCollisions && !isGrenade)
            {
                // Any object with a Damageable component takes damage, with the bullet's direction
                // times speed passed as the hit velocity.
                Damageable damageable = (Damageable)hit.collider.gameObject.GetComponent(typeof(Damageable));
                if (damageable != null)
                {
                    damageable.TakeDamage(hit.point, transform.up * speed, damageInflicted);
                }

                // Only a piercing bullet hitting an enemy stays alive; any other hit, walls
                // included, ends the bullet after its impact effect.
                if (hit.collider.CompareTag("Enemy") && bulletSurvivesEnemyHit)
                {
                    // It flies on into the enemy; a ray that starts inside a collider misses it.
                    transform.Translate(Vector3.up * distanceToTravelBeforeChecking, Space.Self);
                }
                else
                {
                    if (tracer)
                    {
                    }

                    if (hitWallFxPrefab != null)
                    {
                        // Effects spawn one unit along negative z, the side CameraController
                        // places the camera on, so they draw over the play plane.
                        if (isWallFxPooled)
                        {
                            PoolManager.Pools["Projectiles"].Spawn(hitWallFxPrefab, transform.position - Vector3.forward, Quaternion.identity);
                        }
                        else
                        {
                            GameObject hitWallFx = Instantiate(hitWallFxPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                            Destroy(hitWallFx.gameObject, waitSecondsBeforeDestroyWallHit);
                        }

                    }

                    // isBulletPooled must match how the bullet was made: Despawn for copies
                    // spawned from the Projectiles pool, Destroy for instantiated ones.
                    if (isBulletPooled)
                    {
                        PoolManager.Pools["Projectiles"].Despawn(transform);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
            }
            else
            {
                // No hit, or a grenade whose hits are ignored: advance by the distance just
                // checked along local up.
                transform.Translate(
                                Vector3.up *
                                distanceToTravelBeforeChecking, Space.Self);

                // Then step back along local forward by the current z, which puts the bullet back
                // at z = 0 as long as it is rotated only about the z axis.
                transform.Translate(-Vector3.forward * transform.position.z);
            }
        }

        // A grenade's life has three phases: counting up, one frame with the collider switched on
        // and the explosion shown, and removal on the frame after that.
        if (isGrenade)
        {
            if (timeUntilGrenadeExplodes > secondsSinceGrenadeThrowBegan)
            {
                secondsSinceGrenadeThrowBegan = secondsSinceGrenadeThrowBegan + Time.deltaTime;
            }
            else
            {
                // A collider that is already on means the explosion frame has passed, so the
                // grenade is removed; ResetGrenade runs first so the pooled copy comes back ready
                // to throw.
                if (collider.enabled == true)
                {
                    if (isBulletPooled)
                    {
                        ResetGrenade();
                        PoolManager.Pools["Projectiles"].Despawn(transform);
                    }
                    else
                    {
                        Destroy(gameObject);
                    }
                }
                else
                {
                    // Enabling the collider lets OnTriggerEnter damage whatever the grenade
                    // overlaps during this frame.
                    collider.enabled = true;
                    if (grenadeExplodeAnimPrefab != null)
                    {
                        if (isGrenadeExplosionPooled)
                        {
                            PoolManager.Pools["Projectiles"].Spawn(grenadeExplodeAnimPrefab, transform.position - Vector3.forward, Quaternion.identity);
                        }
                        else
                        {
                            GameObject grenadeExplode = Instantiate(grenadeExplodeAnimPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
                            Destroy(grenadeExplode.gameObject, timeTilGrenadeExplodePrefabDestroyed);
                        }

                    }
                }
            }
        }

    }

    /// <summary>
    /// Shows the mine's explosion for one second and destroys the mine almost at once. A grenade
    /// also calls this on another Bullet from OnTriggerEnter.
    /// </summary>
    private void ExplodeLandmine()
    {
        GameObject landMineExplode = Instantiate(landMineExplodeAnimPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
        Destroy(landMineExplode.gameObject, 1f);
        Destroy(gameObject, 0.000001f);
    }

    private void OnCollisionEnter(Collision collisionInfo)
    {
        // Lightning damages enemies on contact, using the Sandbag component when there is one and
        // the GenericEnemy one otherwise, with the contact's relative velocity as the hit
        // velocity.
        if (isLightning && collisionInfo.gameObject.CompareTag("Enemy"))
        {
            Sandbag tmpSandbag = collisionInfo.gameObject.GetComponent<Sandbag>();

            if (tmpSandbag)
            {
                collisionInfo.gameObject.GetComponent<Sandbag>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
            }
            else
            {
                collisionInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
            }
        }

        // Props hit by lightning are damaged through their Damageable component.
        if (isLightning && collisionInfo.gameObject.CompareTag("Prop"))
        {
            ((Damageable)collisionInfo.gameObject.GetComponent(typeof(Damageable))).TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
        }

        if (isLandMine)
        {
            // A mine reacts only to the Player, Sidekick and Enemy tags; an object carries only
            // one tag, so at most one branch below damages its target and explodes the mine.
            if (collisionInfo.gameObject.CompareTag("Player") || collisionInfo.gameObject.CompareTag("Sidekick") || collisionInfo.gameObject.CompareTag("Enemy"))
            {
                // With doDamageToPlayer on, a player always sets the mine off, but a sidekick does
                // so only when it is marked isPrisoner.
                if (doDamageToPlayer)
                {
                    if (collisionInfo.gameObject.CompareTag("Player"))
                    {
                        collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
                        ExplodeLandmine();
                    }else if (collisionInfo.gameObject.CompareTag("Sidekick") && collisionInfo.gameObject.GetComponent<Sidekick>().isPrisoner)
                    {
                       //for new air strickers. independent sidekicks wont have their prefab marked as prisoner.
                            collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
                            ExplodeLandmine();
                        
                    }
                }

                // Enemies set the mine off only when canEnemyStepOnLandMine is set; otherwise
                // their contact has no effect.
                if (collisionInfo.gameObject.CompareTag("Enemy") && canEnemyStepOnLandMine)
                {
                    collisionInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
                    ExplodeLandmine();
                }
            }
        }

    }

    /// <summary>
    /// Trigger contacts handle grenade blasts, which happen only during the frame Update enables
    /// the grenade's collider. They also handle player damage for any Bullet with doDamageToPlayer.
    /// Hit velocities come from the other collider's attached rigidbody.
    /// </summary>
    private void OnTriggerEnter(Collider colliderInfo)
    {
        // doDamageToEnemy can switch off a grenade's enemy damage, but the prop damage below does
        // not check it.
        if (isGrenade && colliderInfo.gameObject.CompareTag("Enemy") && doDamageToEnemy)
        {
            Sandbag tmpSandbag = colliderInfo.gameObject.GetComponent<Sandbag>();

            if (tmpSandbag)
            {
                colliderInfo.gameObject.GetComponent<Sandbag>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }
            else
            {
                colliderInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }

        }

        if (isGrenade && colliderInfo.gameObject.CompareTag("Prop"))
        {
            Sandbag tmpSandbag = colliderInfo.gameObject.GetComponent<Sandbag>();

            if (tmpSandbag)
            {
                colliderInfo.gameObject.GetComponent<Sandbag>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }
            else{
                colliderInfo.gameObject.GetComponent<GenericEnemy>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }

        }

        // A grenade blast sets off any overlapping land mine that allows it, through that mine's
        // own ExplodeLandmine.
        if (isGrenade)
        {
            Bullet tmpBullet = colliderInfo.gameObject.GetComponent<Bullet>();
            if (tmpBullet != null)
            {
                if (tmpBullet.isLandMine && tmpBullet.canLandMineExplodeFromGrenade)
                {
                    colliderInfo.gameObject.GetComponent<Bullet>().ExplodeLandmine();
                }
            }
        }

        // This check does not depend on isGrenade. Unlike the land mine rule, trigger damage hits
        // sidekicks that are not marked isPrisoner and skips those that are.
        if (doDamageToPlayer)
        {
            if (colliderInfo.gameObject.CompareTag("Player"))
            {
                colliderInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }
            else if (colliderInfo.gameObject.CompareTag("Sidekick") && !colliderInfo.gameObject.GetComponent<Sidekick>().isPrisoner)
            {
                    colliderInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, colliderInfo.rigidbody.velocity, damageInflicted);
            }
        }
    }
    #endregion

}
