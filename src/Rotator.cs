/*
 * Spins its transform each physics step by m_rotationPerSecond degrees scaled by the step time, so
 * the rate stays per second.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    [SerializeField]
    private Vector3 m_rotationPerSecond;

    public Vector3 RotationPerSecond
    {
        get
        {
            return this.m_rotationPerSecond;
        }
        set
        {
            this.m_rotationPerSecond = value;
        }
    }

    private void FixedUpdate()
    {
        base.transform.Rotate(this.m_rotationPerSecond * Time.deltaTime);
    }
}
