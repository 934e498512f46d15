/*
 * Destroys its object at a random time, 5 to 10 seconds by default. The bounds are static, so
 * changing them affects every instance that starts afterwards.
 */
using UnityEngine;

public class DestroyBodyPartsAfterSomeRandomTimeOut : MonoBehaviour
{
    #region Instance variables
    public static float DestroyInSecondsRangeLow = 5f;
    public static float DestroyInSecondsRangeHigh = 10f;
    #endregion

    #region Methods
    private void Start()
    {
    	float destroyTimeRangeTmp = Random.Range(DestroyInSecondsRangeLow, DestroyInSecondsRangeHigh);
        Destroy(gameObject, destroyTimeRangeTmp );
    }
    #endregion
}
