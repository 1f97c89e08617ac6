/*
 * On Awake, drops a debris piece onto the ground. A ray cast 300 units down from 50 above finds
 * the surface, the piece tilts to match its normal, and it is placed one unit above the surface
 * plus its height offset from its parent. A miss uses height 0. The central collision object is
 * tilted but not moved.
 */
using UnityEngine;

using MelriLor;

public class ShipGroundDebris : MonoBehaviour
{
	const float m_groundTestDistance = 300.0f;
	const float m_groundTestOffsetY = 50.0f;

	void Awake()
	{
		bool isCentralCollisionObject = gameObject == transform.parent.parent.GetComponent<ShipDeathSequence>().CentralCollisionObject;

		RaycastHit hit;
		Vector3 datum = transform.position;
		Quaternion rot = Quaternion.identity;
		datum.y += m_groundTestOffsetY;
		// Mask 1 is the Default layer, so hits on Default or Obstacle both count.
		bool didHitGround = Physics.Raycast(datum, Vector3.down, out hit, m_groundTestDistance, LayerMask.GetMask("Obstacle") | 1);

		if (didHitGround)
		{
			datum.y = Mathf.Max(0.0f, hit.point.y);
			rot = Quaternion.FromToRotation(Vector3.up, hit.normal);
		}
		else
		{
			datum.y = 0.0f;
		}

		transform.rotation = (rot) * transform.rotation;

		if (!isCentralCollisionObject)
		{
			Vector3 localDiff = transform.localPosition - transform.parent.localPosition;
			Vector3 wd = datum; // Since we've twisted our rotation world data we cached before we try and place
			wd.y += localDiff.y + 1.0f;
			transform.position = wd;
		}
	}
}
