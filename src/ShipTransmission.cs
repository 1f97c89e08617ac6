/*
 * Each frame, this component picks the ship's active gear from its forward velocity, its boost
 * state and a timed max-gear override. It also runs a slipstream perk, which raises the cruising
 * gear's top speed while booster energy is full. Update runs the override timer first, then gear
 * switching, then the slipstream when it is equipped. Every gear change goes through the GearIndex
 * setter, which clamps the index, disables the old gear and enables the new one. Awake caches the
 * cruising gear and its original top speed, and the perk methods and slipstream restores depend on
 * those values.
 */
using UnityEngine;
using System.Collections.Generic;
[RequireComponent(typeof(ShipBooster))]
public class ShipTransmission : MonoBehaviour {
	[SerializeField]
	public int		m_cruisingGearIndex;

	[SerializeField]
	private List<ShipGear>	m_gears				= new List<ShipGear>();
	private ShipBooster		m_booster			= null;

	public int				GearIndex 
	{
		get
		{	
			return m_currentGear;
		}
		private set
		{
			// Clamping turns out-of-range steps into no-ops. For example, --GearIndex at 0 gives
			// -1, which clamps back to 0, and the early return then skips Disable and Enable.
			value = Mathf.Clamp(value, 0, m_gears.Count - 1);
			if (m_currentGear == value)
			{
				return;
			}

			// The old gear is disabled and the new one enabled, however far apart they are.
			CurrentGear.Disable();
			m_currentGear = value;
			CurrentGear.Enable();
		}
	}
	public List<ShipGear>	Gears 
	{
		get
		{
			return m_gears;
		}

		set
		{
			m_gears = value;
		}
	}
	/// <summary>
	/// Awake assigns this from the serialized cruising index, and the perk methods change this
	/// gear's top speed and speed scalar.
	/// </summary>
	public ShipGear			CruisingGear { get; set; }
	public bool				IsCruising
	{
		get
		{
			return m_currentGear == m_cruisingGearIndex;
		}
	}
	public bool				IsBelowCruising
	{
		get
		{
			return m_currentGear < m_cruisingGearIndex;
		}
	}
	public ShipGear			MaxGear
	{
		get
		{
			return m_gears[m_gears.Count - 1];
		}
	}
	public ShipGear			CurrentGear
	{
		get
		{
			return m_gears[GearIndex];
		}
	}
	public float			MaxVelocityZ 
	{
		get
		{
			return CurrentGear.MaxVelocityZ;
		}
	}
	private float	CurrentVelocityZ
	{
		get
		{
			return Ship.Instance.Velocity.z;
		}
	}
	private ShipGear		NextGear
	{
		get
		{
			// This returns null past the top gear, and SwitchGears checks for null before it
			// shifts up.
			if (GearIndex + 1 > m_gears.Count - 1)
			{
				return null;
			}
			
			return m_gears[GearIndex + 1];
		}
	}
	private ShipGear		PreviousGear
	{
		get
		{
			if (GearIndex - 1 < 0)
			{
				return null;
			}
			
			return m_gears[GearIndex - 1];
		}
	}
	private bool			IsForcingGearSwitches
	{
		get
		{
			// This stays positive until the duration given to ForceMaxGearOverTime has counted
			// down to zero.
			return m_forceMaxGearOverTimer > 0.0f;
		}
	}

	private float						m_forceMaxGearOverTimer		= 0.0f;
	private int							m_currentGear				= 0;
	private bool						m_isSlipstreamEquipped		= false;
	private float						m_additionalStreamSpeed		= 0.0f;
	/// <summary>
	/// Every slipstream stop restores this value. Because the start sets the speed to this plus the
	/// bonus rather than adding to the current speed, repeated starts do not stack the bonus.
	/// </summary>
	private float						m_originalCruiseSpeed		= 0.0f;
	private SlipstreamState				m_slipstreamState			= SlipstreamState.Off;
	private enum SlipstreamState
	{
		Off,
		On,
		/// <summary>
		/// StopSlipstream sets this state. UpdateSlipStream leaves it only when energy drops below
		/// full, moving back to Off, so a collision blocks a restart until the energy has dipped.
		/// </summary>
		OffDueToCollision
	}

	#region Interface 
	public void ForceMaxGearOverTime(float duration)
	{
		m_forceMaxGearOverTimer = duration;
	}

	public void EnableSlipstreamPerk(float additionalSpeed)
	{
		m_additionalStreamSpeed = additionalSpeed;
		m_isSlipstreamEquipped = true;
		m_slipstreamState = SlipstreamState.Off;
	}

