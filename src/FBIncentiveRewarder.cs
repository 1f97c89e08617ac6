/*
 * Grants a one-time currency reward when the player logs in to Facebook through this upsell.
 * Connect marks the upsell as used and saves a profile flag asking for a Facebook login. The
 * manager's login events then grant the reward or clear that mark. The profile records the grant,
 * so it is not given twice.
 */
using UnityEngine;

public class FBIncentiveRewarder : MonoBehaviour
{
    public PurchaseManager.Currency CurrencyType;
    public int Quantity;

    public bool UpsellUsedToLogin { get; set; }    

    void Awake()
    {
        // Subscribes here and unsubscribes in OnDestroy, so the handlers are removed when this
        // object is destroyed.
        FRPCubedManager.PCubedLoggedInEvent += OnLoggedIn;
        FRPCubedManager.PCubedLoginFailedEvent += OnLoginFailed;
    }

    void OnDestroy()
    {
        FRPCubedManager.PCubedLoggedInEvent -= OnLoggedIn;
        FRPCubedManager.PCubedLoginFailedEvent -= OnLoginFailed;
    }

    public void Connect()
    {
        UpsellUsedToLogin = true;
        Profile.PlayerProfile.GameSettings.LaunchFacebookLogin = true;
        Profile.PlayerProfile.Save();
    }

    private void OnLoggedIn()
    {
        // All three must hold: the login came from this upsell, it was a Facebook login, and the
        // reward was not yet received.
        if(UpsellUsedToLogin 
            && FRPCubedManager.Instance.LoggedInWithFacebook
            && Profile.PlayerProfile.GameSettings.FacebookIncentiveReceived == false)
        {
            ApplyIncentiveReward();
        }
    }

    private void OnLoginFailed()
    {
        UpsellUsedToLogin = false;
    }

    private void ApplyIncentiveReward()
    {
        // A currency value that matches no case adds nothing, but the reward is still marked as
        // received below.
        switch(CurrencyType)
        {
            case PurchaseManager.Currency.Soft:
                Profile.PlayerProfile.SoftCurrency.Increase(Quantity, Profile.ProfileCurrency.ChangeType.Awarded);
                break;

            case PurchaseManager.Currency.Hard:
                Profile.PlayerProfile.HardCurrency.Increase(Quantity, Profile.ProfileCurrency.ChangeType.Awarded);
                break;

            case PurchaseManager.Currency.Token:
                Profile.PlayerProfile.Tokens.Increase(Quantity, Profile.ProfileCurrency.ChangeType.Awarded);
                break;
        }

        // Setting and saving this flag is what stops the check in OnLoggedIn from granting the
        // reward again.
        Profile.PlayerProfile.GameSettings.FacebookIncentiveReceived = true;
        Profile.PlayerProfile.Save();
    }
}
