/*
 * Shows a localized speech bubble for another speaker on the left or right and keeps it over that
 * speaker on screen for a set time. DisplayOtherMessage picks the side and starts the ShowMessage
 * coroutine. The coroutine pops the bubble in and moves it every frame by projecting the speaker
 * through the player car's camera into the UI camera, then pops it out. IsShowingMessage stays
 * true from the call until one second after the bubble starts closing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
public class OtherSpeechView : BaseView
{

    [SerializeField]
    private UIAnimationComponent m_leftSpeech;
    [SerializeField]
    private UIAnimationComponent m_rightSpeech;

    [SerializeField]
    private Text m_txtLeft;
    [SerializeField]
    private Text m_txtRight;
    [SerializeField]
    private Camera m_uiCamera;

    /// <summary>
    /// Player car camera, looked up on the first projection and cached.
    /// </summary>
    private Camera m_camera;
    private Transform m_speaker;
    private float m_speechTime;

    public bool IsShowingMessage
    {
        get;
        private set;
    }

    // Use this for initialization
    void Start()
    {

    }

    public void DisplayOtherMessage(string p_key, Transform p_speaker, float speechTime)
    {
        m_speaker = p_speaker;
        string strWord = TextLocalization.Localize(p_key);
        m_speechTime = speechTime;
        // A speaker with a world x above 0 gets the right bubble, and 0 or less gets the left.
        if (p_speaker.transform.position.x > 0)
        {
            StartCoroutine(ShowMessage(strWord, SpeechController.SpeechSide.Right));
        }
        else
        {
            StartCoroutine(ShowMessage(strWord, SpeechController.SpeechSide.Left));
        }
        IsShowingMessage = true;
    }

    IEnumerator ShowMessage(string word, SpeechController.SpeechSide p_speechSide)
    {
        // Defaults to the left bubble; only the right case replaces it.
        Transform speechTf = m_leftSpeech.transform;
        switch (p_speechSide)
        {
            case SpeechController.SpeechSide.Left:
                m_txtLeft.text = word;
                m_leftSpeech.gameObject.SetActive(true);
                m_leftSpeech.PlayForward1x("pop_up_in");
                break;
            case SpeechController.SpeechSide.Right:
                m_txtRight.text = word;
                m_rightSpeech.gameObject.SetActive(true);
                m_rightSpeech.PlayForward1x("pop_up_in");
                speechTf = m_rightSpeech.transform;
                break;
            default:
                break;
        }

        speechTf.position = MainCameraToUICameraPosition(m_speaker);
        float time = m_speechTime;
        // Counts speechTime down by frame time and repositions the bubble every frame, so it
        // follows a moving speaker; a zero or negative time skips the loop.
        while (time > 0)
        {
            time -= Time.deltaTime;
            speechTf.position = MainCameraToUICameraPosition(m_speaker);
            yield return null;
        }
        switch (p_speechSide)
        {
            case SpeechController.SpeechSide.Left:
                m_leftSpeech.PlayBackward1xAndDeactivate("pop_up_in");
                break;
            case SpeechController.SpeechSide.Right:
                m_rightSpeech.PlayBackward1xAndDeactivate("pop_up_in");
                break;
            default:
                break;
        }
        // Waits one second after the close animation starts before clearing the flag.
        yield return new WaitForSeconds(1.0f);
        IsShowingMessage = false;
    }

    private Vector3 MainCameraToUICameraPosition(Transform car)
    {
        if (m_camera == null)
        {
            m_camera = RRApplication.Instance.Game.PlayerCar.PlayerView.GetComponentInChildren<Camera>();
        }

        Vector3 pos = m_camera.WorldToScreenPoint(car.position);
        // Depth is set to zero before the screen point is converted back through the UI camera.
        pos = new Vector3(pos.x, pos.y, 0);
        pos = m_uiCamera.ScreenToWorldPoint(pos);
        return pos;
    }

}
