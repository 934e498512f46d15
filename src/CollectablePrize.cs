/*
 * A prize the player collects by touching it: contact with the Player tag spawns a one-second
 * effect and destroys the prize. It can also remove itself DestroyInSeconds after Awake.
 */
using UnityEngine;
using System.Collections;

public class CollectablePrize : MonoBehaviour
{
    #region Instance variables

    [SerializeField]
    protected bool disappearAfterSomeTime = false;
    public float DestroyInSeconds = 0f;

    [SerializeField]
    protected GameObject explodeAnimPrefab;

    [SerializeField]
    protected float scoreBonus = 2f;
    #endregion

    #region Methods

    private void Awake()
    {
        if (disappearAfterSomeTime)
        {
            Destroy(gameObject, DestroyInSeconds);
        }
    }

    IEnumerator turnColliderBackOnAfterSomeTime()
    {
        // A zero wait still resumes on a later frame, so the collider comes back on after the
        // current frame.
        yield return new WaitForSeconds(0f);
        collider.enabled = true;
    }

    void OnCollisionEnter(Collision collisionInfo)
    {
        if (collisionInfo.gameObject.CompareTag("Player"))
        {
            print("PRIZE COLLECTED!");
            GameObject explode = Instantiate(explodeAnimPrefab, transform.position - Vector3.forward, Quaternion.identity) as GameObject;
            Destroy(explode.gameObject, 1f);

            // Destroy the gameobject that holds this script...
            Destroy(gameObject);
        }
    }

    void OnCollisionStay(Collision collisionInfo)
    {
    }

    void OnCollisionExit(Collision collisionInfo)
    {
    }

    #endregion

}
