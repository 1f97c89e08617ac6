using UnityEngine;

/// <summary>
/// The ship's boost energy. Holding both sides (the input's module button) boosts while there is
/// energy, draining it; otherwise it recharges. An impact starts a cooldown.
/// </summary>
public class ShipBooster : MonoBehaviour
{
	[SerializeField]
	private float m_maxEnergy = 100f;
	[SerializeField]
	private float m_drainPerSecond = 40f;
	[SerializeField]
	private float m_rechargePerSecond = 10f;
	[SerializeField]
	private float m_impactCooldownDuration = 2f;

	private float m_energy;
	private float m_impactCooldown;
	private ShipInput m_input;

	public bool IsBoosting { get; private set; }
	public float Energy { get { return m_energy; } set { m_energy = Mathf.Clamp(value, 0f, m_maxEnergy); } }
	public float EnergyRatio { get { return m_energy / m_maxEnergy; } }
	public float ImpactCooldownRatio { get { return m_impactCooldown / m_impactCooldownDuration; } }

	private void Awake()
	{
		m_input = GetComponentInParent<ShipInput>() ?? GetComponentInChildren<ShipInput>();
	}

	public void StartImpactCooldown()
	{
		m_impactCooldown = m_impactCooldownDuration;
	}

	private void Update()
	{
		m_impactCooldown = Mathf.Max(0f, m_impactCooldown - Time.deltaTime);
		IsBoosting = m_input != null && m_input.IsModuleDown && m_energy > 0f;
		Energy += (IsBoosting ? -m_drainPerSecond : m_rechargePerSecond) * Time.deltaTime;
	}
}
