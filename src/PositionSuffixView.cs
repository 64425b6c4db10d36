/*
 * Writes an ordinal position string into the Text on the same object, which FindTextReference must
 * cache first.
 */
using UnityEngine;
using UnityEngine.UI;
using Branevia;

public class PositionSuffixView : MonoBehaviour
{
    private Text m_text;
    
    public void FindTextReference()
    {
        m_text = gameObject.GetComponent<Text>();
    }
    
    public void UpdateText(int p_position)
    {
        // Formats the number through HudController.GetOrdinal; unlike the string overload, this
        // one does not check m_text first.
        m_text.text = HudController.GetOrdinal(p_position);
    }

    public void UpdateText(string p_ordinal)
    {
        if (m_text != null)
        {
            m_text.text = p_ordinal;
        }
        else
        {
            // When no Text was cached it logs the object's hierarchy names instead of writing.
            HDebug.Log("No text found on " + transform.GetHierarchyNames(3));
        }
    }
}
