/*
 * Gives an object hit points, a blood effect and a short red flash when TakeDamage is called. When
 * HP first reaches zero, Die spawns a death effect, may roll for a dropped item and may break the
 * child sprites off as physics debris pushed along the last hit velocity, then destroys the
 * object. Update advances a cooldown that OnCollisionEnter and OnCollisionStay share to limit
 * touch damage to Player, Sidekick and ArmorShard objects. Update also runs a timer that drops an
 * item once or repeatedly. _hp stays zero until Start assigns startingHP through the HP property.
 */
using UnityEngine;
using System.Collections;

public class Sandbag : MonoBehaviour, Damageable
{
    /// <summary>
    /// Each pooled flag picks between spawning from the "Projectiles" pool and calling Instantiate
    /// for the prefab that follows it.
    /// </summary>
    [SerializeField] protected bool isBloodPrefabPooled;
    [SerializeField] protected GameObject bloodPrefab;
    [SerializeField] protected bool isDeathPrefabPooled;
    [SerializeField] protected GameObject deathPrefab;

    [SerializeField] protected bool isIndestructible;

    [SerializeField] protected float wallStopDistance = 1;
    [SerializeField] protected LayerMask wallLayerMask = 1;
    /// <summary>
    /// Used by canSeePlayer: when set, a ray that hits something other than the player still counts
    /// as seeing the player.
    /// </summary>
    [SerializeField] protected bool seeThroughObjects;
    [SerializeField] protected bool leaveDeadBodyBehind;

    [SerializeField] protected float timeObjectTurnsRedOnTakeDamage = 0.05f;
    [SerializeField] protected float timeTillDestroyDeathPrefab = 1;
    [SerializeField] protected bool bodyPartsDisappearAfterSomeTime;
    /// <summary>
    /// Read only by Die: when set, detached parts are painted white instead of red.
    /// </summary>
    [SerializeField] protected bool dontMakeExplodedPartsRed;

    [SerializeField] protected int startingHP = 2;
    [SerializeField] protected float radiusOfTheDeadBodyPartsCollider = 0.1f;
    [SerializeField] protected float dragOnBodyParts = 1;
    [SerializeField] protected int damageInflictedOnTouch = 1;
    /// <summary>
    /// Touch-damage cooldown in seconds. secondsSinceLastDamage starts at zero, so with 2 the first
    /// touch damage can land only after two seconds of play.
    /// </summary>
    public float damageInterval = 2;
    float secondsSinceLastDamage;
    
    //Drop Item After Some Time Vars
    [SerializeField] protected bool dropItemAfterSomeTime;
    [SerializeField] protected bool repeatDropingItem;
    [SerializeField] protected bool isDropItemPrefabPooled;
    [SerializeField] protected GameObject dropItemAfterSomeTimePrefab;
    
    /// <summary>
    /// Interval for the timed drop; the timer must exceed it, so with 5 the first drop comes on the
    /// first frame after more than five seconds have been counted.
    /// </summary>
    [SerializeField]protected float secondsItemInSeconds = 5;
    float secondsSinceLastItemDrop;
    /// <summary>
    /// Cleared after the first timed drop when repeatDropingItem is off, which makes that drop
    /// one-shot.
    /// </summary>
    bool keepRepeatingTheItemDrop = true;

    [SerializeField] protected bool dropItemOnDeath;
    [SerializeField] protected bool isDropItemDeathPrefabPooled;
    [SerializeField] protected GameObject dropItemOnDeathPrefab;
    /// <summary>
    /// Percent chance. Die rolls an integer from 1 to 100 and drops when this is at least the roll,
    /// so 25 drops on rolls 1–25, 0 never drops and 100 or more always drops.
    /// </summary>
    [SerializeField] protected int chanceToDropItemOnDeath = 25;

    [SerializeField] protected bool enemyFiresPlayerWeapon;
    /// <summary>
    /// Written by TakeDamage and read by Die to push the detached parts.
    /// </summary>
    protected Vector3 lastDamageVelocity;
    protected int _hp;
    protected bool isDead;
    
    protected Animator animator;

