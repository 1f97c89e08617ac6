/*
 * Extends RecordMarker so that activating it, after the base behaviour, raises GameEventManager's
 * ApproachingBestDistanceMarker with this object and DisplayDistance, and deactivating raises
 * PassedBestDistanceMarker; each call is skipped while that delegate is null.
 */
using UnityEngine;

public class BestDistanceMarker : RecordMarker
{
    public int DisplayDistance { get; set; }

    protected override void Activate()
    {
        base.Activate();
        if(GameEventManager.Instance.ApproachingBestDistanceMarker != null) {
            GameEventManager.Instance.ApproachingBestDistanceMarker(gameObject, DisplayDistance);
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();
        if(GameEventManager.Instance.PassedBestDistanceMarker != null) {
            GameEventManager.Instance.PassedBestDistanceMarker();
        }
    }
}
