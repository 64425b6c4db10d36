using System;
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

    private int m_firstIndex;

    public void Init()
    {
        m_firstIndex = 0;
    }

    /// <summary>Scrolls back to the top of the list.</summary>
    public void ResetPosition()
    {
        m_firstIndex = 0;
    }

    /// <summary>
    /// Lays the child items over the data from the first shown index: an item whose data index is
    /// past maxIndex is hidden, the others are filled through onInitializeItem.
    /// </summary>
    public void RePosition()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject item = transform.GetChild(i).gameObject;
            int realIndex = m_firstIndex + i;
            item.SetActive(realIndex < maxIndex);
            if (realIndex < maxIndex && onInitializeItem != null)
            {
                onInitializeItem(item, i, realIndex);
            }
        }
    }
}
