// The start (stand-in for the Unity player): the table of scenes. Scenes are not written; for each scene
// name the code loads, this says which objects and components (by type name) the code expects there, and
// the few Inspector wirings the code depends on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

static class Scenes
{
    // scene name -> objects: "path: Component, Component", or "path = prefab" (a Resources prefab). The
    // native side sends its answers to the object named HUnityCallbacks: it sits under HTimeManager,
    // which keeps itself across scene loads.
    public static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>
    {
        ["boot"] = new[] {
            "Bootstrap: Bootstrap", "Bootstrap/Logo: SpriteRenderer",
            "HTimeManager: HTimeManager", "HTimeManager/HUnityCallbacks: HUnityCallbacks",
            "DoctorAudio: DoctorAudio", "HNGGamepadController: HNGGamepadController", "HImageCacheManager: HImageCacheManager" },
        ["Scenes/title"] = new[] {
            "UICanvas: Canvas, RRUIManager, RRScene", "UICanvas/Splash: SplashScreenManager",
            "UICanvas/ResourceDownload: ResourceDownloadView", "UICanvas/ResourceDownload/Name: Image",
            "UICanvas/ResourceDownload/Name/Text: Text", "UICanvas/ResourceDownload/Name/RandomName: Button",
            "UICanvas/ResourceDownload/Name/Tween: Animation",
            "UICanvas/BtnTouchToStart: Button, TitleScreenFunctions", "UICanvas/SnsLoginBar: SnsLoginBar" },
        ["Scenes/preload"] = new[] { "ResourceMapper = ResourceMapper" },
        ["loading"] = new string[0],
        ["map"] = new[] {
            "ResourceMapper = ResourceMapper", "GlobalConfiguration = Race/GlobalConfiguration", "ModalManager = ModalManager", "Map: RRMap, EnvironmentManager, UINavContextManager, UIHNavContextManager",
            "AudioManager: AudioManager",
            "Map/UICamera: Camera", "Map/UICanvas: Canvas, MapHudView", "Map/UICanvas/MapMail: MapMailView", "Map/UICanvas/MapMail/Badge:",
            "Map/UICanvas/MapMail/Badge/Count: Text", "Map/UICanvas/MapMail/OptionsBadge:", "Map/UICanvas/MapMail/OptionsBadge/Count: Text",
            "Map/UICanvas/_mainmap: WorldMapView", "Map/UICanvas/_mainmap/Service:", "Map/UICanvas/_mainmap/Service/Box:",
            "Map/UICanvas/_mainmap/Service/Box/CustomService: Button", "Map/UICanvas/_mainmap/Video:",
            "Map/UICanvas/_mainmap/Video/Box:", "Map/UICanvas/_mainmap/Video/Box/Video: Button",
            "Map/UICanvas/_mainmap/DayPackage:", "Map/UICanvas/_mainmap/DayPackage/Button: Button",
            "Map/UICanvas/_mainmap/BroadcastStart:", "Map/UICanvas/_mainmap/BroadcastStart/Button: Button",
            "Map/UICanvas/_mainmap/YybGift:", "Map/UICanvas/_mainmap/YybGift/Button: Button",
            "Map/UICanvas/_mainmap/VideoCar:", "Map/UICanvas/_mainmap/VideoCar/Button: Button",
            "Map/UICanvas/_mainmap/Transition: Animator, MapTransitionAnimatorEventListener",
            "Map/UICanvas/_mainmap/map_scroll_rect: ScrollRect, ScrollRectSnap, CityButtonActivator", "Map/UICanvas/_mainmap/map_scroll_rect/map:", "Map/UICanvas/_mainmap/map_scroll_rect/map/points:",
            "Map/UICanvas/_mainmap/select_track: RaceSelectionView, UIAnimationComponent, Animation", "Map/UICanvas/_mainmap/select_car: CarSelectionView, UIAnimationComponent",
            "Map/UICanvas/_mainmap/RaceShop: RaceShopView, UIAnimationComponent",
            "Map/UICanvas/_mainmap/select_track/Races3: RaceSelectionComponent, ToggleGroup",
            "Map/UICanvas/_mainmap/select_track/Races3/Race1: NormalRaceComponent", "Map/UICanvas/_mainmap/select_track/Races3/Race2: NormalRaceComponent",
            "Map/UICanvas/_mainmap/select_track/Races3/Race3: NormalRaceComponent", "Map/UICanvas/_mainmap/select_track/Next: Button",
            "Map/UICanvas/_mainmap/select_track/RaceName: Text", "Map/UICanvas/_mainmap/select_track/CupName: Text",
            "Map/UICanvas/_mainmap/select_car/Next: Button",
            "Map/UICanvas/Broadcast: BroadcastView",
            "Map/UICanvas/_mainmap/Activity: Button",
            "Map/UICanvas/_mainmap/m_task_button: Button", "Map/UICanvas/_mainmap/m_task_button/task_button:",
            "Map/UICanvas/_mainmap/m_task_button/task_button/image:", "Map/UICanvas/_mainmap/m_task_button/task_button/image/icon:",
            "Map/UICanvas/_mainmap/CoinShop: Button", "Map/UICanvas/_mainmap/DiamondShop: Button",
            "Map/UICanvas/_mainmap/Garage: Button",
            "Map/UICanvas/_mainmap/select_car/Cars: ScrollRect, ScrollRectSnap", "Map/UICanvas/_mainmap/select_car/Cars/cars:", "Map/UICanvas/_mainmap/select_car/ArrowLeft: EventTrigger", "Map/UICanvas/_mainmap/select_car/ArrowRight: EventTrigger",
            "Map/UICanvas/_mainmap/select_car/Title:", "Map/UICanvas/_mainmap/select_car/Title/Name: Text", "Map/UICanvas/_mainmap/select_car/Title/Level: Text", "Map/UICanvas/_mainmap/select_car/Back: Button",
            "Map/UICanvas/_mainmap/select_car/bottom_bar:", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group:", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade:", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade:", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade/imagePanel:", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade/imagePanel/image:",
            "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade/imagePanel/image/text: Text", "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade/imagePanel/image/text/icon: Image",
            "Map/UICanvas/_mainmap/select_car/MaxUpgrade:", "Map/UICanvas/_mainmap/select_car/MaxUpgrade/Button:", "Map/UICanvas/_mainmap/select_car/Share:", "Map/UICanvas/_mainmap/select_car/Share/Button:", "Map/UICanvas/_mainmap/select_car/Blocked:", "Map/UICanvas/_mainmap/select_car/Blocked/Text: Text", "Map/UICanvas/_mainmap/select_car/Blocked/Anim: Animation",
            "Map/UICanvas/_mainmap/select_car/Buy:", "Map/UICanvas/_mainmap/select_car/Buy/imagePanel:", "Map/UICanvas/_mainmap/select_car/Buy/imagePanel/image:", "Map/UICanvas/_mainmap/select_car/Buy/imagePanel/image/text: Text", "Map/UICanvas/_mainmap/select_car/Buy/imagePanel/image/text/icon: Image",
            "Map/UICanvas/_mainmap/select_car/ToGet:", "Map/UICanvas/_mainmap/select_car/ToGet/imagePanel:", "Map/UICanvas/_mainmap/select_car/ToGet/imagePanel/image:", "Map/UICanvas/_mainmap/select_car/ToGet/imagePanel/image/text: Text",
            "Map/UICanvas/_mainmap/select_car/ToGet/imagePanel/image/text/icon: Image", "Map/UICanvas/_mainmap/select_car/ToGet/under_text: Text",
            "Map/UICanvas/_mainmap/m_arena_button:", "Map/UICanvas/_mainmap/m_ladder_button:", "Map/UICanvas/_mainmap/m_rally_button:",
            "Map/UICanvas/_mainmap/m_ui_tween_optionMenu: UITweenPosition", "Map/UICanvas/_mainmap/m_ui_tween_optionMenu/Options: Button",
            "Map/UICanvas/_mainmap/m_feedbackBtn: Button",
            "Map/UICanvas/Options = UI/Options", "Map/UICanvas/_mainmap/m_mapNavContext: UINavContext", "Map/CameraModeController: CameraModeController",
            "Map/UICanvas/_mainmap/RedEnvelope: RedEnvelopeView",
            "Map/UICanvas/_mainmap/ChineseNewYear: SpecialEventView",
            "Map/Sounds:", "Map/Sounds/sfx_ui_firecrackers: SoundGroup", "Map/Sounds/sfx_ui_firecrackers/Variation: AudioSource, SoundVariation",
            "Map/Sounds/sfx_ui_boom_redenvelope: SoundGroup", "Map/Sounds/sfx_ui_boom_redenvelope/Variation: AudioSource, SoundVariation",
            "Map/UICanvas/_mainmap/m_btnEndless:", "Map/UICanvas/_mainmap/EndlessGarage:", "Map/UICanvas/_mainmap/select_car/StartGame:",
            "Map/UICanvas/_mainmap/RaceShop/Anim: Animation", "Map/UICanvas/_mainmap/RaceShop/Slots:", "Map/UICanvas/_mainmap/RaceShop/Slots/Slot: RaceShopSlotComponent", "Map/UICanvas/_mainmap/RaceShop/Slots/Slot/Count:", "Map/UICanvas/_mainmap/RaceShop/Slots/Slot/Count/Text: Text",
            "Map/UICanvas/_mainmap/RaceShop/Car:", "Map/UICanvas/_mainmap/RaceShop/Car/Stage:", "Map/UICanvas/_mainmap/RaceShop/Car/Stage/Pos:", "Map/UICanvas/_mainmap/RaceShop/PopUp:", "Map/UICanvas/_mainmap/RaceShop/PopUp/Image: RawImage",
            "Map/UICanvas/_mainmap/Title: UIAnimationComponent, Animation",
            "Map/UICanvas/_mainmap/PopUpBlocked: CupLockComponent, UIAnimationComponent, Animation", "Map/UICanvas/_mainmap/NextCup: Button, EventTrigger, UINavTriggerAction",
            "Map/UICanvas/_mainmap/PrevCup: EventTrigger, UINavTriggerAction",
            "Map/UICanvas/_mainmap/select_track/Races1: RaceSelectionComponent, ToggleGroup", "Map/UICanvas/_mainmap/select_track/Races1/Race1: NormalRaceComponent",
            "Map/UICanvas/_mainmap/select_track/Bonus: RaceSelectionComponent, ToggleGroup", "Map/UICanvas/_mainmap/select_track/Bonus/Race1: NormalRaceComponent",
            "Map/UICanvas/_mainmap/select_track/Back: EventTrigger, UINavTriggerAction", "Map/UICanvas/_mainmap/select_track/Races3/m_navContext: UINavContext",
            "Map/UICanvas/_mainmap/select_track/Races1/m_navContext: UINavContext", "Map/UICanvas/_mainmap/select_car/Nav: UINavContext" },
        ["tutorial"] = RaceScene, ["san_francisco_01"] = RaceScene, ["san_francisco_02"] = RaceScene, ["san_francisco_03"] = RaceScene,
        ["las_vegas_01"] = RaceScene,
        ["los_angeles_01"] = RaceScene, ["reno_01"] = RaceScene,
        ["game_over"] = new[] { "UICanvas: Canvas, GameOverView" },
        ["easter_egg"] = new[] { "UICanvas: Canvas, EasterEggView, LoadingAssist", "UICanvas/Cards:", "UICanvas/Cards/Card1: Animation",
            "UICanvas/Cards/Card2: Animation", "UICanvas/Cards/Card3: Animation", "UICanvas/Cards/Card4: Animation", "UICanvas/Cards/Card5: Animation",
            "UICanvas/Previous: Button", "UICanvas/Next: Button", "UICanvas/MapButton: Button, Animation" },
        ["endless_01"] = EndlessScene,
        ["01_congratulations_california"] = new[] { "Congratulations = UI/Congratulations" },
        ["arena_01"] = RaceScene,
        ["02_congratulations_nevada"] = new[] { "Congratulations = UI/Congratulations" },
    };

