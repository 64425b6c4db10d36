/*
 * Every frame, in edit mode too, makes the sibling Graphic run UpdateGeometry through Invoke
 * whenever the RectTransform position differs from the one recorded in Awake.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class GeometryForceUpdater : MonoBehaviour
{
    Graphic m_sprite;

    RectTransform m_rectTransform;
    Vector3 m_lastPosition;

    void Awake()
    {
        m_sprite = GetComponent<Graphic>();
        m_rectTransform = GetComponent<RectTransform>();
        m_lastPosition = m_rectTransform.position;
    }

    void Update()
    {
        if (!m_lastPosition.Equals(m_rectTransform.position))
        {
            m_sprite.Invoke("UpdateGeometry", 0.0f);
        }
    }
}
