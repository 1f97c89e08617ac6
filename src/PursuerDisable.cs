/*
 * Attached to a trigger, it points its FollowTarget at the ship body. It stops the pursuer
 * following while something is inside the trigger or when a section end zone is entered, and
 * resumes following and fades in the HUD on exit.
 */
using UnityEngine;

public class PursuerDisable : MonoBehaviour
{
	void Start ()
	{
		FollowTarget follow = GetComponent<FollowTarget>();
		if( follow )
		{
			follow.Target = Ship.Instance.BodyTransform;
		}

		GameEventManager.Instance.SectionEndZoneEntered += OnSectionEndZoneEntered;
	}

	void OnDestroy ()
	{
		GameEventManager.Instance.SectionEndZoneEntered -= OnSectionEndZoneEntered;
	}
	
	private void OnTriggerEnter( Collider other )
	{
		Game.Instance.Pursuer.DisableFollowing();
	}
	
	private void OnTriggerExit( Collider other )
	{
		Game.Instance.Pursuer.EnableFollowing();
		UIController.Instance.RunScreen.FadeInHUD();
	}

	private void OnSectionEndZoneEntered()
	{
		Game.Instance.Pursuer.DisableFollowing();
	}
}
