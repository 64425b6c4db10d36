/*
 * Shows the reward panel after a bonus game. Init copies the diamond count, the first item's num
 * and the first car's id out of a FreeGiftResource, shows only the award blocks whose value is
 * above zero, and builds the localized title from the cup name. Start plays the entrance
 * animation, wires the share and next buttons, and shows the share button only when ShareManager
 * allows it. When the entrance ends, a car award can open a share-car panel a second later. Share
 * hides the bottom area, opens a share panel fed with the stored values and reverses the hide when
 * sharing finishes; Next opens the bonus-car panel or loads the map.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CongratulationsBonusView : MonoBehaviour
{
    private const string c_youFinishedKey = "congratulations_you_finished";
    private const string c_bonusKey = "congratulations_bonus";

    /// <summary>
    /// Clip names looked up on m_animation: ANIM_IN is the entrance, and Bottom_ANIM hides the
    /// bottom area while the share panel is up and is played backwards to bring it back.
    /// </summary>
    private const string ANIM_IN = "panel_in_3";
    private const string Bottom_ANIM = "share_hide_bottom";

    [SerializeField]
    private Animation m_animation;

    // SHARE
    [SerializeField]
    private GameObject m_share_button;

    [SerializeField]
    private GameObject m_next_button;

    // ITEMS
    [SerializeField]
    private GameObject m_diamondAward;

    [SerializeField]
    private Text m_txt_DiaondNumber;

    [SerializeField]
    private GameObject m_nitroAward;

    [SerializeField]
    private Text m_txt_NitroNumber;

    // NAME
    [SerializeField]
    private Text m_txt_title_name;

    [SerializeField]
    private GameObject m_carAward;

    [SerializeField]
    private RawImage m_carImage;

    [SerializeField]
    private Text m_carName;

    /// <summary>
    /// Reward values kept from Init so the share panel and the delayed car share can reuse them;
    /// each stays 0 when Init found nothing, which hides the matching award or skips the car share.
    /// </summary>
    private int m_diamond;
    private int m_nitro;
    private int m_carID;
    private string m_cupName;

    /// <summary>
    /// Only the first entry of items and of cars is used; for example, two cars with ids 5 and 9
    /// show and share only car 5. ShowModelCR reads m_carID only after the entrance clip stops.
    /// </summary>
    public void Init(FreeGiftResource freeGiftResource, string cupName)
    {
        m_diamond = freeGiftResource.diamond;

        // A null or empty items array leaves m_nitro at its previous value, 0 on a fresh panel,
        // which hides the nitro block below.
        if (freeGiftResource.items != null && freeGiftResource.items.Length > 0)
        {
            m_nitro = freeGiftResource.items[0].num;
        }

        if(m_diamond > 0)
        {
            m_txt_DiaondNumber.text = m_diamond.ToString();
            m_diamondAward.SetActive(true);
        }
        else
        {
            m_diamondAward.SetActive(false);
        }


        if(m_nitro > 0)
        {
            m_txt_NitroNumber.text = m_nitro.ToString();
            m_nitroAward.SetActive(true);
        }
        else
        {
            m_nitroAward.SetActive(false);
        }

        if(freeGiftResource.cars!=null&& freeGiftResource.cars.Length>0)
        {
            m_carID = freeGiftResource.cars[0].id;
            // The numeric car id is mapped to its string id, and that id plus "_name" is the
            // localization key for the shown name.
            string strCarId = CarConfigManager.Instance.GetStrId(m_carID);
            m_carName.text = TextLocalization.Localize(strCarId + "_name");
            m_carImage.texture = SpriteHelper.GetCarSprite(m_carID);

            m_carAward.SetActive(true);
        }
        else
        {
            m_carAward.SetActive(false);
        }

        // The localized cup name is inserted into the localized bonus pattern; the result is kept
        // in m_cupName for the share panel.
        m_cupName = string.Format(TextLocalization.Localize(c_bonusKey), TextLocalization.Localize(cupName));
        m_txt_title_name.text = m_cupName;
    }

	/// <summary>
	/// The entrance is started first, so the coroutine that waits on it begins as soon as the panel
	/// appears.
	/// </summary>
	void Start () 
	{
        // MODAL
        ShowModal();
        AddTrigger();

        // SHARE
        if (ShareManager.I.IsShareArenaBonusGame())
        {
            m_share_button.SetActive(true);
        }
        else
        {
            m_share_button.SetActive(false);
        }
	}

    /// <summary>
    /// Called by name from ShowModelCR one second after the entrance ends; the id check repeats the
    /// guard made there.
    /// </summary>
    void DelayShowShareCar()
    {
        if(m_carID>0)
        {
            HUIManager.Instance.ShowShareGetCarPanel(m_carID, null);
        }
    }

    void OnDestroy()
    {
        // Drops any DelayShowShareCar call still pending from ShowModelCR.
        CancelInvoke();
    }


    // -------------- MODEL IN OUT ---------------- //
    #region MODEL IN OUT
    private void AddTrigger()
    {
        // Assignment replaces any earlier click handler on these buttons rather than adding
        // another one.
        UIEventListener.Get(m_share_button).onClick = OnShareClick;
        UIEventListener.Get(m_next_button).onClick = OnNextClick;
    }

    private void ShowModal()
    {
        // Speed 1 plus Rewind restart the clip forward from its first frame, even if an earlier
        // play left it reversed or finished.
        m_animation[ANIM_IN].speed = 1f;
        m_animation.Rewind(ANIM_IN);
        m_animation.Play(ANIM_IN);
        StartCoroutine(ShowModelCR());
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    /// <summary>
    /// Polls once per frame until the entrance clip stops, then schedules the car share only when a
    /// car was awarded and ShareManager allows car sharing.
    /// </summary>
    IEnumerator ShowModelCR()
    {
        while(m_animation.IsPlaying(ANIM_IN))
        {
            yield return null;
        }

        if (m_carID > 0&& ShareManager.I.IsShareGetCar())
        {
            Invoke("DelayShowShareCar", 1.0f);
        }
    }

    void OnShareClick(GameObject go)
    {
        // The bottom area is hidden first; the share panel opens only after this clip stops, in
        // ShowShareCR.
        m_animation[Bottom_ANIM].speed = 1f;
        m_animation.Rewind(Bottom_ANIM);
        m_animation.Play(Bottom_ANIM);
        StartCoroutine(ShowShareCR());
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu");
    }

    IEnumerator ShowShareCR()
    {
        while (m_animation.IsPlaying(Bottom_ANIM))
        {
            yield return null;
        }

        ShareBonusFinishView view = HUIManager.Instance.ShowPanel<ShareBonusFinishView>("ShareBonusFinishPanel", true);
        // OnShareFinish is passed as the callback, so the bottom area comes back when the share
        // panel is done.
        view.Init(m_cupName, OnShareFinish, true, m_diamond, m_nitro, m_carID) ;
    }

    private void OnShareFinish()
    {
        // Starting at normalizedTime 1 with speed -1 plays the hide clip backwards from its end,
        // which restores the bottom area.
        m_animation[Bottom_ANIM].normalizedTime = 1f;
        m_animation[Bottom_ANIM].speed = -1f;
        m_animation.Play(Bottom_ANIM);
    }

    void OnNextClick(GameObject go)
    {
        // The current race's item id is turned into an id, and RaceManager uses it to look up the
        // next bonus award car; a result above 0 means such a car exists.
        int carID = RaceManager.instance.GetNextBonusAwardCarID(RaceManager.instance.GetIDByName(StaticData.Race.ItemId));

        if (carID > 0)
        {
            // This panel is destroyed before the bonus-car panel opens. With no car, the map scene
            // loads instead.
            Destroy(this.gameObject);
            HUIManager.Instance.ShowPanel("UI_BonusCar");
        }
        else
        {
            LoadingManager.LoadScene(EProjectScene.Map, 0.0f);
        }
    }
    #endregion
}
