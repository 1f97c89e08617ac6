/*
 * Switches the perspective-lines animator between normal speed and ten times faster.
 */
using UnityEngine;


public class NUFBoostAnimation : MonoBehaviour
{
    public Animator perspectiveLines;
	
	private void NormalSpeed()
    {
        perspectiveLines.speed = 1f;
    }

    private void BoostSpeed()
    {
        perspectiveLines.speed = 10f;
    }
	
}
