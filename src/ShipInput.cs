/*
 * Turns player input into four per-frame flags and an XAxis value. Update clears the flags and,
 * unless the game is paused, fills them from the first source that reports input: controllers,
 * then keyboard, then touch. When force touch is enabled, pressure-sensitive touch is tried first
 * and plain touch is the fallback. Left and right pressed together become IsModuleDown. XAxis is
 * -1 or 1 for digital input and a curve value for analogue input, and it is never cleared, so it
 * keeps its last value.
 */
using System.Collections.Generic;
using MelriLor;
using UnityEngine;

public class ShipInput : MonoBehaviour
{
    #region Structs

	public enum ButtonMode { Down, Held, Up }

    #endregion


	#region Private Parameters

    /// <summary>
    /// Only the first two touches are used, both for plain touch and for force touch.
    /// </summary>
    private const int MaxTouches = 2;

	[SerializeField]
	private ButtonMode m_buttonMode;
    [SerializeField]
    private float m_touchSteeringScreenRatio = 0.33f;

    #endregion


    #region Public Properties

	public ButtonMode ButtonActivationMode { get { return m_buttonMode; } set { m_buttonMode = value; } }

    public bool IsLeftDown { get; set; }
    public bool IsRightDown { get; set; }
    public bool IsModuleDown { get; set; }
    public bool IsScreenDown { get; set; }

    #endregion


    #region Computed Properties

    public bool IsAnalog
    {
        get
        {
            return IOSControllerManager.Instance.ControllersEnabled || ForceTouchManager.Instance.ForceTouchEnabled();
        }
    }

    public float XAxis { get; private set; }

    private bool IsTouchDown { get { return Input.GetMouseButtonDown(0); } }
    private bool IsTouchHeld { get { return Input.GetMouseButton(0); } }
    private bool IsTouchUp { get { return Input.GetMouseButtonUp(0); } }
    private Vector2 TouchPosition { get { return Input.mousePosition; } }
    /// <summary>
    /// With the default ratio of 0.33 on a 1080-pixel-wide screen, left covers x up to 356.4 and
    /// right covers x from 723.6. A touch in the middle third only sets IsScreenDown.
    /// </summary>
    private float LeftTouchArea { get { return Screen.width * m_touchSteeringScreenRatio; } }
    private float RightTouchArea { get { return Screen.width - LeftTouchArea; } }
    private int MaxTouchCount { get { return Mathf.Min(MaxTouches, Input.touchCount); } }

    #endregion


    #region Event Functions

    protected void OnEnable()
    {
        ResetInputStates();
    }

    protected void Update()
    {
        // Clearing first means every flag reflects this frame only. While paused, all flags stay
        // false.
        ResetInputStates();

        if (PauseManager.IsPaused)
        {
            return;
        }

        bool isUsingControllers = false;
        if (IOSControllerManager.Instance.ControllersEnabled)
        {
            isUsingControllers = UpdateControllers();
        }

        if (!isUsingControllers)
        {
            // The keyboard is still read when controllers are enabled but gave no input this
            // frame.
            isUsingControllers = UpdateKeyboardInput();
        }

        if (!isUsingControllers)
        {
            if (ForceTouchManager.Instance.ForceTouchEnabled())
            {
                // A false result means there was no usable pressure data, so plain touch handles
                // this frame instead.
                if (!UpdateAnalogueTouchInput())
                {
                    UpdateTouchInput();
                }
            }
            else
            {
                UpdateTouchInput();
            }
        }
    }

    #endregion


    #region Private Methods

    private void ResetInputStates()
    {
        IsLeftDown = false;
        IsRightDown = false;
        IsModuleDown = false;
        IsScreenDown = false;
    }

