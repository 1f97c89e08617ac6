using UnityEngine;

/// <summary>
/// The player's ship. Its body flies forward at the transmission's gear speed and steers sideways
/// from the ship input; the velocity, ground contact and death are tracked here for the rest of
/// the game.
/// </summary>
public class Ship : MonoBehaviour
{
	public enum Direction { Forward }

	[SerializeField]
	private Transform m_bodyTransform;
	[SerializeField]
	private float m_maxVelocityX = 150f;
	[SerializeField]
	private float m_steeringAcceleration = 600f;
	[SerializeField]
	private float m_forwardAcceleration = 150f;

	public static Ship Instance { get; private set; }

	public Transform BodyTransform { get { return m_bodyTransform; } }
	public Vector3 Velocity { get; private set; }
	public float MaxVelocityX { get { return m_maxVelocityX; } }
	public float VelocityXRatio { get { return Mathf.Abs(Velocity.x) / m_maxVelocityX; } }
	public float SteeringAxis { get; private set; }
	public bool IsOnGround { get { return Movement.IsGrounded; } }
	public bool IsDead { get; private set; }

	public ShipBooster Booster { get; private set; }
	public ShipMovement Movement { get; private set; }
	public ShipTransmission Transmission { get; private set; }
	public ShipEffects Effects { get; private set; }
	public ShipInput Input { get; private set; }

	private void Awake()
	{
		Instance = this;
		if (m_bodyTransform == null)
		{
			m_bodyTransform = transform;
		}
		Booster = GetComponentInChildren<ShipBooster>();
		Movement = GetComponentInChildren<ShipMovement>();
		Transmission = GetComponentInChildren<ShipTransmission>();
		Effects = GetComponentInChildren<ShipEffects>();
		Input = GetComponentInChildren<ShipInput>();
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	/// <summary>
	/// The ship moves only while a run is being played.
	/// </summary>
	private void Update()
	{
		if (IsDead || Game.Instance == null || Game.Instance.State != Game.GameState.Run)
		{
			return;
		}

		SteeringAxis = (Input.IsLeftDown || Input.IsRightDown) ? Input.XAxis : 0f;
		Vector3 velocity = Velocity;
		velocity.x = Mathf.MoveTowards(velocity.x, SteeringAxis * m_maxVelocityX, m_steeringAcceleration * Time.deltaTime);
		velocity.z = Mathf.MoveTowards(velocity.z, Transmission.MaxVelocityZ, m_forwardAcceleration * Time.deltaTime);
		Velocity = velocity;
		Movement.Velocity = velocity;
		m_bodyTransform.position += velocity * Time.deltaTime;
	}

	/// <summary>
	/// Ends the ship's flight: it stops where it is.
	/// </summary>
	public void Kill()
	{
		IsDead = true;
		Velocity = Vector3.zero;
		Movement.Velocity = Vector3.zero;
	}

	/// <summary>
	/// Brings the ship back at the given position, flying straight ahead at the given speed, for a
	/// fresh run or a retry.
	/// </summary>
	public void Revive(Vector3 position, float speed)
	{
		IsDead = false;
		m_bodyTransform.position = position;
		Velocity = Vector3.forward * speed;
		Movement.Velocity = Velocity;
	}
}
