/*
 * Each LateUpdate, places this object at the ship's position plus PositionOffset on X and Z, while
 * Y trails behind on a lagging offset. UpdateFollowVelocity compares the ship's movement since the
 * last frame, raising the offset when the ship drops and lowering it when the ship rises or is
 * airborne. CalculateOffsetY then integrates and bounds that offset. Awake needs the Ship and
 * GameEventManager instances to exist.
 */
using UnityEngine;

public class FollowShip : MonoBehaviour {
	
	public Vector3 PositionOffset
	{
		get { return m_positionOffset; }
		set 
		{
			m_positionOffset = value;
			// Setting the offset also resets the lagging offset, so the object jumps straight to
			// it.
			m_currentOffset = m_positionOffset;
		}
	}

	public float MaxLagOffset { get; set; }

	private Transform		m_target;
	private Transform 		m_transform;

	private Vector3 m_positionOffset = Vector3.zero;
	private Vector3 m_currentOffset = new Vector3(0, 2, -8);
	private Vector3 m_prevTargetPos = Vector3.zero;
	private Vector3 m_targetOffsetMax = new Vector3(0, 2, -8);
	private Vector3 m_targetOffsetMin = new Vector3(0, 2, -8);
	private Vector3 m_offsetVelocity = Vector3.zero;

	public Vector3 TargetPosition { get { return m_target.position; } }

	void Awake () 
	{
		m_transform = transform;
		m_target = Ship.Instance.Movement.transform;
		m_prevTargetPos = m_target.transform.position;
		m_currentOffset = m_positionOffset;

	    GameEventManager.Instance.LevelOriginMoved += OnLevelOriginMoved;
	}

    void OnDestroy()
    {
        GameEventManager.Instance.LevelOriginMoved -= OnLevelOriginMoved;
    }

	void LateUpdate ()
	{
		Follow();
	}

	private void Follow()
	{
		Vector3 targetPos = TargetPosition;
		targetPos.x = TargetPosition.x + PositionOffset.x;
		targetPos.z = TargetPosition.z + PositionOffset.z;
		targetPos.y = TargetPosition.y + CalculateOffsetY();
		
		m_transform.position = targetPos;
		
		// This is stored after positioning so that the next frame's delta covers exactly one frame
		// of ship movement.
		m_prevTargetPos = TargetPosition;
	}
	
	private float CalculateOffsetY()
	{
		UpdateFollowVelocity();
		
		m_currentOffset += m_offsetVelocity;
		
		float lag = 1f;
		// Both target bounds share y 2, so the two limits coincide and this step moves the offset
		// y toward 2 by at most Time.deltaTime.
		float minVertLimit = Mathf.MoveTowards(m_currentOffset.y, m_targetOffsetMin.y, Time.deltaTime * lag);
		
		float maxVertLimit = Mathf.MoveTowards(m_currentOffset.y, m_targetOffsetMax.y, Time.deltaTime * lag);
		
		m_currentOffset.y = Mathf.Clamp(m_currentOffset.y, minVertLimit, maxVertLimit);

		// Mathf.Clamp takes the minimum bound first, so the result lies between PositionOffset.y +
		// MaxLagOffset and PositionOffset.y.
		m_currentOffset.y = Mathf.Clamp(m_currentOffset.y, PositionOffset.y + MaxLagOffset, PositionOffset.y);
		return m_currentOffset.y; 
	}
	
	private void UpdateFollowVelocity()
	{
		Vector3 targetsVelocity = TargetPosition - m_prevTargetPos;
		
		bool isGoingDown = IsGoingDown(targetsVelocity);
		bool isGoingUp = IsGoingUp(targetsVelocity);
		bool isStayingFlat = !isGoingDown && !isGoingUp;
		if (isStayingFlat)//we are going flat
		{
			float decelerateSpeed = 10f;
			m_offsetVelocity = Vector3.MoveTowards(m_offsetVelocity,Vector3.zero, decelerateSpeed * Time.deltaTime);
		}
		else
		{
			float accelerateVal = 0.5f;
			// With m_targetOffsetMax y at 2, each moving frame adds Time.deltaTime to the vertical
			// velocity; only y is clamped and used.
			Vector3 moveDir = m_targetOffsetMax * Time.deltaTime * accelerateVal;

			if (isGoingDown)
			{
				moveDir.y = Mathf.Abs ( moveDir.y );
			}
			else if(isGoingUp)
			{
				moveDir.y = Mathf.Abs ( moveDir.y ) * -1;
			}
			
			m_offsetVelocity += moveDir;
		}
		
		float maxVal = 2f;
		m_offsetVelocity.y = Mathf.Clamp(m_offsetVelocity.y, -maxVal, maxVal);
	}
	
	private bool IsGoingUp(Vector3 targetsVelocity)
	{
		bool isGrounded  = Ship.Instance.Movement.IsGrounded;
		// An airborne ship counts as going up, but IsGoingDown is tested first, so a dropping
		// airborne ship still takes the downward branch.
		return (Mathf.Abs (targetsVelocity.y) > 0.1f && targetsVelocity.y > 0 || !isGrounded);
	}
	
	private bool IsGoingDown(Vector3 targetsVelocity)
	{
		return (Mathf.Abs (targetsVelocity.y) > 0.1f && targetsVelocity.y < 0);
	}
	
	private void OnLevelOriginMoved(Vector3 deltaMovement)
	{
		m_prevTargetPos.z = deltaMovement.z;
	}
}
