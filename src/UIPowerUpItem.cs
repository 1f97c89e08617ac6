/*
 * A power-up card. Initialise caches the Animator, binds the PowerUpData and loads the icon, then
 * ResetState takes one of three paths: recently unlocked, unlocked, or locked/coming soon. The
 * recently unlocked path runs a timed unlock sequence that holds the InputShield, auto-selects the
 * item if it is the profile's selected power-up, hooks up the button and removes the item from the
 * recently unlocked list. Selecting and upgrading are passed to the PowerUpsScreen. Initialise
 * must run before the other methods, because they use Data and the Animator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIPowerUpItem : MonoBehaviour
{
    [SerializeField]
    private Image m_iconImage;
    [SerializeField]
    private Image m_iconGlowImage;
    [SerializeField]
    private Text m_unlockText;
    [SerializeField]
    private Text m_title;
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private Text m_stageText;
    [SerializeField]
    private GameObject m_notification;
    [SerializeField]
    private List<UIPowerUpStage> m_powerUpStages;
    [SerializeField]
    private GameObject m_buttonParent;
    [SerializeField]
    private GameObject m_maxButtonParent;
    [SerializeField]
    private GameObject m_stagesParent;
    [SerializeField]
    private Image m_background;
    /// <summary>
    /// Recoloured with the main and dark colours while the item is not at max level.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_changeToMainColour;
    /// <summary>
    /// Recoloured instead of the list above once the item is at max level.
    /// </summary>
    [SerializeField]
    private List<GameObject> m_changeToMainColourMaxxed;
    [SerializeField]
    private List<GameObject> m_changeToDarkColour;

    public PowerUpData Data { get; set; }

    public Button SelectButton { get { return m_button; } }

    [SerializeField]
    private Color m_lockedColour = Color.grey;
    [SerializeField]
    private Color m_availableColour = Color.white;

    public enum State
    {
        Available,
        Selected,
        Reselect,
        Locked,
        ComingSoon,
        LockedSelected,
        LockedReselect
    }

    /// <summary>
    /// Set for the length of the unlock sequence. While it is set, Update enables the InputShield
    /// again every frame.
    /// </summary>
    private bool m_isUnlocking;
    private Animator m_animator;

    public void Initialise(PowerUpData data)
    {
        m_animator = GetComponent<Animator>();

        Data = data;
        // The sprite is reloaded from Resources by the icon's name and comes back null if no
        // sprite of that name is there.
        m_iconImage.sprite = Resources.Load<Sprite>(Data.Icon.name);
        m_unlockText.text = Data.LockDescription;

        ResetState();
    }

    public void ResetState()
    {
        m_title.text = UILocalise.GetLocalizedString(Data.Name);
        ResetStages();
        m_stageText.text = Data.CurrentLevel.ToString();

        // Recently unlocked takes priority over Unlocked. The item is first shown Locked, then
        // animates to Available, and its button is hooked up only when the sequence ends.
        if (Profile.PlayerProfile.PowerUpProgress.RecentlyUnlocked.Contains(Data))
        {
            SetState(State.Locked);
            UnlockResetAfterTime();
            SetColorState(PowerUpUtilities.ColourState.Coloured, false);
        }
        else if (Data.Unlocked)
        {
            SetState(State.Available);
            HookUpButton();

            //check if we are maxxed out
            if (Data.AtMaxLevel)
            {
                SetColorState(PowerUpUtilities.ColourState.Coloured, true);

                m_maxButtonParent.SetActive(true);

                //need to explicitly turn them off, or else it hijacks the pad selection for the
                //normal buttons and prevents us from navigating down. Feels hacky but does work!
                m_buttonParent.SetActive(false);

                // The separate Maxxed bool lets the Animator show the max-level look on top of
                // Available.
                m_animator.SetBool("Maxxed", true);

            }
            else
            {
                SetColorState(PowerUpUtilities.ColourState.Coloured);
            }

            m_stagesParent.SetActive(true);
        }
        else
        {
            // A null or empty lock description means Coming Soon. No click listener is added here
            // in that case.
            if (string.IsNullOrEmpty(Data.LockDescription))
            {
                SetState(State.ComingSoon);
            }
            else
            {
                SetState(State.Locked);
                HookUpButton();
            }

            m_stagesParent.SetActive(false);
        }
    }

    private void ResetStages()
    {
        
        if (m_powerUpStages != null &&
            m_powerUpStages.Count > 0)
        {            
            // The stage list is indexed by level, so CurrentLevel must not exceed its count. Level
            // 3 lights stages 0, 1 and 2.
            for (int i = 0; i < Data.CurrentLevel; ++i)
            {
                if(m_powerUpStages[i] != null)
                {
                    m_powerUpStages[i].SetActiveState();
                }               
            }

            //only reset the ones which are still inactive if they've not been unlocked
            //Showing rubbish if the items do note exist when you get new powerups is the end case here
            if (Data.Unlocked)
            {
                // With 5 stages at level 3, stages 3 and 4 are switched off. Locked items skip
                // this and keep their higher stages as they were.
                for (int i = Data.CurrentLevel; i < m_powerUpStages.Count; ++i)
                {
                    if (m_powerUpStages[i] != null)
                    {
                        m_powerUpStages[i].SetInactiveState();
                    }
                }
            }
        }
    }

    private void Update()
    {
        if (m_isUnlocking)
        {
            // Enabling the shield every frame keeps it on for the whole sequence, even if
            // something else disables it.
            InputShield.Instance.Enable();
        }
    }

    public void RefreshNotification()
    {
        if (Data.Unlocked)
        {
            // Only unlocked items update their badge; locked ones keep their previous state.
            m_notification.SetActive(PowerUpUtilities.CanAffordItem(Data));
        }
    }

    public void UnlockResetAfterTime()
    {
        m_isUnlocking = true;
        InputShield.Instance.Enable();
        StartCoroutine(UnlockResetAfterTime_co());
    }

    /// <summary>
    /// The timeline runs 0.25 s to the sound and the Available bool, then 1 s more to the selection
    /// and cleanup, 1.25 s in total.
    /// </summary>
    private IEnumerator UnlockResetAfterTime_co()
    {
        yield return new WaitForSeconds(0.25f);

        MelriLor.Core.Singleton<AudioManager>.Instance.PlayManagedSFX(MelriLor.Core.Singleton<FRAudioLibrary>.Instance.PowerupUnlock, false);

        m_animator.SetBool("Available", true);

        yield return new WaitForSeconds(1f);

        // Automatically Equip if the user has not chosen differently
        if(Profile.PlayerProfile.PowerUpProgress.SelectedPowerUp == Data)
        {
            SelectSelf();
        }

        m_isUnlocking = false;
        InputShield.Instance.Disable();

        HookUpButton();

        // With the item removed from the list, the next ResetState takes the normal unlocked path.
        Profile.PlayerProfile.PowerUpProgress.RemoveRecentlyUnlocked(Data);
    }

    /// <summary>
    /// Reselect and LockedReselect only fire triggers and leave the bools alone. Only the Locked
    /// case clears LockedSelected; the other cases leave it as it was.
    /// </summary>
    public void SetState(State state)
    {
        switch (state)
        {
            case State.Available:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Available", true);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("ComingSoon", false);
                break;
            case State.Selected:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Available", false);
                m_animator.SetBool("Selected", true);
                m_animator.SetBool("ComingSoon", false);
                break;
            case State.Locked:
                m_animator.SetBool("Locked", true);
                m_animator.SetBool("Available", false);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("ComingSoon", false);
                m_animator.SetBool("LockedSelected", false);
                break;
            case State.ComingSoon:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Available", false);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("ComingSoon", true);
                break;
            case State.Reselect:
                m_animator.SetTrigger("Select");
                break;
            case State.LockedSelected:
                m_animator.SetBool("Locked", false);
                m_animator.SetBool("Available", false);
                m_animator.SetBool("Selected", false);
                m_animator.SetBool("ComingSoon", false);
                m_animator.SetBool("LockedSelected", true);
                break;
            case State.LockedReselect:
                m_animator.SetTrigger("LockedReselect");
                break;
        }
    }

    private void HookUpButton()
    {
        // Clearing first stops repeated ResetState calls from adding SelectSelf more than once.
        m_button.onClick.RemoveAllListeners();
        m_button.onClick.AddListener(SelectSelf);
    }

    private void SelectSelf()
    {
        // Selecting the item removes it from the recently unlocked list, so the unlock sequence is
        // not replayed on the next reset.
        if (Profile.PlayerProfile.PowerUpProgress.RecentlyUnlocked.Contains(Data))
        {
            Profile.PlayerProfile.PowerUpProgress.RemoveRecentlyUnlocked(Data);
        }

        UIController.Instance.PowerUpsScreen.SelectPowerUpItem(this);
    }

    public void _OnButtonClick_Upgrade()
    {
        UIController.Instance.PowerUpsScreen.UpgradePowerUpItem(this);
    }

    /// <summary>
    /// The maxxed flag only picks which object list to recolour. PowerUpUtilities works out both
    /// colours from the state and Data.
    /// </summary>
    private void SetColorState(PowerUpUtilities.ColourState state, bool maxxed = false)
    {
        Color mainColour = Color.white;
        Color darkColour = Color.white;
        List<GameObject> lightenedObjects = null;
        if(!maxxed)
        {
            lightenedObjects = m_changeToMainColour;
        }
        else
        {
            lightenedObjects = m_changeToMainColourMaxxed;
        }

        PowerUpUtilities.GetColours(state, Data, out mainColour, out darkColour);
        PowerUpUtilities.ChangeGameObjectColour(lightenedObjects, mainColour, darkColour);

    }

}
