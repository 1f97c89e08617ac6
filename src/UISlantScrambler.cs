using UnityEngine;

/// <summary>
/// The sideways lean of a UI element in the mask scramble effect: the slant is the x offset per unit
/// of height, measured from the element's bottom edge, or from its top edge when flipped.
/// </summary>
public class UISlantScrambler : MonoBehaviour
{
	public float Slant { get; private set; }
	public bool Flipped { get; private set; }

	public void SetSlant(float slant, bool flip = false)
	{
		Slant = slant;
		Flipped = flip;
	}
}
