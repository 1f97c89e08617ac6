/*
 * Drives a pair of booster fill images and an Animator from a ShipBooster. Every frame both fills
 * follow the booster's energy ratio, and IsMax is set only while the On parameter is true and the
 * ratio is exactly 1. The public methods flip the On, UnlimitedBoost and Disabled parameters, and
 * Reset clears all four. Enabling and disabling both restore the plain bars and hide the blue
 * ones.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostBars : MonoBehaviour {

    public PPUIImage leftBooster;
    public PPUIImage rightBooster;
    public PPUIImage leftBoosterBlue;
    public PPUIImage rightBoosterBlue;
    
    public ShipBooster boostscript;

    int m_IsMaxID;
    int m_OnID;
    int m_UnlimitedBoostID;
    int m_DisabledID;
    
    Animator m_animator;
    /// <summary>
    /// Looked up on first use and cached, so GetComponent runs again only while the cached result
    /// is null.
    /// </summary>
    Animator Animator {
        get {
            if (m_animator == null) {
                m_animator = GetComponent<Animator>();
            }
            return m_animator;
        }
    }

    void OnEnable() {
        leftBooster.gameObject.SetActive(true);
        rightBooster.gameObject.SetActive(true);
        leftBoosterBlue.gameObject.SetActive(false);
        rightBoosterBlue.gameObject.SetActive(false);

        if(Animator != null) {
            Animator.enabled = true;
        }

        // The parameter hashes are filled here, so Update, Reset and the setters depend on
        // OnEnable having run first; until then each ID is zero.
        m_IsMaxID = Animator.StringToHash("IsMax");
        m_OnID = Animator.StringToHash("On");
        m_UnlimitedBoostID = Animator.StringToHash("UnlimitedBoost");
        m_DisabledID = Animator.StringToHash("Disabled");

    }

    void OnDisable() {
        if (Animator != null) {
            Animator.enabled = false;
        }

        leftBooster.gameObject.SetActive(true);
        rightBooster.gameObject.SetActive(true);
        leftBoosterBlue.gameObject.SetActive(false);
        rightBoosterBlue.gameObject.SetActive(false);
    }

    void Update() {
        leftBooster.fillAmount = boostscript.EnergyRatio;
        rightBooster.fillAmount = boostscript.EnergyRatio;

        // Exact equality means IsMax turns on only when the booster reports a ratio of precisely
        // 1f; a ratio of 0.999 leaves it off.
        Animator.SetBool(m_IsMaxID, Animator.GetBool(m_OnID) && boostscript.EnergyRatio == 1f);
    }

    public void Reset() {
        Animator.SetBool(m_OnID, false);
        Animator.SetBool(m_UnlimitedBoostID, false);
        Animator.SetBool(m_DisabledID, false);
        Animator.SetBool(m_IsMaxID, false);
    }

    public void AnimateIn() {
        Animator.SetBool(m_OnID, true);
    }

    public void EnableUnlimitedBoost() {
        Animator.SetBool(m_UnlimitedBoostID, true);
    }

    public void DisableUnlimitedBoost() {
        Animator.SetBool(m_UnlimitedBoostID, false);
    }   

    public void ShowBoostDisabledEffect() {
        Animator.SetBool(m_DisabledID, true);
    }

    public void HideBoostDisabledEffect() {
        Animator.SetBool(m_DisabledID, false);
    }
}
