using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One page of the news panel.
/// </summary>
public class NewsSlotComponent : MonoBehaviour
{
    public void SetData(GetNews_Down news, UIMoveHelper moveHelper)
    {
        throw new NotImplementedException();
    }

    public void SetIndex(int index)
    {
        throw new NotImplementedException();
    }

    /// <summary>   Sets up the panel's shared detail button and text for this page.   **/
    public void OnSlotShow(GameObject detailButton, Text detailText)
    {
        throw new NotImplementedException();
    }
}
