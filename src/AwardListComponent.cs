/*
 * Fills a container with reward cells. Child 0 serves as the template that extra cells are cloned
 * from, and existing children are reused before any new ones are made.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AwardListComponent : MonoBehaviour
{
    public Vector2 m_iconSize = new Vector2(60, 60);
    void Start()
    {
    }

    public void Init(int awardId)
    {
        List<AwardInfo> awardList = CommonAwardManager.Instance.GetAwardInfos(awardId);
        Init(awardList);
    }

    /// <summary>
    /// For example, 3 awards and 2 children reuse children 0 and 1 and clone one more; 1 award and
    /// 3 children leave children 1 and 2 hidden. A null or empty list hides every child, the
    /// template included.
    /// </summary>
    public void Init(List<AwardInfo> list)
    {
       
        GameObject awardPrefab = transform.GetChild(0).gameObject;
        if (null == list || list.Count == 0)
        {
            awardPrefab.SetActive(false);
            for (int i = 1; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            return;
        }
        for (int i = 0; i < list.Count; i++)
        {
            GameObject awardGo;
            if (i < transform.childCount)
            {
                awardGo = transform.GetChild(i).gameObject; 
            }
            else
            {
                // Clones are parented under this transform, so they also count toward childCount
                // for later calls.
                awardGo = GameObject.Instantiate(awardPrefab,transform) as GameObject;
            }
            SetAwardItem(awardGo,list[i]);
        }

        for (int i = list.Count; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        
    }

    void SetAwardItem(GameObject awardGo,AwardInfo award)
    {
        if (!awardGo.activeSelf)
        {
            awardGo.SetActive(true);
        }
        // Each cell must contain a child named "Text" and an image at "imageParent/Image".
        Text amountText = awardGo.transform.Find("Text").GetComponent<Text>();
        amountText.text = award.Num.ToString();
       
        Image icon = awardGo.transform.Find("imageParent/Image").GetComponent<Image>();
        // Icons are fitted into m_iconSize, 60x60 by default.
        SpriteHelper.SetImageRawRate(m_iconSize, icon, award.Icon);

    }
}
