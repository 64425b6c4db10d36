using UnityEngine;

/// <summary>
/// Helper class to handle gettings components through their Singleton property.
/// </summary>
/// <typeparam name="T">Your component class</typeparam>
/// <remarks>
/// Convenient for solving script dependencies in scripts that live outside the root
/// layer but are never instantiated by the user manually.
/// /result
/// It is your responsibility to make sure you have only one instance of the component
/// class!
/// </remarks>
/// <example>
/// public UIDictionaryDatabase Dictionary
/// {
///     get
///     {
///         return ComponentFactory<UIDictionaryDatabase>.Instance;
///     }
/// }
/// </example>
/// 
public class ComponentFactory<T>
    where T : MonoBehaviour
{
    /// <summary>
    /// Returns any existing instance in the scene first. A new one is created only if p_create is
    /// true, and then it is named after the type.
    /// </summary>
    public static T Get(Transform p_parent, bool p_create)
    {
        T instance = (T)GameObject.FindObjectOfType(typeof(T));
        if (instance != null || !p_create)
            return instance;
        var gameObject = new GameObject(typeof(T).Name);
        instance = gameObject.AddComponent<T>();
        if (p_parent != null)
            gameObject.transform.parent = p_parent;
        return instance;
    }

    public static T Get(Transform p_parent)
    {
        return Get(p_parent, true);
    }
}
