/// <summary>
/// The garage (hangar) screen: its play button starts a fresh run.
/// </summary>
public class GarageScreen : UIScreen
{
    public void _OnButtonClick_Play()
    {
        HangarController.Instance.EnterHangar();
        Game.Instance.SetState(Game.GameState.FreshRun);
    }
}
