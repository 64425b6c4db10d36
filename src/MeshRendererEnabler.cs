/*
 * Turns on or off every MeshRenderer whose sibling MeshRendererEnablerListener has an Index equal
 * to m_index, following this component's own enabled state, in edit mode as well as play mode. The
 * list is rebuilt by a scene search on each enable and disable, so listeners added later are still
 * picked up.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class MeshRendererEnabler : MonoBehaviour
{
    [SerializeField]
    private int m_index;
    private List<MeshRenderer> m_list;
    private bool m_started;

    private void GetList()
    {
        if (m_list == null) {
            m_list = new List<MeshRenderer>();
        } else {
            m_list.Clear();
        }
        // FindObjectsOfType skips inactive objects, so listeners on inactive GameObjects are not
        // toggled.
        MeshRendererEnablerListener[] t_listeners = FindObjectsOfType<MeshRendererEnablerListener>();
        if (t_listeners == null || t_listeners.Length <= 0) {
            return;
        }
        for (int i = 0; i < t_listeners.Length; i++) {
            if (!t_listeners[i].Index.Equals(m_index)) {
                continue;
            }
            MeshRenderer t_meshRenderer = t_listeners[i].GetComponent<MeshRenderer>();
            if (t_meshRenderer == null) {
                continue;
            }
            m_list.Add(t_meshRenderer);
        }
    }

    private void Start()
    {
        // Unity calls OnEnable before Start; m_started stops Start from rebuilding again after
        // OnEnable already called it.
        if (m_started) {
            return;
        }
        GetList();
        m_started = true;
    }

    private void OnEnable()
    {
        if (!m_started) {
            Start();
        }
        GetList();
        SetValue(true);
    }

    private void OnDisable()
    {
        GetList();
        SetValue(false);
    }

    private void SetValue(bool p_value)
    {
        if (m_list == null || m_list.Count <= 0) {
            return;
        }
        for (int i = 0; i < m_list.Count; i++) {
            m_list[i].enabled = p_value;
        }
    }
}
