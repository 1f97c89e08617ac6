using MelriLor.Core;

/// <summary>
/// Whether a game controller drives the game (then screens select their buttons for it). No
/// controller is connected unless ControllersEnabled is set.
/// </summary>
public class IOSControllerManager : Singleton<IOSControllerManager>
{
    public bool ControllersEnabled { get; set; }
}
