using MelriLor.Core;

/// <summary>
/// The pause menu of a run: the game's audio pauses while it shows; resume closes it and starts the
/// run screen's countdown, which unpauses the game.
/// </summary>
public class PausePopUp : UIPopup
{
    public override void OnBeginTransitionIn()
    {
        base.OnBeginTransitionIn();
        Singleton<AudioManager>.Instance.PauseAudio();
    }

    public void _OnButtonClick_Resume()
    {
        Singleton<PopupManager>.Instance.ClosePopup();
        UIController.RunScreen.StartCountdown();
    }
}
