/// <summary>
/// The garage (hangar) screen: its play button starts a fresh run.
/// </summary>
public class GarageScreen : UIScreen
{
    /// <summary>
    /// Each time the garage shows, its daily missions panel shows today's missions.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        UIDailyMissionGroup missions = GetComponentInChildren<UIDailyMissionGroup>(true);
        if (missions != null)
        {
            missions.Initialise();
        }
    }

    public void _OnButtonClick_Perks()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Forward, this, UIController.PerksScreen);
    }

    public void _OnButtonClick_PowerUps()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Forward, this, UIController.PowerUpsScreen);
    }

    public void _OnButtonClick_Inbox()
    {
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Forward, this, UIController.InboxScreen);
    }

    public void _OnButtonClick_Play()
    {
        HangarController.Instance.EnterHangar();
        Game.Instance.SetState(Game.GameState.FreshRun);
    }
}
