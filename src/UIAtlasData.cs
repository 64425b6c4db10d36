/*
 * Holds a serialized sprite list and finds a sprite by exact name with a linear scan, returning
 * the first match or null. A null list is replaced by an empty one first.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIAtlasData : MonoBehaviour
{
    public List<Sprite> LstSprites;

    public Sprite GetSpirte(string name)
    {
        if (LstSprites == null)
        {
            LstSprites = new List<Sprite>();
        }
        for (int i = 0; i < LstSprites.Count; i++)
        {
            if (LstSprites[i].name == name)
            {
                return LstSprites[i];
            }
        }
        return null;
    }
}
