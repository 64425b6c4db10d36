/*
 * Drives a purchase popup for one featured car. Open maps the package type to a car, loads that
 * car's prefab under the car group and hands the view to the prefab's FirstPackageCarComponent,
 * fills the RawImages with matching textures, logs a show event and turns scene fog off. Closing
 * goes through CloseHandler, which may instead run the component's forced buy; otherwise HideModal
 * plays the pop-in clip backwards before DestroySelf clears the activity flags, runs the close
 * callback, restores fog and destroys the object.
 */
using System;
using UnityEngine;
using System.Collections;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine.UI;

/// <summary>
/// First package popup.
/// </summary>
public class FirstPackageView : MonoBehaviour
{
    private const string MODAL_ANIM = "unlock_pop_up_in";

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private RawImage[] m_images;
    [SerializeField]
    private GameObject m_closeBtn;
    [SerializeField]
    private GameObject m_bigCloseBtn;

    private FreeGiftResource m_awardInfo;
    private CarConfig m_otherCarConfig;
    private FirstPackageType m_packageType;

    private Action m_closeCallback;
    /// <summary>
    /// Set by SetClickBuyFlag; while it is false, closing a forced gift popup triggers a buy
    /// instead of hiding.
    /// </summary>
    private bool m_hasClickBuy;

    /// <summary>
    /// Fog state saved in Open and written back in DestroySelf, so the popup's fog-free rendering
    /// does not carry into the scene after it closes.
    /// </summary>
    private bool m_fogFlag;

    [SerializeField]
    private GameObject m_carGroup;
    private FirstPackageCarComponent m_carComponent;

    public void Open(FirstPackageType packageType, Action closeCallback = null)
    {
        m_packageType = packageType;
        m_closeCallback = closeCallback;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
        UIEventListener.Get(m_bigCloseBtn).onClick = CloseHandler;
        // Only one analytics branch runs, in this order of precedence: a tracked popup, then a
        // trial-car offer, then an arena enemy car. With none of these, no show event is logged.
        if (ActivityManager.instance.PopupShowFlag)
        {
            PopupDlogHelper.PopupShow();
        }
        else if (ActivityManager.instance.ShowTrialCarBuyFlag)
        {
            HSDKManager.DlogCustomEventFlow("trial_car_buy_show", StaticData.TrialCarID.ToString());
        }
        else if (StaticData.RaceType == RaceType.Arena && RRApplication.Instance != null)
        {
            HSDKManager.DlogCustomEventFlow("arena_enemy_car_btn", RRApplication.Instance.Game.ArenaEnemyCarId.ToString());
        }
        // Each listed package type maps to a fixed car id. Any other type leaves 0, so no prefab
        // or textures are loaded and m_carComponent stays unset.
        int carId = 0;
        switch (m_packageType)
        {
            case FirstPackageType.Infinity:
                carId = 10040;
                break;
            case FirstPackageType.Zeus:
                carId = 10200;
                break;
            case FirstPackageType.Royal:
                carId = 10180;
                break;
            case FirstPackageType.Fury:
                carId = 10010;
                break;
            case FirstPackageType.Enzo:
                carId = 10230;
                break;
        }
        if (carId > 0)
        {
            string carStrId = CarConfigManager.Instance.GetStrId(carId);
            if (!string.IsNullOrEmpty(carStrId))
            {
                // The prefab path is the fixed prefix plus the car's string id. The instance is
                // reparented under m_carGroup before its component is initialised with this view.
                GameObject car = Resourcer.LoadGameObject("UI/FirstPackage/FirstPackage" + carStrId);
                TransformUtils.SetParent(car.transform, m_carGroup.transform);
                m_carComponent = car.GetComponent<FirstPackageCarComponent>();
                m_carComponent.Init(this);
                if (m_images != null)
                {
                    for (int i = 0; i < m_images.Length; i++)
                    {
                        // Textures are numbered from 1. With three images and a string id X, the
                        // loads are X_1, X_2 and X_3 under UITexture/first_package.
                        m_images[i].texture = Resourcer.LoadTexture(string.Format("UITexture/first_package/{0}_{1}", carStrId, (i + 1)));
                    }
                }
            }
        }

        // WEBGL移除X按钮，替换其为返回快捷键
        if (CommodityManager.Instance.Platform != PlatformType.Net)
        {
            // On platforms other than Net, the big close button's UINavTriggerAction becomes the
            // context's cancel action, so the cancel input closes the popup through the same
            // handler.
            UINavContext context = GetComponent<UINavContext>();
            if (context != null)
            {
                UINavTriggerAction cancelAction = m_bigCloseBtn.GetComponent<UINavTriggerAction>();
                if (cancelAction != null)
                {
                    context.DefaultActions.CancelAction = cancelAction;
                }
            }
        }

        // Fog is saved before being turned off, so DestroySelf can restore exactly the value that
        // was there.
        m_fogFlag = RenderSettings.fog;
        RenderSettings.fog = false;
    }

    public void SetClickBuyFlag()
    {
        m_hasClickBuy = true;
    }

    private void CloseHandler(GameObject go)
    {
        // If no buy was clicked and the last popup was one of the three forced gift types, closing
        // runs the component's forced buy and the popup stays open. Any other case hides it.
        if (!m_hasClickBuy && ActivityManager.instance.LastPopupInfo != null)
        {
            if (ActivityManager.instance.LastPopupInfo.GiftType == "first_force" ||
                ActivityManager.instance.LastPopupInfo.GiftType == "cg_force" ||
                ActivityManager.instance.LastPopupInfo.GiftType == "ultimate_gift_force")
            {
                m_carComponent.OnBuy(true);
                return;
            }
        }
        HideModal();
    }

    private void ShowModal()
    {
        // Speed is reset to 1 and the clip rewound because HideModal leaves it at speed -1 and
        // normalized time 1.
        m_animation[MODAL_ANIM].speed = 1.0f;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        DoctorAudio.Play("sfx_ui_buttonupgrades");
    }

    public void HideModal()
    {
        // Without the animation or its clip, the popup is torn down at once. Otherwise the in-clip
        // is played in reverse from its end, and a coroutine waits for it to finish.
        if (m_animation != null && m_animation.GetClip(MODAL_ANIM) != null)
        {
            m_animation[MODAL_ANIM].normalizedTime = 1f;
            m_animation[MODAL_ANIM].speed = -1f;
            m_animation.Play(MODAL_ANIM);
            StartCoroutine(HideModalCR());
        }
        else
        {
            DestroySelf();
        }
    }

    private IEnumerator HideModalCR()
    {
        // Waits until the animation is complete.
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        DestroySelf();
    }

    private void DestroySelf()
    {
        // Teardown resets the activity and trial-car flags before the callback runs, so the
        // callback sees the popup as closed. Fog is restored before the object is destroyed.
        ActivityManager.instance.PackagePopupClose();
        ActivityManager.instance.ShowTrialCarBuyFlag = false;
        StaticData.IsTrialCar = false;
        m_closeCallback.SafeCall();
        RenderSettings.fog = m_fogFlag;
        Destroy(gameObject);
    }
}
