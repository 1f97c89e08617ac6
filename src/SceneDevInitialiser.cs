using UnityEngine;
using Profile;
using MelriLor.Core;

public class SceneDevInitialiser : MonoBehaviour 
{
	public GameObject m_cinematicBars;
	public BoostBars m_boostBars;

	// Use this for initialization
	void Start () 
	{
		if( m_cinematicBars != null )
		{
			m_cinematicBars.SetActive( false );
		}

		// Initialise the random bag for dev
		PowerUpDatabase.Instance.InitialiseShuffleBag();

		if( m_boostBars != null)
		{
			m_boostBars.AnimateIn();
		}
	}
}
