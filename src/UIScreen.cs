using MelriLor.Core;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A screen of the UI. The transitioner calls the four transition steps: by default a screen is
/// shown when its transition in begins and hidden when its transition out has finished.
/// </summary>
public class UIScreen : MonoBehaviour
{
    [SerializeField]
    protected GameObject m_defaultSelection;

    public UIController UIController
    {
        get { return UIController.Instance; }
    }

    protected virtual void Awake()
    {
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void Update()
    {
    }

    public virtual void OnBeginTransitionIn()
    {
        gameObject.SetActive(true);
    }

    public virtual void OnTransitionInFinished()
    {
        SelectDefaultObject();
    }

    public virtual void OnBeginTransitionOut()
    {
    }

    public virtual void OnTransitionOutFinished()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Every button of the screen (active or not) plays the button sound when clicked.
    /// </summary>
    public void InitialiseButtonSFX()
    {
        foreach (Button button in GetComponentsInChildren<Button>(true))
        {
            button.onClick.AddListener(PlayButtonSFX);
        }
    }

    private void PlayButtonSFX()
    {
        Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.ButtonMove);
    }

    public void SetSelected(GameObject selected)
    {
        EventSystem eventSystem = EventSystem.current;
        if (eventSystem != null)
        {
            eventSystem.SetSelectedGameObject(selected);
        }
    }

    public void SelectDefaultObject()
    {
        if (m_defaultSelection != null)
        {
            SetSelected(m_defaultSelection);
        }
    }
}
