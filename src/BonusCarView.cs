/*
 * Shows a preview of the next bonus award car and sends the player to the map scene on the button.
 * Start wires the button and builds the preview once, using an id that RaceManager derives from
 * the current StaticData.Race item. Nothing is built when that id is not positive.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusCarView : MonoBehaviour
{
    [SerializeField] private GameObject m_nextBtn;
    [SerializeField] private GameObject m_carPos;
    [SerializeField] private CarModelDataList m_carModelDataList;

    [SerializeField] private Text m_content1;
    [SerializeField] private Text m_content2;

    private void Start()
    {
        // Plain assignment replaces any click handler already on the button.
        UIEventListener.Get(m_nextBtn).onClick = NextHandler;
        UpdateCarModel();
    }

    private void UpdateCarModel()
    {
        int nextID = RaceManager.instance.GetNextBonusAwardCarID(RaceManager.instance.GetIDByName(StaticData.Race.ItemId));

        if (nextID >0)
        {
            string carOrgID = CarConfigManager.Instance.GetStrId(nextID);
            CarModel carModel = m_carModelDataList.CarModels.Find((CarModel item) => { return item.ItemId == carOrgID; });
            GameObject model = carModel.ModelPrefab;
            GameObject modelInstance = (GameObject)Instantiate(model);
            // Hides the model's "shadow" child. It then gives every transform m_carPos's layer so
            // the preview is drawn by whatever renders that layer, and parents it under m_carPos.
            Transform shadow = modelInstance.transform.Find("shadow");
            if (shadow != null)
            {
                shadow.gameObject.SetActive(false);
            }

            int layer = m_carPos.gameObject.layer;

            CommonFunction.SetLayer(modelInstance.transform, layer);

            TransformUtils.SetParent(modelInstance.transform, m_carPos.transform);

            CarConfigManager.Instance.AddCarEffect(carOrgID, modelInstance, 1.25f);

            // Localization keys are built from the car's string id (name) and its numeric id
            // (description).
            m_content1.text = string.Format(TextLocalization.Localize("next_bonus_car_content"), TextLocalization.Localize(carOrgID + "_name"));
            m_content2.text = TextLocalization.Localize("next_bonus_car_" + nextID);
        }
    }

    private void NextHandler(GameObject go)
    {
        LoadingManager.LoadScene(EProjectScene.Map, 0f, true);
    }
}
