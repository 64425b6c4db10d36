/*
 * Shows a one-time offer to try a car and starts that trial when its button is pressed. Inti fills
 * the view once: star icons from the car's upgrade config, localized name and description, and a
 * 3D model spawned under m_carPos. The button handler, wired in Start, records the trial car in
 * StaticData, saves the current race's cup as the last played one, destroys the view and runs the
 * callback that Inti stored.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrailCarView : MonoBehaviour
{
    [SerializeField]
    GameObject m_trailBtn;
    [SerializeField]
    GameObject m_carPos;
    [SerializeField]
    CarModelDataList m_carModelDataList;
    [SerializeField]
    CarStatsComponent m_carStatsComponent;
    [SerializeField]
    float m_car_size_rate = 0.8f;
    [SerializeField]
    Text m_text_car_name;
    [SerializeField]
    Text m_text_car_desc;
    [SerializeField]
    GameObject m_star;
    int m_trialCarID;
    Action m_callback;

    /// <summary>
    /// Makes Inti run only once, so the stars and the car model are not built a second time.
    /// </summary>
    bool _isInited = false;

    /// <summary>
    /// Cloned star icons, kept for reuse; SetStar adds to this list but never removes from it.
    /// </summary>
    List<GameObject> m_lstStar = new List<GameObject>();

    void Start()
    {
        UIEventListener.Get(m_trailBtn).onClick = TrailHandler;
    }

    public void Inti(int trialCarID, Action callback)
    {
        // Later calls are ignored even if they pass a different car ID or callback.
        if (_isInited)
        {
            return;
        }
        _isInited = true;


        m_trialCarID = trialCarID;
        m_callback = callback;
        CarUpgradeConfig carupgradeconfig = CarUpgradeManager.Instance.GetUpgradeConfig(trialCarID);
        string carstrid = CarConfigManager.Instance.GetStrId(trialCarID);
        SetStar(carupgradeconfig.Star);
        m_text_car_name.text = TextLocalization.Localize(string.Format("{0}_name", carstrid));
        m_text_car_desc.text = TextLocalization.Localize(string.Format("{0}_description", carstrid));
        UpdateCarModel();

        HSDKManager.DlogCustomEventFlow("trial_car_show", m_trialCarID.ToString(), string.Empty, string.Empty);
    }

    void SetStar(int number)
    {
        // Adds clones of the m_star template until there are `number` of them, then shows the
        // first `number` and hides the rest. Example: with 3 clones and number 5, two are added; a
        // later call with 2 hides indices 2 to 4.
        for (int i = m_lstStar.Count; i < number; i++)
        {
            GameObject go = Instantiate(m_star);
            go.transform.SetParent(m_star.transform.parent);
            go.transform.localScale = Vector3.one;
            go.transform.localRotation = Quaternion.identity;
            go.transform.localPosition = Vector3.zero;
            m_lstStar.Add(go);
        }

        for (int i = 0; i < m_lstStar.Count; i++)
        {
            m_lstStar[i].SetActive(i < number);
        }
    }

    void UpdateCarModel()
    {
        string carStrID = CarConfigManager.Instance.GetStrId(m_trialCarID);

        CarModel carModel = m_carModelDataList.CarModels.Find((item) =>
        {
            return item.ItemId == carStrID;
        });

        GameObject prefab = carModel.ModelPrefab;
        GameObject go = GameObject.Instantiate(prefab);
        // The spawned hierarchy takes the layer of m_carPos, so it is drawn by whatever renders
        // that anchor.
        int layer = m_carPos.layer;
        TransformUtils.ChangeLayersRecursively(go.transform, layer);
        TransformUtils.SetParent(go.transform, m_carPos.transform);
        CarConfigManager.Instance.AddCarEffect(carStrID, go, m_car_size_rate);
        Transform shadow = go.transform.Find("shadow");
        if (shadow != null)
        {
            shadow.gameObject.SetActive(false);
        }

        //按钮上点击发光效果，collider碰撞影响
        Collider collider = go.GetComponent<Collider>();
        if (collider != null)
        {
            GameObject.Destroy(collider);
        }

        m_carStatsComponent.OnCarModelChange(carStrID, true, true);
    }

    void TrailHandler(GameObject go)
    {
        StaticData.IsTrialCar = true;
        StaticData.TrialCarID = m_trialCarID;

        if(StaticData.Race != null)
        {
            UserProfilePersistence.Instance.SetLastPlayedCup(StaticData.Race.CupId);
        }

        // Unity defers Destroy until the end of the frame, so the callback and the event log below
        // still run.
        Destroy(gameObject);
        m_callback.SafeCall();

        HSDKManager.DlogCustomEventFlow("trial_car_btn", string.Empty, string.Empty, string.Empty);
    }

}
