/*
 * Keeps two pools of lightning line effects, one normal and one supercharged, each built once in
 * Awake from a serialized original plus clones. Enable shows every line of one pool, and Disable
 * hides both pools. Disable checks each pool for null before hiding it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoostChargeEffect : MonoBehaviour {
    [SerializeField]
    private LightningLineEffect m_lineEffectOriginal;

    [SerializeField]
    private LightningLineEffect m_superChargeLineEffectOriginal;

    private List<LightningLineEffect> m_linePool;
    private List<LightningLineEffect> m_superChargelinePool;

    [SerializeField]
    private Ship.Direction m_direction = Ship.Direction.Forward;

    [SerializeField]
    private int m_boltCount = 3;
    [SerializeField]
    private int m_superChargeBoltCount = 5;
    
    [SerializeField]
    private float m_durationBetweenLines = 0.25f;

    void Awake() {
        CreatePoolOfLines();
    }

    private void CreatePoolOfLines() {
        // The original counts as the first member of each pool, so clones are added only until the
        // count reaches the bolt count. With m_boltCount of 3 the loop makes two copies, and a
        // count of 0 or 1 still leaves the original in the pool.
        m_linePool = new List<LightningLineEffect>(m_boltCount);
        m_superChargelinePool = new List<LightningLineEffect>(m_superChargeBoltCount);
        m_linePool.Add(m_lineEffectOriginal);
        while (m_linePool.Count < m_boltCount) {
            var newLine = Instantiate(m_lineEffectOriginal.gameObject);
            // Each clone is parented to this object and given the original's local position, so it
            // is placed under this transform at the same local offset.
            newLine.transform.parent = transform;
            newLine.transform.localPosition = m_lineEffectOriginal.transform.localPosition;
            var lineEffect = newLine.GetComponent<LightningLineEffect>();
            m_linePool.Add(lineEffect);
        }

        m_superChargelinePool.Add(m_superChargeLineEffectOriginal);
        while (m_superChargelinePool.Count < m_superChargeBoltCount) {
            var newLine = Instantiate(m_superChargeLineEffectOriginal.gameObject);
            newLine.transform.parent = transform;
            newLine.transform.localPosition = m_superChargeLineEffectOriginal.transform.localPosition;
            var lineEffect = newLine.GetComponent<LightningLineEffect>();
            m_superChargelinePool.Add(lineEffect);
        }

        // Every line, the original included, is initialised and then hidden, so nothing shows
        // until Enable is called.
        foreach (var line in m_linePool) {
            line.Initialise();
            line.gameObject.SetActive(false);
        }

        foreach (var line in m_superChargelinePool) {
            line.Initialise();
            line.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only the chosen pool is shown, and the other pool keeps whatever state it had. Calling
    /// Enable(false) and then Enable(true) without Disable leaves both pools visible.
    /// </summary>
    public void Enable(bool superCharge) {

        if (superCharge) {
            foreach (var line in m_superChargelinePool) {
                line.gameObject.SetActive(true);
            }
        } else {
            foreach (var line in m_linePool) {
                line.gameObject.SetActive(true);
            }
        }
    }

    public void Disable() {
        if (m_linePool != null) {
            foreach (var line in m_linePool) {
                line.gameObject.SetActive(false);
            }
        }

        if (m_superChargelinePool != null) {
            foreach (var line in m_superChargelinePool) {
                line.gameObject.SetActive(false);
            }
        }
    }
}
