/*
 * Marks an object for the enabler whose index equals Index.
 */
using UnityEngine;

public class MeshRendererEnablerListener : MonoBehaviour
{
    public int Index;
}