    private bool UpdateTouchInput()
    {
        // Touch is counted only if a touch is Began, Moved, Stationary or Ended. Otherwise this
        // returns false and changes nothing.
        if (!IsUsingTouch())
            return false;

        if (Input.touchCount > 0)
        {
            for (int i = 0; i < MaxTouchCount; ++i)
            {
                if (!IsLeftDown)
                {
                    // A touch steers only once it is Moved or Stationary, so a newly Began touch
                    // does not steer until the next frame. A touch that sets left skips the right
                    // and screen checks.
                    IsLeftDown |= (Input.touches[i].position.x <= LeftTouchArea) && (Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary);

                    // we want left to take precedence when both hands are on the screen
                    if (IsLeftDown)
                        continue;
                }

                if (!IsRightDown)
                {
                    IsRightDown |= (Input.touches[i].position.x >= RightTouchArea) && (Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary);
                }

                if (!IsScreenDown)
                {
                    IsScreenDown |= (Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary);
                }
            }
        }

        // Two thumbs, one on each side, give IsModuleDown and clear both steering flags, so XAxis
        // is left unchanged.
        IsModuleDown |= (IsLeftDown && IsRightDown);

        if (IsModuleDown)
        {
            IsLeftDown = false;
            IsRightDown = false;
        }

        // If neither side is down, XAxis keeps its previous value.
        if (IsLeftDown) XAxis = -1.0f;
        if (IsRightDown) XAxis = 1.0f;
    return true;
    }

    private bool UpdateAnalogueTouchInput()
    {
        List<ForceTouch> listOfTouches = ForceTouchManager.Instance.GetTouches();

        // This handles devices that mistakenly are recognised as force touch support.
        if (listOfTouches.Count == 0 || listOfTouches[0].maxForce == 0)
        {
            UIController.Instance.RunScreen.HideForceTouchBar();
            return false;
        }

        ForceTouch leftTouch = new ForceTouch();
        ForceTouch rightTouch = new ForceTouch();

        float forceLeftPercent = 0;
        float forceRightPercent = 0;

        // If both touches fall on the same side, the later one overwrites the earlier.
        for (int count = 0, touchCount = Mathf.Min(MaxTouches, listOfTouches.Count); count < touchCount; ++count)
        {
            ForceTouch forceTouch = listOfTouches[count];

            if (forceTouch.position.x <= LeftTouchArea)
            {
                leftTouch = forceTouch;
                // Force is taken as a fraction of the touch's own maximum: force 3 with maximum 6
                // gives 0.5.
                forceLeftPercent = forceTouch.force / forceTouch.maxForce;
                IsLeftDown = true;
            }
            else if (forceTouch.position.x >= RightTouchArea)
            {
                rightTouch = forceTouch;
                forceRightPercent = forceTouch.force / forceTouch.maxForce;
                IsRightDown = true;
            }
        }

        ApplyAnalogueForces(forceLeftPercent, forceRightPercent);
        UpdateAnalogueTouchBar(leftTouch, rightTouch);

        return true;
    }

    private void ApplyAnalogueForces(float leftForcePercent, float rightForcePercent)
    {
        if (IsLeftDown && IsRightDown)
        {
            IsModuleDown = true;

            // Left 0.8 and right 0.3 give a delta of 0.5. If the threshold is below 0.5, left wins
            // and XAxis becomes the negated curve value at 0.5. Otherwise both sides are cleared
            // and XAxis is 0. IsModuleDown stays true in either case.
            float touchDelta = leftForcePercent - rightForcePercent;
            float touchDeltaAbs = Mathf.Abs(touchDelta);

            if (ForceTouchManager.Instance.ForceTouchesDeltaThreshold < touchDeltaAbs)
            {
                if (touchDelta > 0.0f)
                {
                    IsRightDown = false;
                    XAxis = ForceTouchManager.Instance.ForceCurve.Evaluate(touchDeltaAbs) * -1.0f;
                }
                else
                {
                    IsLeftDown = false;
                    XAxis = ForceTouchManager.Instance.ForceCurve.Evaluate(touchDeltaAbs);
                }
            }
            else // Both have to force values across the delta threshold to allow movement, debounces false positives.
            {
                IsLeftDown = false;
                IsRightDown = false;

                XAxis = 0.0f;
            }
        }
        else if (IsLeftDown)
        {
            // The left side negates the curve so that left steering is always negative.
            XAxis = ForceTouchManager.Instance.ForceCurve.Evaluate(leftForcePercent) * -1.0f;
        }
        else if (IsRightDown)
        {
            XAxis = ForceTouchManager.Instance.ForceCurve.Evaluate(rightForcePercent);
        }
    }

