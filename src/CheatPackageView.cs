using System;
using UnityEngine;

/// <summary>
/// Cheat package popup, built like ThirdPayPackageView: the first entry of the CheatPackage
/// activity, bought at that entry's price. ThirdPayPackageView fixes its activity and image, so
/// this waits for the packages job.
/// </summary>
public class CheatPackageView : MonoBehaviour
{
    public void Open(Action closeCallback)
    {
        throw new NotImplementedException();
    }
}
