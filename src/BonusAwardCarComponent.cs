/*
 * Shows a car model inside the UI. The model prefab is found by string ID and placed under a
 * dedicated camera, which renders into a RenderTexture displayed by a RawImage. OnDestroy detaches
 * and releases that texture.
 */
using UnityEngine;
using UnityEngine.UI;

public class BonusAwardCarComponent : MonoBehaviour
{
    [SerializeField]
    private RawImage m_carImage;
    [SerializeField]
    private Transform m_carPos;
    [SerializeField]
    private Camera m_carCamera;
    [SerializeField]
    private CarModelDataList m_carModelDataList;
    private RenderTexture m_carRT;

    public void SetCar(int carID)
    {
        string carStrID = CarConfigManager.Instance.GetStrId(carID);
        // The integer car ID is first mapped to its string ID, then matched against ItemId. If no
        // model matches, nothing on screen changes.
        CarModel model = m_carModelDataList.CarModels.Find((CarModel m) => { return m.ItemId == carStrID; });
        if (model != null)
        {
            // The clear background together with the transparent masked material lets the car
            // appear without a backdrop over the UI.
            m_carCamera.backgroundColor = Color.clear;
            m_carImage.material = new Material(Shader.Find("Unlit/Transparent Masked"));
            m_carImage.gameObject.SetActive(true);
            // A 500x256 ARGB32 target with a 24-bit depth buffer; the camera draws into it and the
            // RawImage shows it.
            m_carRT = new RenderTexture(500, 256, 24, RenderTextureFormat.ARGB32);
            m_carRT.Create();
            m_carCamera.targetTexture = m_carRT;
            m_carImage.texture = m_carRT;
            GameObject car = Instantiate(model.ModelPrefab, Vector3.zero, Quaternion.identity);
            car.transform.SetParent(m_carPos.transform,false);
            Transform shadow = car.transform.Find("shadow");
            if (shadow != null)
            {
                shadow.gameObject.SetActive(false);
            }
            // The car and all its children take m_carPos's layer, so they render on the same layer
            // as that anchor.
            int layer = m_carPos.gameObject.layer;
            CommonFunction.SetLayer(car.transform,layer);

            CarConfigManager.Instance.AddCarEffect(carStrID,car,0.1f);
        }
    }

    private void OnDestroy()
    {
        if (m_carRT != null)
        {
            // The camera is detached before Release, so it never renders into a texture that has
            // already been freed.
            m_carCamera.targetTexture = null;
            m_carRT.Release();
            DestroyImmediate(m_carRT);
            m_carRT = null;
        }
        
    }
}
