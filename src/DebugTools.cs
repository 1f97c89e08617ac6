/*
 * Holds inspector-editable debug and testing switches for the ship, the pursuer and on-screen
 * helper screens. It also declares references to ship and pursuer components, and read-only
 * accessors for the last recorded collision details. Only fields and getters are declared here,
 * and nothing in this class acts on the switches itself.
 */
using UnityEngine;

public class DebugTools : MonoBehaviour {

    //----- Tunable Variables -----//
    //For inspector purposes and for testing purposes

    [SerializeField]
    [Header("Ship")]
    private bool m_useCustomVelocity = false;
    [SerializeField]
    private float m_initialVelocity = 400f;
    [SerializeField]
    private bool m_invincibility = false;

    [SerializeField]
    private bool m_infiniteBoost = false;

    [SerializeField]
    private bool m_skipSections = false;
    [SerializeField]
    private int m_numberToSkip = 0;

    /// <summary>
    /// Space(5) adds five pixels of gap above the Pursuer group in the inspector.
    /// </summary>
    [SerializeField]
    [Header("Pursuer")]
    [Space(5)]
    private bool m_disableWeapon = false;

    [Header("General")]
    [SerializeField]
    private bool m_displayLocationInfo = false;
    [SerializeField]
    private bool m_displayLanguageDebug = false;
    [SerializeField]
    private bool m_displayMissionDebug = false;

    [SerializeField]
    [Header("Helpers")]
    private GameObject m_locationInfoScreen;
    [SerializeField]
    private GameObject m_languageDebugScreen;
    [SerializeField]
    private GameObject m_missionDebugScreen;

    /// <summary>
    /// These component references are private and not serialized, so they are hidden from the
    /// inspector.
    /// </summary>
    private ShipMovement m_shipMovement;
    private PursuerWeapon m_pursuerWeapon;
    private ShipCollider m_shipCollider;
    private ShipBooster m_shipBooster;
    /// <summary>
    /// Unity serializes and shows these public fields in the inspector without needing
    /// SerializeField.
    /// </summary>
    public bool m_setOverrideEnabled;
    public int m_setIndex;
    public bool m_disablePauseCountdown;

    /// <summary>
    /// Getters only, so outside code can read the previous collision details but cannot set them.
    /// </summary>
    public string PreviousCollisionName
    {
        get { return m_previousCollisionName; }
    }

    public Vector3 PreviousLocalOffset
    {
        get { return m_previousLocalOffset; }
    }

    public string PreviousTileName
    {
        get { return m_previousTileName; }
    }

    public int PreviousSectionIndex
    {
        get { return m_previousSectionIndex; }
    }
    /// <summary>
    /// These backing fields are private and unserialized, so the inspector cannot edit them.
    /// </summary>
    private string m_previousCollisionName;
    private Vector3 m_previousLocalOffset;
    private string m_previousTileName;
    private int m_previousSectionIndex;

}
