using UnityEngine;

public class ColliderEnemyDamager : MonoBehaviour
{
    #region Instance variables
    [SerializeField]
    protected LayerMask layerMask;   // Projectiles can only hit things that this layer mask includes.
    [SerializeField]
    protected TrailRenderer tracer;
    [SerializeField]
    protected bool bulletSurvivesEnemyHit = false;
    private GameObject findPlayer;

    [SerializeField]
    protected float speed = 20f;  // Projectile travel speed in Unity units/second.

    [SerializeField]
    protected int damageInflicted = 1; // How much damage to inflict when hitting a Damageable object.

    #endregion

    #region Properties

    public float Speed
    {
        get { return speed; }
        set { speed = value; }
    }

    #endregion

    #region Methods

    void Start()
    {
        // The player is looked up once. Update then keeps this damager on the player's position
        // every frame.
        findPlayer = GameObject.FindWithTag("Player");
    }

    void OnCollisionEnter(Collision collisionInfo)
    {

        // Damages once per new contact. Staying in contact does not repeat the damage.
        GenericEnemy enemy = collisionInfo.gameObject.GetComponent<GenericEnemy>();
        if (enemy != null)
            enemy.TakeDamage(transform.position, collisionInfo.relativeVelocity, damageInflicted);
    }

    void Update()
    {
        transform.position = findPlayer.transform.position;
    }

    #endregion

}
