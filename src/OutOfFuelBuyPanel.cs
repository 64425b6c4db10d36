/*
 * Offers a refuel when the player's car runs out of fuel during a race. Start polls every 0.2
 * seconds until the race ends or the refuel count reaches _maxBuyTimes. When fuel drops below 1,
 * it may first show a relive package view, then the buy panel, which in normal and endless races
 * also pauses time and disables UI navigation. Watching a video or buying with diamonds ends in
 * DoRegainFuel, which counts the refuel and refills the tank. A fuel-regain event from the tank
 * resets the closed and package flags, so the next empty tank can show the panel again.
 */
using Branevia.HorizonChase.UINavigation.Context;
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OutOfFuelBuyPanel : MonoBehaviour
{
    [SerializeField]
    GameObject _view;
    [SerializeField]
    Text _txtDiamond;
    [SerializeField]
    TextWithImageHelper _txtContent;
    [SerializeField]
    GameObject _btnWatch;

    int _itemBuyTimes = 0;

    /// <summary>
    /// Awake may replace these defaults with remote switch values.
    /// </summary>
    int _watchFuelCount = 3;
    int _fuelUnit = 10;
    int _maxBuyTimes = 3;

    /// <summary>
    /// One commodity ID per refuel, indexed by BuyFuelTimes, so it needs at least _maxBuyTimes
    /// entries; the default three IDs cover indices 0 to 2.
    /// </summary>
    int[] _diamondCommodityIDs;
    bool _isShowing = false;
    /// <summary>
    /// Set by Close and cleared on fuel regain; while set, polling keeps the panel hidden.
    /// </summary>
    bool _isClosed = false;

    bool _hasShowRelivePackage = false;
    bool _isShowingRelivePackage = false;
    InGameRelivePackageView m_relivePackageView = null;

    void Awake()
    {
        _watchFuelCount = HSwitchManager.GetOrDefault("watch_fuel_count", 3);
        string diamondBuyFuelArray = HSwitchManager.GetOrDefault("diamond_to_buy_fuel_ids", "[93010001,93010001,93010001]");
        _diamondCommodityIDs = JsonMapper.ToObject<int[]>(diamondBuyFuelArray);
        _fuelUnit = HSwitchManager.GetOrDefault("fuel_unit", 10);
        // Marking the panel as showing first lets the _ShowBuy(false) call pass its same-state
        // check and run the hide branch.
        _isShowing = true;
        _ShowBuy(false);
        _txtContent.Init();

        // The panel disables itself when in-game fuel buying is switched off or the race item ID
        // contains "tutorial".
        if ( HSwitchManager.GetOrDefault("can_buy_fuel_in_game", 0) < 1 
            || StaticData.Race.ItemId.Contains("tutorial"))
        {
            gameObject.SetActive(false);
        }
       
    }

    void _OnInitComplete()
    {
        // Unsubscribes so this handler runs once, then listens for fuel being regained on the
        // player's tank.
        RRApplication.Instance.onInitializationComplete -= _OnInitComplete;
        RRApplication.Instance.Game.PlayerCar.FuelTank.OnFuelRegain += _OnFuelRegain;
    }

    void _OnFuelRegain()
    {
        _isClosed = false;
        _hasShowRelivePackage = false;
    }

    IEnumerator Start()
    {
        RRApplication.Instance.onInitializationComplete += _OnInitComplete;

        while (!RRApplication.Instance.Game.HasGameFinished && RRApplication.Instance.Game.BuyFuelTimes < _maxBuyTimes)
        {
            yield return new WaitForSeconds(0.2f);
            // The buy panel is wanted only when fuel is below 1, the player has not closed it and
            // no relive package is on screen; otherwise it is hidden.
            if (RRApplication.Instance.Game.PlayerCar.FuelTank.CurrentTotalFuelLevel < 1 && !_isClosed && !_isShowingRelivePackage)
            {
                if (StaticData.RaceType == RaceType.Normal || StaticData.RaceType == RaceType.Endless)
                {
                    // In normal and endless races, the relive package is offered once per empty
                    // tank before the buy panel; continue skips the buy panel on this poll.
                    if(!_hasShowRelivePackage && ActivityManager.instance.NeedShowRelivePackage())
                    {
                        _hasShowRelivePackage = true;
                        ShowRelivePackage();
                        continue;
                    }
                }
                
                _ShowBuy(true);
            }
            else
            {
                _ShowBuy(false);
            }
        }

        // Once the loop ends, the panel is hidden and any relive package view is destroyed.
        _ShowBuy(false);
        CloseRelivePackage();
    }

    void _ShowBuy(bool flag)
    {
        // Repeated calls with the same state do nothing, so polling does not re-pause, re-count or
        // re-log on every tick.
        if (flag == _isShowing)
            return;
        _isShowing = flag;
        if (flag)
        {
            _CheckWatchState();
            // Counts how often the panel was shown, separately from BuyFuelTimes, which counts
            // completed refuels.
            RRApplication.Instance.Game.ShowBuyFuelTimes++;

            // Shows the price of the commodity for the next refuel: after one purchase,
            // BuyFuelTimes is 1 and the second ID is used.
            var commodity = CommodityManager.Instance.GetCommodity(_diamondCommodityIDs[RRApplication.Instance.Game.BuyFuelTimes]);

            _txtDiamond.text = commodity.Price.ToString();
            _txtContent.SetText(string.Format(TextLocalization.Localize("out_of_fuel_buy_content"), commodity.ItemID, commodity.Amount));
            _txtContent.Align(TextAlignment.Center);
            _view.SetActive(true);
            HSDKManager.DlogCustomEventFlow("popup_relive_show", string.Empty, string.Empty, string.Empty);

            if (StaticData.RaceType == RaceType.Normal || StaticData.RaceType == RaceType.Endless)
            {
                if (UINavContextManager.Instance)
                    UINavContextManager.Instance.SetActive(false);
                TimeManager.Pause(true);
            }
        }
        else
        {
            _view.SetActive(false);

            if (StaticData.RaceType == RaceType.Normal || StaticData.RaceType == RaceType.Endless)
            {
                if (UINavContextManager.Instance)
                    UINavContextManager.Instance.SetActive(true);
                TimeManager.Unpause();
            }
        }
    }

    void _CheckWatchState()
    {
        if (StaticData.RaceType == RaceType.Normal || StaticData.RaceType == RaceType.Endless)
        {
            // The watch button appears only in normal or endless races, before any refuel, and
            // when a revive video is available.
            if (RRApplication.Instance.Game.BuyFuelTimes < 1 && AdvertisementManager.instance.CanShowVideo(VideoIdentifier.Revive_NormalGame))
            {
                if (!_btnWatch.activeSelf)
                {
                    _btnWatch.SetActive(true);
                }
                return;
            }
        }
        if (_btnWatch.activeSelf)
        {
            _btnWatch.SetActive(false);
        }
    }

    private void DoRegainFuel(float fuel)
    {
        HSDKManager.DlogCustomEventFlow("popup_relive_buy_success", string.Empty, string.Empty, string.Empty);
        RRApplication.Instance.Game.BuyFuelTimes++;
        RRApplication.Instance.Game.PlayerCar.RegainFuel(fuel);
    }

    public void Watch()
    {
        if(RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }

        AdvertisementManager.instance.WatchVideo(VideoIdentifier.Revive_NormalGame, (suceess, reward) =>
        {
            if (suceess)
            {
                // With the defaults, this regains 3 × 10 = 30 fuel.
                DoRegainFuel(_watchFuelCount * _fuelUnit);
            }
        });
    }

    public void DiamondBuy()
    {
        if(RRApplication.Instance.Game.HasGameFinished)
        {
            return;
        }

        int commodityId = _diamondCommodityIDs[RRApplication.Instance.Game.BuyFuelTimes];
        CommodityConfig item = CommodityManager.Instance.GetCommodity(commodityId);
        // An affordable item is bought directly and regains Amount × _fuelUnit; for example,
        // Amount 2 gives 20 with the default unit.
        if (CommodityManager.Instance.CheckCommodity(item, 1))
        {
            HSDKManager.DlogCustomEventFlow("popup_relive_buy_btn", string.Empty, string.Empty, string.Empty);
            CommodityManager.Instance.BuyCommodity(item, false, true, delegate (bool isSuccess)
            {
                if (isSuccess)
                {
                    DoRegainFuel(item.Amount * _fuelUnit);
                }
            }, 1);
        }
        else
        {
            // When the player lacks diamonds, other race types and setups without payment just
            // show a hint; normal and endless races with payment available offer an urgent
            // purchase instead.
            if(StaticData.RaceType != RaceType.Normal && StaticData.RaceType != RaceType.Endless)
            {
                HHintPanel.Show(TextLocalization.Localize("not_enough_diamond"), 3.0f);
            }
            else if (CommodityManager.Instance.CanPayment)
            {
                CommodityManager.Instance.BuyUrgentCommodity(commodityId, delegate (bool isSuccess)
                    {
                        if (isSuccess)
                        {
                            DoRegainFuel(item.Amount * _fuelUnit);
                        }
                    }, false, 1);
            }
            else
            {
                HHintPanel.Show(TextLocalization.Localize("not_enough_diamond"), 3.0f);
            }
        }
    }

    private void ShowRelivePackage()
    {
        // Keeps a second view from opening while one is shown.
        if (_isShowingRelivePackage)
        {
            return;
        }

        _isShowingRelivePackage = true;
        // The completion callback clears the showing flag, which lets the next poll show the buy
        // panel.
        m_relivePackageView = HUIManager.Instance.ShowInGameRelivePackageView(ShowRelivePackageComplete);
    }

    private void ShowRelivePackageComplete()
    {
        _isShowingRelivePackage = false;
    }

    private void CloseRelivePackage()
    {
        if (m_relivePackageView != null)
        {
            UnityEngine.Object.Destroy(m_relivePackageView.gameObject);
        }
    }

    public void Close()
    {
        // Hides the panel and keeps it hidden until the next fuel regain clears the flag.
        _isClosed = true;
        _ShowBuy(false);
    }
}
