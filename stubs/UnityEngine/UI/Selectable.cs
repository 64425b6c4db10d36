// Part of the Unity engine stand-in: the base of UI controls the player can use.
namespace UnityEngine.UI
{
    public class Selectable : EventSystems.UIBehaviour
    {
    }
}
