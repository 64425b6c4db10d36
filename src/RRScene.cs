/*
 * Holds the scene's UI navigation context manager, which is created through ComponentFactory under
 * this object. Each Awake takes over Instance, so the last one to wake is returned.
 */
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;

public class RRScene : MonoBehaviour
{
    public static RRScene Instance
    {
        get; private set;
    }

    public UINavContextManager UIContextManager
    {
        get;
        private set;
    }

    private void Awake()
    {
        Instance = this;

        Initialize();
    }

    private void OnDestroy()
    {
        // Only the current Instance clears the reference when it is destroyed.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void Initialize()
    {
        UIContextManager = ComponentFactory<UINavContextManager>.Get(transform);
    }
}
