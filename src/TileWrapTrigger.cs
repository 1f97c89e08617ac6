/*
 * When a collider tagged PlayerCollider on the Ship layer enters this trigger, the TileWrapper in
 * its parents is asked to wrap tiles toward this trigger's side.
 */
using UnityEngine;

public class TileWrapTrigger : MonoBehaviour
{
	public enum WrapSide
	{
		LEFT,
		RIGHT
	}
	
	public WrapSide m_side;
	
	void OnTriggerEnter(Collider other)
	{
		if (!Validate(other))
		{
			return;
		}
		
		TileWrapper tileWrapper = GetComponentInParent<TileWrapper>();
		tileWrapper.WrapTiles(m_side);
	}
	
	bool Validate(Collider other)
	{
		if (!other.gameObject.CompareTag("PlayerCollider"))
		{
			return false;
		}
		
		// A correctly tagged collider on any other layer is ignored with a warning.
		if (other.gameObject.layer != LayerMask.NameToLayer("Ship"))
		{
			Debug.LogWarning(string.Format("{0} is not on the ShipTriggerRegion Layer.", other.name));
			return false;
		}
		
		return true;
	}
}
