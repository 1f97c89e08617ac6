using UnityEngine;

/// <summary>
/// Debug review of a recorded ghost: when on, the level is rebuilt from the replay's seed and the
/// pursuer is left as it is while loading.
/// </summary>
public class GhostManager : MonoBehaviour
{
	[SerializeField]
	private bool m_debugGhostReviewMode;
	[SerializeField]
	private int m_debugGhostReviewReplaySeed;

	public bool DebugGhostReviewMode { get { return m_debugGhostReviewMode; } }
	public int DebugGhostReviewReplaySeed { get { return m_debugGhostReviewReplaySeed; } }
}
