/*
 * Once, at Start, resizes this RectTransform so its width matches the reference's sizeDelta width
 * and its height-to-width ratio stays the same.
 */
using UnityEngine;

public class CroppedStretchHelper : MonoBehaviour
{
    public RectTransform ReferenceTransform;

    private RectTransform m_rectTransform;

    private void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();
        UpdateStretch();
    }

    private void UpdateStretch()
    {
        if (ReferenceTransform == null)
        {
            return;
        }

        Vector2 t_newDelta = m_rectTransform.sizeDelta;

        // For example, 200x100 matched to width 400 gives 400x200.
        float oldAspectRatio = t_newDelta.y / t_newDelta.x;
        
        t_newDelta.x = ReferenceTransform.sizeDelta.x;

        t_newDelta.y = t_newDelta.x * oldAspectRatio;

        m_rectTransform.sizeDelta = t_newDelta;
    }
}
