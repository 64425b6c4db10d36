/*
 * Makes snow particles drift with horizontal scrolling of the ScrollRect on the same object, and
 * hides them while the garage is shown. Awake adds the scroll listener and the garage
 * subscription; OnDestroy removes the subscription.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapSnowComponent : MonoBehaviour
{
    ScrollRect m_scrollRect;
    RectTransform m_contentTransform;
    Vector3 m_lastContentPos;
    [SerializeField] Transform m_snowEffect;
    ParticleFlow[] m_snowFlows;

    void Awake()
    {
        m_scrollRect = GetComponent<ScrollRect>();
        m_scrollRect.onValueChanged.AddListener(ScrollHandler);
        m_contentTransform = m_scrollRect.content.GetComponent<RectTransform>();
        m_lastContentPos = m_contentTransform.localPosition;
        m_snowFlows = m_snowEffect.GetComponentsInChildren<ParticleFlow>();
        HUIManager.Instance.OnGarageShow += GarageShowHandler;
    }

    void OnDestroy()
    {
        HUIManager.Instance.OnGarageShow -= GarageShowHandler;
    }

    void ScrollHandler(Vector2 value)
    {
        // The delta since the previous scroll event is scaled by 0.03 and clamped to ±0.2: a
        // 4-unit move gives 0.12, and a 10-unit move caps at 0.2.
        float deltaX = m_contentTransform.localPosition.x - m_lastContentPos.x;
        for (int i = 0; i < m_snowFlows.Length; i++)
        {
            m_snowFlows[i].StartFlow(Mathf.Clamp(deltaX * 0.03f, -0.2f, 0.2f));
        }
        m_lastContentPos = m_contentTransform.localPosition;
    }

    void GarageShowHandler(bool isShow)
    {
        if(m_snowEffect != null)
        {
            m_snowEffect.gameObject.SetActive(!isShow);
        }
    }
}
