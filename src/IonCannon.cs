using UnityEngine;

/// <summary>
/// The pursuer's orbital cannon: its beam locks on to the ship from the sky while the weapon
/// charges, narrowing from full width to a line as the charge completes.
/// </summary>
public class IonCannon : MonoBehaviour
{
	[SerializeField]
	private GameObject m_beam = null;

	private bool m_isShooting;
	private float m_chargeDuration;
	private float m_timeElapsed;

	public void StartShooting(float chargeDuration)
	{
		m_isShooting = true;
		m_chargeDuration = chargeDuration;
		m_timeElapsed = 0f;

		if (m_beam != null)
		{
			m_beam.SetActive(true);
			SetBeamWidth(1f);
		}
	}

	public void StopShooting()
	{
		m_isShooting = false;

		if (m_beam != null)
		{
			m_beam.SetActive(false);
		}
	}

	private void Update()
	{
		if (!m_isShooting || m_beam == null)
		{
			return;
		}

		m_timeElapsed += Time.deltaTime;
		float charge = m_chargeDuration > 0f ? Mathf.Clamp01(m_timeElapsed / m_chargeDuration) : 1f;
		SetBeamWidth(1f - charge);
	}

	private void SetBeamWidth(float width)
	{
		Vector3 scale = m_beam.transform.localScale;
		scale.x = width;
		scale.z = width;
		m_beam.transform.localScale = scale;
	}
}
