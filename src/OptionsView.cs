/*
 * Drives the options screen. On each enable after the first, it makes the music, effects and
 * speech toggle buttons match the saved profile and runs the pause-control tutorial check. It also
 * shows or hides the about-us, change-account and redeem entries, then commits the profile. Public
 * handlers called from the UI write each toggle into UserProfilePersistence, and for music,
 * effects and retro mode they also apply the change at once to audio or cameras. Redeem and
 * restore-purchase use asynchronous SDK callbacks that check for a STATUS of "OK" before acting
 * and show a hint or a one-button modal otherwise. Changing account logs out, clears all
 * PlayerPrefs and restarts the game.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Branevia;

public class OptionsView : MonoBehaviour
{
    public EventTrigger m_musicOnTrigger;
    public EventTrigger m_musicOffTrigger;
    public EventTrigger m_SFXOnTrigger;
    public EventTrigger m_SFXOffTrigger;
    public EventTrigger m_speechOnTrigger;
    public EventTrigger m_speechOffTrigger;

    public GameObject m_redeemButton;
    public GameObject m_secretBar;
    public GameObject m_classicTuneButton;
    public GameObject m_retroModeButton;
    public GameObject m_facebookConnectButton;
    public GameObject m_facebookDisconnectButton;
    public GameObject m_restorePurchaseButton;
    public GameObject m_changeAccountButton;

    public EventTrigger m_classicTuneOnTrigger;
    public EventTrigger m_classicTuneOffTrigger;
    public EventTrigger m_retroModeOnTrigger;
    public EventTrigger m_retroModeOffTrigger;

    [SerializeField]
    private GameObject m_aboutUs;
    /// <summary>
    /// False until the first OnEnable, which only sets it; every later enable runs the full
    /// refresh.
    /// </summary>
    private bool m_secondTime;

    private void OnEnable()
    {
        if (m_secondTime == false)
        {
            m_secondTime = true;
            return;
        }

        SetMusicButton();
        SetSFXButton();
        SetSpeechButton();
        CheckTutorial();
        // The about-us entry is handled only when its reference is set and the map instance
        // exists; its parent object is what gets shown or hidden.
        if (m_aboutUs != null && RRMap.Instance != null)
        {
            // Show only on operator version
            if (CommodityManager.Instance.Platform == PlatformType.Operator)
            {
                m_aboutUs.transform.parent.gameObject.SetActive(true);
                // Plain assignment rather than += keeps repeated enables from stacking the click
                // handler.
                UIEventListener.Get(m_aboutUs).onClick = this.OnAboutUsClick;
            }
            else
            {
                m_aboutUs.transform.parent.gameObject.SetActive(false);
            }
        }

        //Set account button when open options view
        if (m_changeAccountButton != null)
        {
            // Visible only for one channel value from GameConfig and hidden for every other.
            m_changeAccountButton.SetActive(GameConfig.instance.channel == Channel.tencent_jp);
        }

        // Update redeem button active
        if (m_redeemButton != null)
        {
            // A remote switch value above zero shows the redeem button; when the switch is absent,
            // the default of 1 keeps it visible.
            m_redeemButton.SetActive(HSwitchManager.GetOrDefault("is_android_redeem_enable", 1) > 0);
        }

        UserProfilePersistence.Instance.CommitProfile(false);
    }

    private void CheckTutorial()
    {
        // Runs only when the map instance exists, tutorials are enabled and the pause-control
        // tutorial has not been passed.
        if (RRMap.Instance != null
            && TutorialManager.Instance.IsTutorialEnable()
            && TutorialManager.Instance.IsTutorialPassed(HTutorialType.Pause_Control) == false)
        {
            TutorialManager.Instance.TryShowTutorial(HTutorialType.Pause_Control);
        }
    }

    private void OnDisable()
    {

    }

    private void OnAboutUsClick(GameObject go)
    {
        HUIManager.Instance.ShowHelpPanel(TextLocalization.Localize("options_operator_title"),
            TextLocalization.Localize("options_operator_content"));
    }

    private void SetSpeechButton()
    {
        if (m_speechOnTrigger == null || m_speechOffTrigger == null)
        {
            return;
        }

        // With speech off, a click is simulated on the On trigger, and with speech on, on the Off
        // trigger, so that trigger's handlers run as if pressed; a trigger is clicked only if its
        // object is active.
        if ((UserProfilePersistence.Instance.UserProfile.SpeechOn) == false)
        {
            if (m_speechOnTrigger.gameObject.activeSelf == true)
            {
                m_speechOnTrigger.OnPointerClick(null);
            }

        }
        else
        {
            if (m_speechOffTrigger.gameObject.activeSelf == true)
            {
                m_speechOffTrigger.OnPointerClick(null);
            }
        }
    }

    private void SetMusicButton()
    {
        if (m_musicOnTrigger == null || m_musicOffTrigger == null)
        {
            return;
        }

        // Same pattern as SetSpeechButton, driven by MusicOn.
        if ((UserProfilePersistence.Instance.UserProfile.MusicOn) == false)
        {
            if (m_musicOnTrigger.gameObject.activeSelf == true)
            {
                m_musicOnTrigger.OnPointerClick(null);
            }
        }
        else
        {
            if (m_musicOffTrigger.gameObject.activeSelf == true)
            {
                m_musicOffTrigger.OnPointerClick(null);
            }

        }
    }

    private void SetSFXButton()
    {
        if (m_SFXOnTrigger == null || m_SFXOffTrigger == null)
        {
            return;
        }

        // Same pattern as SetSpeechButton, driven by SFXOn.
        if ((UserProfilePersistence.Instance.UserProfile.SFXOn) == false)
        {
            if (m_SFXOnTrigger.gameObject.activeSelf == true)
            {
                m_SFXOnTrigger.OnPointerClick(null);
            }

        }
        else
        {
            if (m_SFXOffTrigger.gameObject.activeSelf == true)
            {
                m_SFXOffTrigger.OnPointerClick(null);
            }
        }
    }

    public void OnMusicChange(bool p_value)
    {
        // Stores the choice in the profile and applies it to audio right away; the speech and
        // classic-tune handlers below only store theirs.
        UserProfilePersistence.Instance.SetMusic(p_value);
        AudioManager.SetMusic(p_value);
    }

    public void OnSFXChange(bool p_value)
    {
        UserProfilePersistence.Instance.SetSFX(p_value);
        AudioManager.SetSFX(p_value);
    }

    public void OnSpeechChange(bool p_value)
    {
        UserProfilePersistence.Instance.SetSpeech(p_value);
    }

    public void OnClassicTuneChange(bool p_value)
    {
        UserProfilePersistence.Instance.SetClassicTuneOn(p_value);
    }

    public void OnRetroModeChange(bool p_value)
    {
        UserProfilePersistence.Instance.SetPixelCameraEnabled(p_value);
        // Applies the pixel camera to whichever of the map and application instances exists, and
        // to both when both exist.
        if (RRMap.Instance != null)
        {
            RRMap.Instance.CameraMode.EnablePixelCamera(p_value);
        }
        if (RRApplication.Instance != null)
        {
            RRApplication.Instance.CameraMode.EnablePixelCamera(p_value);
        }
    }

    public void OnFacebookConnectPressed()
    {
    }

    public void OnFacebookDisconnectPressed()
    {
        // The connect and disconnect buttons swap visibility; the login handler below does the
        // reverse.
        m_facebookConnectButton.SetActive(true);
        m_facebookDisconnectButton.SetActive(false);
    }

    public void OnFacebookLogin()
    {
        m_facebookConnectButton.SetActive(false);
        m_facebookDisconnectButton.SetActive(true);
    }

    private void DoGetRedeem(int commodityId)
    {
        // A missing commodity shows the redeem-failure hint for three seconds and nothing is
        // granted.
        CommodityConfig item = CommodityManager.Instance.GetCommodity(commodityId);
        if (item != null)
        {
            // Grants the redeemed commodity with a successful pay result; the callback shows the
            // failure hint on failure and logs the exchange event on success.
            CommodityManager.Instance.DoBuy(CommodityPayResult.Suceess, item, true, true, delegate (bool success)
            {
                if (!success)
                {
                    HHintPanel.Show(TextLocalization.Localize("redeem_fail"), 3.0f);
                }
                else
                {
                    HSDKManager.DlogCustomEventFlow("redEnvelope_exchange_count", string.Empty, string.Empty, string.Empty);
                }
            }, 1);
        }
        else
        {
            HHintPanel.Show(TextLocalization.Localize("redeem_fail"), 3.0f);
        }
    }

    public void OnShowRedeem()
    {
        HSDKManager.ShowRedeemView(delegate (Dictionary<string, object> data)
        {
            if (data["STATUS"].ToString() == "OK")
            {
                // The commodity ID comes from the ID entry and defaults to 0 when that entry is
                // absent.
                DoGetRedeem(data.GetOrDefault("ID", 0));
            }
            else
            {
                HHintPanel.Show(TextLocalization.Localize("redeem_fail"), 3.0f);
            }
        });
    }

    public void RestorePurchase()
    {
        HSDKManager.CheckPurchasedItems(delegate (Dictionary<string, object> data)
        {

            if (data["STATUS"].ToString() == "OK")
            {
                // The DATA entry is cast to a string array of purchased IDs, and success requires
                // one of them to equal a fixed ID.
                string[] idArray = (string[])data["DATA"];
                if (idArray != null && Array.Exists(idArray, (it) => { return it.ToString() == 93011003.ToString(); }))
                {
                    // On a match, the subscription is rechecked and a success modal is shown; a
                    // missing match and a non-OK status each show their own modal.
                    HAccountManager.Instance.CheckSubscription(null);
                    ModalManager.AddModal(
                            TextLocalization.Localize("restore_purchase_title"),
                            TextLocalization.Localize("restore_purchase_success"),
                            null,
                            ModalLayout.ONE_BUTTON);
                }
                else
                {
                    ModalManager.AddModal(
                            TextLocalization.Localize("restore_purchase_title"),
                            TextLocalization.Localize("restore_purchase_not_found_item"),
                            null,
                            ModalLayout.ONE_BUTTON);
                }
            }
            else
            {
                ModalManager.AddModal(
                        TextLocalization.Localize("restore_purchase_title"),
                        TextLocalization.Localize("restore_purchase_fail"),
                        null,
                        ModalLayout.ONE_BUTTON);
            }

        });

    }

    public void ChangeAccount()
    {
        // Logs out first, then deletes and saves PlayerPrefs, so the restart begins with no stored
        // local preferences.
        HSDKManager.snsSDK.Logout();

        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();

        HSDKManager.snsSDK.RestartGame();
    }

}
