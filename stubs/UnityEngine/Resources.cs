// Part of the Unity engine stand-in: Resources.Load from EngineHost.ResourcesRoot (see EngineHost.Resources.cs).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadResource(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return EngineHost.LoadResource(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance) { return EngineHost.LoadResource(path, systemTypeInstance); }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindAllObjects(type); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])EngineHost.FindAllObjects(typeof(T)); }

        // Every resource of type T under the folder path (art that has no file has none to list).
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(EngineHost.ResourcesRoot, path);
            if (!Directory.Exists(dir)) return new T[0];
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                .Select(f => Load<T>(Path.ChangeExtension(Path.GetRelativePath(EngineHost.ResourcesRoot, f), null)))
                .Where(o => o != null).Distinct().ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
