/*
 * Keeps a single instance holding the main canvas reference: the first to wake wins, and later
 * duplicates destroy only their own component.
 */
using UnityEngine;

public class RRUIManager : MonoBehaviour
{
    public GameObject mainCanvas;

    private static RRUIManager m_instance = null;
    public static RRUIManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    #region Lifetime events.
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(this);
            return;
        }

        m_instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            m_instance = null;
        }
    }
    #endregion
}
