/*
 * Drives a two-player PK matchmaking screen. On enable it shows the matching panel and signs up
 * through HPKManager, then chains callbacks: connect to the returned server, log in, join a room,
 * and watch room updates. Each room update fills the two player slots. Once two players are
 * present it stops the 30-second countdown, requests the race, shows the track details and
 * confirms the room; a confirmed room loads the game scene two seconds later. Failures at each
 * step open a modal whose buttons retry or cancel, and cancel clears network state, destroys this
 * view and reopens the PK dialog.
 */
using UnityEngine.UI;

using System.Collections.Generic;

using com.branevia.retroracers.model.item.game.race.ui;

using UnityEngine;



public class PKRoomView : MonoBehaviour {

	/// <summary>
	/// Panel with the track details, shown by ShowRace once the race is known.
	/// </summary>
	[SerializeField] GameObject                    m_race;
	[SerializeField] Text                          m_raceName;
	[SerializeField] Texture                       m_minimapTexture;
	[SerializeField] RectTransform                 m_track;
	[SerializeField] ConditionIcons                m_conditions;
	[SerializeField] RaceInformation               m_raceInfo;

	/// <summary>
	/// Panel shown while waiting for an opponent; ShowMatching and ShowRace switch between it and
	/// m_race.
	/// </summary>
	[SerializeField] GameObject                    m_matching;
	/// <summary>
	/// Countdown text, hidden until StartCountDown runs and hidden again by StopCountDown.
	/// </summary>
	[SerializeField] Text                          m_cdText;
	[SerializeField] Transform                     m_playerGroup;
	[SerializeField] GameObject                    m_playerPrefab;

	/// <summary>
	/// Shown when the room is confirmed, two seconds before the game scene loads; hidden again on
	/// each enable.
	/// </summary>
	[SerializeField] GameObject   					m_go;

	private UIAnimationComponent                   m_anim;

	/// <summary>
	/// Number of player slots built in Awake, and the player count at which matching ends.
	/// </summary>
	const int PLAYER_COUNT = 2;
	/// <summary>
	/// Set by Signup and ConfirmMatchHandler and cleared by the next UpdateRoomHandler, so the
	/// countdown starts at most once per match attempt.
	/// </summary>
	private bool m_startMatchFlag;
	/// <summary>
	/// Seconds left before the match times out; StartCountDown sets it to 30 and CountDown lowers
	/// it once a second.
	/// </summary>
	private int m_countDown;
	private readonly List<PKMatchPlayerItem> m_playerList = new List<PKMatchPlayerItem>();



	/// <summary>
	/// Awake runs before OnEnable, so the slots exist before any room update arrives; they are
	/// built once and reused on every later enable.
	/// </summary>
	void Awake() {

		m_anim = GetComponent<UIAnimationComponent>();

		// 初始化玩家头像
		for (int i = 0 ; i < PLAYER_COUNT ; ++ i) {
			GameObject go = Instantiate(m_playerPrefab);
			go.SetActive(true);
			TransformUtils.SetParent(go.transform, m_playerGroup);
			m_playerList.Add(go.GetComponent<PKMatchPlayerItem>());
		}

	}



	/// <summary>
	/// Each enable restarts the whole flow from sign-up, with the countdown text and ready marker
	/// hidden and the matching panel showing.
	/// </summary>
	void OnEnable() {

		if(m_anim != null){

			m_anim.PlayForward1x("select_track_in");

		}
		m_cdText.gameObject.SetActive(false);
		m_go.SetActive(false);
		ShowMatching();
		Signup();

	}



	/// <summary>
	/// The flag is set before the request so the first room update after this sign-up starts the
	/// countdown; this method is also the retry action of the disconnect modal.
	/// </summary>
	void Signup() {

		m_startMatchFlag = true;
		HPKManager.instance.PHP_Signup(StaticData.PKType, StaticData.PKLevel, SignupSucceed, SignupFail);

	}



	/// <summary>
	/// Sign-up yields the server address; the connection result continues in ConnectComplete.
	/// </summary>
	void SignupSucceed(string ip, int port) {

		HNetGameManager.Instance.ConnectServer(ConnectComplete, ip, port);

	}



	void SignupFail() {

		ModalManager.AddModal(
			TextLocalization.Localize("connect_error"),
			TextLocalization.Localize("connect_error_content"),
			CancelMatchHandler);

	}



