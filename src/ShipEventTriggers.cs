using UnityEngine;

/// <summary>
/// A collection of event triggers that get fired through the animation timeline.
/// </summary>
public class ShipEventTriggers : MonoBehaviour
{
    #region Camera

    public void _Camera_Shake(float intensity)
    {
        // Invokes CameraShakeNoisy, always with a first argument of 1.0.
        if (GameEventManager.Instance.CameraShakeNoisy != null)
        {
            GameEventManager.Instance.CameraShakeNoisy.Invoke(1.0f, intensity);
        }
    }

    /// <summary>
    /// Called from animation events; the null checks let the animation play when no event is set
    /// up.
    /// </summary>
    public void _Camera_SetTargetFOV(float targetFOV)
    {
        if (GameEventManager.Instance.CameraFOVChange != null)
        {
            GameEventManager.Instance.CameraFOVChange.Invoke(targetFOV);
        }
    }

    #endregion

    #region Cannonball
    
    public void _Cannonball_StartCannonBallMode()
    {
        if (GameEventManager.Instance.CannonballModeStarted != null)
        {
            GameEventManager.Instance.CannonballModeStarted.Invoke();
        }
    }

    public void _Cannonball_EndCannonBallMode()
    {
        if (GameEventManager.Instance.CannonballModeEnded != null)
        {
            GameEventManager.Instance.CannonballModeEnded.Invoke();
        }
    }
    #endregion

}
