/*
 * Serializable settings for one gear: a top forward speed scaled by SpeedScalar, boost and sustain
 * flags, and events that Enable and Disable raise.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ShipGear
{
	public UnityEvent OnGearEnable = new UnityEvent();
	public UnityEvent OnGearDisable = new UnityEvent();

	[SerializeField]
	private float m_maxVelocityZ;

    [SerializeField]
    private bool m_requiresBoosting;
	[SerializeField]
	private bool m_isSustainable = true;

    public float SpeedScalar { get; set; }

    public bool RequiresBoosting { get { return m_requiresBoosting; } }

	public bool IsSustainable { get { return m_isSustainable; } }

    /// <summary>
    /// The getter scales and the setter stores the raw value, so storing 200 with a scalar of 1.5
    /// reads back 300.
    /// </summary>
    public float MaxVelocityZ { get { return m_maxVelocityZ * SpeedScalar; } set { m_maxVelocityZ = value; } }

    public ShipGear() { SpeedScalar = 1.0f; }

	public void Enable()
	{
		OnGearEnable.Invoke();
	}

	public void Disable()
	{
		OnGearDisable.Invoke();
	}
}
