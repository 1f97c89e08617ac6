/*
 * Extends RecordMarker so that activating it, after the base behaviour, raises GameEventManager's
 * ApproachingLastDeathMarker with this object and DisplayDistance, and deactivating raises
 * PassedLastDeathMarker; each call is skipped while that delegate is null.
 */
using UnityEngine;

public class LastDeathMarker : RecordMarker
{
    public int DisplayDistance { get; set; }

     protected override void Activate()
    {
        base.Activate();
        if(GameEventManager.Instance.ApproachingLastDeathMarker != null) {
            GameEventManager.Instance.ApproachingLastDeathMarker(gameObject, DisplayDistance);
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();
        if(GameEventManager.Instance.PassedLastDeathMarker != null) {
            GameEventManager.Instance.PassedLastDeathMarker();
        }
    }
}
