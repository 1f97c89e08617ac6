/*
 * Holds the follow target, ion cannon and sky object. Reset returns this transform to the world
 * origin and restores the sky's default local offset.
 */
using UnityEngine;



public class RelativeOrigin : MonoBehaviour
{
    [SerializeField]
    private FollowTarget m_follow = null;

    [SerializeField]
    private IonCannon m_cannon = null;

    [SerializeField]
    private GameObject m_sky = null;


    public FollowTarget FollowTarget
    {
        get { return m_follow; }
        set { m_follow = value; }
    }

    public IonCannon IonCannon
    {
        get { return m_cannon; }
    }

    public GameObject Sky
    {
        get { return m_sky; }
    }


    public void Reset()
    {
        transform.position = Vector3.zero;
        SetDefaultSkyOffset();
    }

    public void SetDefaultSkyOffset()
    {
        m_sky.transform.localPosition = new Vector3(0.0f, -30.0f, 0.0f);
        m_sky.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
    }

    public void SetDeathSkyOffset(Quaternion rotation)
    {
        m_sky.transform.localPosition = new Vector3(0.0f, -30.0f, 0.0f);

        // Keeps only the yaw of the given rotation: Euler (10, 90, 5) gives a sky rotation of (0,
        // 90, 0), so the sky turns but does not tilt.
        Vector3 skyRotation = rotation.eulerAngles;
        skyRotation.x = 0.0f;
        skyRotation.z = 0.0f;

        m_sky.transform.localRotation = Quaternion.Euler(skyRotation);
    }
}