	/// <summary>
	/// On a failed connection the countdown stops, both slots are emptied and network state is
	/// cleared before the player is offered a retry through Signup or a cancel.
	/// </summary>
	void ConnectComplete(bool succeed) {

		if (succeed) {

			HNetGameManager.Instance.ReqLogin(LoginComplete);

		} else {

			StopCountDown();

			for (int i = 0 ; i < m_playerList.Count ; ++ i)
				m_playerList[i].SetPlayerInfo(null);

			HNetGameManager.Instance.Clear();

			ModalManager.AddModal(
				TextLocalization.Localize("match_disconnect"),
				TextLocalization.Localize("match_disconnect_content"),
				Signup,
				CancelMatchHandler);

		}

	}



	void LoginComplete(bool succeed) {

		if (succeed) {

			HNetGameManager.Instance.ReqJoinRoom(0, (byte)StaticData.PKType, StaticData.PKLevel, JoinRoomComplete);

		} else {

			ModalManager.AddModal(
				TextLocalization.Localize("connect_error"),
				TextLocalization.Localize("connect_error_content"),
				CancelMatchHandler);

		}

	}



	void JoinRoomComplete(bool succeed) {

		if (succeed) {

			// UpdateRoomHandler is passed as the callback for room changes.
			HNetGameManager.Instance.CheckUpdateRoom(UpdateRoomHandler);

		} else {

			ModalManager.AddModal(
				TextLocalization.Localize("connect_error"),
				TextLocalization.Localize("connect_error_content"),
				CancelMatchHandler);

		}

	}



	/// <summary>
	/// Slot i shows players[i] when that index exists and is cleared otherwise; for example, one
	/// player fills slot 0 and clears slot 1, and a null array clears both.
	/// </summary>
	void UpdateRoomHandler() {

		HNetPlayerData[] players = HNetGameManager.Instance.Players;

		for (int i = 0 ; i < m_playerList.Count ; ++ i) {

			if (players != null && players.Length > i) {

				m_playerList[i].SetPlayerInfo(players[i]);

			} else {

				m_playerList[i].SetPlayerInfo(null);

			}

		}

		// This check runs before the flag check, so if the first update already holds two players,
		// matching ends and no countdown ever starts.
		if (players != null && players.Length >= PLAYER_COUNT) {

			StopCountDown();

			GetRaceInfo();

		}

		// 是否需要再次发起匹配
		if (m_startMatchFlag) {

			m_startMatchFlag = false;

			// The countdown starts only on the first update of an attempt and only if the room is
			// not full; later updates with one player leave the running countdown alone.
			if (players == null || players.Length < PLAYER_COUNT) {

				StartCountDown();

			}

		}

	}



	void ShowMatching() {

		m_matching.SetActive(true);
		m_race.SetActive(false);

	}



	/// <summary>
	/// Reads StaticData.Race, so it must run after GetRaceSucceed has stored the race.
	/// </summary>
	void ShowRace() {

		m_matching.SetActive(false);
		m_race.SetActive(true);
		RaceUIData uiData = RRMap.GetCachedUIData(StaticData.Race.ItemId);
		m_raceName.text = TextLocalization.Localize(StaticData.Race.ItemName);
		m_conditions.SetConditions(HCacheManager.Instance.GetWeather(uiData.EnvironmentAnimation));
		m_raceInfo.SetRaceInformation(
			StaticData.Race.NumberOfLaps,
			StaticData.Race.RaceDistance);
		SetupTrackRenderer(
			m_track,
			StaticData.Race.MinimapPoints,
			m_minimapTexture,
			StaticData.Race.MinimapRotation,
			StaticData.Race.RaceDistance,
			StaticData.Race.FinishLinePercentage);
	}



	/// <summary>
	/// Each icon is active only when its condition matches, and null icons are skipped; at most one
	/// of the three time icons and one of the three weather icons is lit.
	/// </summary>
	[System.Serializable]
	protected struct ConditionIcons {

		public RectTransform DayIcon;
		public RectTransform SunsetIcon;
		public RectTransform NightIcon;
		public RectTransform CloudyIcon;
		public RectTransform RainIcon;
		public RectTransform SnowIcon;

		public void SetConditions(RaceConditions p_conditions) {

			if(DayIcon != null)
				DayIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Day);

			if(SunsetIcon != null)
				SunsetIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Sunset);

