// Part of the Unity engine stand-in: Resources.Load from EngineHost.ResourcesRoot (see EngineHost.Resources.cs).
using System;

namespace UnityEngine
{
    public sealed class Resources
    {
        public static Object Load(string path) { return EngineHost.LoadResource(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return EngineHost.LoadResource(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance) { return EngineHost.LoadResource(path, systemTypeInstance); }

        // Every resource file under the folder (and its subfolders) that loads as T; art without files is not listed.
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = System.IO.Path.Combine(EngineHost.ResourcesRoot, path);
            if (!System.IO.Directory.Exists(dir)) return new T[0];
            var found = new System.Collections.Generic.List<T>();
            foreach (string file in System.IO.Directory.GetFiles(dir, "*", System.IO.SearchOption.AllDirectories))
            {
                string relative = System.IO.Path.GetRelativePath(EngineHost.ResourcesRoot, file).Replace('\\', '/');
                if (Load<T>(relative.Substring(0, relative.Length - System.IO.Path.GetExtension(relative).Length)) is T item) found.Add(item);
            }
            return found.ToArray();
        }

        public static Object[] FindObjectsOfTypeAll(Type type) { return EngineHost.FindAllObjects(type); }

        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return (T[])EngineHost.FindAllObjects(typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
    }
}
