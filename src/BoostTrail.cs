/*
 * Fades a set of boost particle systems in and out with the ship's booster state. On every frame
 * the booster reports boosting, Update calls Enable, which turns emission on at full alpha and
 * resets the fade timer. Once boosting stops, the start color's alpha is lerped to zero over
 * m_fadeOffDuration seconds and emission is switched off at the end.
 */
using UnityEngine;

public class BoostTrail : MonoBehaviour {
    [SerializeField]
    private ParticleSystem[] m_boostParticles;

    private float m_fadeOffTimeElapsed;

    [SerializeField]
    private float m_fadeOffDuration = 1f;

    void OnEnable() {
        for (int i = 0; i < m_boostParticles.Length; i++) {
            // Simulating zero time with restart resets each system before it plays with emission
            // off and a transparent start color.
            m_boostParticles[i].Simulate(0f, true, true);
            m_boostParticles[i].Play();
            m_boostParticles[i].startColor = new Color(1f, 1f, 1f, 0f);
            m_boostParticles[i].enableEmission = false;
        }
    }

    public void Enable() {
        m_fadeOffTimeElapsed = 0f;
        for (int i = 0; i < m_boostParticles.Length; i++) {
            m_boostParticles[i].enableEmission = true;
            m_boostParticles[i].startColor = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void Disable() {
        if (m_fadeOffTimeElapsed == m_fadeOffDuration) {
            m_fadeOffTimeElapsed = 0f;
        }
    }

    void Update() {
        // Only the first system's emission flag is checked; it stands for the whole array because
        // every method sets all systems together.
        if (m_boostParticles[0].enableEmission && !Ship.Instance.Booster.IsBoosting) {
            var colorMax = Color.white;
            var colorZero = colorMax;
            colorZero.a = 0f;
            m_fadeOffTimeElapsed += Time.deltaTime;
            // Clamping lets the equality check below fire. With a 1s duration and an elapsed time
            // of 1.02, the value becomes exactly 1, the lerp reaches full transparency and
            // emission turns off.
            if (m_fadeOffTimeElapsed > m_fadeOffDuration) {
                m_fadeOffTimeElapsed = m_fadeOffDuration;
            }

            for (int i = 0; i < m_boostParticles.Length; i++) {
                m_boostParticles[i].startColor = Color.Lerp(colorMax, colorZero, m_fadeOffTimeElapsed / m_fadeOffDuration);
            }

            if (m_fadeOffTimeElapsed == m_fadeOffDuration) {
                for (int i = 0; i < m_boostParticles.Length; i++) {
                    m_boostParticles[i].enableEmission = false;
                }
            }
        }

        if(Ship.Instance.Booster.IsBoosting) {
            Enable();
        }
    }
}
