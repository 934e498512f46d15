/*
 * Casts a fixed 10-unit ray along local up each frame and damages the first Damageable in
 * layerMask that it finds, then detaches its tracer and destroys itself. With no hit it jumps the
 * same 10 units forward.
 */
using UnityEngine;

public class BulletUsedForTouchDamage : MonoBehaviour
{

    #region Instance variables

    [SerializeField]
    protected LayerMask layerMask;   // Projectiles can only hit things that this layer mask includes.
    [SerializeField]
    protected TrailRenderer tracer;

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

    private void Update()
    {
        // The step ignores speed and frame time, so the object moves 10 units every frame; speed
        // only scales the hit velocity passed to TakeDamage.
        int distanceToTravelBeforeChecking = 10;
        if (distanceToTravelBeforeChecking > 0)
        {
            RaycastHit hit;
            bool checkForCollisions = Physics.Raycast(
                                        transform.position,
                                        transform.up,
                                        out hit,
                                        distanceToTravelBeforeChecking,
                                        layerMask);

            if (checkForCollisions)
            {
                Damageable damageable = (Damageable)hit.collider.gameObject.GetComponent(typeof(Damageable));
                if (damageable != null)
                {
                    damageable.TakeDamage(hit.point, transform.up * speed, damageInflicted);
                    Debug.Log("DAMAGE!");
                }

                if (tracer)
                {
                    // Unparenting keeps the trail visible for one more second after the bullet
                    // itself is destroyed.
                    tracer.transform.parent = null;
                    Destroy(tracer.gameObject, 1f);
                }

                Destroy(gameObject);
            }
            else
            {
                transform.Translate(
                                Vector3.up *
                                distanceToTravelBeforeChecking, Space.Self);

                // Pulls the object back to z = 0 as long as it is rotated only about the z axis.
                transform.Translate(-Vector3.forward * transform.position.z);
            }
        }
    }

    #endregion

}
