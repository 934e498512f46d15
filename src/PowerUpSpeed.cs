/*
 * Gives the player a timed speed boost when a Player-tagged actor collects it, by writing the
 * multiplier and the duration into static Player fields.
 */
using UnityEngine;
using UnityEngine.Serialization;

public sealed class PowerUpSpeed : PowerUp
{
    [FormerlySerializedAs("LengthOfPowerupInSeconds")]
    [SerializeField]
    private float _lengthOfPowerupInSeconds;

    public float SpeedRateMultiplier
    {
        get { return _speedRateMultiplier; }
        set { _speedRateMultiplier = value; }
    }

    public float LengthOfPowerupInSeconds
    {
        get { return _lengthOfPowerupInSeconds; }
        set { _lengthOfPowerupInSeconds = value; }
    }

    /// <summary>
    /// Defaults to doubling the speed rate when it is not set in the inspector.
    /// </summary>
    [FormerlySerializedAs("speedRateMultiplier")]
    [SerializeField]
    private float _speedRateMultiplier = 2.0f;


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
        // If a boost is already running, the pickup is blocked and reports false, so the current
        // multiplier and duration are not overwritten.
        if (Player.rapidSpeedEnabled)
        {
            return false;
        }

        Player.rapidSpeedEnabled = true;
        Player.adjustableSpeedRate = SpeedRateMultiplier;
        Player.lengthOfRapidSpeedInSeconds = LengthOfPowerupInSeconds;

        return true;
    }

}
