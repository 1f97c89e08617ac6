using UnityEngine;

/// <summary>
/// One bolt of the boost charge lightning: a jagged line of points from this object to its end
/// offset, struck anew at short intervals while the object is shown.
/// </summary>
public class LightningLineEffect : MonoBehaviour
{
	[SerializeField]
	private Vector3 m_endOffset = new Vector3(0f, 0f, -2f);

	[SerializeField]
	private int m_segmentCount = 6;

	[SerializeField]
	private float m_jitter = 0.2f;

	[SerializeField]
	private float m_strikeInterval = 0.05f;

	private Vector3[] m_points;
	private float m_timeToNextStrike;

	/// <summary>
	/// Builds the bolt's points once; later strikes only move them.
	/// </summary>
	public void Initialise()
	{
		m_points = new Vector3[Mathf.Max(1, m_segmentCount) + 1];
		Strike();
	}

	private void Update()
	{
		if (m_points == null)
		{
			return;
		}

		m_timeToNextStrike -= Time.deltaTime;
		if (m_timeToNextStrike <= 0f)
		{
			Strike();
		}
	}

	/// <summary>
	/// The ends stay on the line; each point between is pushed sideways by up to m_jitter.
	/// </summary>
	private void Strike()
	{
		int last = m_points.Length - 1;
		for (int i = 0; i <= last; i++)
		{
			Vector3 point = Vector3.Lerp(Vector3.zero, m_endOffset, (float)i / last);
			if (i > 0 && i < last)
			{
				point += new Vector3(Random.Range(-m_jitter, m_jitter), Random.Range(-m_jitter, m_jitter), 0f);
			}
			m_points[i] = point;
		}
		m_timeToNextStrike = m_strikeInterval;
	}
}
