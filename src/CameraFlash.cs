/*
 * Flashes the main camera's screen overlay whenever GameEventManager raises CameraFlash. The
 * handler records the duration and intensity, saves the current overlay settings, switches the
 * overlay to additive blending and enables the component. Update then fades the intensity linearly
 * to zero over the duration. Once it hits zero, the component disables itself and restores the
 * saved settings.
 */
using MelriLor;
using UnityEngine;

public class CameraFlash : MonoBehaviour {
    private FRPostEffectsOverlays m_postOverlays;
    private float m_lifespan = 1f;
    private float m_intensity;
    private float m_timeElapsed;
    private FRScreenOverlaySettings m_preSettings;

    void Awake() {
        GameEventManager.Instance.CameraFlash += OnCameraFlash;
        // The component starts disabled so Update does nothing until a flash arrives; an
        // m_timeElapsed of -1 marks that no flash is running.
        enabled = false;
        m_timeElapsed = -1f;
    }

    void Start() {
        m_postOverlays = Camera.main.GetComponent<FRPostEffectsOverlays>();
    }

    void OnDestroy() {
        GameEventManager.Instance.CameraFlash -= OnCameraFlash;
    }

    void Update() {
        if (m_timeElapsed >= 0f) {
            m_timeElapsed += Time.deltaTime;
            if (m_timeElapsed > m_lifespan) {
                m_timeElapsed = -1f;
                // Snapping to exactly zero at the end lets the equality test below fire and
                // restore the saved overlay.
                m_postOverlays.m_screenOverlay.intensity = 0f;
            } else {
                m_postOverlays.m_screenOverlay.intensity = Mathf.Lerp(m_intensity, 0f, m_timeElapsed / m_lifespan);
            }

            if (m_postOverlays.m_screenOverlay.intensity == 0f) {
                enabled = false;
                m_postOverlays.m_screenOverlay = m_preSettings;
            }
        }
    }

    private void OnCameraFlash(float duration, float intensity) {
        m_lifespan = duration;
        m_intensity = intensity;
        m_timeElapsed = 0f;
        // A zero or negative duration resets the timer but leaves the component in whatever
        // enabled state it already had.
        if (m_lifespan > 0f) {
            m_postOverlays = Camera.main.GetComponent<FRPostEffectsOverlays>();
            // A copy saved before the blend mode changes so the original overlay can be restored
            // afterwards; a flash still fading keeps the copy saved before it.
            if (!enabled)
                m_preSettings = m_postOverlays.m_screenOverlay.Copy();
            enabled = true;
            m_postOverlays.m_screenOverlay.blendMode = FRScreenOverlaySettings.OverlayBlendMode.Additive;
        }
    }
}
