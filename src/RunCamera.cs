/*
 * Drives the run camera so it follows the ship's body and keeps looking at the ship. Awake adds
 * hidden FollowTarget and LookAtTarget components to this object and seeds their offsets, and
 * Start assigns the follow target. Each LateUpdate then slides the follow offset sideways with the
 * ship's horizontal velocity ratio, and, while airborne, shifts the look-at height by the target's
 * vertical movement. PlayDeathCamera disables both helpers and stops these adjustments until Reset
 * re-enables them, while Update only counts death-cam time.
 */
using UnityEngine;

public class RunCamera : MonoBehaviour
{
    #region Data

    [SerializeField]
    private Camera m_camera = null;

    [SerializeField]
    [Tooltip("Camera will go up before the ship does.")]
    private bool m_cameraLeads = false;

    private FollowTarget m_followTarget = null;
    private LookAtTarget m_lookAtTarget = null;

    /// <summary>
    /// While set, LateUpdate makes no adjustments and Update advances m_deathCamTimeElapsed.
    /// </summary>
    private bool m_deathCam = false;
    private float m_deathCamTimeElapsed = 0.0f;

    #region Position Values

    [Header("Position")]

    [Space(5.0f)]
    [SerializeField]
    private Vector3 m_positionOffset = Vector3.zero;

    [Tooltip("Approximately the time it will take to reach the target. A smaller value will reach the target faster. ie. A smaller value will increase smoothing.")]
    [SerializeField]
    private float m_followSmoothTimeX = 0.1f;
    [SerializeField]
    [Tooltip("Approximately the time it will take to return to 0. A smaller value will reach the target faster. ie. A smaller value will increase smoothing.")]
    private float m_followReturnSmoothTimeX = 0.05f;

    /// <summary>
    /// SmoothDamp state for the follow offset; only its x component is used.
    /// </summary>
    private Vector3 m_followVelocity = Vector3.zero;

    #endregion
    #region Rotation Values

    [Header("Rotation")]

    [Space(5.0f)]
    [SerializeField]
    private Vector3 m_lookAtOffset = Vector3.zero;

    [Tooltip("Approximately the time it will take to reach the target. A smaller value will reach the target faster. ie. A smaller value will increase smoothing.")]
    [SerializeField]
    private float m_rotateSmoothTime = 0.1f;
    
    [SerializeField]
    [Tooltip("The look at target position will never fall below this value.")]
    private float m_minLookLimitY = -4.0f;
    [SerializeField]
    [Tooltip("The look at target position will never go above this value.")]
    private float m_maxLookLimitY = 6.0f;
    [Tooltip("Speed that the look at position will change.")]
    [SerializeField]
    private float m_lookSpeed = 2.5f;

    private Vector3 m_lookVelocity = Vector3.zero;
    /// <summary>
    /// Limits are relative to the base look offset, e.g. base y 1 with limits -4 and 6 gives a
    /// range of -3 to 7.
    /// </summary>
    private float MinLookLimitY
    {
        get
        {
            return m_lookAtOffset.y + m_minLookLimitY;
        }
    }
    private float MaxLookLimitY
    {
        get
        {
            return m_lookAtOffset.y + m_maxLookLimitY;
        }
    }
    
    #endregion
    #region Work Area

	private Vector3 m_prevTargetPosition = Vector3.zero;
    
    #endregion
    private float m_deathCamDuration = 5.0f;

    #endregion

    public Camera Camera
    {
        get { return m_camera; }
    }

    void Awake()
    {
        m_followTarget = gameObject.AddComponent<FollowTarget>();
        m_followTarget.hideFlags = HideFlags.HideInInspector;
        // X starts at zero because SetNewPositionOffset drives it every frame from the ship's
        // velocity, while y and z keep their configured values.
        var positionOffset           = m_positionOffset;
        positionOffset.x             = 0.0f;
        m_followTarget.PositionOffset = positionOffset;

        m_lookAtTarget = gameObject.AddComponent<LookAtTarget>();
        m_lookAtTarget.hideFlags = HideFlags.HideInInspector;
        m_lookAtTarget.Target    = Ship.Instance.transform;
        m_lookAtTarget.Offset    = m_lookAtOffset;

        // Seeds the previous position so the first airborne frame measures movement from here
        // rather than from the origin.
        m_prevTargetPosition = m_followTarget.transform.position;
    }

    void Start()
    {
        m_followTarget.Target = Game.Instance.Ship.BodyTransform;
    }
    
