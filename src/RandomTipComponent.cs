/*
 * Picks a loading tip each time the object starts or is enabled. When the profile allows it, the
 * tip may promote a car the player does not own, along with its image, alpha texture and gradient
 * color; otherwise a random numbered generic tip is shown. Candidate cars are checked in order,
 * and each one adds its share to an accumulated chance that is compared against a single 0–99
 * roll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Links a car string id to the gradient top color used when that car's tip is shown.
/// </summary>
[System.Serializable]
public class CarTipColor {
    public string id;
    public Color color;
}

public class RandomTipComponent : MonoBehaviour {
    [SerializeField]
    private UnityEngine.UI.Text m_text;
    /// <summary>
    /// Both bounds are inclusive, because UpdateText adds 1 to the exclusive maximum of the integer
    /// Random.Range.
    /// </summary>
    [SerializeField]
    private int MinRange;
    [SerializeField]
    private int MaxRange;

    [SerializeField]
    private GameObject _carContainer;
    [SerializeField]
    private RawImage _carImage;
    [SerializeField]
    private CarTipColor[] _carColor;
    [SerializeField]
    private UIGradient _carGradient;

    private int _carAlphaTextureID;

    /// <summary>
    /// Each pair is a race id followed by the id of the car tied to it, as UpdateText reads them.
    /// Because the field starts filled, the switch lookup at the top of UpdateText runs only if the
    /// field has been set to null.
    /// </summary>
    private int[][] _bonusAwardCar = new int[][] {
        new int[] {10400, 10020},
        new int[] {30400, 10100},
        new int[] {50400, 10080}
    };

    // Use this for initialization
    void Start() {
        UpdateText();
    }

    void OnEnable() {
        UpdateText();
    }

    void UpdateText() {
        if (_bonusAwardCar == null) {
            string bonus_award_car = HSwitchManager.GetOrDefault("bonus_award_car", null);
            if (!string.IsNullOrEmpty(bonus_award_car))
                _bonusAwardCar = JsonFx.Json.JsonReader.Deserialize<int[][]>(bonus_award_car);
        }

        string str = null;
        string carStrId = null;
        // Car tips are considered only when a profile exists and its version is at least 3.
        if (UserProfilePersistence.Instance.UserProfile != null && UserProfilePersistence.Instance.UserProfile.UserProfileVersion >= 3) {
            int tempChance = 0;
            // Each candidate gets the next band of the roll. If the first car is missing in a
            // normal race in the Game scene, it takes 0–49 and the first missing bonus car takes
            // 50–99, so a roll of 70 picks the bonus car. Outside a normal race that first car
            // takes the whole 0–99 range.
            int temp = UnityEngine.Random.Range(0, 100);
            if (!CarConfigManager.Instance.HasCar(10050)) {
                if (LoadingManager.LoadedScene == EProjectScene.Game && StaticData.RaceType == RaceType.Normal) {
                    tempChance += 50;
                }
                else {
                    tempChance += 100;
                }
                if (temp < tempChance) {
                    carStrId = CarConfigManager.Instance.GetStrId(10050);
                    str = string.Format(TextLocalization.Localize("car_tip_sign_up"), TextLocalization.Localize(carStrId + "_name"));
                }
            }
            for (int i = 0; i < _bonusAwardCar.Length; i++) {
                // Once a tip is chosen, str is no longer empty, so later bonus cars are skipped.
                if (string.IsNullOrEmpty(str) && !CarConfigManager.Instance.HasCar(_bonusAwardCar[i][1]) && LoadingManager.LoadedScene == EProjectScene.Game && StaticData.RaceType == RaceType.Normal) {
                    tempChance += 50;
                    if (temp < tempChance) {
                        carStrId = CarConfigManager.Instance.GetStrId(_bonusAwardCar[i][1]);
                        str = string.Format(TextLocalization.Localize("car_tip_bonus_race"), TextLocalization.Localize("race_" + RaceManager.instance.GetNameByID(_bonusAwardCar[i][0])), TextLocalization.Localize(carStrId + "_name"));
                    }
                }
            }
        }

        if (string.IsNullOrEmpty(str)) {
            m_text.alignment = TextAnchor.LowerCenter;
            // The key is "tip_" plus a random number within the inclusive range.
            m_text.text = TextLocalization.Localize(string.Format("tip_{0}", UnityEngine.Random.Range(MinRange, MaxRange + 1).ToString()));

            if (_carContainer.activeSelf) {
                _carContainer.SetActive(false);
            }
        }
        else {
            m_text.alignment = TextAnchor.LowerLeft;
            m_text.text = str;

            if (!_carContainer.activeSelf) {
                _carContainer.SetActive(true);
            }
            _carImage.texture = Resources.Load<Texture>("UITexture/loading/" + carStrId);
            // A cached id of 0 is treated as not yet looked up.
            if (_carAlphaTextureID == 0) {
                _carAlphaTextureID = Shader.PropertyToID("_AlphaTex");
            }
            _carImage.material.SetTexture(_carAlphaTextureID, Resources.Load<Texture>("UITexture/loading/" + carStrId + "_Alpha"));
            // The first entry whose id matches sets the gradient. With no match, the gradient
            // keeps its previous color.
            for (int i = 0; i < _carColor.Length; i++) {
                if (_carColor[i].id == carStrId) {
                    _carGradient.topColor = _carColor[i].color;
                    break;
                }
            }
        }
    }
}