    // Every race scene: the managers RRApplication finds in the scene (the others it makes), the player's car and
    // the in-game UI. The race's own level (LevelData/<scene>_level) is wired in by WireRace.
    static string[] RaceScene => new[] {
        "ResourceMapper = ResourceMapper", "GlobalConfiguration = Race/GlobalConfiguration", "EnemyCarManager = Race/EnemyCarManager", "AudioManager: AudioManager",
        "PlayerCar = Race/PlayerCar", "IngameUI = UI/IngameUI", "RaceSounds = Audio/RaceSounds",
        "CameraModeController: CameraModeController", "Race: RRApplication", "Race/Level: LevelManager, RaceDataManager, SplineManager, EnvironmentManager, Animation", "Race/UI: UIManager", "Race/UI/Speech: SpeechController",
        "Race/Nav: UINavContextManager, UINavContext" };

    // The endless race scene: a race scene whose environment holds its weather (laps change it) and the
    // endless scoring.
    static string[] EndlessScene => RaceScene.Select(o => o.StartsWith("Race/Level:") ? o + ", WeatherEventDispatcher" : o)
        .Concat(new[] { "Race/Level/rain:", "Race/Level/snow:", "Race/Endless: EndlessProcess" }).ToArray();

    // Inspector wirings: "path:Component.field" = "path" (an object, or the named component on it).
    static readonly Dictionary<string, string> Fields = new Dictionary<string, string>
    {
        ["Bootstrap:Bootstrap.renderer"] = "Bootstrap/Logo:SpriteRenderer",
        ["UICanvas/Splash:SplashScreenManager._btnTouchToStart"] = "UICanvas/BtnTouchToStart:Button",
        ["UICanvas/Splash:SplashScreenManager._snsLoginBar"] = "UICanvas/SnsLoginBar",
        ["UICanvas/ResourceDownload:ResourceDownloadView._splashScreenManager"] = "UICanvas/Splash:SplashScreenManager",
        ["UICanvas/ResourceDownload:ResourceDownloadView.m_txtName"] = "UICanvas/ResourceDownload/Name/Text:Text",
        ["UICanvas/ResourceDownload:ResourceDownloadView.m_buttonRandomName"] = "UICanvas/ResourceDownload/Name/RandomName",
        ["UICanvas/ResourceDownload:ResourceDownloadView.m_randomNameAnim"] = "UICanvas/ResourceDownload/Name/Tween:Animation",
        ["UICanvas/SnsLoginBar:SnsLoginBar._splashScreenManager"] = "UICanvas/Splash:SplashScreenManager",
        ["UICanvas:RRUIManager.mainCanvas"] = "UICanvas",
        ["Map/UICanvas:Canvas.worldCamera"] = "Map/UICamera:Camera",
        ["Map/UICanvas/MapMail:MapMailView.m_mailCount"] = "Map/UICanvas/MapMail/Badge/Count:Text",
        ["Map/UICanvas/MapMail:MapMailView.m_mailCount_Options"] = "Map/UICanvas/MapMail/OptionsBadge/Count:Text",
        ["Map/UICanvas/_mainmap:WorldMapView.m_btnCustomServie"] = "Map/UICanvas/_mainmap/Service/Box/CustomService",
        ["Map/UICanvas/_mainmap:WorldMapView.m_btnVideo"] = "Map/UICanvas/_mainmap/Video/Box/Video",
        ["Map/UICanvas/_mainmap:WorldMapView.m_dayPackageButton"] = "Map/UICanvas/_mainmap/DayPackage/Button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_broadcastStart"] = "Map/UICanvas/_mainmap/BroadcastStart/Button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_yybGiftBtn"] = "Map/UICanvas/_mainmap/YybGift/Button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_videoCarBtn"] = "Map/UICanvas/_mainmap/VideoCar/Button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_snap"] = "Map/UICanvas/_mainmap/map_scroll_rect:ScrollRectSnap",
        ["Map/UICanvas/_mainmap:WorldMapView.m_buttonActivator"] = "Map/UICanvas/_mainmap/map_scroll_rect:CityButtonActivator",
        ["Map/UICanvas/_mainmap:WorldMapView.m_mapAnimator"] = "Map/UICanvas/_mainmap/Transition:Animator",
        ["Map/UICanvas/_mainmap:WorldMapView.m_raceSelectionView"] = "Map/UICanvas/_mainmap/select_track:RaceSelectionView",
        ["Map/UICanvas/_mainmap:WorldMapView.m_carSelectionView"] = "Map/UICanvas/_mainmap/select_car:CarSelectionView",
        ["Map/UICanvas/_mainmap:WorldMapView.m_RaceShopView"] = "Map/UICanvas/_mainmap/RaceShop:RaceShopView",
        ["Map/UICanvas/_mainmap:WorldMapView.BroadcastView"] = "Map/UICanvas/Broadcast:BroadcastView",
        ["Map/UICanvas/_mainmap/select_track:RaceSelectionView.m_carSelectionView"] = "Map/UICanvas/_mainmap/select_car:CarSelectionView",
        ["Map/UICanvas/_mainmap/RaceShop:RaceShopView.m_carSelectionView"] = "Map/UICanvas/_mainmap/select_car:CarSelectionView",
        ["Map/UICanvas/_mainmap/select_track:RaceSelectionView.m_background.RaceName"] = "Map/UICanvas/_mainmap/select_track/RaceName:Text",
        ["Map/UICanvas/_mainmap/select_track:RaceSelectionView.m_background.CupName"] = "Map/UICanvas/_mainmap/select_track/CupName:Text",
        ["Race/UI:UIManager.m_ingameUITransform"] = "IngameUI:Transform",
        ["Race/Nav:UINavContext.m_defaultNavActions.CancelAction"] = "IngameUI/HUD/PauseButton:UINavTriggerAction",
        ["Map/UICanvas/_mainmap/map_scroll_rect:ScrollRect.m_Content"] = "Map/UICanvas/_mainmap/map_scroll_rect/map:RectTransform",
        ["Map/UICanvas/_mainmap:WorldMapView.m_activityButton"] = "Map/UICanvas/_mainmap/Activity",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_carScrollRect"] = "Map/UICanvas/_mainmap/select_car/Cars:ScrollRect",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_carsParent"] = "Map/UICanvas/_mainmap/select_car/Cars/cars:RectTransform",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_goArrowLeft"] = "Map/UICanvas/_mainmap/select_car/ArrowLeft",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_goArrowRight"] = "Map/UICanvas/_mainmap/select_car/ArrowRight",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_title"] = "Map/UICanvas/_mainmap/select_car/Title/Name:Text",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_titleLevel"] = "Map/UICanvas/_mainmap/select_car/Title/Level:Text",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_raceButtonGO"] = "Map/UICanvas/_mainmap/select_car/Next",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_upgradeButton"] = "Map/UICanvas/_mainmap/select_car/bottom_bar/Upgrade_Group/Upgrade/Button_Upgrade",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_maxUpgradeButton"] = "Map/UICanvas/_mainmap/select_car/MaxUpgrade/Button",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_shareButton"] = "Map/UICanvas/_mainmap/select_car/Share/Button",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_carBlockedGO"] = "Map/UICanvas/_mainmap/select_car/Blocked",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_carBlocked_anim"] = "Map/UICanvas/_mainmap/select_car/Blocked/Anim:Animation",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_buyButton"] = "Map/UICanvas/_mainmap/select_car/Buy",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_toGetButton"] = "Map/UICanvas/_mainmap/select_car/ToGet",
        ["Map/UICanvas/_mainmap/RaceShop:RaceShopView.m_animation"] = "Map/UICanvas/_mainmap/RaceShop/Anim:Animation",
        ["Map/UICanvas/_mainmap/RaceShop:RaceShopView.m_slot"] = "Map/UICanvas/_mainmap/RaceShop/Slots/Slot",
        ["Map/UICanvas/_mainmap/RaceShop:RaceShopView.m_car_pos"] = "Map/UICanvas/_mainmap/RaceShop/Car/Stage/Pos:Transform",
        ["Map/UICanvas/_mainmap/RaceShop:RaceShopView.m_popUp_rawImage"] = "Map/UICanvas/_mainmap/RaceShop/PopUp/Image:RawImage",
        ["Map/UICanvas/_mainmap/RaceShop/Slots/Slot:RaceShopSlotComponent.m_text_count"] = "Map/UICanvas/_mainmap/RaceShop/Slots/Slot/Count/Text:Text",
        ["Map/UICanvas/_mainmap/RaceShop/Slots/Slot:RaceShopSlotComponent.m_View"] = "Map/UICanvas/_mainmap/RaceShop:RaceShopView",
        ["Map/UICanvas/_mainmap/select_car/Cars:ScrollRect.m_Content"] = "Map/UICanvas/_mainmap/select_car/Cars/cars:RectTransform",
        ["Map/UICanvas/_mainmap:WorldMapView.m_arena_button"] = "Map/UICanvas/_mainmap/m_arena_button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_ladder_button"] = "Map/UICanvas/_mainmap/m_ladder_button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_rally_button"] = "Map/UICanvas/_mainmap/m_rally_button",
        ["Map/UICanvas/_mainmap:WorldMapView.m_redEnvelope"] = "Map/UICanvas/_mainmap/RedEnvelope",
        ["Map/UICanvas/_mainmap:WorldMapView.m_btnEndless"] = "Map/UICanvas/_mainmap/m_btnEndless",
        ["Map/UICanvas/_mainmap/select_car:CarSelectionView.m_startGameButton"] = "Map/UICanvas/_mainmap/select_car/StartGame",
        ["Map/UICanvas/_mainmap:WorldMapView.m_uiTitle"] = "Map/UICanvas/_mainmap/Title:UIAnimationComponent",
        ["Map/UICanvas/_mainmap:WorldMapView.m_goPopUpBlocked"] = "Map/UICanvas/_mainmap/PopUpBlocked",
        ["Map/UICanvas/_mainmap:WorldMapView.m_uiPopUpBlocked"] = "Map/UICanvas/_mainmap/PopUpBlocked:UIAnimationComponent",
        ["Map/UICanvas/_mainmap:WorldMapView.m_nextCupAction"] = "Map/UICanvas/_mainmap/NextCup:UINavTriggerAction",
        ["Map/UICanvas/_mainmap:WorldMapView.m_prevCupAction"] = "Map/UICanvas/_mainmap/PrevCup:UINavTriggerAction",
        ["Map/UICanvas/_mainmap/NextCup:UINavTriggerAction.m_eventTrigger"] = "Map/UICanvas/_mainmap/NextCup:EventTrigger",
        ["Map/UICanvas/_mainmap/PrevCup:UINavTriggerAction.m_eventTrigger"] = "Map/UICanvas/_mainmap/PrevCup:EventTrigger",
        ["Map/UICanvas/_mainmap/select_track/Back:UINavTriggerAction.m_eventTrigger"] = "Map/UICanvas/_mainmap/select_track/Back:EventTrigger",
        ["Map/UICanvas/_mainmap/select_track/Races3/m_navContext:UINavContext.m_defaultNavActions.CancelAction"] = "Map/UICanvas/_mainmap/select_track/Back:UINavTriggerAction",
        ["Map/UICanvas/_mainmap/select_track/Races1/m_navContext:UINavContext.m_defaultNavActions.CancelAction"] = "Map/UICanvas/_mainmap/select_track/Back:UINavTriggerAction",
        ["Map:UINavContextManager.m_navContexts[0]"] = "Map/UICanvas/_mainmap/select_track/Races3/m_navContext:UINavContext",
        ["Map:UINavContextManager.m_navContexts[1]"] = "Map/UICanvas/_mainmap/select_track/Races1/m_navContext:UINavContext",
        ["Map:UINavContextManager.m_navContexts[2]"] = "Map/UICanvas/_mainmap/select_car/Nav:UINavContext",
        ["UICanvas:EasterEggView.m_rawCardList[0]"] = "UICanvas/Cards/Card1", ["UICanvas:EasterEggView.m_rawCardList[1]"] = "UICanvas/Cards/Card2",
        ["UICanvas:EasterEggView.m_rawCardList[2]"] = "UICanvas/Cards/Card3", ["UICanvas:EasterEggView.m_rawCardList[3]"] = "UICanvas/Cards/Card4",
        ["UICanvas:EasterEggView.m_rawCardList[4]"] = "UICanvas/Cards/Card5", ["UICanvas:EasterEggView.m_mapButton"] = "UICanvas/MapButton",
    };

    // Persistent onClick calls of buttons: "button path" = "path:Component.Method" (a method without arguments);
    // "path:GameObject.SetActive" shows that object.
    static readonly Dictionary<string, string> Listeners = new Dictionary<string, string>
    {
        ["Map/UICanvas/_mainmap/select_track/Next"] = "Map/UICanvas/_mainmap/select_track:RaceSelectionView.OnNextButtonClicked",
        ["Map/UICanvas/_mainmap/select_car/Next"] = "Map/UICanvas/_mainmap:WorldMapView.OnShowRaceShop",
        ["Map/UICanvas/_mainmap/RaceShop/m_button_normal_race"] = "Map/UICanvas/_mainmap:WorldMapView.OnRaceClick",
        ["Map/UICanvas/_mainmap/Activity"] = "Map/UICanvas:MapHudView.ShowActivity",
        ["Map/UICanvas/_mainmap/m_task_button"] = "Map/UICanvas:MapHudView.ShowTaskPanel",
        ["Map/UICanvas/_mainmap/CoinShop"] = "Map/UICanvas/_mainmap:WorldMapView.ShowCoinShopPanel",
        ["Map/UICanvas/_mainmap/DiamondShop"] = "Map/UICanvas/_mainmap:WorldMapView.ShowDiamondShopPanel",
        ["Map/UICanvas/_mainmap/DayPackage/Button"] = "Map/UICanvas/_mainmap:WorldMapView.ShowDayPackage",
        ["Map/UICanvas/Options/m_redeemButton"] = "Map/UICanvas/Options:OptionsView.OnShowRedeem",
        ["Map/UICanvas/Options/m_restorePurchaseButton"] = "Map/UICanvas/Options:OptionsView.RestorePurchase",
        ["Map/UICanvas/_mainmap/m_arena_button"] = "Map/UICanvas:MapHudView.OnArenaClick",
        ["Map/UICanvas/_mainmap/m_ladder_button"] = "Map/UICanvas:MapHudView.ShowLadder",
        ["Map/UICanvas/_mainmap/m_rally_button"] = "Map/UICanvas:MapHudView.ShowRally",
        ["Map/UICanvas/_mainmap/m_ui_tween_optionMenu/Options"] = "Map/UICanvas/Options:GameObject.SetActive",
        ["Map/UICanvas/_mainmap/m_feedbackBtn"] = "Map/UICanvas/_mainmap:WorldMapView.ShowFeedback",
        ["Map/UICanvas/_mainmap/m_btnEndless"] = "Map/UICanvas:MapHudView.ShowEndless",
        ["Map/UICanvas/_mainmap/EndlessGarage"] = "Map/UICanvas/_mainmap:WorldMapView.OnShowEndlessGarage",
        ["Map/UICanvas/_mainmap/select_car/StartGame"] = "Map/UICanvas/_mainmap:WorldMapView.OnRaceClick",
        ["Congratulations/Continue"] = "Congratulations:LoadingAssist.GoToMap",
        ["Map/UICanvas/_mainmap/NextCup"] = "Map/UICanvas/_mainmap/map_scroll_rect:ScrollRectSnap.SnapRight",
        ["UICanvas/Next"] = "UICanvas:EasterEggView.ShowNext", ["UICanvas/Previous"] = "UICanvas:EasterEggView.ShowPrevious",
        ["UICanvas/MapButton"] = "UICanvas:LoadingAssist.GoToMap",
    };

    // Panels that are active when their scene loads (their first OnEnable runs then) and hidden right after; the
    // Easter egg's cards and map button, which its view shows.
    static readonly string[] HiddenAfterLoad = { "Map/UICanvas/Options", "UICanvas/Cards/Card1", "UICanvas/Cards/Card2", "UICanvas/Cards/Card3",
        "UICanvas/Cards/Card4", "UICanvas/Cards/Card5", "UICanvas/MapButton" };

    // Calls a scene makes when it opens (in Unity its own Start or an animation's event): "path:Component.Method".
    static readonly string[] Opened = { "UICanvas:EasterEggView.ShowFirst" };

    // Inspector values: "path:Component.field" = the value (an enum member's name, a number or a string).
    static readonly Dictionary<string, string> Values = new Dictionary<string, string>
    {
        ["Map/UICanvas/_mainmap/m_mapNavContext:UINavContext.m_id"] = "WorldMap",
        ["Race/Nav:UINavContext.m_id"] = "Gameplay",
        ["Map/UICanvas/_mainmap/select_track/Races1:RaceSelectionComponent.m_isTutorial"] = "true",
        ["Map/UICanvas/_mainmap/select_track/Races3/m_navContext:UINavContext.m_id"] = "RaceSelection3",
        ["Map/UICanvas/_mainmap/select_track/Races1/m_navContext:UINavContext.m_id"] = "RaceSelectionTutorial",
        ["Map/UICanvas/_mainmap/select_car/Nav:UINavContext.m_id"] = "CarSelection",
    };

    // Persistent calls with an argument, or on an EventTrigger entry or a Toggle, in the prefab "listeners" form:
    // "holder path" = the calls, their paths under the holder. An EventTrigger entry they name is a pointer click.
    static readonly Dictionary<string, string> Calls = new Dictionary<string, string>
    {
        ["Map/UICanvas/_mainmap"] = @"[
            {'event': 'select_track/Back:EventTrigger.m_Delegates[0].callback', 'target': 'select_track:UIAnimationComponent.PlayBackward1xAndDeactivate', 'arg': 'select_track_out'},
            {'event': 'select_track/Back:EventTrigger.m_Delegates[0].callback', 'target': '.:WorldMapView.SetMapMainObjectsActive', 'arg': true},
            {'event': 'select_track/Back:EventTrigger.m_Delegates[0].callback', 'target': '.:WorldMapView.CheckCupLock'},
            {'event': 'select_track/Back:EventTrigger.m_Delegates[0].callback', 'target': '.:WorldMapView.ActivateNavContext'},
            {'event': 'select_track/Back:EventTrigger.m_Delegates[0].callback', 'target': 'select_track:RaceSelectionView.OnBackButtonClick', 'arg': './select_track/Back'},
            {'event': 'select_track/Races3/Race1/m_toggle:Toggle.onValueChanged', 'target': 'select_track:RaceSelectionView.OnDeselectRace'},
            {'event': 'select_track/Races3/Race2/m_toggle:Toggle.onValueChanged', 'target': 'select_track:RaceSelectionView.OnDeselectRace'},
            {'event': 'select_track/Races3/Race3/m_toggle:Toggle.onValueChanged', 'target': 'select_track:RaceSelectionView.OnDeselectRace'},
            {'event': 'select_track/Races1/Race1/m_toggle:Toggle.onValueChanged', 'target': 'select_track:RaceSelectionView.OnDeselectRace'},
            {'event': 'select_track/Bonus/Race1/m_toggle:Toggle.onValueChanged', 'target': 'select_track:RaceSelectionView.OnDeselectRace'}]",
    };

    // Race scenes whose Inspector holds another race's level: the bonus races run on the tracks of their cups.
    static readonly Dictionary<string, string> Levels = new Dictionary<string, string>
    {
        ["los_angeles_01"] = "san_francisco_01", ["reno_01"] = "las_vegas_01",
    };

    // "path" = the clip names its Animation must hold ("a, b"); "a 0.5" is a blank clip of that length in seconds (a
    // view that waits for its clip before it goes on, as the Easter egg's cards, sees it play).
    static readonly Dictionary<string, string> Clips = new Dictionary<string, string>
    {
        ["UICanvas/ResourceDownload/Name/Tween"] = "scale_tween",
        ["Map/UICanvas/_mainmap/select_car/Blocked/Anim"] = "unlock_car",
        ["Map/UICanvas/_mainmap/RaceShop/Anim"] = "raceShop_in, raceShop_out",
        ["Map/UICanvas/_mainmap/Title"] = "title_in",
        ["Map/UICanvas/_mainmap/PopUpBlocked"] = "pop_up_in",
        ["Map/UICanvas/_mainmap/select_track"] = "select_track_in, select_track_out",
        ["UICanvas/Cards/Card1"] = "card_in 0.5, card_out 0.5", ["UICanvas/Cards/Card2"] = "card_in 0.5, card_out 0.5",
        ["UICanvas/Cards/Card3"] = "card_in 0.5, card_out 0.5", ["UICanvas/Cards/Card4"] = "card_in 0.5, card_out 0.5",
        ["UICanvas/Cards/Card5"] = "card_in 0.5, card_out 0.5", ["UICanvas/MapButton"] = "next_button 0.5",
    };

    static Assembly[] _assemblies;

    public static Type FindType(string name)
    {
        _assemblies ??= new[] { typeof(GameObject).Assembly, LoadGame() }.Where(a => a != null).ToArray();
        foreach (var a in _assemblies)
        {
            // Unity binds a scene's scripts through their script assets; here a type is found by
            // its full or short name, the engine assembly first, and only Component types match,
            // so two types sharing a short name resolve to whichever comes first.
            var t = a.GetTypes().FirstOrDefault(x => (x.FullName == name || x.Name == name) && typeof(Component).IsAssignableFrom(x));
            if (t != null) return t;
        }
        return null;
    }

    static Assembly LoadGame()
    {
        try { return Assembly.Load("Game"); } catch { return null; }
    }

    public static void RegisterAll()
    {
        foreach (var scene in Table)
        {
            var objects = scene.Value;
            string name = scene.Key;
            // Unity loads scenes from scene assets in the build; here each table name gets a
            // builder that makes the scene's objects from its rows, with no asset behind it.
            EngineHost.RegisterScene(name, () => Build(objects, name));
        }
    }

    // Builds the objects inactive, wires and fills them, then activates the roots (so Awake sees a filled
    // object, as after a scene load in Unity).
    static void Build(string[] objects, string sceneName)
    {
        var made = new Dictionary<string, GameObject>();
        var roots = new List<GameObject>();
        var components = new List<Component>();
        foreach (var spec in objects)
        {
            if (spec.Contains('='))
            {
                var prefab = spec.Split('=');
                string at = prefab[0].Trim();
                int cut = at.LastIndexOf('/');
                var copy = (GameObject)(cut < 0 ? UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab[1].Trim()))
                    : UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefab[1].Trim()), made[at.Substring(0, cut)].transform));
                // Unity's Instantiate names the copy after the prefab with "(Clone)" appended; the
                // name is reset to the row's last path part, as a prefab instance saved in a scene
                // keeps its own name, so later path lookups find it.
                copy.name = at.Substring(cut + 1);
                made[at] = copy;
                continue;
            }
            var parts = spec.Split(':');
            string path = parts[0].Trim();
            int slash = path.LastIndexOf('/');
            var go = new GameObject(path.Substring(slash + 1));
            if (slash < 0) { go.SetActive(false); roots.Add(go); }
            else go.transform.SetParent(made[path.Substring(0, slash)].transform, false);
            made[path] = go;
            foreach (var typeName in parts[1].Split(',').Select(s => s.Trim()).Where(s => s.Length > 0))
            {
                var type = FindType(typeName);
                if (type == null) { Console.WriteLine($"[Player] {typeName} is not in the build yet; {path} goes without it"); continue; }
                // A listed type the object already has, such as Transform, is reused rather than
                // added again, since a row names each component the saved object carries once.
                components.Add(go.GetComponent(type) ?? go.AddComponent(type));
            }
        }
        foreach (var wire in Fields)
        {
            var target = wire.Key.Split(':');
            if (!made.ContainsKey(target[0])) continue;
            var member = target[1].Split('.');
            var owner = FindType(member[0]) is Type ot ? made[target[0]].GetComponent(ot) : null;
            var valuePath = wire.Value.Split(':');
            var vo = FindMade(made, valuePath[0]);
            object value = vo;
            if (value != null && valuePath.Length > 1) value = FindType(valuePath[1]) is Type vt ? vo.GetComponent(vt) : null;
            if (owner != null && value != null) SetMember(owner, member, 1, value);
        }
        foreach (var value in Values)
        {
            var target = value.Key.Split(':', '.');
            if (!made.TryGetValue(target[0], out var holder)) continue;
            var component = holder.GetComponent(FindType(target[1]));
            var field = component.GetType().GetField(target[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(component, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value.Value) : Convert.ChangeType(value.Value, field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
        }
        foreach (var c in components) EngineHost.FillSerializedFields(c);
        // A renderer of a scene draws with Unity's default material unless the scene gives it one.
        foreach (var c in components)
            foreach (var renderer in c.GetComponentsInChildren<Renderer>(true))
                if (renderer.sharedMaterial == null) renderer.sharedMaterial = new Material { name = "Default-Material" };
        // Animation clips the code plays by name (the art itself is not here: blank clips).
        foreach (var clip in Clips)
            if (made.TryGetValue(clip.Key, out var holder) && holder.GetComponent<Animation>() is Animation animation)
                foreach (var name in clip.Value.Split(", ").Select(c => c.Split(' ')))
                    animation.AddClip(new AnimationClip { length = name.Length > 1 ? float.Parse(name[1], System.Globalization.CultureInfo.InvariantCulture) : 0f }, name[0]);
        if (made.TryGetValue("UICanvas/BtnTouchToStart", out var start) && start.GetComponent<Button>() is Button button)
        {
            var functions = start.GetComponent(FindType("TitleScreenFunctions") ?? typeof(Transform));
            var method = functions?.GetType().GetMethod("LoadMapDelayed");
            if (method != null) button.onClick.AddListener(() => method.Invoke(functions, new object[] { 0f }));
        }
        foreach (var listener in Listeners)
        {
            var clicked = FindMade(made, listener.Key);
            // A listed button path with no Button gets one here, so the call can hang on its
            // onClick; in Unity the saved object would already carry the Button.
            var onClick = clicked == null ? null : (clicked.GetComponent<Button>() ?? clicked.AddComponent<Button>()).onClick;
            var target = listener.Value.Split(':');
            var call = target[1].Split('.');
            if (call[0] == "GameObject" && FindMade(made, target[0]) is GameObject shown && onClick != null) { onClick.AddListener(() => shown.SetActive(true)); continue; }
            var owner = FindMade(made, target[0])?.GetComponent(FindType(call[0]));
            // A method whose parameters all have defaults (LoadingAssist.GoToMap(float p_delay = 0f)) is called with them.
            var method = owner?.GetType().GetMethods().FirstOrDefault(m => m.Name == call[1] && m.GetParameters().All(p => p.IsOptional));
            if (onClick != null && method != null) onClick.AddListener(() => method.Invoke(owner, method.GetParameters().Select(p => p.DefaultValue).ToArray()));
        }
        foreach (var calls in Calls)
        {
            if (!made.TryGetValue(calls.Key, out var holder)) continue;
            var list = Newtonsoft.Json.Linq.JArray.Parse(calls.Value);
            foreach (var call in list)
            {
                var entry = System.Text.RegularExpressions.Regex.Match((string)call["event"], @"^(.*):EventTrigger\.m_Delegates\[(\d+)\]");
                // Pads the trigger's entry list up to the index the event names, where a saved
                // EventTrigger would already hold that entry.
                if (entry.Success && holder.transform.Find(entry.Groups[1].Value)?.GetComponent<UnityEngine.EventSystems.EventTrigger>() is var trigger && trigger != null)
                    while (trigger.triggers.Count <= int.Parse(entry.Groups[2].Value)) trigger.triggers.Add(new UnityEngine.EventSystems.EventTrigger.Entry());
            }
            holder.AddComponent<PrefabListeners>().m_calls = list.Select(c => c.ToString(Newtonsoft.Json.Formatting.None)).ToArray();
        }
        if (made.ContainsKey("Map/UICanvas/_mainmap")) WireMap(made);
        if (made.ContainsKey("Race/Level")) WireRace(made, sceneName);
        foreach (var root in roots) root.SetActive(true);
        foreach (var path in HiddenAfterLoad)
            if (made.TryGetValue(path, out var panel)) panel.SetActive(false);
        foreach (var call in Opened.Select(c => c.Split(':', '.')))
            if (made.TryGetValue(call[0], out var opener) && opener.GetComponent(FindType(call[1])) is Component component)
                component.GetType().GetMethod(call[2]).Invoke(component, null);
    }

    // The map's wiring that the table cannot hold: one page per cup under the cup scroller's map/points, named after the cup
    // and holding one city button per city (UI/CityButton) side by side, with its snap target; the snap events' persistent
    // listeners; the car list asset of the garage views; the views the map opens start hidden; the map animator's
    // transition clip, whose end event calls FinishedTransition on the animator's object; and the canvas's UI camera,
    // orthographic as a canvas camera is.
    static void WireMap(Dictionary<string, GameObject> made)
    {
        var map = made["Map/UICanvas/_mainmap"].GetComponent<WorldMapView>();
        var cups = made["Map/UICanvas/_mainmap/map_scroll_rect"];
        var snap = cups.GetComponent<ScrollRectSnap>();
        var activator = cups.GetComponent<CityButtonActivator>();
        var content = made["Map/UICanvas/_mainmap/map_scroll_rect/map/points"].transform;
        const float pageWidth = 1280f;
        foreach (var cup in GameItemContainer.Instance.GetItemsOfType<com.branevia.retroracers.model.item.game.cup.Cup>())
        {
            var page = new GameObject(cup.ItemId);
            page.transform.SetParent(content, false);
            for (int i = 0; i < cup.CityIds.Count; i++)
            {
                var button = (GameObject)UnityEngine.Object.Instantiate(Resources.Load<GameObject>("UI/CityButton"), page.transform);
                button.name = cup.CityIds[i];
                ((RectTransform)button.transform).anchoredPosition = new Vector2(i * 200f, 0f);
                // The tutorial city (the code tells it by its id) shows its one race's button.
                if (cup.CityIds[i].Contains("tutorial")) button.transform.Find("city_button/_button_3_races").name = "_button_tutorial";
                Set(button.GetComponent<CityButtonComponent>(), "m_cityNumber", i);
            }
            // Targets sort by descending x, so the cup of index i sits at -i pages.
            snap.SnapTargets.Add(new ScrollRectSnap.SnapTarget { Name = cup.ItemId, Position = new Vector2(-GameItemContainer.GetIndexOfCup(cup) * pageWidth, 0f), Content = page.transform });
        }
        snap.OnSnapEnter.AddListener(activator.OnSnapEnter);
        snap.OnSnapEnter.AddListener(map.OnSnapEnter);
        snap.OnSnapExit.AddListener(map.OnSnapExit);
        var carList = Resources.Load<CarModelDataList>("Cars/CarModelDataList");
        made["Map/UICanvas/_mainmap/select_car"].GetComponent<CarSelectionView>().CarList = carList;
        Set(made["Map/UICanvas/_mainmap/RaceShop"].GetComponent<RaceShopView>(), "m_carModelDataList", carList);
        foreach (var view in new[] { "select_track", "select_car", "RaceShop" }) made["Map/UICanvas/_mainmap/" + view].SetActive(false);
        var garage = made["Map/UICanvas/_mainmap/select_car"].GetComponent<CarSelectionView>();
        var carSnap = made["Map/UICanvas/_mainmap/select_car/Cars"].GetComponent<ScrollRectSnap>();
        made["Map/UICanvas/_mainmap/Garage"].GetComponent<Button>().onClick.AddListener(map.OnShowGarage);
        carSnap.OnSnapTargetChange.AddListener(garage.OnSnapChange);
        OnClick(made["Map/UICanvas/_mainmap/select_car/ArrowLeft"], carSnap.SnapLeft);
        OnClick(made["Map/UICanvas/_mainmap/select_car/ArrowRight"], carSnap.SnapRight);
        OnClick(made["Map/UICanvas/_mainmap/NextCup"], snap.SnapRight);
        OnClick(made["Map/UICanvas/_mainmap/PrevCup"], snap.SnapLeft);
        made["Map/UICanvas/_mainmap/select_car/Back"].GetComponent<Button>().onClick.AddListener(garage.OnBackButtonClicked);
        var clips = made["Map/UICanvas/_mainmap/Transition"].AddComponent<AnimatorClipEvents>();
        clips.EndEvents[Animator.StringToHash("Animated Transition")] = "FinishedTransition";
        made["Map/UICamera"].GetComponent<Camera>().orthographic = true;
    }

    // An object of the table, or one that filling the serialized fields made under it.
    static GameObject FindMade(Dictionary<string, GameObject> made, string path)
    {
        if (made.TryGetValue(path, out var go)) return go;
        int slash = path.LastIndexOf('/');
        var parent = slash < 0 ? null : FindMade(made, path.Substring(0, slash));
        return parent?.transform.Find(path.Substring(slash + 1))?.gameObject;
    }

    // Sets owner.a.b... (members[i..]), or the element n of a list (owner.list[n]); a struct or class in between is
    // written back.
    static void SetMember(object owner, string[] members, int i, object value)
    {
        var index = System.Text.RegularExpressions.Regex.Match(members[i], @"^(.*)\[(\d+)\]$");
        var field = owner.GetType().GetField(index.Success ? index.Groups[1].Value : members[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // An engine property (Canvas.worldCamera) is set as the Inspector sets it.
        if (field == null) { owner.GetType().GetProperty(members[i])?.SetValue(owner, value); return; }
        // An element of a list, as the Inspector lists them: "field[n]" (a list not made yet is made).
        if (index.Success && (field.GetValue(owner) ?? Activator.CreateInstance(field.FieldType)) is System.Collections.IList list)
        {
            while (list.Count <= int.Parse(index.Groups[2].Value)) list.Add(null);
            list[int.Parse(index.Groups[2].Value)] = value;
            field.SetValue(owner, list);
            return;
        }
        if (i < members.Length - 1)
        {
            var inner = field.GetValue(owner) ?? Activator.CreateInstance(field.FieldType);
            SetMember(inner, members, i + 1, value);
            value = inner;
        }
        field.SetValue(owner, value);
    }

    // An EventTrigger's pointer-click entry, as the Inspector sets it.
    static void OnClick(GameObject go, Action action)
    {
        var entry = new UnityEngine.EventSystems.EventTrigger.Entry { eventID = UnityEngine.EventSystems.EventTriggerType.PointerClick };
        entry.callback.AddListener(_ => action());
        go.GetComponent<UnityEngine.EventSystems.EventTrigger>().triggers.Add(entry);
    }

    // The level of the race scene, as its Inspector holds it: the LevelManager's data, the race data and the
    // track's spline (a copy of the level's spline object, whose children are the control points).
    static void WireRace(Dictionary<string, GameObject> made, string sceneName)
    {
        var level = Resources.Load<LevelData>("LevelData/" + (Levels.TryGetValue(sceneName, out var other) ? other : sceneName) + "_level");
        var holder = made["Race/Level"];
        holder.GetComponent<LevelManager>().SetLevelData(level);
        holder.GetComponent<RaceDataManager>().Data = level.GameplayData;
        var spline = UnityEngine.Object.Instantiate(level.Spline, holder.transform);
        Set(holder.GetComponent<LanlaLin.SplineManager>(), "m_trackToBake", spline.transform);
    }

    static void Set(object owner, string field, object value)
    {
        owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);
    }
}

// Stands in for an Animator's clips, which have no data here: a trigger listed in EndEvents plays a clip that
// ends on the next frame, and the clip's end event calls the named method on the animator's object, as Unity's
// animation events do.
sealed class AnimatorClipEvents : MonoBehaviour
{
    /// <summary>
    /// Keyed by Animator.StringToHash of a trigger name; the value is the method name sent with
    /// SendMessage when that trigger is found pending.
    /// </summary>
    public readonly Dictionary<int, string> EndEvents = new Dictionary<int, string>();

    void Update()
    {
        var animator = GetComponent<Animator>();
        // Unity's Animator exposes no collection of pending triggers; here Remove both consumes a
        // listed trigger and reports it, so each setting of the trigger sends its method once,
        // whatever the length of any clip.
        foreach (var clip in EndEvents)
            if (animator.triggers.Remove(clip.Key)) SendMessage(clip.Value);
    }
}
