using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset holding a group of endless props; its asset name is the group name.
/// </summary>
public class EndlessPropGroup : ScriptableObject
{
    public List<EndlessPropData> props;
}
