/*
 * A record marker for another player's score. On activation it raises ApproachingOtherPlayerMarker
 * with its object, distance and name, and once it is passed it raises PassedOtherPlayerMarker.
 */
using UnityEngine;



public class OtherPlayerMarker : RecordMarker 
{
    public int DisplayDistance
    {
        get;
        set;
    }

    public string DisplayName
    {
        get;
        set;
    }

    protected override void Activate()
    {
        base.Activate();

        if (GameEventManager.Instance.ApproachingOtherPlayerMarker != null)
        {
            GameEventManager.Instance.ApproachingOtherPlayerMarker(gameObject, DisplayDistance, DisplayName);
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        if (GameEventManager.Instance.PassedOtherPlayerMarker != null)
        {
            GameEventManager.Instance.PassedOtherPlayerMarker();
        }
    }
}
