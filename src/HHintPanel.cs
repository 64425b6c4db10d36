using UnityEngine;
using UnityEngine.UI;

/// <summary>   A hint panel. </summary>
public class HHintPanel : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup _panel;

    [SerializeField]
    private Text _content;

    private float _time;
    /// <summary>
    /// Default lifetime in seconds; Show overwrites it.
    /// </summary>
    private float _showTime = 3f;

    /// <summary>   Updates this object. </summary>
    private void Update()
    {
        _time += Time.deltaTime;

        if (_time > _showTime)
        {
            Destroy(gameObject);
        }
        else
        {
            // The panel moves up one unit per frame, so its rise speed depends on the frame rate.
            transform.localPosition += Vector3.up;

            if (_panel != null)
            {
                // It fades over the last two seconds: with 3 seconds, alpha stays 1 until 1s and
                // is 0.5 at 2s. A lifetime under 2 starts partly faded.
                if (_time >= _showTime - 2)
                {
                    _panel.alpha = Mathf.Max((_showTime - _time) / 2, 0);
                }
                else
                {
                    _panel.alpha = 1;
                }
            }
        }
    }

    /// <summary>   Shows. </summary>
    ///
    /// <param name="content">  The content. </param>
    /// <param name="showTime">	(Optional) time of the show. </param>
    public static void Show(string content, float showTime = 3f)
    {
        var go = Resourcer.LoadGameObject("UI/UI_HintPanel", HUIManager.Instance.FindUICanvas().transform);
        var panel = go.GetComponent<HHintPanel>();

        if (panel != null)
        {
            panel._content.text = content;
            panel._showTime = showTime;
        }
    }
}
