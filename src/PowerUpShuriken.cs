/*
 * When a Player-tagged actor collects this pickup, it spawns one copy of the damager prefab at the
 * pickup's position, shifted one unit along negative z, and reports success. Any other actor is
 * refused.
 */
using UnityEngine;
using UnityEngine.Serialization;

public sealed class PowerUpShuriken : PowerUp
{
    [SerializeField]
    [FormerlySerializedAs("damagerPrefab")]
    private GameObject _damagerPrefab;

    public GameObject DamagerPrefab
    {
        get { return _damagerPrefab; }
        set { _damagerPrefab = value; }
    }

    protected override bool OnActorCollect(GameObject actor)
    {
        if (actor.CompareTag("Player"))
        {
            return OnPlayerCollect(actor);
        }

        return false;
    }

    private bool OnPlayerCollect(GameObject actor)
    {
        // create a new damager
        Instantiate(DamagerPrefab, transform.position - Vector3.forward, Quaternion.identity);

        return true;
    }

}