    void LateUpdate()
    {
        if (m_deathCam)
        {
            return;
        }
        float velocityRatio = Ship.Instance.VelocityXRatio;
        // Mathf.Sign returns 1 for zero velocity, so a stationary ship counts as moving right.
        float direction = Mathf.Sign(Ship.Instance.Velocity.x);
        SetNewPositionOffset(velocityRatio, direction);
        
        SetNewLookAt();
	}

    #region Death cam

    public void Reset()
    {
        m_deathCam = false;
        m_followTarget.enabled = true;
        m_lookAtTarget.enabled = true;
    }

    public void PlayDeathCamera()
    {
        m_deathCam = true;
        m_followTarget.enabled = false;
        m_lookAtTarget.enabled = false;
        m_deathCamTimeElapsed = 0.0f;
        GameEventManager.Instance.CameraFlash.Invoke(0.35f, 2.0f);
    }

    #endregion

    #region Follow

    private void SetNewPositionOffset(float velocityRatio, float direction)
    {
        velocityRatio = Mathf.Clamp(velocityRatio, -1.0f, 1.0f);
        // E.g. ratio 0.5, offset x 3 and direction -1 give a target x offset of -1.5.
        float newOffset = velocityRatio * m_positionOffset.x * direction;

        float smoothTime = m_followSmoothTimeX;
        float input = Ship.Instance.SteeringAxis;
        // With no steering input, the return smooth time is used instead.
        if (input == 0)
        {
            smoothTime = m_followReturnSmoothTimeX;
        }

        Vector3 newPositionOffset = m_followTarget.PositionOffset;
        newPositionOffset.x = Mathf.SmoothDamp(newPositionOffset.x, newOffset, ref m_followVelocity.x, smoothTime);

        // Y and z are reset to the configured values each frame, so only x is animated.
        newPositionOffset.y = m_positionOffset.y;
        newPositionOffset.z = m_positionOffset.z;
        m_followTarget.PositionOffset = newPositionOffset;
    }

    #endregion
    #region Rotate

    private void SetNewLookAt()
    {
        var desiredLookAt = m_lookAtOffset;
        if (!Ship.Instance.IsOnGround)
        {
            float yRatio = 1.0f;
            float yVelocity = Ship.Instance.Velocity.y;
            if (yVelocity >= 0)
            {
                // Normalizes the current look offset y within the limits, e.g. limits -3 to 7 with
                // offset 5 give 0.8, so the ratio is 0.2 while rising and 0.8 while falling.
                yRatio = 1.0f - ((m_lookAtTarget.Offset.y - MinLookLimitY) / (MaxLookLimitY - MinLookLimitY));
            }
            else
            {
                yRatio = (m_lookAtTarget.Offset.y - MinLookLimitY) / (MaxLookLimitY - MinLookLimitY);
            }
            // Desired y is the base offset plus this frame's target height change, scaled by the
            // ratio and look speed, not an accumulated value.
            float targetMovementY = ((m_followTarget.transform.position.y - m_prevTargetPosition.y) * Mathf.Abs(yRatio) * m_lookSpeed);
            if (!m_cameraLeads)
            {
                targetMovementY *= -1;
            }
            desiredLookAt.y = Mathf.Clamp(desiredLookAt.y + targetMovementY, MinLookLimitY, MaxLookLimitY);
        }
        // On the ground, desiredLookAt stays at the base offset, so smoothing eases back to it.
        m_lookAtTarget.Offset = Vector3.SmoothDamp(m_lookAtTarget.Offset, desiredLookAt, ref m_lookVelocity, m_rotateSmoothTime);
        // Stored every frame, including on the ground, so each airborne frame sees only one
        // frame's height change.
        m_prevTargetPosition = m_followTarget.transform.position;
    }

	#endregion

    void Update()
    {
        if (!m_deathCam)
        {
            return;
        }

        m_deathCamTimeElapsed += Time.deltaTime;
        if (m_deathCamTimeElapsed >= m_deathCamDuration)
        {
            // Elapsed time is capped at the duration, and nothing else happens when it is reached.
            m_deathCamTimeElapsed = m_deathCamDuration;
            return;
        }
    }

    public void ApplyClearColour(FogSettings settings)
    {
        // The background colour is changed only when a camera is assigned and the fog settings are
        // enabled.
        if (m_camera && settings.Enable)
        {
            m_camera.backgroundColor = settings.Colour;
        }
    }
}
