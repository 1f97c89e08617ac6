/*
 * Holds the audio event names used across the game as a serialized component deriving from
 * Singleton<FRAudioLibrary>. The names are grouped under inspector headers for UI, results,
 * power-ups, ship, boost and world sounds. Each field has a default path string that the inspector
 * can override, and nothing here plays or checks a sound.
 */
using MelriLor.Core;
using UnityEngine;

public class FRAudioLibrary : Singleton<FRAudioLibrary> {
    [Header("UI Splash")]
    public string StartButtonPress = "SFX/UI/TapToBegin";

    /// <summary>
    /// Header attributes only group fields in the inspector and have no effect on the stored
    /// values.
    /// </summary>
    [Header("UI Pops")]
    public string OpenPopupSFX = "SFX/UI/PopUpOpen";
    public string ClosePopupSFX = "SFX/UI/PopUpClose";

    [Header("UI Daily Missions")]
    public string MissionsComplete = "SFX/UI/MissionsComplete";
    public string CollectButtonPress = "SFX/UI/SelectPerk";

    [Header("UI LevelUp")]
    public string LevelUp = "SFX/UI/LevelUp";
    public string LevelUpContinue = "SFX/UI/LevelUpContinue";

    [Header("UI Misc")]
    public string MailCollect = "SFX/UI/Mail";
    /// <summary>
    /// This defaults to the same event as MailCollect, so both actions play one sound unless either
    /// one is changed in the inspector.
    /// </summary>
    public string CurrencyConvertButton = "SFX/UI/Mail";
    public string EquipSkin = "SFX/UI/EquipSkin";
    public string SkinPreview = "SFX/UI/SFX/UI/SkinPreviewButton";
    public string SweepSFX = "SFX/UI/Sweep";
    public string ButtonMove = "SFX/UI/ButtonMove";
    public string ButtonMoveNegative = "SFX/UI/ButtonMoveNegative";

    [Header("UI Store")]
    public string Purchase = "SFX/UI/Purchase";
    public string CantAfford = "SFX/UI/CantAfford";

    [Header("UI Results Flow")]
    public string ExperienceCounting = "SFX/Results/ExperienceCountUp";
    public string DistanceCounting = "SFX/Results/DistanceCountUp";
    public string CoinCounting = "SFX/Results/CoinCountLoop";
    public string CoinFlash = "SFX/Results/CoinFlash";
    public string Continue = "SFX/UI/Continue";
    public string CancelContinue = "SFX/Results/Close";
    public string RetryFlash = "SFX/UI/RetryFlash";

    [Header("UI Powerup Screen")]
    public string PowerupUnlock = "SFX/PickUp/Unlock";
    public string PowerUpPurchased = "SFX/UI/PowerUpPurchased";

    [Header("Ship")]
    public string EngineWhineLayer = "SFX/EngineLayers/Engine";
    public string EngineBassLayer = "SFX/EngineLayers/EngineB";

    /// <summary>
    /// Scrape and impact are separate events, so a collision can use either one independently of
    /// the engine layers above.
    /// </summary>
    public string ShipScrapeSFX = "SFX/Impact/Scrape";
    public string ShipImpactSFX = "SFX/Impact/Impact";

    [Header("Boost")]
    public string ChargeSFX = "SFX/WallPowerUp/WallPowerUp";
    /// <summary>
    /// This is a plain count stored next to the charge sound; no code in this class reads it.
    /// </summary>
    public int ChargeSFXSegments = 7;
    public string SparkSFX = "SFX/WallPowerUp/Sparks";
    public string BarEmpty = "SFX/EngineBoost/BarEmpty";
    public string BarMax = "SFX/EngineBoost/BarMax";
    public string BoostSFX = "SFX/EngineBoost/Boost";
    /// <summary>
    /// The Range attribute limits only the inspector slider to 0–1; values assigned from code are
    /// not clamped by it.
    /// </summary>
    [Range(0f, 1f)]
    public float BoostPan = 0.85f;

    [Header("World")]
    public string Diamond = "SFX/World/Diamond";
    public string Spike = "SFX/World/Spike";
    public string ZoneEnd = "SFX/World/ZoneBeep1";
    /// <summary>
    /// Wind has two layer events, A and B, kept as separate fields so each can be pointed at a
    /// different event.
    /// </summary>
    public string WindLayerA = "SFX/Wind/WindA";
    public string WindLayerB = "SFX/Wind/WindB";
    public string LaserShot = "SFX/World/LaserShot";
    public string LaserImpact = "SFX/World/LaserImpact";
    public string ContainerImpact = "SFX/World/ContainerImpact";
    public string DoorOpen = "SFX/World/DoorOpen";
    public string DoorClose = "SFX/World/DoorClose";
    public string TowerFalling = "SFX/World/TowerFalling";
    public string TowerImpact = "SFX/World/TowerImpact";
    public string MissileImpact = "SFX/World/MissileImpact";
}
