/*
 * This component passes trigger enter, stay and exit callbacks from the player ship's collider to
 * UnityEvents set in the inspector. Before each invoke it stores the collider in LastCollider so
 * listeners can read it. Awake checks the object's layer and forces its collider to be a trigger.
 * Validate filters each contact by Active, tag and layer.
 */
using UnityEngine;
using UnityEngine.Events;

public class ShipTriggerRegion : MonoBehaviour
{
	[SerializeField]
	private UnityEvent	m_triggerStayEvent			= new UnityEvent();
	[SerializeField]
	private UnityEvent	m_triggerExitEvent			= new UnityEvent();
	[SerializeField]
	private UnityEvent	m_triggerEnterEvent			= new UnityEvent();

	public UnityEvent	TriggerEnterEvent
	{
		get
		{
			return m_triggerEnterEvent;
		}
	}
	public Collider		LastCollider				{ get; set; }
	/// <summary>
	/// Awake sets this to true, and clearing it makes Validate reject every contact, so no events
	/// fire.
	/// </summary>
	public bool			Active						{ get; set; }

	#region Initialization
	private void Awake()
	{
		Active = true;
		if (gameObject.layer != LayerMask.NameToLayer("ShipTriggerRegion"))
		{
			Debug.LogError(string.Format("{0} is not on the ShipTriggerRegion Layer.", gameObject), gameObject);
		}

		// Awake assumes the object has a Collider.
		if (!GetComponent<Collider>().isTrigger)
		{
			Debug.LogWarning(string.Format("{0} should be a trigger. I'm gonna set it as a trigger.", gameObject), gameObject);
			GetComponent<Collider>().isTrigger = true;
		}
	}
	#endregion

	#region Trigger Methods
	private void OnTriggerEnter(Collider other)
	{
		if (!Validate(other))
		{
			return;
		}

		LastCollider = other;
		m_triggerEnterEvent.Invoke();
	}


	private void OnTriggerStay(Collider other)
	{
		if (!Validate(other))
		{
			return;
		}

		LastCollider = other;
		m_triggerStayEvent.Invoke();
	}

	private void OnTriggerExit(Collider other)
	{
		if (!Validate(other))
		{
			return;
		}

		LastCollider = other;
		m_triggerExitEvent.Invoke();
	}


	private bool Validate(Collider other)
	{
		if (!Active)
		{
			return false;
		}

		if (!other.gameObject.CompareTag("PlayerCollider"))
		{
			return false;
		}

		// The tag is checked first, so only a PlayerCollider on the wrong layer is logged as an
		// error before it is ignored.
		if (other.gameObject.layer != LayerMask.NameToLayer("Ship"))
		{
			Debug.LogError(string.Format("{0} collided ShipTriggerRegion Layer when it shouldn't.", other.name));
			return false;
		}

		return true;
	}
	#endregion
}
