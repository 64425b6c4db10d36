/*
 * Shows the player's ladder standing on a screen whose two buttons both reload the Map scene, each
 * first setting a different HPKManager flag (dialog or room). In gamble mode the rank text and
 * stars are simply hidden. In ladder mode it looks up the current user's entry in
 * HPKManager.pkLadderResult. A result type of 1 draws the level's stars, and any other type shows
 * the numeric rank.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKLadderOutOfFuel : MonoBehaviour
{
    [SerializeField] private Text m_rankDesc;
    [SerializeField] private Text m_rankText;
    [SerializeField] private GameObject m_starGroup;
    [SerializeField] private GameObject m_starItem;
    [SerializeField] private GameObject m_gotoMatchBtn;
    [SerializeField] private GameObject m_gotoDialogBtn;

    void Start()
    {
        // Handlers are wired before the gamble early return so both buttons work in either mode.
        UIEventListener.Get(m_gotoDialogBtn).onClick = GotoDialogHandler;
        UIEventListener.Get(m_gotoMatchBtn).onClick = GotoMatchHandler;

        if (StaticData.PKType == PKType.Gamble)
        {
            m_rankText.gameObject.SetActive(false);
            m_starGroup.SetActive(false);
            return;
        }
        PKLadderResultInfo resultInfo = HPKManager.instance.pkLadderResult;
        if (resultInfo != null && resultInfo.data != null)
        {
            PKPlayerResultData playerInfo = null;
            // Linear search by user id; if the user is absent, nothing below runs and the prefab's
            // default texts stay.
            for (int i = 0; i < resultInfo.data.Length; i++)
            {
                if (resultInfo.data[i].userId == HAccountManager.Instance.UserId)
                {
                    playerInfo = resultInfo.data[i];
                    break;
                }
                    
            }
            if (playerInfo != null)
            {
                // Type 1 means a star-level result; every other type is shown as a rank.
                if (resultInfo.type == 1)
                {
                    m_starGroup.SetActive(true);
                    m_rankText.gameObject.SetActive(false);
                    PKConfigItem pkConfig = HPKManager.instance.GetPKConfigItem(PKType.Ladder, playerInfo.level);
                    // With no config for the level, the star group is still shown but left empty
                    // and the description keeps its default text.
                    if (pkConfig != null)
                    {
                        m_rankDesc.text = string.Format(TextLocalization.Localize("ladder_star_level"), pkConfig.level, pkConfig.name);
                        // Star slots come from the config's condition and are lit up to newStar;
                        // newStar 1 with condition 3 gives one white and two gray stars.
                        for (int j = 0; j < pkConfig.condition; j++)
                        {
                            GameObject starItem = GameObject.Instantiate(m_starItem);
                            starItem.SetActive(true);
                            TransformUtils.SetParent(starItem.transform, m_starGroup.transform);
                            Image starImage = starItem.transform.Find("star").GetComponent<Image>();
                            starImage.color = playerInfo.newStar > j ? Color.white : Color.gray;
                        }
                    }
                }
                else
                {
                    m_rankText.gameObject.SetActive(true);
                    m_starGroup.SetActive(false);
                    m_rankDesc.text = TextLocalization.Localize("ladder_rank");
                    m_rankText.text = playerInfo.rank.ToString();
                }
                    
            }
        }
    }

    private void GotoDialogHandler(GameObject go)
    {
        // The flag is set before LoadScene so it is already in place when the Map scene loads.
        HPKManager.instance.MapShowDialog = true;
        LoadingManager.LoadScene(EProjectScene.Map, 0f, true);
    }

    private void GotoMatchHandler(GameObject go)
    {
        // Same as the dialog handler, but sets the room flag instead.
        HPKManager.instance.MapShowRoom = true;
        LoadingManager.LoadScene(EProjectScene.Map, 0f, true);
    }
}
