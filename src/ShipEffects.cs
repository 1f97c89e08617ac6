/*
 * Drives the ship's visual effects. Update spins the two turbine objects every frame. The other
 * methods pass game events on to pieces set in the inspector: the BoostChargeEffect array,
 * triggers and parameters on two Animators, and the active state of the battery effect object. The
 * class keeps no state of its own.
 */
using UnityEngine;
using MelriLor;
public class ShipEffects : MonoBehaviour
{
    public GameObject leftTurbine;
    public GameObject rightTurbine;
    public float turbineSpeed = 100f;

    public BoostChargeEffect[] BoostCharges;
    public SlipstreamEffect Slipstream;
    public ParticleSystem[] LeftSparks;
    public ParticleSystem[] RightSparks;

    public Animator CoinEffectAnimator;
    public Animator BoostAnimator;

    public GameObject BatteryChargeEffect;
    public GameObject Flare;

    [SerializeField]
    private ShipBoostSequence m_boostSequence;
    public ShipBoostSequence BoostSequence { get { return m_boostSequence; } }

    void Update()
    {
        // Rotate takes degrees, so turbineSpeed is in degrees per second: at 100 and 60 fps each
        // turbine turns about 1.67 degrees per frame. Negating the speed makes the right turbine
        // spin the opposite way.
        leftTurbine.transform.Rotate(Vector3.back * Time.deltaTime * turbineSpeed, Space.Self);
        rightTurbine.transform.Rotate(Vector3.back * Time.deltaTime * -turbineSpeed, Space.Self);
    }

    public void EnableLightningChargeEffects(bool superCharge)
    {
        // Every entry gets the same superCharge flag, and an empty array does nothing.
        foreach(BoostChargeEffect effect in BoostCharges)
        {
            effect.Enable(superCharge);
        }
    }

    public void DisableLightningChargeEffects()
    {
        foreach(BoostChargeEffect effect in BoostCharges)
        {
            effect.Disable();
        }
    }

    public void PlayPowerUpEffect(string triggerName)
    {
        CoinEffectAnimator.SetTrigger(triggerName);
    }

    public void PlayCoinEffect()
    {
        CoinEffectAnimator.SetTrigger("collectCoin");
    }

    public void PlayShardEffect()
    {
        CoinEffectAnimator.SetTrigger("collectShard");
    }

    public void PlayCoinEffectBig()
    {
        CoinEffectAnimator.SetTrigger("collectCoinBig");
    }

    public void SetBoostBarRatio(float boostRatio)
    {
        // The ratio goes to the animator as it is, without clamping.
        BoostAnimator.SetFloat("Boost", boostRatio);
    }

    public void EnablePipesChargeEffect()
    {
        BoostAnimator.SetBool("IsCharging", true);
    }

    public void DisablePipesChargeEffect()
    {
        BoostAnimator.SetBool("IsCharging", false);
    }
    public void EnableBatteryChargeEffect()
    {
        BatteryChargeEffect.SetActive(true);
    }

    public void DisableBatteryChargeEffect()
    {
        BatteryChargeEffect.SetActive(false);
    }
}
