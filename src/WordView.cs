/*
 * Shows a text label that follows a world-space target on the UI canvas for a set time, then
 * destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class WordView : MonoBehaviour {
    [SerializeField]
    private GameObject m_WordParent;
    [SerializeField]
    private Text m_Word;

    private Transform m_target;
    private RectTransform m_parentRectTrans;
    private float m_duration = 3f;

    void Start() {
        m_parentRectTrans = m_WordParent.GetComponent<RectTransform>();
    }

    public void Init(string word, Transform target, float duration = 3f) {
        // A null word is shown as empty text.
        if (word == null) word = string.Empty;
        m_Word.text = word;
        m_target = target;
        m_duration = duration;
    }

    // Update is called once per frame
    void Update() {
        // The duration counts down every frame; with the default 3 s the label lasts about 180
        // frames at 60 fps.
        m_duration -= Time.deltaTime;
        if (m_duration < 0f) {
            Destroy(gameObject);
            return;
        }
        Vector3 targetfirstScreenPos = m_target.transform.position;
        Camera camera = TutorialManager.Instance.FindUICamera();
        Vector2 referLocation;
        // The target's world position is projected through the UI camera, converted to
        // canvas-local coordinates and offset by (160, 80). If the conversion fails, the label
        // keeps its last position.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(HUIManager.Instance.FindUICanvas().transform as RectTransform, camera.WorldToScreenPoint(targetfirstScreenPos), camera, out referLocation)) {
            m_parentRectTrans.anchoredPosition = referLocation + new Vector2(160, 80);
        }
    }
}