			if(NightIcon != null)
				NightIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Night);

			if(CloudyIcon != null)
				CloudyIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Cloudy);

			if(RainIcon != null)
				RainIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Rain);

			if(SnowIcon != null)
				SnowIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Snow);

		}

	}



	[System.Serializable]
	protected struct RaceInformation {

		public Text NumberOfLaps;
		public Text TrackLength;
		public Text LengthUnit;

		/// <summary>
		/// The length comes in metres and is shown with one decimal; 2400 shows 2.4 km, or
		/// 2400/1000/1.6 = 1.5 mi, and any other unit shows 2400.0 m.
		/// </summary>
		public void SetRaceInformation(int p_numberOfLaps, float p_length) {

			NumberOfLaps.text = p_numberOfLaps.ToString();

			if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.Equals(SpeedConverterUtils.SpeedUnity.KilometersPerHour)) {

				p_length /= 1000f;
				LengthUnit.text = TextLocalization.Localize("kilometers_abbreviation");

			} else if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.Equals(SpeedConverterUtils.SpeedUnity.MilesPerHour)) {

				p_length /= 1000f;
				p_length /= 1.6f;
				LengthUnit.text = TextLocalization.Localize("miles_abbreviation");

			} else {

				LengthUnit.text = TextLocalization.Localize("meters_abbreviation");

			}

			TrackLength.text = string.Format("{0:0.0}", p_length);
		}
	}


	/// <summary>
	/// Rebuilds the minimap. It removes old children, fits the rotated points into a 300 by 190
	/// box, then adds one LineRenderer child that draws the points.
	/// </summary>
	protected static void SetupTrackRenderer(RectTransform p_trackParent, List<Vector3> p_minimapPoints, Texture p_minimapTexture, float p_minimapRotation, float p_raceLength, float p_finishLinePercentage) {

		// Remove old
		for(int i = p_trackParent.childCount - 1; i >= 0; i--)
			Destroy(p_trackParent.GetChild(i).gameObject);
		// Destroy only takes effect at the end of the frame, so detaching takes the old children
		// off the parent at once and leaves only the new track child.
		p_trackParent.DetachChildren();

		// Get the rotation quaternion
		Quaternion rotation = Quaternion.Euler(0f, 0f, p_minimapRotation);

		// Get the minimap limits
		Vector3 topRight;
		Vector3 botLeft;
		GetMinimapLimits(p_minimapPoints, rotation, out botLeft, out topRight);

		// Calculate the aspect ratio
		Vector3 diff = topRight - botLeft;
		Vector3 aspectRatio = new Vector3(300f / diff.x, 190f / diff.y, 0);

		// Using the smaller ratio makes the whole track fit while keeping its shape; bounds of 600
		// by 190 give ratios 0.5 and 1, so the scale is 0.5.
		float scale = Mathf.Min(aspectRatio.x, aspectRatio.y);
		// Shader scale value: race length times the fitted scale times a fixed constant.
		float scaleFactor = 5.819e-5f * p_raceLength * scale;

		// Create a child object
		GameObject track_stuffs = new GameObject("track_stuffs");
        track_stuffs.layer = LayerMask.NameToLayer("UI");

		// Add a line renderer
		LineRenderer lineRenderer = track_stuffs.AddComponent<LineRenderer>();
		lineRenderer.useWorldSpace = false;
		lineRenderer.sortingOrder = 17;
		lineRenderer.SetWidth(0.1f, 0.1f);
		lineRenderer.material = new Material(Shader.Find("Custom/Minimap"));
		lineRenderer.material.mainTexture = p_minimapTexture;
		lineRenderer.material.SetFloat("_Scale", scaleFactor);
		lineRenderer.material.SetFloat("_Offset", p_finishLinePercentage);
		// The vertex count must be set before SetPosition fills indices 0 to Count-1.
		lineRenderer.SetVertexCount(p_minimapPoints.Count);

		// Reset transform
		Transform child = track_stuffs.transform;
		child.SetParent(p_trackParent, false);
		child.localPosition = Vector3.zero;
		// The rotation goes on the transform, the same one used to measure the bounds, while the
		// points below are set unrotated in local space because useWorldSpace is off.
		child.localRotation = rotation;
		child.localScale = new Vector3(scale, scale, scale);

		// Change line positions
		for(int i = 0; i < p_minimapPoints.Count; i++)
		{
			Vector3 point = p_minimapPoints[i];
			lineRenderer.SetPosition(i, point);
		}
	}



	/// <summary>
	/// Takes the component-wise minimum and maximum over the rotated points; (0,0,0) and (10,5,0)
	/// with no rotation give (0,0,0) and (10,5,0). An empty list leaves the outputs at
	/// float.MaxValue and float.MinValue.
	/// </summary>
	protected static void GetMinimapLimits(List<Vector3> p_points, Quaternion p_rotation, out Vector3 p_botLeft, out Vector3 p_topRight) {

		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);

		for(int j = 0; j < p_points.Count; j++)
		{
			Vector3 point = p_rotation * p_points[j];

			for(int i = 0; i < 3; i++)
			{
				if(point[i] > max[i])
					max[i] = point[i];
				if(point[i] < min[i])
					min[i] = point[i];
			}
		}

		p_botLeft = min;
		p_topRight = max;
	}

	/// <summary>
	/// Asks for the race of the current room; GetRaceFail also uses this method as its retry
	/// action.
	/// </summary>
	void GetRaceInfo() {
		
		HPKManager.instance.PHP_StartGame(
			StaticData.PKType, 
			StaticData.PKLevel, 
			HNetGameManager.Instance.RoomID,
			GetRaceSucceed,
			GetRaceFail);

	}

	/// <summary>
	/// The race must be stored before ShowRace reads it; RaceType.PVP is what PKWinView checks to
	/// open the PK result screen.
	/// </summary>
	void GetRaceSucceed(int raceID) {

		// 设置当前赛道
		StaticData.Race = RaceManager.instance.GetRaceByID(raceID);
		StaticData.RaceType = RaceType.PVP;
		ShowRace();
		HNetGameManager.Instance.ReqConfirmRoom(ConfirmRoomComplete);

	}



	void GetRaceFail() {

		ModalManager.AddModal(
			TextLocalization.Localize("pk_get_race_fail"),
			TextLocalization.Localize("pk_get_race_fail_content"),
			GetRaceInfo,
			CancelMatchHandler);

	}



	void ConfirmRoomComplete(bool succeed) {

		if (succeed) {

			m_go.SetActive(true);
			// Invoke works by method name, so renaming StartGame breaks the scene load;
			// StopCountDown's CancelInvoke would also cancel this pending call.
			Invoke("StartGame", 2);

		} else {

			// On a failed confirmation the room is exited and both slots are cleared, with rematch
			// or cancel offered.
			HNetGameManager.Instance.ReqExitRoom();

			ModalManager.AddModal(
				TextLocalization.Localize("match_enemy_offline"),
				TextLocalization.Localize("match_enemy_offline_content"),
				ConfirmMatchHandler,
				CancelMatchHandler);

			for (int i = 0 ; i < m_playerList.Count ; ++ i) {

				m_playerList[i].SetPlayerInfo(null);

			}

		}

	}



	void StartGame() {

		LoadingManager.LoadScene(EProjectScene.Game, 0, false);

	}



	void StartCountDown() {

		m_countDown = 30;
		m_cdText.gameObject.SetActive(true);
		// The custom format pads the int, so 30 shows "00:30" and 5 shows "00:05".
		m_cdText.text = m_countDown.ToString("00:00");
		// The first tick comes after one second, then one each second.
		InvokeRepeating("CountDown", 1, 1);

	}



	void StopCountDown() {

		// CancelInvoke with no arguments cancels every pending Invoke on this behaviour, not only
		// CountDown.
		CancelInvoke();
		m_cdText.gameObject.SetActive(false);

	}



	/// <summary>
	/// After 30 ticks the count reaches 0; the room is exited, slots are cleared and rematch or
	/// cancel is offered.
	/// </summary>
	void CountDown() {

		-- m_countDown;
		m_cdText.text = m_countDown.ToString("00:00");

		if (m_countDown <= 0) {

			StopCountDown();

			HNetGameManager.Instance.ReqExitRoom();

			ModalManager.AddModal(
				TextLocalization.Localize("match_time_out"),
				TextLocalization.Localize("match_time_out_content"),
				ConfirmMatchHandler,
				CancelMatchHandler);

			for (int i = 0 ; i < m_playerList.Count ; ++ i) {
				m_playerList[i].SetPlayerInfo(null);
			}

		}

	}


	/// <summary>
	/// Rejoins a room on the existing connection with no completion callback, and sets the flag so
	/// the next room update starts a fresh countdown.
	/// </summary>
	void ConfirmMatchHandler() {

		m_startMatchFlag = true;
		ShowMatching();
		HNetGameManager.Instance.ReqJoinRoom(0, (byte)StaticData.PKType, StaticData.PKLevel);

	}



	/// <summary>
	/// Destroys the whole view object, then reopens the PK dialog on the MapHudView found on the
	/// world map's parent.
	/// </summary>
	void CancelMatchHandler() {

		HNetGameManager.Instance.Clear();

		Destroy(gameObject);

		RRMap.Instance.WorldMap.transform.parent.GetComponent<MapHudView>().ShowPKDialog();

	}



}