    private void UpdateAnalogueTouchBar(ForceTouch leftTouch, ForceTouch rightTouch)
    {
        // The bar is hidden when neither side is down or when both are.
        if (IsLeftDown == IsRightDown)
        {
            UIController.Instance.RunScreen.HideForceTouchBar();
        }
        else if (IsLeftDown)
        {
            // Height is force over maxForce times ThresholdMax, clamped to 0–1, so the bar is full
            // once force reaches that share of maximum.
            float height = Mathf.Clamp01((leftTouch.force / (leftTouch.maxForce * ForceTouchManager.Instance.ForceTouchThresholdMax)));
            UIController.Instance.RunScreen.ShowForceTouchBar(false, height, leftTouch.position);
        }
        else if (IsRightDown)
        {
            float height = Mathf.Clamp01((rightTouch.force / (rightTouch.maxForce * ForceTouchManager.Instance.ForceTouchThresholdMax)));
            UIController.Instance.RunScreen.ShowForceTouchBar(true, height, rightTouch.position);
        }
    }

    private bool UpdateKeyboardInput()
    {
        // A or Left Arrow steers left, D or Right Arrow steers right, and holding both sides means
        // module.
        IsLeftDown |= Input.GetKey(KeyCode.A) || Input.GetKey(KeyCode.LeftArrow);
        IsRightDown |= Input.GetKey(KeyCode.D) || Input.GetKey(KeyCode.RightArrow);
        IsScreenDown |= IsLeftDown || IsRightDown;

        IsModuleDown |= IsLeftDown && IsRightDown;

        if (IsModuleDown)
        {
            IsLeftDown = false;
            IsRightDown = false;
        }

        if (IsLeftDown) XAxis = -1.0f;
        if (IsRightDown) XAxis = 1.0f;

        // Returning false lets touch input be read this frame.
        return IsModuleDown || IsLeftDown || IsRightDown;
    }

    private bool UpdateControllers()
    {
        bool isControllerInput = false;
        // Only the sign of the axis sets a flag, and an axis of exactly 0 sets neither flag.
        XAxis = FRInputUtility.GetAxis(FRInputUtility.Axis.Horizontal);
        if (XAxis < 0.0f)
        {
            IsLeftDown = true;
            isControllerInput = true;
        }
        else if (XAxis > 0.0f)
        {
            IsRightDown = true;
            isControllerInput = true;
        }

        // The SubmitAndroid button alone is enough to count as controller input.
        if (Input.GetButton("SubmitAndroid"))
        {
            IsModuleDown = true;
            isControllerInput = true;
        }

        return isControllerInput;
    }

    private bool IsUsingTouch()
    {
        for (int i = 0; i < Input.touchCount; ++i)
        {
            // Canceled is the only phase left out, so a touch lifted this frame still counts as
            // touch input.
            if (Input.touches[i].phase == TouchPhase.Began || Input.touches[i].phase == TouchPhase.Moved || Input.touches[i].phase == TouchPhase.Stationary || Input.touches[i].phase == TouchPhase.Ended)
            {
                return true;
            }
        }
        return false;
    }

    private void UpdateDebugOptions()
    {
        // In the Windows editor, the number keys set Time.timeScale: 1 through 6 slow the game
        // down to a full stop, and 9 and 0 speed it up to 2× and 3×.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKey(KeyCode.Alpha1))
            {
                Time.timeScale = 1.0f;
            }
            else if (Input.GetKey(KeyCode.Alpha2))
            {
                Time.timeScale = 0.5f;
            }
            else if (Input.GetKey(KeyCode.Alpha3))
            {
                Time.timeScale = 0.25f;
            }
            else if (Input.GetKey(KeyCode.Alpha4))
            {
                Time.timeScale = 0.1f;
            }
            else if (Input.GetKey(KeyCode.Alpha5))
            {
                Time.timeScale = 0.01f;
            }
            else if (Input.GetKey(KeyCode.Alpha6))
            {
                Time.timeScale = 0.0f;
            }
            else if (Input.GetKey(KeyCode.Alpha9))
            {
                Time.timeScale = 2.0f;
            }
            else if (Input.GetKey(KeyCode.Alpha0))
            {
                Time.timeScale = 3.0f;
            }
        }
    }

    #endregion
}
