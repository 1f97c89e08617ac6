/*
 * Charges a pursuer's shot over ChargeDuration seconds and, when the charge completes, ends the
 * run. BeginFiring starts the cannon and the lazer sound, Update advances the elapsed time each
 * frame, and Shoot stops firing and switches the game to Crash if it is still in Run; StopFiring
 * cancels a charge, stops the sound and resets the timer.
 */
using UnityEngine;
using MelriLor.Core;

public class PursuerWeapon : MonoBehaviour
{
    private const string LazerSFX = "SFX/LockOn/LazerFire";

    private IonCannon m_cannon;

    private bool m_isFiring;

    private float m_chargeTimeElapsed;

    private float m_chargeDuration;

    /// <summary>
    /// Charge progress from 0 to 1, since Update clamps the elapsed time to the duration.
    /// </summary>
    public float FiringTimeRatio
    {
        get { return m_chargeTimeElapsed / m_chargeDuration; }
    }

    public float ChargeDuration
    {
        get { return m_chargeDuration; }
        set { m_chargeDuration = value; }
    }

    public bool IsFiring { get { return m_isFiring; } }

    void Awake()
    {
        m_cannon = Game.Instance.RelativeOrigin.IonCannon;
        
        if (m_cannon == null)
        {
            Debug.LogError("No reference to IonCannon exists in RelativeOrigin.");
        }
    }


	void Update()
    {
        if (!m_isFiring)
            return;

        if (m_chargeTimeElapsed < m_chargeDuration)
        {
            m_chargeTimeElapsed += Time.deltaTime;
        }
        // Clamped so FiringTimeRatio stays at 1; Shoot runs once because it ends the firing.
        if (m_chargeTimeElapsed >= m_chargeDuration)
        {
            m_chargeTimeElapsed = m_chargeDuration;
            Shoot();
        }
	}

    /// <summary>
    /// Ignored while the component is disabled, because Update would not run to advance the charge.
    /// </summary>
    public void BeginFiring()
    {
        if (!this.enabled)
            return;

        m_isFiring = true;

        m_cannon.StartShooting(m_chargeDuration);

        Singleton<AudioManager>.Instance.PlayManagedSFX(LazerSFX);
    }

    public void StopFiring()
    {
        m_isFiring = false;

        m_chargeTimeElapsed = 0.0f;

        m_cannon.StopShooting();

        Singleton<AudioManager>.Instance.StopManagedSFX(LazerSFX);
    }

    /// <summary>
    /// The elapsed time is left at the full duration here; only StopFiring resets it to zero before
    /// a new charge.
    /// </summary>
    void Shoot()
    {
        m_isFiring = false;
        Singleton<AudioManager>.Instance.PlaySFX("SFX/LockOn/Explosion");

        Game game = Game.Instance;

        if (game.State == Game.GameState.Run)
        {
            game.RunStatTracker.DeathByPursuer = true;
            game.SetState(Game.GameState.Crash);
        }

        m_cannon.StopShooting();
    }
}
