using UnityEngine;

/// <summary>
/// The ship's movement state as the floaters and cameras see it: ground contact and pitch, jumps,
/// and the velocity the ship flies at.
/// </summary>
public class ShipMovement : MonoBehaviour
{
	public bool IsGrounded { get; set; }
	public float GroundPitch { get; set; }
	public Vector3 Velocity { get; set; }

	private bool m_isJumping;

	public bool IsJumping
	{
		get { return m_isJumping; }
		set
		{
			m_isJumping = value;
			JumpDuration = 0f;
		}
	}

	/// <summary>
	/// Seconds since the current jump began.
	/// </summary>
	public float JumpDuration { get; private set; }

	public void SetForwardVelocity(float velocityZ)
	{
		Vector3 velocity = Velocity;
		velocity.z = velocityZ;
		Velocity = velocity;
	}

	private void Update()
	{
		if (m_isJumping)
		{
			JumpDuration += Time.deltaTime;
		}
	}
}
