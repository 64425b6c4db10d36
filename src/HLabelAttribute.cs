using System;
using UnityEngine;

/// <summary>   A label attribute. </summary>
[AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
public class HLabelAttribute : PropertyAttribute
{
    public readonly string text;
    /// <summary>
    /// Stays null when the one-argument constructor is used.
    /// </summary>
    public readonly string tooltip;

    /// <summary>   Initializes a new instance of the HLabelAttribute class. </summary>
    ///
    /// <param name="text"> The text. </param>
    public HLabelAttribute(string text)
    {
        this.text = text;
    }

    public HLabelAttribute(string text, string tooltip)
    {
        this.text = text;
        this.tooltip = tooltip;
    }
}
