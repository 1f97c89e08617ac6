using System;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows an error's code and message (a string table key or text: keys are translated); closing it
/// calls the action given with the error, if any.
/// </summary>
public class ErrorPopup : UIPopup
{
    [SerializeField]
    private Text m_codeText;
    [SerializeField]
    private Text m_messageText;

    private Action m_onClosed;

    public string ErrorCode { get; private set; }
    public string Message { get; private set; }

    public void SetErrorInfo(string errorCode, string message, Action onClosed)
    {
        ErrorCode = errorCode;
        Message = UILocalise.GetLocalizedString(message);
        m_onClosed = onClosed;
        m_codeText.text = errorCode;
        m_messageText.text = Message;
    }

    public void _OnButtonClick_Close()
    {
        Singleton<PopupManager>.Instance.ClosePopup();
        if (m_onClosed != null)
        {
            Action onClosed = m_onClosed;
            m_onClosed = null;
            onClosed();
        }
    }
}
