/*
 * Fills a reward list for one finishing position, or for a total list, reusing the child objects
 * of this transform as a pool. The first award goes into the fixed title object. Award i (i ≥ 1)
 * goes into child i, and a copy of m_awardItem is created when there are too few children.
 * Children from the award count onward are deactivated. SetAwardItem fills each entry by looking
 * up its txtName and txtNum children and the Image under txtName.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//单个名次下的奖励
public class RallyAwardDetailPosAwardComponent : MonoBehaviour
{
    [SerializeField] private Text m_txtPos;      //名次
    [SerializeField] private GameObject m_awardTitle;  //第一个奖励显示为标题
    [SerializeField] private GameObject m_awardItem;  //其他奖励

    //名次奖励信息
    public void SetPosAwardInfo(int p_pos,int awardId)
    {
        if (m_txtPos != null)
        {
            // The position number is inserted as {0} into the localized format string.
            m_txtPos.text = string.Format(TextLocalization.Localize("rally_award_position_ward"), p_pos);
        }

        // Child index i is reused for award i, and Instantiate with a parent appends the copy as
        // the last child, which keeps the indices aligned. Example: 4 awards with 2 children reuse
        // child 1 and create children 2 and 3. 3 awards with 6 children hide children 3 to 5. An
        // empty list hides every child.
        List<AwardInfo> lstAwards = CommonAwardManager.Instance.GetAwardInfos(awardId);
        for (int i = 0; i < lstAwards.Count; i++)
        {
            if (i == 0)  //0s为标题
            {
                SetAwardItem(m_awardTitle, lstAwards[i]);
            }
            else //其他为奖励信息
            {
                GameObject awardGo;

                //在子物体中查找
                if (i < transform.childCount)
                {
                    awardGo = transform.GetChild(i).gameObject;
                }
                else//不够就创建新奖励
                {
                    awardGo = GameObject.Instantiate(m_awardItem, transform);
                }

                SetAwardItem(awardGo, lstAwards[i]);
            }
        }//end for

        //隐藏多余的
        for (int i = lstAwards.Count; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    //所有奖励信息
    public void SetTotalAwardInfo(List<AwardInfo> awards)
    {
        //所有奖励集合可能超出此池值，为了防止报错扩初池
        for (int i = 0; i < awards.Count; i++)
        {
            // Uses the same pooling as SetPosAwardInfo without the position text, so a total list
            // longer than the existing children simply grows the pool.
            if (i == 0)  //0s为标题
            {
                SetAwardItem(m_awardTitle, awards[i]);
            }
            else //其他为奖励信息
            {
                GameObject awardGo;

                //在子物体中查找
                if (i < transform.childCount)
                {
                    awardGo = transform.GetChild(i).gameObject;
                }
                else//不够就创建新奖励
                {
                    awardGo = GameObject.Instantiate(m_awardItem, transform);
                }

                SetAwardItem(awardGo, awards[i]);
            }
        }//end for

        //隐藏多余的
        for (int i = awards.Count; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    //具体奖励信息
    private void SetAwardItem(GameObject awardGo, AwardInfo award)
    {
        // Re-shows an entry hidden by an earlier fill. The entry needs children named txtName and
        // txtNum, and an Image on txtName's first child. The icon is sized with SetImageRawRate
        // against a fixed 60 by 65 reference.
        if (!awardGo.activeSelf)
        {
            awardGo.SetActive(true);
        }

        Text txt_awardName = awardGo.transform.Find("txtName").GetComponent<Text>();
        txt_awardName.text = award.Name;
        Text txt_awardNum = awardGo.transform.Find("txtNum").GetComponent<Text>();
        txt_awardNum.text = award.Num.ToString();

        Image txt_img_icon = txt_awardName.transform.GetChild(0).GetComponent<Image>();

        SpriteHelper.SetImageRawRate(new Vector2(60, 65), txt_img_icon, award.Icon);
    }
}
