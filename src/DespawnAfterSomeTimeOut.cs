/*
 * Returns this object to the Projectiles pool DespawnInSeconds after each activation. OnEnable
 * flags the request, and Start on first spawn or Update on reuse sends it once.
 */
using UnityEngine;

public class DespawnAfterSomeTimeOut : MonoBehaviour
{
    #region Instance variables
    public float DespawnInSeconds = 0f;
    private bool RunDespawn = false;
    #endregion

    #region Methods
    private void Start()
    {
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
        PathologicalGames.PoolManager.Pools["Projectiles"].Despawn(transform, DespawnInSeconds);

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
