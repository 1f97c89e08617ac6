/*
 * Runs the engine audio. Start plays the whine and bass layers at zero volume and keeps their
 * handles, starts two wind layers without keeping them, and subscribes to EndSection, which
 * OnDestroy later removes. Each frame, Update fades both engine layers toward silence in the
 * hangar, or toward 0.85 while a run is starting or under way. During a run it also bends their
 * pitch with sideways speed.
 */
using UnityEngine;

using MelriLor;
using Audio;

public class ShipEngineSounds : MonoBehaviour
{
    public IPlayingAudioEvent EngineWhine = null;
    public IPlayingAudioEvent EngineBass = null;

    [SerializeField]
    private float m_targetWhinePitch = 1.25f;
    [SerializeField]
    private float m_targetBassPitch = 0.75f;

    /// <summary>
    /// This is a step per frame, not per second, so a fade from 0 to 0.85 takes 85 frames at any
    /// frame rate.
    /// </summary>
    private const float m_fadeSpeed = 0.01f;

    // Use this for initialization
    void Start()
    {
        EngineWhine = AudioManager.Instance.PlaySFX(FRAudioLibrary.Instance.EngineWhineLayer);
        EngineWhine.Volume = 0.0f;

        EngineBass = AudioManager.Instance.PlaySFX(FRAudioLibrary.Instance.EngineBassLayer);
        EngineBass.Volume = 0.0f;

        AudioManager.Instance.PlaySFX(FRAudioLibrary.Instance.WindLayerA);
        AudioManager.Instance.PlaySFX(FRAudioLibrary.Instance.WindLayerB);

        GameEventManager.Instance.EndSection.AddListener(OnSectionEnd);
    }

    void OnDestroy()
    {
        GameEventManager.Instance.EndSection.RemoveListener(OnSectionEnd);
    }

    // Update is called once per frame
    void Update()
    {
        if (Game.Instance.State == Game.GameState.Hangar)
        {
            if (EngineWhine.Volume != 0.0f)
            {
                float volume = Mathf.MoveTowards(EngineWhine.Volume, 0.0f, m_fadeSpeed);
                // Only the whine volume is tested, and bass gets the same value so the two layers
                // fade together.
                EngineWhine.Volume = EngineBass.Volume = volume;
            }
        }
        else if (Game.Instance.State == Game.GameState.InitialisingRun || Game.Instance.State == Game.GameState.Run)
        {
            if (EngineWhine.Volume != 0.85f)
            {
                float volume = Mathf.MoveTowards(EngineWhine.Volume, 0.85f, m_fadeSpeed);
                EngineWhine.Volume = EngineBass.Volume = volume;
            }

            if (Game.Instance.State == Game.GameState.Run)
            {
                float t = 0.0f;
                if (Game.Instance.Ship.Input.IsLeftDown || Game.Instance.Ship.Input.IsRightDown)
                {
                    // At half the maximum sideways speed t is 0.5, which gives whine 1.125 and
                    // bass 0.875 with the default targets.
                    t = Mathf.Abs(Game.Instance.Ship.Velocity.x) / Game.Instance.Ship.MaxVelocityX;

                    EngineWhine.Pitch = Mathf.Lerp(1.0f, m_targetWhinePitch, t);
                    EngineBass.Pitch = Mathf.Lerp(1.0f, m_targetBassPitch, t);
                }
                else
                {
                    // With no steering held, whine falls and bass rises by one pitch unit per
                    // second until both are back at 1.
                    EngineWhine.Pitch = Mathf.Clamp(EngineWhine.Pitch - Time.deltaTime, 1.0f, m_targetWhinePitch);
                    EngineBass.Pitch = Mathf.Clamp(EngineBass.Pitch + Time.deltaTime, m_targetBassPitch, 1.0f);
                }
            }
        }
    }

    private void OnSectionEnd()
    {
        AudioManager.Instance.PlayManagedSFX(FRAudioLibrary.Instance.ZoneEnd);
    }
}
