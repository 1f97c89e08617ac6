/*
 * Counts down to a sale expiry given as an epoch time, recomputing the whole seconds left each
 * frame against the time service's computed server time. The timer switches itself off when the
 * count reaches zero, and GetTimeString shows either a localised finished label or the formatted
 * remaining time.
 */
using UnityEngine;
using MelriLor.PCubed.Services;
using MelriLor.PCubed;

public class EventTimer : MonoBehaviour
{
    bool  m_timerActive    = false;
    long  m_expiryTime     = 0;
    
    int   m_timeRemaining  = 0;

    public bool IsActive
    {
        get { return m_timerActive; }
    }

    public void Update()
    {
        UpdateTimeRemaining();
    }

    void UpdateTimeRemaining()
    {
        if(m_timerActive)
        {
            var timeService = CoreObjectManager.ServiceManager.GetService<TimeService>();
            var timeSpan = Helpers.EpochTimeToUTCTime(m_expiryTime) - timeService.ComputedCurrentServerTime;

            // A span that is already negative clamps to 0, and the cast drops fractions, so 59.9
            // seconds left reads as 59.
            m_timeRemaining = Mathf.Max(0, (int)timeSpan.TotalSeconds);

            if (m_timeRemaining == 0)
            {
                m_timerActive = false;
            }
        }
    }

    public void SetSaleExpiry(long expiry)
    {
        if (expiry > 0)
        {
            m_expiryTime = expiry;
            m_timerActive = true;

            // Computes the remaining seconds at once, so GetTimeString is correct before the next
            // Update runs.
            UpdateTimeRemaining();
        }
        else
        {
            m_expiryTime = 0;
            m_timerActive = false;
        }
    }

    public string GetTimeString()
    {
        if(m_timeRemaining <= 0)
        {
            return UILocalise.GetLocalizedString("ID_LB_TIME_FINISHED");
        }
        else
        {
            return Utilities.FormatExpiryTime(m_timeRemaining);
        }
    }
}
