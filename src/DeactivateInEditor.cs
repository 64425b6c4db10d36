/*
 * Switches its object off on Awake when running inside the Unity editor and leaves it active in
 * builds.
 */
using UnityEngine;

public class DeactivateInEditor : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(!Application.isEditor);
    }
}
