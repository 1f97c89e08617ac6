using MelriLor.Core;
using UnityEngine;

/// <summary>
/// The hangar's camera views: the ship in the garage, or the leaderboard wall. The hangar's
/// animator (if any) is told the view.
/// </summary>
public class HangarController : Singleton<HangarController>
{
    public enum View
    {
        Hangar,
        Leaderboard
    }

    public View CurrentView { get; private set; }

    public void EnterHangar()
    {
        SetView(View.Hangar);
    }

    public void EnterLeaderboard()
    {
        SetView(View.Leaderboard);
    }

    private void SetView(View view)
    {
        CurrentView = view;
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(view.ToString());
        }
    }
}
