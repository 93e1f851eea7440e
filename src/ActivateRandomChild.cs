/*
 * Shows exactly one child of this object and hides all the others when Init runs. The child is
 * picked at random or comes from a configured index.
 */
using UnityEngine;

public class ActivateRandomChild : GenerationObject {

    /// <summary>
    /// A value of -1 picks a random child. Any other value is clamped into the child range, so 5
    /// with three children shows the last child.
    /// </summary>
    public int m_ChildIndex = -1; 

	public override void Init()
	{
        var childCount = transform.childCount;
        int childIndex;
        if (m_ChildIndex == -1)
        {
            childIndex = Random.Range(0, childCount);
        }
        else
        {
            // With no children, childCount - 1 is -1 and the loop below does nothing.
            childIndex = Mathf.Clamp(m_ChildIndex, 0, childCount -1);
        }

        for (int i = 0; i < childCount; i++)
        {
            Transform child = transform.GetChild(i);

            if (childIndex == i)
            {
                if (!child.gameObject.activeSelf)
                {
                    child.gameObject.SetActive(true);
                }
            }
            else
            {
                if(child.gameObject.activeSelf)
                child.gameObject.SetActive(false);
            }
        }
    }
}
