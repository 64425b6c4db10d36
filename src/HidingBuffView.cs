/*
 * Shows a buff's remaining time as whole seconds and a progress bar. The view activates itself
 * while time remains and deactivates half a second after the time runs out.
 */
using UnityEngine;
using UnityEngine.UI;

public class HidingBuffView : BaseView
{
    [SerializeField]
    private Text m_timeRemaining;
    [SerializeField]
    private Slider m_progress;

    void Update()
    {
    }

    public void SetTimeRemaining(float p_timeRemaining, float p_totalTime)
    {
        // With 3.7 of 10 seconds left, the bar shows 0.37 and the label shows 3; negative times
        // show 0.
        float percentage = p_timeRemaining / p_totalTime;
        m_progress.value = Mathf.Clamp(percentage, 0.0f, 1.0f);

        int displayTimeRemaining = (int)p_timeRemaining;
        if (displayTimeRemaining <= 0)
        {
            displayTimeRemaining = 0;
        }
        m_timeRemaining.text = displayTimeRemaining.ToString();

        if (displayTimeRemaining > 0 && !gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        else if (displayTimeRemaining <= 0 && gameObject.activeSelf)
        {
            // Hiding is delayed by 0.5 seconds, so the 0 stays visible briefly.
            StartCoroutine(HideView());
        }
    }

    System.Collections.IEnumerator HideView()
    {
        yield return new WaitForSeconds(0.5f);
        gameObject.SetActive(false);
    }
}
