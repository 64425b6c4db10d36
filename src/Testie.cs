/*
 * Start runs as a coroutine that yields once and then ends; Update does nothing.
 */
using System.Collections;
using UnityEngine;

public class Testie : MonoBehaviour
{

    IEnumerator Start()
    {
     yield return 0;
     }

    void Update()
    {
    }
}
