using UnityEngine;
using UnityEngine.EventSystems;

// This component is for allowing an object to override the system reaction
// to directional input and specify whether it will allow it or not.
public class ButtonNavigationSoundOverrider : MonoBehaviour {
    public bool Left;
    public bool Right;
    public bool Up;
    public bool Down;

    public bool AllowNavigation(AxisEventData axisEventData) {
        switch (axisEventData.moveDir) {
            default:
            case MoveDirection.None:
                return false;
            case MoveDirection.Up:
                return Up;
            case MoveDirection.Down:
                return Down;
            case MoveDirection.Left:
                return Left;
            case MoveDirection.Right:
                return Right;
        }
    }
}
