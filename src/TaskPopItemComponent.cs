/*
 * Fills a small task popup row with the task name and up to two award icons and counts, found by
 * child lookups inside each award transform.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TaskPopItemComponent : MonoBehaviour {

    public Text m_taskName;
    public Transform m_award1;
    public Transform m_award2;
    private Vector2 m_IconSize = new Vector2(70,70);

	void Start () {
	
	}
	
	public void Init(string taskName, List<AwardInfo> awards) {
        m_taskName.text = taskName;
        if(m_award1 != null)
        {
            // awards[0] is read without a count check, so the list needs at least one entry
            // whenever m_award1 is assigned.
            SetAward(m_award1, awards[0]);
        }

        if(m_award2 != null)
        {
            if(awards.Count >= 2)
            {
                m_award2.gameObject.SetActive(true);
                SetAward(m_award2, awards[1]);
            }
            else
            {
                m_award2.gameObject.SetActive(false);
            }
        }
	}


    void SetAward(Transform tfAward,AwardInfo info)
    {
        // Each award transform needs a child named icon with an Image; the first Text found
        // beneath it shows the count.
        Image icon = tfAward.Find("icon").GetComponent<Image>();
        SpriteHelper.SetImageRawRate(m_IconSize, icon, info.Icon);

        Text num = tfAward.GetComponentInChildren<Text>();
        num.text = info.Num.ToString();
    }
}
