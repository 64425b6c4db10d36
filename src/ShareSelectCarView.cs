/*
 * Shows the current car, read from StaticData.CarId, as a share card with its 3D model, level,
 * stars, name, description and stats, plus the player's photo, nickname and a random message.
 * Start builds the car display and plays the intro. When the intro ends, the share panel opens and
 * the model is revealed. Any share result plays the intro backwards, destroys the model at once
 * and then destroys the view. No callback is taken, so nothing is told when the view closes.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;

public class ShareSelectCarView : MonoBehaviour
{
    private const string MODAL_ANIM = "panel_in_3";

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private CarStatsComponent m_carStatsComponent;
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

    private GameObject m_carModel;


    void Start()
    {
        // SetCar runs before ShowModal, so the hidden model exists by the time the intro coroutine
        // reveals it.
        SetCar();
        ShowModal();
        SpriteHelper.SetPhoto(m_image_user, HAccountManager.Instance.Avatar, true);
        m_text_userName.text = HAccountManager.Instance.Nickname;
        // Random.Range(1, 7) yields 1 to 6, selecting one of six share_get_car_ message keys.
        m_text_useInfo.text = TextLocalization.Localize(string.Format("share_get_car_{0}", UnityEngine.Random.Range(1, 7)));

        m_carStatsComponent.OnCarModelChange(StaticData.CarId,false,true);
    }
    
    void SetCar()
    {
        // This is the same current-car string id that ShareGetCarView.Init writes when given a
        // valid car.
        string carId = StaticData.CarId;
        CarUpgradeConfig carUpgradeConfig = CarUpgradeManager.Instance.GetUpgradeConfig(carId);

        CreateCarModal(carId);

        m_text_car_level.text = string.Format(TextLocalization.Localize("level_number"), carUpgradeConfig.Level);

        SetStar(carUpgradeConfig.Star);

        m_text_car_name.text = TextLocalization.Localize(string.Format("{0}_name", carId));
        m_text_car_desc.text = TextLocalization.Localize(string.Format("{0}_description", carId));
    }

    void SetStar(int number)
    {
        // One clone per star, placed under the template's parent at local origin; 0 or fewer stars
        // adds none. The template is always hidden afterwards.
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
        // If no model's ItemId matches, m_carModel stays null and the model steps in ShowModalCR
        // and HideModal are skipped.
        CarModel model = m_carModelDataList.CarModels.Find(item => item.ItemId == carId);
        if (model != null)
        {
            GameObject modelGO = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
            // Passing false keeps the prefab's local transform, so the model sits at the anchor.
            modelGO.transform.SetParent(m_car_pos.transform, false);
            int layer = m_car_pos.gameObject.layer;
            CommonFunction.SetLayer(modelGO.transform, layer);
            m_carModel = modelGO;
            // Hidden until the intro animation completes.
            m_carModel.SetActive(false);
        }
    }

    void ShowModal()
    {
        m_animation[MODAL_ANIM].speed = 1;
        m_animation.Rewind(MODAL_ANIM);
        m_animation.Play(MODAL_ANIM);
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
        StartCoroutine(ShowModalCR());
    }

    private IEnumerator ShowModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        // Any share result, success or failure, closes the view; nothing is logged here.
        HUIManager.Instance.ShowSharePanel(ShareUIType.CarSelectPanel, (bool isSuccess) =>
            {
                HideModal();
            }, m_text_useInfo.text);

        // The model is revealed right after the share panel is requested, and its own Animation
        // component is switched off.
        if (m_carModel != null)
        {
            m_carModel.SetActive(true);
            m_carModel.GetComponent<Animation>().enabled = false;
        }
    }

    void HideModal()
    {
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        if (m_carModel != null)
        {
            // The model is removed as soon as the closing animation begins.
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
        DestroyView();
    }

    void DestroyView()
    {
        Destroy(gameObject);
    }
}
