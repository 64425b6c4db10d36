/*
 * At Start, reparents this transform under Parent; null detaches it.
 */
using UnityEngine;

public class ParentOnStart : MonoBehaviour
{
    public Transform Parent;

    void Start()
    {
        this.transform.parent = this.Parent;
    }
}
