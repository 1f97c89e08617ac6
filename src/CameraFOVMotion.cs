/*
 * Widens or narrows the camera's field of view with the ship's forward velocity. Above the
 * cruising gear's top speed, the target blends from the starting FOV toward m_boostedFOV as speed
 * approaches the top gear's maximum. Below it, the target blends toward m_slowFOV as speed falls
 * toward the first gear's maximum. The camera then moves toward the target at a capped rate per
 * second.
 */
using MelriLor;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraFOVMotion : MonoBehaviour {
    private Camera m_camera;

    [SerializeField]
    private float m_boostedFOV = 80f;
    [SerializeField]
    private float m_slowFOV = 40f;
    [SerializeField]
    private float m_speedOut = 5f;
    [SerializeField]
    private float m_speedIn = 10f;

    private float m_baseFOV = 60f;
    private float m_targetFOV;

    void Awake() {
        m_camera = GetComponent<Camera>();
        // The field of view set on the camera when Awake runs becomes the base, replacing the
        // default of 60.
        m_targetFOV = m_camera.fieldOfView;
        m_baseFOV = m_targetFOV;
    }

    void OnEnable() {
        m_camera.fieldOfView = m_baseFOV;
    }

    void Update() {
        var speed = 0f;
        var velocityZ = Ship.Instance.Velocity.z;

        if (velocityZ >= Ship.Instance.Transmission.CruisingGear.MaxVelocityZ) {
            // Example: with a cruising max of 50, a top max of 70 and a velocity of 60, t is 0.5,
            // so a base of 60 and a boosted FOV of 80 give a target of 70. Lerp clamps t, so
            // speeds past the top gear hold at 80.
            m_targetFOV = Mathf.Lerp(m_baseFOV, m_boostedFOV, (velocityZ - Ship.Instance.Transmission.CruisingGear.MaxVelocityZ) / (Ship.Instance.Transmission.MaxGear.MaxVelocityZ - Ship.Instance.Transmission.CruisingGear.MaxVelocityZ));
            if (m_camera.fieldOfView <= m_targetFOV) {
                speed = m_speedOut;
            } else {
                speed = m_speedIn;
            }
        } else if (velocityZ < Ship.Instance.Transmission.CruisingGear.MaxVelocityZ) {
            // Both the numerator and the denominator are negative here. With a first gear max of
            // 10, a cruising max of 50 and a velocity of 30, t = -20 / -40 = 0.5, so the target
            // sits halfway to m_slowFOV.
            m_targetFOV = Mathf.Lerp(m_baseFOV, m_slowFOV, (velocityZ - Ship.Instance.Transmission.CruisingGear.MaxVelocityZ) / (Ship.Instance.Transmission.Gears[0].MaxVelocityZ - Ship.Instance.Transmission.CruisingGear.MaxVelocityZ));
            speed = m_speedOut;
        }

        if (m_camera.fieldOfView != m_targetFOV) {
            m_camera.fieldOfView = Mathf.MoveTowards(m_camera.fieldOfView, m_targetFOV, speed * Time.deltaTime);
        }
    }
}
