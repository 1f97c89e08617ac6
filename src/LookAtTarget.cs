using UnityEngine;

/// <summary>
/// Turns this object to face the target's position plus an offset, after everything has moved
/// this frame.
/// </summary>
public class LookAtTarget : MonoBehaviour
{
	[SerializeField] private Transform	m_target	= null;
	[SerializeField] private Vector3	m_offset	= Vector3.zero;

	public Transform Target
	{
		get { return m_target; }
		set { m_target = value; }
	}

	public Vector3 Offset
	{
		get { return m_offset; }
		set { m_offset = value; }
	}

	private void LateUpdate()
	{
		if (m_target == null)
		{
			return;
		}

		transform.LookAt(m_target.position + m_offset);
	}
}
