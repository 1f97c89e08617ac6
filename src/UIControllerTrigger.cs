/*
 * Forwards trigger and bool parameter changes to the Animator on the object tagged "UIRoot", which
 * Awake looks up once. When no such object or Animator exists, every call does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class UIControllerTrigger : MonoBehaviour
{
    public Animator UIFlowAnimator { get; set; }

	void Awake()
	{
		var uiRoot = GameObject.FindGameObjectWithTag("UIRoot");
		if(uiRoot != null)
        {
            UIFlowAnimator = uiRoot.GetComponent<Animator>();
        }
    }

    public void SetTrigger(string trigger)
    {
        if (UIFlowAnimator != null)
        {
            UIFlowAnimator.SetTrigger(trigger);
        }
    }

    public void SetBoolTrue(string name)
    {
        if (UIFlowAnimator != null)
        {
            UIFlowAnimator.SetBool(name, true);
        }
    }

    public void SetBoolFalse(string name)
    {
        if (UIFlowAnimator != null)
        {
            UIFlowAnimator.SetBool(name, false);
        }
    }
}
