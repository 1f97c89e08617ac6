/*
 * Shows a reward tier's rank. It takes the sprite from the RankIcons prefab by the tier's position
 * and writes that position into every child Text.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor;
using MelriLor.Core;

[RequireComponent( typeof( UnityEngine.UI.Image ) )]
public class UIRankIcon : MonoBehaviour
{
	public GameObject RankIconsPrefab;
	
	public void UpdateIcon(RewardTier rewardTier)
	{
		if (rewardTier == null)
		{
			return;
		}
		
		if ( RankIconsPrefab == null )
		{
			Log.Error( "Forgot to assign RankIconsPrefab! please add to UIRankIcon object" );
			return;
		}
		RankIcons rankIcons = RankIconsPrefab.GetComponent<RankIcons>();
		Image icon = GetComponent<Image>();		
		
		// Positions start at 1, so position 1 uses index 0. Positions at or above the sprite count
		// use the last sprite: with 5 sprites, position 7 gives index 4.
		int iconIndex = rewardTier.Position >= rankIcons.Sprites.Count ? rankIcons.Sprites.Count - 1 : rewardTier.Position - 1;
		
		icon.sprite = rankIcons.Sprites[iconIndex];

		// Passing true also finds inactive Text children, and each one is switched on before its
		// text is set.
		Text [] numbers = transform.GetComponentsInChildren<Text>(true);
		foreach( Text txt in numbers )
		{
			SetActive( txt, true );
			SetText( txt, rewardTier.Position.ToString() );
		}
	}

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
	
	public void SetActive( Text textObj, bool active )
	{
		if ( textObj != null )
			textObj.gameObject.SetActive( active );
	}
	
	public void SetText( Text textObj, string text )
	{
		if ( textObj != null )
			textObj.text = text;
	}
}
