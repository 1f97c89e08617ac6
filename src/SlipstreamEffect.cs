using UnityEngine;

/// <summary>
/// The slipstream perk's streams around the ship, shown while its extra cruising speed is on.
/// Disabling fades the streams out, or stops them at once when the perk itself is removed.
/// </summary>
public class SlipstreamEffect : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem[] m_streams = new ParticleSystem[0];

	[SerializeField]
	private float m_fadeOutDuration = 0.5f;

	private float m_fadeOutElapsed = -1f;

	public void Enable()
	{
		m_fadeOutElapsed = -1f;
		foreach (ParticleSystem stream in m_streams)
		{
			stream.startColor = Color.white;
			stream.enableEmission = true;
			stream.Play();
		}
	}

	public void Disable(bool immediate)
	{
		if (immediate)
		{
			m_fadeOutElapsed = -1f;
			StopEmission();
		}
		else if (m_fadeOutElapsed < 0f)
		{
			m_fadeOutElapsed = 0f;
		}
	}

	private void Update()
	{
		if (m_fadeOutElapsed < 0f)
		{
			return;
		}

		m_fadeOutElapsed += Time.deltaTime;
		float t = m_fadeOutDuration > 0f ? Mathf.Clamp01(m_fadeOutElapsed / m_fadeOutDuration) : 1f;
		Color color = Color.white;
		color.a = 1f - t;
		foreach (ParticleSystem stream in m_streams)
		{
			stream.startColor = color;
		}

		if (t >= 1f)
		{
			m_fadeOutElapsed = -1f;
			StopEmission();
		}
	}

	private void StopEmission()
	{
		foreach (ParticleSystem stream in m_streams)
		{
			stream.enableEmission = false;
		}
	}
}