    /// <summary>
    /// The blood effect is spawned on every hit, even when isIndestructible is set. It appears one
    /// unit back along z from the hit point.
    /// </summary>
    public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived)
    {
        if (isBloodPrefabPooled)
        {
            PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(bloodPrefab, position - Vector3.forward, Quaternion.identity);
        }
        else
        {
            GameObject bloodImpactInstance = (GameObject)Instantiate(bloodPrefab, position - Vector3.forward, Quaternion.identity);
            // Non-pooled blood is removed after one second.
            Destroy(bloodImpactInstance.gameObject, 1);
        }

        // Stored before HP is changed, because the HP setter may call Die, which reads this
        // velocity.
        lastDamageVelocity = velocity;

        if (!isIndestructible)
        {
            // For example, with HP 2 and damage 3, left is -1, so HP is set to 0 and Die runs
            // inside that assignment.
            int left = HP - damageReceived;
            if (left < 0)
                HP = 0;
            else
                HP = left;
            
            // Only destructible objects flash red; indestructible ones still bleed.
            StartCoroutine(changeColorOnTakeDamage());
        }
    }

    /// <summary>
    /// Colours every sprite on this object and its children red, except those tagged
    /// DestroyThisBodyPartOnDeath. It waits timeObjectTurnsRedOnTakeDamage seconds, then sets them
    /// to white, not to their earlier colours.
    /// </summary>
    IEnumerator changeColorOnTakeDamage()
    {
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
        {
            if (!sr.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
            {
                if (!dontMakeExplodedPartsRed)
                {
                    sr.color = Color.red;
                }
                else
                    sr.color = Color.red;
            }
        }
        
        yield return new WaitForSeconds(timeObjectTurnsRedOnTakeDamage);
        
        // The children are looked up again after the wait, so parts that Die has unparented in the
        // meantime are not found here and keep the colour Die gave them.
        foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>()){ 
            if (!sr.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
            {
                sr.color = Color.white;
            }
        }
    }
        
    protected int HP
    {
        get { return _hp; }
        // Every assignment that lands on zero calls Die, including the one in Start when
        // startingHP is zero or less. Die acts only on the first.
        set
        {
            // Negative values are clamped to zero, so any assignment at or below zero counts as
            // death.
            _hp = Mathf.Max(0, value);
            if (_hp == 0)
                 Die(); 
        }
    }

    /// <summary>
    /// Public, so other code can call Die directly. The isDead guard means repeated calls, whether
    /// from HP assignments or from outside, spawn effects and drops only once.
    /// </summary>
    public void Die()
    {
        if (isDead) return;
        isDead = true;
        if (isDeathPrefabPooled)
        {
            PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
        }
        else
        {
            GameObject deathImpactInstance = (GameObject)Instantiate(deathPrefab, transform.position - Vector3.forward, Quaternion.identity);
            Destroy(deathImpactInstance.gameObject, timeTillDestroyDeathPrefab);
        }
        if (dropItemOnDeath)
        {
            int randomNumber = Random.Range(1, 101);
            if (chanceToDropItemOnDeath >= randomNumber)
            {
                if (isDropItemDeathPrefabPooled)
                {
                    PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(dropItemOnDeathPrefab, transform.position - Vector3.forward, Quaternion.identity);
                }
                else
                {
                    Instantiate(dropItemOnDeathPrefab, transform.position - Vector3.forward, Quaternion.identity);
                }

                // Resets the timed-drop timer as well.
                secondsSinceLastItemDrop = 0;
            }

        }

        if (leaveDeadBodyBehind)
        {

            // The loop skips sprites that have a Shadow component and sprites tagged
            // DestroyThisBodyPartOnDeath. Those stay parented and are destroyed with the object at
            // the end of Die.
            foreach (SpriteRenderer sr in GetComponentsInChildren<SpriteRenderer>())
            {
                if (sr.GetComponent<Shadow>() == null)
                {
                    if (!sr.gameObject.CompareTag("DestroyThisBodyPartOnDeath"))
                    {
                        // Unparenting must happen before Destroy(gameObject), because destroying
                        // the root also destroys every child still attached to it.
                        sr.transform.parent = null;
                        SphereCollider partCollider = (SphereCollider)sr.gameObject.AddComponent(typeof(SphereCollider));
                        partCollider.radius = radiusOfTheDeadBodyPartsCollider;
                        Rigidbody partBody = (Rigidbody)sr.gameObject.AddComponent(typeof(Rigidbody));
                        partBody.gameObject.layer = LayerMask.NameToLayer("Brass");
                        partBody.angularDrag = 1;
                        partBody.drag = dragOnBodyParts;
                        // Parts can move only in the XY plane and do not rotate.
                        partBody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
                        
                        // A random unit direction scaled by -10, plus ten times the last hit
                        // velocity. For a hit velocity of (5,0,0) that gives a bias of (50,0,0)
                        // with at most 10 of random spread, so most parts fly along the hit.
                        partBody.AddForce(Random.onUnitSphere * -10 + lastDamageVelocity * 10);
                     
                        if (!dontMakeExplodedPartsRed)
                        {
                            sr.color = Color.red;
                        }
                        else
                            sr.color = Color.white;

                        if (bodyPartsDisappearAfterSomeTime)
                        {
                            sr.gameObject.AddComponent<DestroyBodyPartsAfterSomeRandomTimeOut>();
                        }
                    }
                }
            }
        }
        // Destroys the object together with every child that was not detached above.
        Destroy(gameObject);
    }
    
    /// <summary>
    /// Raycasts from this object toward Player.Current, no farther than the player. No hit gives
    /// true; a hit on an object with a Player component gives true; any other hit gives true only
    /// when seeThroughObjects is set.
    /// </summary>
    protected bool canSeePlayer
    {
        get
        {
            Vector3 vectorToPlayer = Player.Current.transform.position - transform.position;
            RaycastHit hitInfo;
            if (Physics.Raycast(transform.position, vectorToPlayer, out hitInfo, vectorToPlayer.magnitude))
            {
                if (hitInfo.collider.gameObject.GetComponent<Player>() || seeThroughObjects)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }
    }

    // Use this for initialization
	void Start () 
    {
        // Until this line runs _hp is zero, so a TakeDamage call that arrives earlier drives HP to
        // zero and calls Die.
        HP = startingHP;
        animator = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Needs a Rigidbody on this object. Zeroing its angular velocity every frame stops it from
        // spinning after collisions.
        rigidbody.angularVelocity = Vector3.zero;
        secondsSinceLastDamage += Time.deltaTime;
        
        // The timer advances only on frames without a drop, and it restarts from zero after each
        // drop.
        if (dropItemAfterSomeTime && keepRepeatingTheItemDrop)
        {
            if (secondsSinceLastItemDrop > secondsItemInSeconds)
            {
                if (isDropItemPrefabPooled)
                {
                    PathologicalGames.PoolManager.Pools["Projectiles"].Spawn(dropItemAfterSomeTimePrefab, transform.position - Vector3.forward, Quaternion.identity);
                }
                else
                {
                    Instantiate(dropItemAfterSomeTimePrefab, transform.position - Vector3.forward, Quaternion.identity);
                }

                secondsSinceLastItemDrop = 0;
                // Without repeating enabled, the flag below stops the timed drop after its first
                // item.
                if (!repeatDropingItem)
                    keepRepeatingTheItemDrop = false;
            }
            else
            {
                secondsSinceLastItemDrop += Time.deltaTime;
            }
        }

    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        // The cooldown check and the reset at the end are shared with OnCollisionStay. The reset
        // runs whenever the cooldown has passed, even when the other object has none of the three
        // tags, so bumping into anything restarts the wait.
        if (secondsSinceLastDamage > damageInterval)
        {
            if (collisionInfo.gameObject.CompareTag("Player") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Player!!!");

                // The receiver gets this object's position, not the contact point, along with the
                // collision's relative velocity.
                collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            else if (collisionInfo.gameObject.CompareTag("Sidekick") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Sidekick!!!");

                collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            else if (collisionInfo.gameObject.CompareTag("ArmorShard") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Sidekick!!!");
                
                collisionInfo.gameObject.GetComponent<ArmorShardDamager>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            secondsSinceLastDamage = 0;
        }    
    }
    
    //To have our enemies damage the player while staying in contact
    void OnCollisionStay(Collision collisionInfo)
    {
        // Same gate and targets as OnCollisionEnter, so an enemy kept in contact deals damage once
        // every damageInterval seconds.
        if (secondsSinceLastDamage > damageInterval)
        {
            if (collisionInfo.gameObject.CompareTag("Player") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Player!!!");
                
                collisionInfo.gameObject.GetComponent<Player>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            else if (collisionInfo.gameObject.CompareTag("Sidekick") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Sidekick!!!");
                
                collisionInfo.gameObject.GetComponent<Sidekick>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            else if (collisionInfo.gameObject.CompareTag("ArmorShard") && damageInflictedOnTouch > 0)
            {
                Debug.Log("Damage Enemy Touched Sidekick!!!");
                
                collisionInfo.gameObject.GetComponent<ArmorShardDamager>().TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflictedOnTouch);
            }
            secondsSinceLastDamage = 0;
        }  
    }
    
    void OnCollisionExit(Collision collisionInfo)
    {

    }
}