	public void DisableSlipstreamPerk()
	{
		m_additionalStreamSpeed = 0.0f;
		m_isSlipstreamEquipped = false;
		CruisingGear.MaxVelocityZ = m_originalCruiseSpeed;
		m_slipstreamState = SlipstreamState.Off;
		Ship.Instance.Effects.Slipstream.Disable(true);
	}

	public void EnableSpeedBoostPerk(float speedScalar)
	{
		CruisingGear.SpeedScalar = speedScalar;
	}

	public void DisableSpeedBoostPerk()
	{
		CruisingGear.SpeedScalar = 1.0f;
	}

	public void StopSlipstream()
	{
		m_slipstreamState = SlipstreamState.OffDueToCollision;
		CruisingGear.MaxVelocityZ = m_originalCruiseSpeed;
		Ship.Instance.Effects.Slipstream.Disable(false);
	}
	#endregion

	#region Init
	private void Awake() 
	{
		m_booster = GetComponent<ShipBooster>();
		// m_gears must be filled and m_cruisingGearIndex must be valid before Awake runs.
		CruisingGear = m_gears[m_cruisingGearIndex];
		m_originalCruiseSpeed = CruisingGear.MaxVelocityZ;
	}

	private void OnEnable()
	{
		GearIndex = m_cruisingGearIndex;
	}
	#endregion

	#region Updates
	private void Update()
	{

		// The timer is updated before SwitchGears, so the forced top gear ends on the same frame
		// the timer expires.
		UpdateForceTime();
		SwitchGears();
		if (m_isSlipstreamEquipped)
		{
			UpdateSlipStream();
		}
	}


	private void UpdateSlipStream()
	{
		// The slipstream changes state only when the impact cooldown ratio is exactly zero.
		if (m_booster.ImpactCooldownRatio == 0.0f)
		{
			if (m_slipstreamState == SlipstreamState.Off && m_booster.EnergyRatio >= 1.0f)
			{
				// For example, an original speed of 50 and a bonus of 10 gives 60, and the stop
				// paths set it back to 50.
				CruisingGear.MaxVelocityZ = m_originalCruiseSpeed + m_additionalStreamSpeed;
				m_slipstreamState = SlipstreamState.On;

				Ship.Instance.Effects.Slipstream.Enable();
				UIController.Instance.RunScreen.Perks.PlayLooped(PerkDatabase.Instance.GetPerkByEnum(PerkType.Slipstream), 0.0f);
			}
			else if ((m_slipstreamState == SlipstreamState.On || m_slipstreamState == SlipstreamState.OffDueToCollision) 
				&& m_booster.EnergyRatio < 1.0f)
			{
				m_slipstreamState = SlipstreamState.Off;
				CruisingGear.MaxVelocityZ = m_originalCruiseSpeed;
				Ship.Instance.Effects.Slipstream.Disable(false);
				UIController.Instance.RunScreen.Perks.StopPerk(PerkDatabase.Instance.GetPerkByEnum(PerkType.Slipstream));
			}
		}
	}


	private void UpdateForceTime()
	{
		if (m_forceMaxGearOverTimer > 0.0f)
		{
			m_forceMaxGearOverTimer -= Time.deltaTime;

			// The timer is clamped to zero so IsForcingGearSwitches becomes false and stays false.
			if (m_forceMaxGearOverTimer < 0.0f)
			{
				m_forceMaxGearOverTimer = 0.0f;
			}
		}
	}


	private void SwitchGears()
	{
		// While the max gear power-up's timer runs, the ship stays in its top gear.
		if (IsForcingGearSwitches)
		{
			GearIndex = m_gears.Count - 1;
			return;
		}

		if (CurrentGear.RequiresBoosting && !m_booster.IsBoosting)
		{
			// A boost-only gear drops one gear per frame once boosting stops.
			--GearIndex;
			return;
		}

		if (CurrentVelocityZ >= CurrentGear.MaxVelocityZ)
		{
			// The ship shifts up only at the current gear's top speed, and a boost-only next gear
			// also needs the booster to be boosting.
			if (NextGear != null && !NextGear.RequiresBoosting)
			{
				++GearIndex;
			}
			else if (NextGear != null && NextGear.RequiresBoosting && m_booster.IsBoosting)
			{
				++GearIndex;
			}
		}
		else if (m_currentGear != 0 && CurrentVelocityZ < PreviousGear.MaxVelocityZ) 
		{
			// The m_currentGear != 0 check keeps PreviousGear from being null. For example, with
			// top speeds 10, 20 and 30, the ship in gear 2 at speed 15 is below 20, so it drops to
			// gear 1.
			--GearIndex;
			return;
		}
	}
	#endregion
}
