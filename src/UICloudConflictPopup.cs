/*
 * Resolves a save conflict between the local save and up to two remote saves, the PCubed one and
 * the cloud one. UpdateInfo must run first: it stores both remote saves, builds the local summary
 * and shows the conflict panel. A choice button records a source and swaps to the confirmation
 * panel with that save's details. Back re-renders the conflict panel, and only the confirm button
 * passes the recorded source to CloudSaveManager.
 */
using System;
using MelriLor.Cloud;
using MelriLor.Core;
using MelriLor.PCubed;
using UnityEngine;
using UnityEngine.UI;

public class UICloudConflictPopup : UIPopup
{
    public GameObject ConflictObj;

    public GameObject ConfirmationObj;

    // Buttons
    public GameObject ConfirmationButton;
    
    public String LevelKey = "ID_LEVEL";

    // Panels
    public GameObject LocalInfo;

    public GameObject PCubedInfo;

    public GameObject CloudInfo;

    public GameObject ConfirmationInfo;

    private ConflictedCloudSave m_pcubedData;

    private ConflictedCloudSave m_cloudData;

    private ConflictedCloudSave m_localData;

    /// <summary>
    /// Written by the three choice callbacks before ShowConfirmInformation reads it; until one runs
    /// it holds the enum's default (zero) value.
    /// </summary>
    private CloudSaveDataSource m_resolveWithLocation;

    public void UpdateInfo(ConflictedCloudSave pcubedSave, ConflictedCloudSave cloudSave)
    {
        // ok now we need to receieve data
        m_localData = CloudSaveHelper.GenerateClientConflictInfo();
        m_pcubedData = pcubedSave;
        m_cloudData = cloudSave;

        ShowConflictInformation();
    }

    public void ShowConflictInformation()
    {
        UpdateConflictInfo();

        SetActive(ConfirmationObj, false);
        SetActive(ConflictObj, true);
        SelectDefaultObject();
    }

    public void UpdateConflictInfo()
    {
        if (LocalInfo != null)
        {
            // The local summary is regenerated in UpdateInfo rather than passed in, so it is shown
            // whenever the panel is assigned.
            UIConflictedCloudSave uiComponent = LocalInfo.GetComponent<UIConflictedCloudSave>();
            uiComponent.UpdateText(m_localData);
        }

        if (PCubedInfo != null)
        {
            // A missing remote save hides its panel, so the player sees only the sources that were
            // supplied.
            if (m_pcubedData == null)
            {
                PCubedInfo.SetActive(false);
            }
            else
            {
                PCubedInfo.SetActive(true);
                UIConflictedCloudSave uiComponent = PCubedInfo.GetComponent<UIConflictedCloudSave>();
                uiComponent.UpdateText(m_pcubedData);
            }
        }
		
        if (CloudInfo != null)
        {
            if (m_cloudData == null)
            {
                CloudInfo.SetActive(false);
            }
            else
            {
                CloudInfo.SetActive(true);
                UIConflictedCloudSave uiComponent = CloudInfo.GetComponent<UIConflictedCloudSave>();
                uiComponent.UpdateText(m_cloudData);
            }
        }
    }

    public void ShowConfirmInformation()
    {
        // Make sure the button is as highlighted/sleected as expected
        if (ConfirmationButton != null)
        {
            SetSelected(ConfirmationButton);
        }
        
        ConflictedCloudSave confirmSave = null;
        switch (m_resolveWithLocation)
        {
            case CloudSaveDataSource.Client:
                confirmSave = m_localData;
                break;
            case CloudSaveDataSource.PCubed:
                confirmSave = m_pcubedData;
                break;
            case CloudSaveDataSource.Cloud:
                confirmSave = m_cloudData;
                break;
            // Any other source value falls back to the local save for display.
            default:
                confirmSave = m_localData;
                break;
        }

        if (ConfirmationInfo != null)
        {
            var uiComponent = ConfirmationInfo.GetComponent<UIConflictedCloudSave>();
            uiComponent.UpdateText(confirmSave);
        }
        
        SetActive(ConflictObj, false);
        SetActive(ConfirmationObj, true);
    }

    #region Button callbacks

    /// <summary>
    /// Callback for when the local player wants to use local data 
    /// </summary>
    public void _OnButtonClick_UseLocal()
    {
        m_resolveWithLocation = CloudSaveDataSource.Client;
        ShowConfirmInformation();
    }

    /// <summary>
    /// Callback for when the server's save is used 
    /// </summary>
    public void _OnButtonClick_UseServer()
    {
        m_resolveWithLocation = CloudSaveDataSource.PCubed;
        ShowConfirmInformation();
    }
    
    /// <summary>
    /// Callback for when the cloud's save is used 
    /// </summary>
    public void _OnButtonClick_UseCloud()
    {
        m_resolveWithLocation = CloudSaveDataSource.Cloud;
        ShowConfirmInformation();
    }

    public void _OnButtonClick_GoBackToConflict()
    {
        ShowConflictInformation();
    }

    public void _OnButtonClick_ConfirmedChoice()
    {
        CloudSaveManager manager = Singleton<CloudSaveManager>.Instance;
        // The choice buttons only stage a source; this is the one step that acts on it.
        manager.ResolveConflictWith(m_resolveWithLocation);
    }
    #endregion

    /// <summary>
    /// These null-tolerant helpers let panel and button references stay unassigned in the scene.
    /// </summary>
    private static void SetActive(GameObject obj, bool active)
    {
        if (obj != null)
        {
            obj.SetActive(active);
        }
    }

    private static void SetText(Text obj, string text)
    {
        if (obj != null)
        {
            obj.text = text;
        }
    }
}
