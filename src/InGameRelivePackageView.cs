using System;
using UnityEngine;

/// <summary>
/// The revive package offered during a race when the fuel runs out.
/// </summary>
public class InGameRelivePackageView : MonoBehaviour
{
    public void Open(Action closeCallback)
    {
        throw new NotImplementedException();
    }
}
