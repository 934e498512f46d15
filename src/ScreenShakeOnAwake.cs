/*
 * Requests one camera shake of the set amount and length when the object awakes.
 */
using UnityEngine;

public class ScreenShakeOnAwake : MonoBehaviour
{
    public float amountOfCameraShake = 0.5f;
    public float lengthOfCameraShakeInSeconds = 0.5f;
    // Use this for initialization
    void Awake()
    {
        CameraController.AddScreenShakeOverTime(amountOfCameraShake, lengthOfCameraShakeInSeconds);
    }
}
