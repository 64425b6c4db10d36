/*
 * Shows one player slot in the match lobby. An empty slot shows a waiting label; a filled slot
 * shows the avatar, the name and a 3D car drawn by a dedicated camera into a RenderTexture that a
 * RawImage displays. SetPlayerInfo only reacts to the slot changing between empty and filled.
 * OnDisable frees the car model and texture and clears the player, so each enable starts from an
 * empty slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class PKMatchPlayerItem : MonoBehaviour
{
    [SerializeField] private RawImage m_avatar;
    [SerializeField] private Text m_playerName;
    [SerializeField] private CarModelDataList m_carModelDataList;
    [SerializeField] private RawImage m_carImage;
    [SerializeField] private Camera m_carCamera;
    [SerializeField] private Transform m_carPos;

    /// <summary>
    /// The car instance and its texture are owned here and destroyed when the slot empties or is
    /// disabled.
    /// </summary>
    private GameObject m_carModel;
    private RenderTexture m_carRT;
    private HNetPlayerData m_playerInfo;

    private void OnEnable()
    {
        m_playerName.text = TextLocalization.Localize("match_wait_player");
        m_carImage.gameObject.SetActive(false);
        m_avatar.gameObject.SetActive(false);
    }

    public void SetPlayerInfo(HNetPlayerData playerInfo)
    {
        // && binds tighter than ||, so this is true only for empty to filled or filled to empty;
        // replacing one player with another while filled is ignored.
        if (playerInfo != null && m_playerInfo == null || playerInfo == null && m_playerInfo != null)
        {
            m_playerInfo = playerInfo;
            UpdatePlayerInfo();
        }
    }

    private void UpdatePlayerInfo()
    {
        if (m_playerInfo == null)
        {
            m_playerName.text = TextLocalization.Localize("match_wait_player");
            if (m_carModel != null)
            {
                GameObject.Destroy(m_carModel);
            }
            if (m_carRT != null)
            {
                // The camera's target is detached before the texture is released and destroyed.
                m_carCamera.targetTexture = null;
                m_carRT.Release();
                GameObject.Destroy(m_carRT);
            }
            m_avatar.gameObject.SetActive(false);
            m_carImage.gameObject.SetActive(false);
        }
        else
        {
            m_avatar.gameObject.SetActive(true);
            SpriteHelper.SetPhoto(m_avatar, m_playerInfo.avatar, true);
            m_playerName.text = m_playerInfo.userName;

            // The car is matched by ItemId against the player's carID; if none matches, the car
            // image stays hidden.
            CarModel carModel = m_carModelDataList.CarModels.Find((CarModel model) =>
            {
                return model.ItemId == m_playerInfo.carID;
            });
            if (carModel != null)
            {
                m_carImage.gameObject.SetActive(true);
                // 500 by 360 pixels with a 24-bit depth buffer.
                m_carRT = new RenderTexture(500, 360, 24, RenderTextureFormat.ARGB32);
                m_carCamera.targetTexture = m_carRT;
                m_carImage.texture = m_carRT;
                m_carModel = GameObject.Instantiate(carModel.ModelPrefab, Vector3.zero, Quaternion.identity);
                // Passing false keeps the model's local position at the anchor instead of its
                // world origin.
                m_carModel.transform.SetParent(m_carPos.transform, false);
                int layer = m_carPos.gameObject.layer;
                CommonFunction.SetLayer(m_carModel.transform, layer);
            }
        }
    }


    private void OnDisable()
    {
        if (m_carModel != null)
        {
            GameObject.Destroy(m_carModel);
        }
        if (m_carRT != null)
        {
            m_carCamera.targetTexture = null;
            m_carRT.Release();
            GameObject.Destroy(m_carRT);
        }
        // Cleared so that after re-enabling, SetPlayerInfo treats the slot as empty and rebuilds
        // it.
        m_playerInfo = null;
    }
}
