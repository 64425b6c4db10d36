// Part of the Unity engine stand-in: the base of data assets loaded from Resources "<path>.asset" files.
namespace UnityEngine
{
    public class ScriptableObject : Object
    {
    }
}
