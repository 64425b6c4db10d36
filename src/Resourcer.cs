using System;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Loads the game's config tables, prefabs and media from Resources.
/// </summary>
public static class Resourcer
{
    /// <summary>Copied from the IsUseLocalConfig component of the first scene.</summary>
    public static bool IsUseLocalConfig;

    /// <summary>
    /// A config table: the TextAsset at p_path holds a JSON array of T. Returns null when the
    /// table does not exist.
    /// </summary>
    public static T[] LoadConfig<T>(string p_path)
    {
        string text = LoadText(p_path);
        return text == null ? null : JsonReader.Deserialize<T[]>(text);
    }

    /// <summary>
    /// A single config object: the TextAsset at p_path holds one JSON object. Returns the default
    /// of T when it does not exist.
    /// </summary>
    public static T LoadObjectConfig<T>(string p_path)
    {
        string text = LoadText(p_path);
        return text == null ? default(T) : JsonReader.Deserialize<T>(text);
    }

    private static string LoadText(string p_path)
    {
        TextAsset asset = Resources.Load<TextAsset>(p_path);
        if (asset == null)
        {
            HDebug.LogWarning("[Resourcer] Config not found: " + p_path);
            return null;
        }
        return asset.text;
    }

    /// <summary>A new instance of the prefab at p_path, or null when there is no such prefab.</summary>
    public static GameObject LoadGameObject(string p_path)
    {
        GameObject prefab = Resources.Load<GameObject>(p_path);
        if (prefab == null)
        {
            HDebug.LogError("[Resourcer] Prefab not found: " + p_path);
            return null;
        }
        return UnityEngine.Object.Instantiate(prefab);
    }

    /// <summary>Like LoadGameObject, with the instance placed under p_parent.</summary>
    public static GameObject LoadGameObject(string p_path, Transform p_parent)
    {
        GameObject prefab = Resources.Load<GameObject>(p_path);
        if (prefab == null)
        {
            HDebug.LogError("[Resourcer] Prefab not found: " + p_path);
            return null;
        }
        return UnityEngine.Object.Instantiate(prefab, p_parent);
    }

    public static Texture LoadTexture(string p_path)
    {
        return Resources.Load<Texture>(p_path);
    }

    public static AudioClip LoadAudioClip(string p_path)
    {
        return Resources.Load<AudioClip>(p_path);
    }

    public static Shader LoadShader(string p_path)
    {
        return Resources.Load<Shader>(p_path);
    }

    /// <summary>Every sprite under the Resources folder p_path.</summary>
    public static Sprite[] LoadSprites(string p_path)
    {
        return Resources.LoadAll<Sprite>(p_path);
    }
}
