/*
 * Shows unread inbox messages as rows copied from a template, rebuilding them only when the unread
 * set changes, and refreshes a native ad in the inbox slot while the screen is enabled. OnEnable
 * hooks the ad refresh to campaign events and OnDisable unhooks it, and the back button returns to
 * the garage screen.
 */
using System.Collections.Generic;
using System.Linq;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class InboxScreen : UIScreen
{
    // The inactive row the message list copies, one for each unread message.
    public UIInboxMessage MessageTemplate;

    /// <summary>
    /// Unread messages the rows were last built from; because it starts empty, an inbox with no
    /// unread messages makes the first Update return without copying.
    /// </summary>
    private List<GameMessage> m_shownMessages = new List<GameMessage>();

//Methods

    protected override void Awake()
    {
        base.Awake();
        InitialiseButtonSFX();
    }

    public void _OnButtonClick_TransitionBack()
    {
        HangarController.Instance.EnterHangar();
        UIController.Transitioner.Transition(UITransitioner.TransitionType.Backward, this, UIController.GarageScreen);

        ButtonGroupReselector reselector = GetComponentInChildren<ButtonGroupReselector>();

        if (reselector != null)
        {
            reselector.ResetSelected();
        }
    }

    protected override void OnEnable()
    {
        // Called directly as well as subscribed, so the ad is filled on entry and not only after
        // the next campaign event.
        UpdateNativeAds();
        NativeAdManager.CampaignReady += UpdateNativeAds;
        NativeAdManager.CampaignExpired += UpdateNativeAds;

        ButtonGroupReselector reselector = GetComponentInChildren<ButtonGroupReselector>();
        // Falls back to the default selection when there is no reselector or it reports no valid
        // child.
        if (reselector == null || !reselector.ValidChild)
            SelectDefaultObject();
    }

    public override void OnTransitionInFinished()
    {
        base.OnTransitionInFinished();

        ButtonGroupReselector reselector = GetComponentInChildren<ButtonGroupReselector>();

        if (reselector != null)
        {
            reselector.ReselectNextMessage();
        }
    }

    /// <summary>
    /// The list follows the inbox: it is made again whenever the unread messages change.
    /// </summary>
    protected override void Update()
    {
        // Runs every frame; rows are recopied only when the unread list differs from the last one
        // in count, order or any element.
        List<GameMessage> unread = Singleton<InboxManager>.Instance.Messages.FindAll((m) => !m.IsRead);
        if (unread.SequenceEqual(m_shownMessages))
        {
            return;
        }
        // Stored before copying, so the next frame compares against this list.
        m_shownMessages = unread;
        Utilities.CopyTemplate(this, MessageTemplate, unread, (row, message) => row.Message = message);
    }

    public void OnDisable()
    {
        NativeAdManager.CampaignReady -= UpdateNativeAds;
        NativeAdManager.CampaignExpired -= UpdateNativeAds;
    }

    void UpdateNativeAds()
    {
        var adPopulator = GetComponent<UINativeAdPopulator>();

        if (adPopulator != null)
            adPopulator.Populate(NativeAdLocation.Inbox);
    }
}
