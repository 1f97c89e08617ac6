/*
 * Keeps a cheat-detection bit mask in which each SecurityType is one bit. UpdateSecurityScore
 * merges the core parameter score with the profile's saved score, sets bits for currency balances
 * over the thresholds and for the public suspicion flags, then writes the result back to both
 * places. Bits are only ever OR-ed in, never cleared, so a flag once recorded stays.
 * ConvertSecurityScoreToJSON reports three of the bits as named booleans.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.Core.Storage;

public class SecurityScore : Singleton<SecurityScore>
{
    public enum SecurityType
    {
        /// <summary>
        /// Each member is a distinct power of two, e.g. SuspiciousHardCurrency is 1 &lt;&lt; 13 =
        /// 8192, so members combine with OR into one int.
        /// </summary>
        Bash                        = 1 << 0,
        CanCreateProcess            = 1 << 1,
        RunningRoot                 = 1 << 2,
        Cydia                       = 1 << 3,
        CopiedProfile               = 1 << 4,
        DebuggerAttached            = 1 << 10,
        FailedIAPVerification       = 1 << 11,
        SuspiciousGameStats         = 1 << 12,
        SuspiciousHardCurrency      = 1 << 13,
        SuspiciousSoftCurrency      = 1 << 14,
        SuspiciousShippedData       = 1 << 15, 
        SuspiciousPayloadData       = 1 << 16
    }

    public bool FailedIAPVerification {set; get;}
    public bool SuspiciousPerkQuantities {set; get;}
    public bool SuspiciousPayloadData {set; get;}
    public bool SuspiciousShippedData {set; get;}

    /// <summary>
    /// A balance equal to a threshold already counts as suspicious, since the checks use &gt;=.
    /// </summary>
    public const int SoftCurrencyThreshold = 100000000;
    public const int HardCurrencyThreshold = 50000;
    public const int TokenCurrencyThreshold = 10000;

    private const string BashInstalledKey = "bash_installed";
    private const string CanCreateProcessKey = "can_create_process";
    private const string RunningRootKey = "running_root";
    private const string CydiaInstalledKey = "cydia_installed";
    private const string CopiedProfileKey = "copied_profile";
    private const string DebuggerAttachedKey = "debugger_attached";
    private const string FailedIAPVerificationKey = "debugger_attached";
    private const string StatManipulationKey = "stat_manipulated";
    private const string SusSoftCurrencyKey = "sus_soft_curr";
    private const string SusHardCurrencyKey = "sus_hard_curr";
    private const string SusShippedDataKey = "sus_shipped_data";
    private const string SusPayloadDataKey = "sus_payload_data"; 

    public void UpdateSecurityScore()
    {
        // Starts from the union of the bits already held by the core parameters and the profile.
        int score = MelriLor.Core.Parameters.SecurityScore;
        score |= Profile.PlayerProfile.PCubed.SecurityScore;

        // Both the token check here and the hard-currency check below set the
        // SuspiciousHardCurrency bit, so either one alone is enough, e.g. 12000 tokens adds 8192.
        SetFlag(ref score, SecurityType.SuspiciousHardCurrency, Profile.PlayerProfile.Tokens.Current >= TokenCurrencyThreshold);
        SetFlag(ref score, SecurityType.SuspiciousSoftCurrency, Profile.PlayerProfile.SoftCurrency.Current >= SoftCurrencyThreshold);
        SetFlag(ref score, SecurityType.SuspiciousHardCurrency, Profile.PlayerProfile.HardCurrency.Current >= HardCurrencyThreshold);
        SetFlag(ref score, SecurityType.FailedIAPVerification, this.FailedIAPVerification);
        SetFlag(ref score, SecurityType.SuspiciousGameStats, this.SuspiciousPerkQuantities);
        SetFlag(ref score, SecurityType.SuspiciousShippedData, this.SuspiciousShippedData);
        SetFlag(ref score, SecurityType.SuspiciousPayloadData, this.SuspiciousPayloadData);

        MelriLor.Core.Parameters.SecurityScore |= score;
        // The profile stores the merged score, while the parameters are OR-ed again and so keep
        // any bits they already had.
        Profile.PlayerProfile.PCubed.SecurityScore = score;
    }

    public string ConvertSecurityScoreToJSON()
    {
        var jsonSecuritySource = new Dictionary<string, object>();
        // Reads the core parameter score, so it reflects the last UpdateSecurityScore plus
        // whatever the parameters held before.
        int score = MelriLor.Core.Parameters.SecurityScore;
        
        jsonSecuritySource.Add(StatManipulationKey, HasFlagSet(score, SecurityType.SuspiciousGameStats));
        jsonSecuritySource.Add(SusSoftCurrencyKey, HasFlagSet(score, SecurityType.SuspiciousSoftCurrency));
        jsonSecuritySource.Add(SusHardCurrencyKey, HasFlagSet(score, SecurityType.SuspiciousHardCurrency));

        return MelriLor.Core.JSON.Serialise(jsonSecuritySource);
    }

    /// <summary>
    /// Sets the bit when the condition holds and leaves data unchanged otherwise; it never clears a
    /// bit.
    /// </summary>
    public void SetFlag(ref int data, SecurityType type, bool metCondition)
    {
        if(metCondition)
        {
            data |= (int)type;
        }
    }

    public bool HasFlagSet(int data, SecurityType type)
    {
        // Nonzero after masking means the type's bit is set, e.g. score 8192 tests true for
        // SuspiciousHardCurrency.
        return (data & (int)type) != 0;
    }
}
