/*
 * Copies a target Transform's position plus an offset onto this object on the chosen axes, during
 * whichever of Update, FixedUpdate or LateUpdate the mode selects. Only that one callback calls
 * Follow.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
	public enum UpdateMode
	{
		Update = 0,
		FixedUpdate = 1,
		LateUpdate = 2,
	}

	[SerializeField] private Transform		m_target			= null;
	[SerializeField] private UpdateMode		m_updateMode		= UpdateMode.LateUpdate;
	[SerializeField] private Vector3		m_positionOffset	= Vector3.zero;
	
	[SerializeField] private bool		m_followX			= true;
	[SerializeField] private bool		m_followY			= true;
	[SerializeField] private bool		m_followZ			= true;

	
	public Transform Target 
	{ 
		get { return m_target; } 
		set { m_target = value; } 
	}
	
	public UpdateMode Mode 
	{ 
		get { return m_updateMode; } 
		set { m_updateMode = value; } 
	}

	public Vector3 PositionOffset 
	{ 
		get { return m_positionOffset; } 
		set { m_positionOffset = value; } 
	}

	
	
	private void Update()
	{
		if(Mode == UpdateMode.Update)
			Follow();
	}

	private void FixedUpdate()
	{
		if(Mode == UpdateMode.FixedUpdate)
			Follow();
	}

	private void LateUpdate()
	{
		if(Mode == UpdateMode.LateUpdate)
			Follow();
	}

	private void Follow()
	{
		if(Target == null)
		{
			// With no target, this error repeats on every update in the chosen mode and the object
			// stays where it is.
			Debug.LogError(string.Format("No target on {0}", gameObject.name), gameObject);
			return;
		}

		// Axes not followed keep this object's own value; the offset applies on the followed axes.
		Vector3 target	 = transform.position;
		
		if(m_followX)
			target.x = Target.position.x + PositionOffset.x;
		if(m_followY)
			target.y = Target.position.y + PositionOffset.y;
		if(m_followZ)
			target.z = Target.position.z + PositionOffset.z;

		transform.position	 = target;	
	}
}
