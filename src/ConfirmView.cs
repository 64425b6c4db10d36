using System;
using UnityEngine;

/// <summary>
/// Yes/no (or single OK) dialog opened through HUIManager.NormalConfirmation: the chosen callback
/// runs after the closing animation; the close button runs none. QuitGameView is the same dialog
/// but closes itself outside a race; this one waits for the jobs that open it (shop, packages, rally).
/// </summary>
public class ConfirmView : MonoBehaviour
{
    public void Init(string title, string content, Action okCallback)
    {
        throw new NotImplementedException();
    }

    public void Init(string title, string content, Action yesCallback, Action noCallback)
    {
        throw new NotImplementedException();
    }

    public void Init(string title, string content, string yesBtnText, string noBtnText, Action yesCallback, Action noCallback)
    {
        throw new NotImplementedException();
    }
}
