/*
 * Shows a car model in a map slot and routes taps on its buy button. SetCar looks up the car's
 * model by string id and renders it through a dedicated camera into a RenderTexture shown by the
 * RawImage, then adds the car's effect. Start hooks the tap and the car-acquired event. When the
 * player gets this car, the slot destroys itself, and OnDestroy unhooks the event and frees the
 * texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapCarItemComponent : MonoBehaviour
{
    [SerializeField] private RawImage m_carImage;
    [SerializeField] private Transform m_carPos;
    [SerializeField] private Camera m_carCamera;
    [SerializeField] private CarModelDataList m_carModelDataList;
    [SerializeField] private float m_car_size_rate = 0.4f;
    [SerializeField] private GameObject m_buyBtn;

    private RenderTexture m_carRT;
    private int m_carId;
    [HideInInspector] public int CarId { get { return m_carId; } }

    void Start()
    {
        UIEventListener.Get(m_buyBtn).onClick = ClickHandler;
        CarConfigManager.Instance.OnGetCar += OnGetCar;
    }

    public void SetCar(int carID)
    {
        m_carId = carID;

        string carStrID = CarConfigManager.Instance.GetStrId(m_carId);
        CarModel carModel = m_carModelDataList.CarModels.Find(model => model.ItemId == carStrID);
        // A car with no entry in the model list leaves the slot unrendered.
        if (carModel != null)
        {
            GameObject carObj;
            m_carCamera.backgroundColor = Color.clear;
            m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
            m_carImage.gameObject.SetActive(true);
            // Each call creates a fresh 500x256 texture with a 24-bit depth buffer, along with a
            // new material.
            m_carRT = new RenderTexture(500, 256, 24);
            m_carRT.Create();
            m_carCamera.targetTexture = m_carRT;
            m_carImage.texture = m_carRT;
            carObj = Instantiate(carModel.ModelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            carObj.transform.SetParent(m_carPos.transform, false);
            Transform shadow = carObj.transform.Find("shadow");
            if (shadow != null)
                shadow.gameObject.SetActive(false);

            
            // The model is moved onto m_carPos's layer.
            int layer = m_carPos.gameObject.layer;
            CommonFunction.SetLayer(carObj.transform, layer);

            GameObject effectObj = CarConfigManager.Instance.AddCarEffect(CarConfigManager.Instance.GetStrId(m_carId), carObj, m_car_size_rate);

            // For this one car id, a single named particle child of the effect is hidden.
            if (effectObj != null && m_carId == 10010)
            {
                var tempObj = effectObj.transform.Find("Particle System (2)");
                if (tempObj != null)
                    tempObj.gameObject.SetActive(false);
            }
        }
    }

    void ClickHandler(GameObject go)
    {
        // Only three car ids react to a tap, each opening its own panel; a tap on any other car
        // does nothing.
        if (m_carId == 10180)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Royal);
            return;
        }
        if (m_carId == 10190)
        {
            HUIManager.Instance.ShowVipPopupView();
            return;
        }
        if (m_carId == 10010)
        {
            HUIManager.Instance.ShowFirstPackageView(FirstPackageType.Fury);
            return;
        }
    }

    void OnGetCar(string carStrID)
    {
        if (m_carId == CarConfigManager.Instance.GetIntId(carStrID))
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        CarConfigManager.Instance.OnGetCar -= OnGetCar;
        if (m_carRT != null)
        {
            // The camera is detached before the texture is released and destroyed.
            m_carCamera.targetTexture = null;
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
    }
}
