using UnityEngine;

/// <summary>
/// A coin in a tile. While active it is registered with the CoinManager, which moves it towards
/// the ship while its magnet or coin cache effect is on. The ship's collider entering its trigger
/// collects it: the run counts the coin, the ship plays its coin effect and the coin is hidden.
/// </summary>
public class CoinPickUp : MonoBehaviour
{
	// The magnet pulls only coins within this distance of the ship.
	[SerializeField]
	private float m_magnetRange = 300f;
	[SerializeField]
	private float m_magnetSpeed = 400f;
	// A cached coin flies to the ship from wherever it is.
	[SerializeField]
	private float m_cacheSpeed = 800f;

	public bool MagnetEffectActive { get; set; }
	public bool CoinCacheEffectActive { get; set; }

	void OnEnable()
	{
		if( CoinManager.Instance != null )
		{
			CoinManager.Instance.RegisterCoin( transform );
		}
	}

	void OnDisable()
	{
		if( CoinManager.Instance != null )
		{
			CoinManager.Instance.DeregisterCoin( transform );
		}
	}

	public void UpdateMagnetEffect()
	{
		Vector3 target = Game.Instance.Ship.BodyTransform.position;
		if( Vector3.Distance( transform.position, target ) > m_magnetRange ) return;
		transform.position = Vector3.MoveTowards( transform.position, target, m_magnetSpeed * Time.deltaTime );
	}

	public void UpdateCoinCacheEffect()
	{
		Vector3 target = Game.Instance.Ship.BodyTransform.position;
		transform.position = Vector3.MoveTowards( transform.position, target, m_cacheSpeed * Time.deltaTime );
	}

	void OnTriggerEnter( Collider other )
	{
		if( other.gameObject.layer != LayerMask.NameToLayer( "Ship" ) ) return;
		RunStatTracker tracker = Game.Instance.RunStatTracker;
		tracker.UpdateCoinsCollectedCount( 1 );
		if( MagnetEffectActive )
		{
			tracker.UpdateCoinsCollectedWithMagnetCount( 1 );
		}
		Game.Instance.Ship.Effects.PlayCoinEffect();
		gameObject.SetActive( false );
	}
}
