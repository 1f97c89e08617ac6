/// <summary>
/// The screen shown behind an interstitial advert; a store opened over it closes to the garage.
/// </summary>
public class InterstitialAdScreen : UIScreen
{
}
