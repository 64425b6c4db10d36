// Part of the Unity engine stand-in: Resources.Load from EngineHost.ResourcesRoot (see EngineHost.Resources.cs).
using System;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadResource(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return EngineHost.LoadResource(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance) { return EngineHost.LoadResource(path, systemTypeInstance); }

        // Every resource of that type in the folder (not below it): one for each file there, none for a missing folder.
        public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(EngineHost.LoadAllResources(path, typeof(T)), o => (T)o); }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindAllObjects(type); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])EngineHost.FindAllObjects(typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
