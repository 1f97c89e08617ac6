/*
 * Base for track markers. Each LateUpdate compares the marker's z with the player ship's z,
 * calling Activate once the marker is closer ahead than ActivationDistance and Deactivate once the
 * ship has passed it.
 */
using UnityEngine;



public class RecordMarker : MonoBehaviour
{
    protected bool m_onscreen = false;
    protected bool m_triggered = false;
    protected GameObject m_player;

    protected float ActivationDistance = 1000.0f;

	// Use this for initialization
	protected virtual void Start () 
    {
        m_player = Game.Instance.Ship.gameObject;
        m_triggered = false;
        m_onscreen = false;
	}
	
	// Update is called once per frame
	protected virtual void LateUpdate () 
    {
        if (m_triggered)
        {
            if (m_onscreen)
            {
                float distanceBehindPlayer = transform.position.z - m_player.transform.position.z;

                if (distanceBehindPlayer < 0.0f)
                {
                    Deactivate();
                }
            }
        }
        else
        {
            float distanceInFrontOfPlayer = transform.position.z - m_player.transform.position.z;

            // With the default 1000, a marker at z 1800 activates once the ship passes z 800. Each
            // hook runs at most once, since later frames find m_triggered set and, after
            // Deactivate, m_onscreen cleared.
            if (distanceInFrontOfPlayer < ActivationDistance)
            {
                Activate();
            }
        }
	}

    protected virtual void Activate()
    {
        m_triggered = true;
        m_onscreen = true;
    }

    protected virtual void Deactivate()
    {
        m_onscreen = false;
    }
}
