/*
 * Runs a rename dialog: the text field starts with the current nickname, Yes validates and sends
 * the new name, Random fills in a generated name, and No closes the dialog. The first rename is
 * free. Once the profile's HasResetName flag is set, each later rename costs a diamond price read
 * from a switch, 5 by default. On success the cost is deducted or the flag is set, the profile is
 * saved, the world map name is refreshed, and the dialog closes by playing its open animation in
 * reverse.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResetNameView : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Text m_text_acount;

    [SerializeField]
    GameObject m_text_sure;

    [SerializeField]
    private InputField m_inputField_Name = null;

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private GameObject m_button_Yes = null;

    [SerializeField]
    private GameObject m_button_No = null;

    [SerializeField]
    private GameObject m_button_Random = null;

    private const int MAX_NAME_LENGTH = 10;
    private const string ANIM_IN = "panel_in_2";
    private int resetCost =5;

    void Start ()
	{
        UIEventListener.Get(m_button_Yes.gameObject).onClick = OnYesClick;
        UIEventListener.Get(m_button_No.gameObject).onClick = OnNoClick;
        UIEventListener.Get(m_button_Random.gameObject).onClick = OnRandomClick;
        m_inputField_Name.text = HAccountManager.Instance.Nickname;
        // The switch value replaces the default of 5; a value of zero or less is treated below as
        // free.
        resetCost = HSwitchManager.GetOrDefault("reset_name_price", 5);
        if (UserProfilePersistence.Instance.UserProfile.HasResetName && resetCost > 0)
        {
            m_text_acount.gameObject.SetActive(true);
            m_text_acount.text = resetCost.ToString();
            m_text_sure.SetActive(false);
        }
        else
        {
            // The price is forced to 0 whenever the rename is free, so the later shortage check
            // and deduction use the same value shown here.
            resetCost = 0;
            m_text_acount.gameObject.SetActive(false);
            m_text_sure.SetActive(true);
        }

        ShowPanel();
    }

    private void OnChangedName()
    {
        // Checks run in order and stop at the first failure; surrounding spaces are trimmed first,
        // so the 10-character limit applies to the trimmed name.
        string tempStr = m_inputField_Name.text.Trim();
        if (string.IsNullOrEmpty(tempStr))
        {
            HHintPanel.Show(TextLocalization.Localize("reset_name_empty"), 3);
        }
        else if (tempStr == HAccountManager.Instance.Nickname)
        {
            HHintPanel.Show(TextLocalization.Localize("reset_name_no_change"), 3);
        }
        else if (tempStr.Length > MAX_NAME_LENGTH)
        {
            HHintPanel.Show(TextLocalization.Localize("reset_name_too_long"), 3);
        }
        else if (!ValidateName(tempStr))
        {
            HHintPanel.Show(TextLocalization.Localize("reset_name_dirty_word"), 3);
        }
        else if (UserProfilePersistence.Instance.UserProfile.HasResetName &&
                 CurrencyManager.Instance.GetDiamond() < resetCost)
        {
            // Passes the shortfall: with a price of 5 and 2 diamonds, it asks for 3.
            CurrencyManager.Instance.NotEnoughDiamond(resetCost - CurrencyManager.Instance.GetDiamond(), null, true);
        }
        else
        {
            HUIManager.Instance.ShowLoadingMask(true);
            // The loading mask stays up until OnNetPostFinish runs.
            HAccountManager.Instance.SetPlayerName(tempStr, OnNetPostFinish);
        }
    }

    private bool ValidateName(string newName)
    {
        return HAccountManager.ValidateDirtyWord(newName);
    }

    private void OnNetPostFinish(bool isSuccess)
    {
        HUIManager.Instance.ShowLoadingMask(false);
        if (isSuccess)
        {
            HSDKManager.DlogCustomEventFlow("change_name_success", string.Empty, string.Empty, string.Empty);
            // The flag is read again here: a paid rename deducts resetCost, while a free one only
            // sets the flag so that the next rename is charged.
            if (UserProfilePersistence.Instance.UserProfile.HasResetName)
            {
                CurrencyManager.Instance.AddDiamond(-resetCost, true, true);
            }
            else
            {
                UserProfilePersistence.Instance.UserProfile.HasResetName = true;
            }
            UserProfilePersistence.Instance.CommitProfile(true);
            RRMap.Instance.WorldMap.UpdatePlayerName();
            HHintPanel.Show(TextLocalization.Localize("reset_name_success"), 3);
            HidePanel();
        }
        else
        {
            // A failed request shows the network tip and keeps the dialog open for another try.
            HHintPanel.Show(TextLocalization.Localize("need_net"), 3);
        }
    }

    private void OnRandomClick(GameObject go)
    {
        m_inputField_Name.text = HAccountManager.Instance.GetRandomName();
        HSDKManager.DlogCustomEventFlow("random_name_btn", string.Empty, string.Empty, string.Empty);
    }

    private void OnYesClick(GameObject go)
    {
        HSDKManager.DlogCustomEventFlow("change_name_btn", string.Empty, string.Empty, string.Empty);
        OnChangedName();
    }

    private void OnNoClick(GameObject go)
    {
        HidePanel();
    }

    private void ShowPanel()
    {
        m_animation[ANIM_IN].speed = 1;
        // Rewinding first makes the clip play from its start even if it has played before.
        m_animation.Rewind(ANIM_IN);
        m_animation.Play(ANIM_IN);

        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
    }

    private void HidePanel()
    {
        // Starting at the end with speed -1 plays the open clip backward; HideModalCR destroys the
        // view once it stops.
        m_animation[ANIM_IN].normalizedTime = 1;
        m_animation[ANIM_IN].speed = -1;
        m_animation.Play(ANIM_IN);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(ANIM_IN))
        {
            yield return null;
        }
        DestroyView();
    }

    private void DestroyView()
    {
        Destroy(gameObject);
    }
}
