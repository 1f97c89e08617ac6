/*
 * Wraps the base forced-upgrade handler so its Body, Title and Button texts pass through
 * UILocalise, and returns a fixed store link as URL.
 */
using MelriLor.PCubed.AppIntegration;

public class FRForcedUpgradeHandler : ForceUpgradeHandler
{
	public override string Body
	{
		get
		{
			return UILocalise.GetLocalizedString(base.Body);
		}
	}

	public override string Title
	{
		get
		{
			return UILocalise.GetLocalizedString(base.Title);
		}
	}
	public override string Button
	{
		get
		{
			return UILocalise.GetLocalizedString(base.Button);
		}
	}
	public override string URL
	{
        get 
        {
			return "http://l.example/play/FR";
        }
	}
}
