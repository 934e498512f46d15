/*
 * Destroys its object DestroyInSeconds after Start; at 0 it goes at the end of that frame.
 */
using UnityEngine;

public class DestroyAfterSomeTimeOut : MonoBehaviour
{
    #region Instance variables
    public float DestroyInSeconds = 0f;
    #endregion

    #region Methods
    private void Start()
    {
        Destroy(gameObject, DestroyInSeconds );
    }
    #endregion
}
