using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

/// <summary>
/// Opens and closes the popups (found among its own children and the UI root's). A popup opens over
/// the current screen or over the top popup, which is hidden and kept on the stack to come back
/// when the new one closes (unless excluded from the stack). Closing the last popup brings back the
/// current screen, or goes to the screen given.
/// </summary>
public class PopupManager : Singleton<PopupManager>
{
    private readonly List<UIPopup> m_stack = new List<UIPopup>();
    private UIPopup m_top;
    private UITransitioner m_transitioner;

    public UIPopup TopPopUp
    {
        get { return m_top; }
    }

    public UIScreen CurrentUIScreen { get; set; }

    public bool IsTransitioning
    {
        get { return Transitioner.IsTransitioning; }
    }

    private UITransitioner Transitioner
    {
        get
        {
            if (m_transitioner == null)
            {
                m_transitioner = GetComponent<UITransitioner>() ?? gameObject.AddComponent<UITransitioner>();
            }
            return m_transitioner;
        }
    }

    public T GetPopup<T>() where T : UIPopup
    {
        T popup = GetComponentInChildren<T>(true);
        if (popup == null && UIController.Instance != null)
        {
            popup = UIController.Instance.GetComponentInChildren<T>(true);
        }
        return popup;
    }

    /// <summary>
    /// Opens the popup of type T, at once when immediate, else with a transition.
    /// </summary>
    public void OpenPopup<T>(bool immediate = false) where T : UIPopup
    {
        T popup = GetPopup<T>();
        if (popup == null)
        {
            Log.Warning("No popup of type " + typeof(T).Name + " to open.");
            return;
        }
        if (popup == m_top)
        {
            return;
        }

        UIScreen from = CurrentUIScreen;
        if (m_top != null)
        {
            from = m_top;
            if (!m_top.ExcludeFromStack)
            {
                m_stack.Add(m_top);
            }
        }
        m_stack.Remove(popup);
        m_top = popup;
        Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.OpenPopupSFX);
        Transitioner.Transition(TypeOf(immediate), from, popup);
    }

    /// <summary>
    /// Closes the top popup. With a screen given, the stack is dropped and that screen is shown;
    /// otherwise the popup below comes back, or the current screen when there is none.
    /// </summary>
    public void ClosePopup(UIScreen nextScreen = null)
    {
        if (m_top == null)
        {
            return;
        }

        UIPopup closing = m_top;
        UIScreen to;
        if (nextScreen != null)
        {
            m_stack.Clear();
            m_top = null;
            to = nextScreen;
        }
        else if (m_stack.Count > 0)
        {
            m_top = m_stack[m_stack.Count - 1];
            m_stack.RemoveAt(m_stack.Count - 1);
            to = m_top;
        }
        else
        {
            m_top = null;
            to = CurrentUIScreen;
        }
        Singleton<AudioManager>.Instance.PlaySFX(Singleton<FRAudioLibrary>.Instance.ClosePopupSFX);
        Transitioner.Transition(UITransitioner.TransitionType.Backward, closing, to);
    }

    /// <summary>
    /// Closes the popup of type T: the top one as ClosePopup does, or one waiting on the stack is
    /// dropped from it.
    /// </summary>
    public void ClosePopup<T>(UIScreen nextScreen) where T : UIPopup
    {
        if (m_top is T)
        {
            ClosePopup(nextScreen);
        }
        else
        {
            m_stack.RemoveAll(p => p is T);
        }
    }

    public void ShowError(PCubedErrorType errorType, object parameter = null)
    {
        string message = parameter != null ? ErrorTypes.GetErrorMessage(errorType, parameter) : ErrorTypes.GetErrorMessage(errorType);
        ShowErrorPopup(ErrorTypes.GetErrorCode(errorType), message);
    }

    public void ShowError(MelriLor.PCubed.Error error)
    {
        ShowErrorPopup(ErrorTypes.GetErrorCode(error), ErrorTypes.GetErrorMessage(error));
    }

    private void ShowErrorPopup(string code, string message)
    {
        Log.Error(code + ": " + message);
        ErrorPopup popup = GetPopup<ErrorPopup>();
        if (popup == null)
        {
            return;
        }
        popup.SetErrorInfo(code, message, null);
        OpenPopup<ErrorPopup>(false);
    }

    private static UITransitioner.TransitionType TypeOf(bool immediate)
    {
        return immediate ? UITransitioner.TransitionType.Immediate : UITransitioner.TransitionType.Forward;
    }
}
