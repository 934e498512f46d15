/*
 * Keeps one static instance so that static calls can add screen shake from anywhere; shakes are
 * summed into shakeBuffer, which decays each LateUpdate. LateUpdate aims the camera at a point
 * between the player and its reticule and adds the shake. It then places the camera 10 units back
 * along z, through PixelCamera when one is attached.
 */
using UnityEngine;
using Rotorz.PixelCameraKit;
using System.Collections;

public class CameraController : MonoBehaviour
{

    #region Instance variables
    [SerializeField]
    protected Camera cam;

    [SerializeField]
    protected bool followPlayer = false;

    public float cameraZ = 0f;

    private PixelCamera _pixelCamera;
    protected static CameraController instance;
    protected Vector3 shakeBuffer;
    protected Vector3 lastPlayerPos;

    #endregion

    #region Properties


    #endregion

    #region Methods
    public static void AddScreenShake(Vector3 dir)
    {
        // Needs Awake to have set instance first; the last CameraController to wake receives all
        // shake.
        instance.shakeBuffer += dir;
    }

    public static void AddScreenShakeOverTime(float power, float duration)
    {
        instance.StartCoroutine(instance.addShakeOverTime(power, duration));
    }

    protected void Awake()
    {
        instance = this;
        _pixelCamera = GetComponent<PixelCamera>();
    }

    protected IEnumerator addShakeOverTime(float power, float duration)
    {
        float timestart = Time.time;
        while (Time.time < timestart + duration)
        {
            // Adds a random offset within radius power about 60 times a second until duration has
            // passed.
            AddScreenShake(Random.insideUnitCircle * power);
            yield return new WaitForSeconds(.01666f);
        }
    }

    protected void LateUpdate()
    {
        Player player = Player.Current;
        if (player != null)
        {
            // Position camera from player and reticule.
            Vector3 reticlePos = player.ReticuleTransform.position;
            // A quarter of the way from player to reticule: a player at (0,0,0) and a reticule at
            // (8,4,0) give (2,1,0).
            Vector3 tarPosition = Vector3.Lerp(player.transform.position, reticlePos, 0.25f);

            if (followPlayer && Player.Current != null)
            {
                tarPosition = tarPosition + shakeBuffer;
                lastPlayerPos = Player.Current.transform.position;
            }
            else
            {
                // lastPlayerPos is updated only while followPlayer is on. With it off, the view
                // stays at the last followed spot, or at the origin if it never followed.
                tarPosition = lastPlayerPos + shakeBuffer;
                // Set z depth position to zero -- else background first level can leave game play area -
                // if player moves...
                tarPosition.z = 0f;
            }

            // Shrinks the shake to a tenth per second, whatever the frame rate: half a second
            // leaves about 0.32 of it.
            shakeBuffer *= Mathf.Pow(.1f, Time.deltaTime);

            SetCameraPosition(tarPosition - Vector3.forward * 10);
        }
    }
    
    private void SetCameraPosition(Vector3 newPosition)
    {
        if (_pixelCamera != null)
        {
            _pixelCamera.Position = newPosition;
        }
        else
        {
            transform.position = newPosition;
        }
    }
    #endregion

}
