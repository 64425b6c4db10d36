using Branevia.HorizonChase.UINavigation.Helper;
using Branevia.HorizonChase.UINavigation.UIAction;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One city button of a cup page on the world map; the map sorts the buttons by CityNumber and
/// pairs them with the cup's cities in that order. SetCity shows the city's name and its state:
/// unlocked (the profile holds its PlayerCity, given by PlayerItemValidator) or locked. A click on
/// an unlocked city opens the race selection of that city; the tutorial city plays the tutorial.
/// </summary>
public class CityButtonComponent : MonoBehaviour
{
    [SerializeField]
    private int m_cityNumber;

    [SerializeField]
    private UINavActionGroup m_actionGroupOverride = new UINavActionGroup();

    [SerializeField]
    private Text m_cityName;

    /// <summary>   The button of an unlocked city (its Button opens the races).   **/
    [SerializeField]
    private UINavControl m_unlockedControl;

    [SerializeField]
    private UINavControl m_lockedControl;

    /// <summary>   Shown on an unlocked, unfinished city while the garage offers its buy-car step.   **/
    [SerializeField]
    private GameObject m_buyCarWord;

    private City m_city;

    public int CityNumber
    {
        get { return m_cityNumber; }
    }

    public UINavActionGroup ActionGroupOverride
    {
        get { return m_actionGroupOverride; }
    }

    /// <summary>
    /// The control of the button state that SetCity showed (locked or unlocked).
    /// </summary>
    public UINavControl ActiveControl
    {
        get { return IsUnlocked ? m_unlockedControl : m_lockedControl; }
    }

    private bool IsUnlocked
    {
        get { return m_city != null && PlayerItemContainer.Instance.HasPlayerItem(m_city.ItemId); }
    }

    private void Awake()
    {
        Button button = m_unlockedControl.GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    public void SetCity(City p_city)
    {
        m_city = p_city;
        m_cityName.text = TextLocalization.Localize(p_city.ItemName);
        bool unlocked = IsUnlocked;
        m_unlockedControl.gameObject.SetActive(unlocked);
        m_lockedControl.gameObject.SetActive(!unlocked);
        m_buyCarWord.SetActive(false);
    }

    public void ShowBuyCarWord()
    {
        m_buyCarWord.SetActive(IsUnlocked && !UnlockManager.Instance.CheckCityFinished(m_city) && CanBuyCar());
    }

    /// <summary>
    /// The garage's buy-car step (CarSelectionView.SetupCars): the car of the switch
    /// buy_car_id_1800 (10120 by default), while that step is not passed, the player lacks the car
    /// and has its coin price.
    /// </summary>
    private static bool CanBuyCar()
    {
        if (TutorialManager.Instance.IsTutorialPassed(HTutorialType.BuyCar_2))
        {
            return false;
        }
        int carId = HSwitchManager.GetOrDefault("buy_car_id_1800", 10120);
        CarConfig config = CarConfigManager.Instance.GetCarConfig(carId);
        return config != null && !CarConfigManager.Instance.HasCar(carId) && CurrencyManager.Instance.GetCoin() >= config.Coin;
    }

    public void OnClick()
    {
        if (!IsUnlocked)
        {
            return;
        }
        WorldMapView map = RRMap.Instance.WorldMap;
        if (m_city.ItemId.Contains("tutorial"))
        {
            map.OnTutorialCupClick();
            return;
        }
        RaceSelectionView raceSelection = map.RaceSelection;
        raceSelection.gameObject.SetActive(true);
        raceSelection.PlayInAnimation();
        raceSelection.SetupTracks(m_city);
    }
}
