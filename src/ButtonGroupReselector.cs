/*
 * Restores UI focus within a group of buttons after the group's children change.
 * SetLastSelectedChild records an entry's position among the parent's active children.
 * ReselectNextMessage later waits for the end of the frame, rebuilds that active list and selects
 * the first Button under the child at the stored position. If the entry was deactivated in
 * between, the same position lands on the child that followed it. The stored position goes back to
 * -1 after each reselection attempt, and -1 means there is nothing to reselect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonGroupReselector : MonoBehaviour
{
    public List<Button> Buttons;
    public Transform ButtonGroupParent;
    public bool IncrementDown = true;
    /// <summary>
    /// Index into the active children of ButtonGroupParent, or -1 for none; ValidChild is true for
    /// any value of 0 or more.
    /// </summary>
    protected int m_lastSelectedChild = -1;

    public bool ValidChild
    {
        get
        {
            return (m_lastSelectedChild > -1);
        }
    }

    public void ResetSelected()
    {
        m_lastSelectedChild = -1;
    }

    public virtual void ReselectNextMessage()
    {
        StartCoroutine(SelectNextButtonAtEndOfFrame());
    }

    protected virtual IEnumerator SelectNextButtonAtEndOfFrame()
    {
        // The selection is deferred until after this frame's updates, so it is made against the
        // group as it stands then.
        yield return new WaitForEndOfFrame();
        SelectNextButton();
    }
    protected virtual void SelectNextButton()
    {
        if (m_lastSelectedChild != -1)
        {
            Transform buttonGroup = ButtonGroupParent;
            int childCount = buttonGroup.childCount; //root

            List<Transform> childTransforms = new List<Transform>();
            for (int i = 0; i < childCount; i++)
            {
                Transform t = buttonGroup.GetChild(i);
                if (t.gameObject.activeSelf && childTransforms.Contains(t) == false)
                {
                    childTransforms.Add(t);
                }
            }

            childCount = childTransforms.Count;

            //if the lastSelect is greater then the count, something's not right, set it to legit value
            if (m_lastSelectedChild >= childCount)
            {
                // With 3 stored and 3 active children left, the index becomes 2, the last child;
                // with no active children it becomes -1 and nothing is selected.
                m_lastSelectedChild = childCount - 1;
            }

            if (m_lastSelectedChild >= 0 && m_lastSelectedChild < childCount)
            {
                Transform childToSelect = childTransforms[m_lastSelectedChild];
                if (childToSelect != null)
                {
                    EventSystem eventSystem = EventSystem.current;
                    if (eventSystem != null)
                    {
                        // Inactive buttons are included, and the first one found under the child
                        // is the one selected.
                        Button[] buttons = childToSelect.GetComponentsInChildren<Button>(true);
                        if (buttons != null && buttons.Length > 0)
                        {
                            // Clearing first makes the next call a real change, because the
                            // EventSystem ignores a request to select the object that is already
                            // selected.
                            eventSystem.SetSelectedGameObject(null);
                            eventSystem.SetSelectedGameObject(buttons[0].gameObject);
                        }
                    }
                }
            }

            //clear the last selected
            m_lastSelectedChild = -1;
        }
    }

    public void SetLastSelectedChild(Transform entry)
    {
        Transform buttonGroup = ButtonGroupParent;
        int childCount = buttonGroup.childCount; //root
        List<Transform> childTransforms = new List<Transform>();
        for (int i = 0; i < childCount; i++)
        {
            Transform t = buttonGroup.GetChild(i);
            if (t.gameObject.activeSelf && childTransforms.Contains(t) == false)
            {
                childTransforms.Add(t);
            }
        }

        childCount = childTransforms.Count;

        //if only 1 child left then loop back
        if (childCount == 1)
        {
            m_lastSelectedChild = -1;
            return;
        }

        for (int i = 0; i < childCount; i++)
        {
            if (childTransforms[i] == entry)
            {
                if (IncrementDown)
                {
                    m_lastSelectedChild = i;
                }
                else
                {
                    // Selecting upward targets the previous child: an entry at 2 stores 1, while
                    // an entry at 0 stores -1 and nothing is reselected.
                    m_lastSelectedChild = i - 1;
                }
                break;
            }
        }
    }
}
