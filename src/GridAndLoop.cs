using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Recycling grid of a scroll list (the mail list): a few child items are reused as the list
/// scrolls, and onInitializeItem fills an item for its data index (item, wrapped index, data
/// index).
/// </summary>
public class GridAndLoop : MonoBehaviour
{
    public int ConstraintCount;
    public int maxIndex;
    public Action<GameObject, int, int> onInitializeItem;

    private readonly List<RectTransform> m_items = new List<RectTransform>();
    // Data index of the first item shown.
    private int m_firstIndex;

    /// <summary>   The children are the reused items, in their order.   **/
    public void Init()
    {
        m_items.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            m_items.Add((RectTransform)transform.GetChild(i));
        }
    }

    /// <summary>   Back to the top of the list.   **/
    public void ResetPosition()
    {
        m_firstIndex = 0;
    }

    /// <summary>
    /// Lays the items out one under the other from the first shown data index; an item past the
    /// end of the data (maxIndex) is hidden, the others are filled through onInitializeItem. The
    /// grid's height holds ConstraintCount items.
    /// </summary>
    public void RePosition()
    {
        float height = m_items.Count > 0 ? m_items[0].sizeDelta.y : 0f;
        RectTransform rect = (RectTransform)transform;
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, height * ConstraintCount);
        for (int i = 0; i < m_items.Count; i++)
        {
            int realIndex = m_firstIndex + i;
            bool shown = realIndex < maxIndex;
            m_items[i].gameObject.SetActive(shown);
            m_items[i].anchoredPosition = new Vector2(0f, -realIndex * height);
            if (shown)
                onInitializeItem.SafeCall(m_items[i].gameObject, i, realIndex);
        }
    }
}
