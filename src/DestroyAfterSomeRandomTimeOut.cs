/*
 * Destroys its object at a random time between the low and high bounds, picked once when Start
 * runs.
 */
using UnityEngine;

public class DestroyAfterSomeRandomTimeOut : MonoBehaviour
{
    #region Instance variables
    public float DestroyInSecondsRangeLow = 3f;
    public float DestroyInSecondsRangeHigh = 5f;
    #endregion

    #region Methods
    private void Start()
    {
    	float destroyTimeRangeTmp = Random.Range(DestroyInSecondsRangeLow, DestroyInSecondsRangeHigh);
        Destroy(gameObject, destroyTimeRangeTmp );
    }
    #endregion
}
