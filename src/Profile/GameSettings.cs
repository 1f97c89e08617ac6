using System.Collections.Generic;

namespace Profile
{
    /// <summary>
    /// The player's choices and what upsells were seen or used; the "LastTime...WasSeen" values are
    /// total play times (GameStatistics.TotalPlayTime) at the moment the upsell was shown.
    /// </summary>
    public class GameSettings
    {
        public bool RateGameRated { get; set; }
        public float LastTimeRateGameWasSeen { get; set; }
        public bool FacebookUpsellUsed { get; set; }
        public bool FacebookUpsellSeen { get; set; }
        public float LastTimeFacebookUpsellWasSeen { get; set; }
        public bool FacebookIncentiveReceived { get; set; }
        public bool LaunchFacebookLogin { get; set; }
        public bool HasPurchasedFirstTimeOffer { get; set; }
        public float LastTimeFirstTimeOfferUpsellWasSeen { get; set; }
        public bool PushUpsellIncentiveReceived { get; set; }
        public float LastTimePushUpsellWasSeen { get; set; }
        public float LastTimeSaleUpsellWasSeen { get; set; }
        public float LastTimeSaleGiftUpsellWasSeen { get; set; }
        public bool HasPurchasedDoubler { get; set; }
        public float LastTimeDoublerUpsellWasSeen { get; set; }
        public float LastTimeIOSUpsellWasSeen { get; set; }
        public bool ReplayKitEnabled { get; set; }
        public bool ReplayKitUpsellAccepted { get; set; }
        public int ReplayKitUpsellSeenCount { get; set; }
        public int ReplayKitUpsellShownAtGame { get; set; }
        public bool KiipDisabled { get; set; }
        public bool AdvertisingDisabled { get; set; }
        public bool ForceTouchDisabled { get; set; }
        public bool IsKadingtonReleased { get; set; }
        public List<int> ReadMessages { get; set; } = new List<int>();

        /// <summary>
        /// Records the message as read and saves the profile at once.
        /// </summary>
        public void SaveReadMessage(int messageId)
        {
            if (!ReadMessages.Contains(messageId))
            {
                ReadMessages.Add(messageId);
            }
            Save();
        }

        public void Save()
        {
            PlayerProfile.Save();
        }
    }
}
