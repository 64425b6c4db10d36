/*
 * Switches between the on and off icon objects and plays ClipName on the sibling
 * UIAnimationComponent. It plays backward when turning on and forward when turning off.
 */
using UnityEngine;

public class ToggleHighlightHelper : MonoBehaviour
{
    public string ClipName = "slider_toggle_1";
    public GameObject IconOnGO;
    public GameObject IconOffGO;

    private UIAnimationComponent m_animComponent;

    private UIAnimationComponent AnimComponent
    {
        get
        {
            // Looked up lazily and cached on first use. If no component is found, the lookup is
            // repeated on each access.
            if (m_animComponent == null)
            {
                m_animComponent = GetComponent<UIAnimationComponent>();
            }

            return m_animComponent;
        }
    }

    public void SetState(bool p_isOn)
    {
        IconOnGO.SetActive(p_isOn);
        IconOffGO.SetActive(!p_isOn);

        if (p_isOn)
        {
            AnimComponent.PlayBackward1x(ClipName);
        }
        else
        {
            AnimComponent.PlayForward1x(ClipName);
        }
    }
}
