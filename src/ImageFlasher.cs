/*
 * Fades the first Image found under this object from opaque to transparent over FlashDuration,
 * then destroys the whole object.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageFlasher : MonoBehaviour
{
    public float FlashDuration = 0.5f;

    private Image m_image;
    private float m_timer;

    private void Awake()
    {
        m_image = gameObject.GetComponentInChildren<Image>();
        m_timer = 0.0f;
    }

    private void Update()
    {
        m_timer += TimeManager.deltaTime;
        Color imageColor = m_image.color;
        // E.g. with FlashDuration 0.5, alpha is 0.5 after 0.25 seconds. On the last frame alpha
        // can drop below zero just before the object is destroyed.
        imageColor.a = 1.0f - (m_timer / FlashDuration);
        m_image.color = imageColor;
        if (m_timer >= FlashDuration)
        {
            Destroy(gameObject);
        }
    }
}
