/*
 * Returns this object to the Projectiles pool after a random delay between the low and high
 * bounds, chosen again on each use.
 */
using UnityEngine;

public class DespawnAfterSomeRandomTimeOut : MonoBehaviour
{
    #region Instance variables
    public float DespawnInSecondsRangeLow = 3f;
    public float DespawnInSecondsRangeHigh = 5f;

    private bool RunDespawn = false;
    #endregion

    #region Methods
    private void Start()
    {
        // On first spawn OnEnable runs before Start, so Start sends the despawn and clears the
        // flag. On later reuse from the pool Start does not run, so Update sends it instead.
        Despawn();
    }
    private void Update()
    {
        if (RunDespawn)
        {
            Despawn();
        }
    }

    private void Despawn()
    {
        float DespawnSecondsRange = Random.Range(DespawnInSecondsRangeLow, DespawnInSecondsRangeHigh);
        PathologicalGames.PoolManager.Pools["Projectiles"].Despawn(transform, DespawnSecondsRange );

        RunDespawn = false;
    }

    private void OnEnable()
    {
        RunDespawn = true;
    }

    private void OnDisable()
    {
        RunDespawn = false;
    }

    #endregion
}
