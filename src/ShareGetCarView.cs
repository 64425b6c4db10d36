/*
 * Presents a newly won or currently selected car as a shareable card, showing a live 3D model
 * rendered into a texture, its stats, stars, level and name, and the player's info. Init records
 * the car, the mode and the callback, pushes the car into the stats component and makes it the
 * current car. Start then builds the model, render texture and texts, and plays the intro. In
 * GetCar mode the player chooses share or yes; in SelectCar mode sharing starts at once and the
 * view closes when the share ends. Sharing slides the bottom bar out and the logo in, and reveals
 * the QR code; finishing the share reverses both. Closing destroys the model, runs the callback,
 * releases the render texture and destroys the view.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class ShareGetCarView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_3";
    private const string Bottom_ANIM = "share_hide_bottom";
    private const string LOGO_ANIM = "share_show_logo";
    private const string Frame_ANIM = "share_frame_show";

    [SerializeField]
    private Animation m_animation;
    [SerializeField]
    private Animation m_animation_logo;
    [SerializeField]
    private GameObject m_button_yes;
    [SerializeField]
    private GameObject m_button_share;
    [SerializeField]
    private CarStatsComponent m_carStatsComponent;
    [SerializeField]
    private GameObject m_qrcode;
    [SerializeField]
    private GameObject m_frame;
    [SerializeField]
    private GameObject m_info_space;
    /// <summary>
    /// Created in Start and released and destroyed in DestroyView; it is null before creation and
    /// after release.
    /// </summary>
    private RenderTexture m_carRT;
    [SerializeField]
    private GameObject m_particle;

    [SerializeField]
    private CarModelDataList m_carModelDataList;
    [SerializeField]
    private Text m_text_car_name;
    [SerializeField]
    private Text m_text_car_desc;
    [SerializeField]
    private Text m_text_car_level;
    [SerializeField]
    private Transform m_car_pos;

    [SerializeField]
    private GameObject m_star;

    [SerializeField]
    private RawImage m_image_user;
    [SerializeField]
    private Text m_text_userName;
    [SerializeField]
    private Text m_text_useInfo;
    [SerializeField]
    private RawImage m_carImage;
    [SerializeField]
    private Camera m_carCamera;
    [SerializeField]
    private GameObject m_maxLevelText;

    [SerializeField]
    private Text m_text_title;

    [SerializeField]
    private GameObject m_normal_effect;

    private int m_carId;

    private GameObject m_carModel;

    private Action m_callback;

    private ShareGetCarType m_shareType;

    private bool _isInited;

    /// <summary>
    /// Scale factor handed along when the car's own effect is attached to the model.
    /// </summary>
    [SerializeField]
    private float m_car_size_rate = .66f;

    /// <summary>
    /// GetCar shows the car at its max level with a rewards title and waits for the player.
    /// SelectCar shows the current level and starts sharing by itself.
    /// </summary>
    public enum ShareGetCarType
    {
        GetCar,
        SelectCar,
    }

    /// <summary>
    /// Only the first call has any effect; later calls return at once. It must run before Start,
    /// which reads m_carId and m_shareType.
    /// </summary>
    public void Init(int carId, Action callback, ShareGetCarType shareType)
    {
        if(_isInited)
            return;

        _isInited = true;

        m_shareType = shareType;

        m_carId = carId;

        m_callback = callback;

        // The two branches differ only in the second argument, which is true for GetCar.
        if(m_shareType == ShareGetCarType.GetCar)
        {
            m_carStatsComponent.OnCarModelChange(CarConfigManager.Instance.GetStrId(m_carId),true,true);
        }
        else
        {
            m_carStatsComponent.OnCarModelChange(CarConfigManager.Instance.GetStrId(m_carId), false,true);
        }

        string strId = CarConfigManager.Instance.GetStrId(carId);

        // A null or empty string id leaves the stored current car and last chosen car unchanged.
        if (!string.IsNullOrEmpty(strId))
        {
            StaticData.CarId = strId;
            UserProfilePersistence.Instance.UserProfile.LastChosenCar = strId;
        }
    }

    void Start()
    {
        AddTrigger();

        // The clear background and the masked transparent shader let the UI behind show through
        // wherever no car is drawn.
        m_carCamera.backgroundColor = Color.clear;
        m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));

        // SetCar runs before ShowModal, so the hidden model already exists when the intro
        // coroutine reveals it.
        SetCar();
        ShowModal();
        CreateRenderTexture();
        m_qrcode.SetActive(false);
        m_info_space.SetActive(false);
        m_particle.SetActive(false);
        SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
        m_text_userName.text = HAccountManager.Instance.Nickname;
        m_text_useInfo.text = TextLocalization.Localize(string.Format("share_get_car_{0}",UnityEngine.Random.Range(1,7)));


        // When sharing is closed, the share button's parent is hidden. GetCar shows it. SelectCar
        // hides it and starts the share straight away, passing the button as the sender.
        if (!ShareManager.I.IsShareOpen())
        {
            m_button_share.transform.parent.gameObject.SetActive(false);
        }
        else if (m_shareType == ShareGetCarType.GetCar)
        {
            m_button_share.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            m_button_share.transform.parent.gameObject.SetActive(false);
            OnShareClick(m_button_share);
        }
    }

    void CreateRenderTexture()
    {
        // The texture is 1152x648 with a 24-bit depth buffer. SetNativeSize then sizes the
        // RawImage to those same pixels.
        m_carRT = new RenderTexture(1152, 648, 24, RenderTextureFormat.ARGB32);
        m_carCamera.targetTexture = m_carRT;
        m_carImage.texture = m_carRT;
        m_carImage.SetNativeSize();
        m_carRT.Create();
    }

    void ClearTriggers()
    {
        // Yes removes both handlers first, so a second click cannot start another close or share.
        UIEventListener.Get(m_button_yes).onClick -= OnYesClick;
        UIEventListener.Get(m_button_share).onClick -= OnShareClick;
    }

    void AddTrigger()
    {
        UIEventListener.Get(m_button_yes).onClick += OnYesClick;
        UIEventListener.Get(m_button_share).onClick += OnShareClick;
    }

    void SetCar()
    {
        CarUpgradeConfig carUpgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(m_carId);
        string carId = CarConfigManager.Instance.GetStrId(m_carId);

        CreateCarModal(carId);

        // GetCar looks up the config at max level and shows that level. SelectCar shows the car's
        // current level.
        if(m_shareType == ShareGetCarType.GetCar)
        {
            CarUpgradeConfig config = CarUpgradeManager.Instance.GetUpgradeConfig(m_carId, carUpgradeConfig.MaxLevel);
            m_text_car_level.text = string.Format(TextLocalization.Localize("level_number"),carUpgradeConfig.MaxLevel);
            m_maxLevelText.SetActive(true);

            m_text_title.text = TextLocalization.Localize("rewards_title");
        }
        else
        {
            m_text_car_level.text = string.Format(TextLocalization.Localize("level_number"), carUpgradeConfig.Level);
            m_maxLevelText.SetActive(false);

            m_text_title.text = TextLocalization.Localize("share_select_car_title");
        }

        

        SetStar(carUpgradeConfig.Star);

        m_text_car_name.text = TextLocalization.Localize(string.Format("{0}_name",carId));
        m_text_car_desc.text = TextLocalization.Localize(string.Format("{0}_description",carId));
    }

    void SetStar(int number)
    {
        // Clones the template once per star, so a number of 0 or less adds none. With 3, three
        // clones are placed under the template's parent at local origin, and the template itself
        // is hidden.
        for (int i = 0; i < number; i++)
        {
            GameObject go = Instantiate(m_star);
            go.transform.SetParent(m_star.transform.parent);
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
        }

        m_star.SetActive(false);
    }

    //Car gameObject
    void CreateCarModal(string carId)
    {
        // Takes the first model whose ItemId matches. If none matches, m_carModel stays null and
        // every later model step is skipped.
        CarModel model = m_carModelDataList.CarModels.Find(item => item.ItemId == carId);
        if (model != null)
        {
            GameObject modelGO = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the local transform, so the model sits at the anchor's origin.
            modelGO.transform.SetParent(m_car_pos.transform, false);
            int layer = m_car_pos.gameObject.layer;
            // Gives the model the same layer as the car anchor.
            CommonFunction.SetLayer(modelGO.transform, layer);

            // 加载特定车的特效。
            GameObject carEffectGO = CarConfigManager.Instance.AddCarEffect(carId, modelGO, m_car_size_rate);
            // A generic effect is shown only when the car gets no effect of its own.
            if (carEffectGO == null)
            {
                m_normal_effect.SetActive(true);
            }
            else
            {
                m_normal_effect.SetActive(false);
            }
            m_carModel = modelGO;
            // The model stays hidden until the intro animation has finished.
            m_carModel.SetActive(false);
        }
    }

    private void OnYesClick(GameObject go)
    {
        ClearTriggers();
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
        HideModal();
    }

    private void OnShareClick(GameObject go)
    {
        string str_carId = CarConfigManager.Instance.GetStrId(m_carId);
        // The panel type and the analytics key depend on the mode. The key embeds the numeric id,
        // so car 12 in GetCar mode logs get_car_12_share_click.
        if(m_shareType == ShareGetCarType.GetCar)
        {
            HUIManager.Instance.ShowSharePanel(ShareUIType.GetCar, OnShareFinish,m_text_useInfo.text);
            HSDKManager.DlogCustomEventFlow(string.Format("get_car_{0}_share_click", m_carId), string.Empty, string.Empty, string.Empty);
        }
        else
        {
            HUIManager.Instance.ShowSharePanel(ShareUIType.CarSelectPanel, OnShareFinish, m_text_useInfo.text);
            HSDKManager.DlogCustomEventFlow(string.Format("garage_car_{0}_share_click", m_carId), string.Empty, string.Empty, string.Empty);
        }

        // Both clips play forward from their start: the bottom bar slides out and the logo
        // appears.
        m_animation[Bottom_ANIM].normalizedTime = 0;
        m_animation[Bottom_ANIM].speed = 1;
        m_animation.Play(Bottom_ANIM);


        m_animation_logo[LOGO_ANIM].normalizedTime = 0;
        m_animation_logo[LOGO_ANIM].speed = 1;
        m_animation_logo.Play(LOGO_ANIM);

        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

        StartCoroutine(ShowShareCR());
    }

    private IEnumerator ShowShareCR()
    {
        // The QR code and info area appear only once the bottom bar has left.
        while (m_animation.IsPlaying(Bottom_ANIM))
        {
            yield return null;
        }

        m_info_space.SetActive(true);
        m_qrcode.SetActive(true);
    }

    void OnShareFinish(bool isSuccess)
    {
        if (isSuccess)
        {
            string str_carId = CarConfigManager.Instance.GetStrId(m_carId);
            if (m_shareType == ShareGetCarType.GetCar)
            {
                HSDKManager.DlogCustomEventFlow(string.Format("get_car_{0}_share_success", m_carId), string.Empty, string.Empty, string.Empty);
            }
            else
            {
                HSDKManager.DlogCustomEventFlow(string.Format("garage_car_{0}_share_success", m_carId), string.Empty, string.Empty, string.Empty);
            }
        }

        // Both clips play backwards from their end to restore the card's layout.
        m_animation[Bottom_ANIM].normalizedTime = 1;
        m_animation[Bottom_ANIM].speed = -1;
        m_animation.Play(Bottom_ANIM);


        m_animation_logo[LOGO_ANIM].normalizedTime = 1;
        m_animation_logo[LOGO_ANIM].speed = -1;
        m_animation_logo.Play(LOGO_ANIM);

        m_info_space.SetActive(false);
        m_qrcode.SetActive(false);

        // GetCar stays open so the player can still press yes. SelectCar closes after any share
        // result.
        if(m_shareType == ShareGetCarType.SelectCar)
        {
            HideModal();
        }
    }

    void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_race_totalscoreshine_zeus", false);

        StartCoroutine(ShowModalCR());
    }

    private IEnumerator ShowModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        if (m_carModel != null)
        {
            m_carModel.SetActive(true);
            // Once the model is shown, its own Animation component is switched off.
            m_carModel.GetComponent<Animation>().enabled = false;
        }

        if(m_shareType == ShareGetCarType.GetCar)
        {
            // The particle burst plays only for a newly won car.
            m_particle.SetActive(true);
        }
    }

    void HideModal()
    {
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        // The model is destroyed as soon as the closing animation starts, not after it ends.
        if (m_carModel != null)
        {
            Destroy(m_carModel);
        }

        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        // The callback runs first. Destroy is deferred to the end of the frame, so the view still
        // exists during the callback.
        m_callback.SafeCall();
        DestroyView();
    }

    void DestroyView()
    {
        // The camera's target is cleared before release so the camera stops drawing into the
        // texture. DestroyImmediate then frees the texture object at once.
        if (m_carRT != null)
        {
            m_carCamera.targetTexture = null;
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
        Destroy(gameObject);
    }
}
