/*
 * Marks the section's end. It activates at 2000 rather than the base 1000, set before base Start
 * runs, and it raises ApproachingSectionEndMarker on activation and PassedSectionEndMarker once
 * the player passes it.
 */
using UnityEngine;



public class SectionEndMarker : RecordMarker
{
    protected override void Start()
    {
        ActivationDistance = 2000.0f;

        base.Start();
    }

    protected override void Activate()
    {
        base.Activate();

        if (GameEventManager.Instance.ApproachingSectionEndMarker != null)
        {
            GameEventManager.Instance.ApproachingSectionEndMarker(gameObject);
        }
    }

    protected override void Deactivate()
    {
        base.Deactivate();

        if (GameEventManager.Instance.PassedSectionEndMarker != null)
        {
            GameEventManager.Instance.PassedSectionEndMarker();
        }
    }
}
