/*
 * Holds the inspector-set settings for a beaten-other-player display: a renderer, an animation
 * name, a show time, a screen offset and a scale factor.
 */
using UnityEngine;


public class OtherPlayerBeaten : MonoBehaviour 
{
    private const string m_animationName = "friend_distance_beaten_anim";

    public MeshRenderer Renderer;
    public float ShowDuration = 2.0f;

    [Tooltip("Relative to screen width and height")]
    public Vector2 RelativeScreenOffset = new Vector2(0.0f, 0.0f);
    public float ScaleFactor = 1.1f;

    private bool m_isAnimating;
    private Vector3 m_scale;
}
