// Part of the Unity engine stand-in: the base of event data.
namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
    }
}
