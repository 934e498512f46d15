using Rotorz.PixelCameraKit;
using UnityEngine;

public class ArmorShardDamager : MonoBehaviour
{

    #region Instance variables
    [SerializeField]
    protected bool bulletSurvivesEnemyHit = false;
    private GameObject findPlayer;
    [SerializeField]
    protected GameObject bloodPrefab;
    private float nextFire = 0.0f;

    [SerializeField]
    protected ParticleSystem muzzleSmoke;

    [SerializeField]
    protected Bullet bulletPrefab;

    [SerializeField]
    protected Transform bulletSpawnPoint;

    [SerializeField]
    protected float speed = 20f;  // Projectile travel speed in Unity units/second.

    [SerializeField]
    protected int damageInflicted = 1; // How much damage to inflict when hitting a Damageable object.

    public int HP = 1;
    public float fireRate = 0.5F;
    #endregion

    #region Methods

    void Start()
    {

    }

    /// <summary>
    /// Spawns blood at the hit point and subtracts damage. The blood sits one unit toward the
    /// camera, which is placed at negative z.
    /// </summary>
    public void TakeDamage(Vector3 position, Vector3 velocity, int damageReceived)
    {

        GameObject blood = Instantiate(bloodPrefab, position - Vector3.forward, Quaternion.identity) as GameObject;
        Destroy(blood.gameObject, 1f);

        int newHP = HP - damageReceived;
        print("newHP=" + newHP);

        // Any HP below 1 destroys the object. HP is only written back while it survives.
        if (newHP < 1)
        {
            Destroy(gameObject);
        }
        else
        {
            HP = newHP;
        }
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        print("Detected collision between " + gameObject.name + " and " + collisionInfo.collider.name);

        // Every new contact with a GenericEnemy hits it, using this object's position and the
        // contact's relative velocity.
        GenericEnemy enemy = collisionInfo.gameObject.GetComponent<GenericEnemy>();
        if (enemy != null)
            enemy.TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
    }

    void OnCollisionStay(Collision collisionInfo)
    {
    }

    void Update()
    {

        // Holding the button fires at most once per fireRate seconds. With 0.5, a shot at 2.0 s
        // blocks the next until after 2.5 s.
        if (Input.GetMouseButton(0) && Time.time > nextFire)
        {
            // Create a copy (instantiate) of the projectile prefab at firing point.
            nextFire = Time.time + fireRate;
            Fire();
        }
    }

    void Fire()
    {
        Instantiate(bulletPrefab, bulletSpawnPoint.position, transform.rotation);
    }

    #endregion

}
