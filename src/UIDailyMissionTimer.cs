/*
 * Rewrites the attached Text each frame, after updates, with the daily reset timer's countdown
 * string.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

[RequireComponent(typeof(Text))]
public class UIDailyMissionTimer : MonoBehaviour
{
    Text m_textLabel;

    void Awake()
    {
        m_textLabel = GetComponent<Text>();
    }

    public void LateUpdate()
    {
        m_textLabel.text = Singleton<DailyResetTimer>.Instance.GetTimeString();
    }
}
