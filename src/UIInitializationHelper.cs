/*
 * Counts initializers that are still pending. When the reports bring the count back to zero, it
 * fires OnActivationComplete and clears it, so each assigned callback runs only once.
 */
using System;
using UnityEngine;

public class UIInitializationHelper : MonoBehaviour
{
    public Action OnActivationComplete;

    private int m_initializerCount = 0;

    public void IncrementInitializerCount()
    {
        m_initializerCount++;
    }

    public void ReportInitializerDone()
    {
        m_initializerCount--;

        if (m_initializerCount == 0)
        {
            OnActivationComplete.SafeCall();
            OnActivationComplete = null;
        }
    }
}
