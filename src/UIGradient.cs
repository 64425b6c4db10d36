using UnityEngine;

/// <summary>
/// Vertical colour gradient of a UI graphic; callers set its top colour.
/// </summary>
public class UIGradient : MonoBehaviour
{
    public Color topColor = Color.white;
}
