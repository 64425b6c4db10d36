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

    public void Init()
    {
        throw new NotImplementedException();
    }

    public void ResetPosition()
    {
        throw new NotImplementedException();
    }

    public void RePosition()
    {
        throw new NotImplementedException();
    }
}
