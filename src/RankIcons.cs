using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The prize tier icons, top tier first; kept on a prefab that UIRankIcon reads.
/// </summary>
public class RankIcons : MonoBehaviour
{
	public List<Sprite> Sprites = new List<Sprite>();
}
