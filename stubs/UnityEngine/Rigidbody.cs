// Part of the Unity engine stand-in: a rigidbody without physics; a kinematic move places the object at once.
namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public void MovePosition(Vector3 position) => transform.position = position;
    }
}
