/// <summary>
/// The leaderboard screen of the hangar; after a run the results lead here, and back goes to the
/// garage.
/// </summary>
public class LeaderBoardScreen : UIScreen
{
    public bool IsComingFromResults { get; set; }

    public void _OnButtonClick_Back()
    {
        IsComingFromResults = false;
        HangarController.Instance.EnterHangar();
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);
    }
}
