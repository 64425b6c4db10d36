/*
 * Runs a ladder matchmaking screen. It shows the local player's name, avatar, points and car on
 * the left, then counts down from 30 seconds while a start-game request is pending. The request
 * callback only records whether matching succeeded; the once-per-second CountDown tick decides
 * what to show. On success it reveals the opponent, sets the race and opponent car, and loads the
 * game scene about 1.5 seconds later; on failure or timeout it shows a modal offering retry or
 * close. Enabling the object hides fog and disables UI navigation, and disabling restores both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Branevia.HorizonChase.UINavigation.Context;
using com.branevia.retroracers.model.item.game.race;
using UnityEngine;
using UnityEngine.UI;

public class LadderMatchView : MonoBehaviour
{
	[SerializeField]
	private Text m_txtName;
	[SerializeField]
	private Text m_time;
	[SerializeField]
	private Text m_leftLevel;
	[SerializeField]
	private Text m_leftPoint;
	[SerializeField]
	private RawImage m_leftAvatar;
	[SerializeField]
	private Text m_leftName;
	[SerializeField]
	private Text m_rightLevel;
	[SerializeField]
	private Text m_rightPoint;
	[SerializeField]
	private RawImage m_rightAvatar;
	[SerializeField]
	private Text m_rightName;
	[SerializeField]
	private Text m_quistion;
	[SerializeField]
	private Transform m_LoadingImg;
	[SerializeField]
	private Transform m_left_car_pos;
	[SerializeField]
	private Transform m_right_car_pos;
	[SerializeField]
	private Camera m_left_car_camera;
	[SerializeField]
	private Camera m_right_car_camera;
	[SerializeField]
	private GameObject m_loadingEffect;
	[SerializeField]
	private SimpleRotation m_right_car_circle;
	[SerializeField]
	private float m_car_size_rate = 0.275f;
	/// <summary>
	/// Seconds the countdown starts from; each CountDown tick removes one.
	/// </summary>
	private const int DOWNCOUNT = 30;
	private int m_countDown;
	private int m_randomCount;
	/// <summary>
	/// Countdown value at or below which a successful match may be revealed, so success never
	/// appears instantly.
	/// </summary>
	private int m_sucessCount;
	private IEnumerator m_loadingAnim;
	private int m_moneyCount;
	/// <summary>
	/// Set by InitOtherPlayer when the server answers; cleared on every StartCountDown so a retry
	/// waits for a fresh answer.
	/// </summary>
	private bool m_matchCallback;
	private bool m_matchSuccess;
	private GameObject playerCarModel;
	private GameObject enemyCarModel;
	private string m_playerCarId;
	private bool _isInited;
	/// <summary>
	/// Fog state saved in OnEnable and put back in OnDisable.
	/// </summary>
	private bool m_fogFlag;

	private void OnEnable()
	{
		this.m_left_car_camera.enabled = false;
		this.m_right_car_camera.enabled = false;
		// Both car cameras stay off for 0.7 seconds; Invoke finds ShowCarCamera by name, so
		// renaming that method breaks this silently.
		base.Invoke("ShowCarCamera", 0.7f);
		if (UINavContextManager.Instance != null)
		{
			UINavContextManager.Instance.SetActive(false);
		}
		this.m_fogFlag = RenderSettings.fog;
		RenderSettings.fog = false;
	}

	private void OnDisable()
	{
		RenderSettings.fog = this.m_fogFlag;
		if (UINavContextManager.Instance != null)
		{
			UINavContextManager.Instance.SetActive(true);
		}
	}

	private void ShowCarCamera()
	{
		this.m_left_car_camera.enabled = true;
		this.m_right_car_camera.enabled = true;
	}

	public void Init()
	{
		// Only the first call per instance does anything; later calls return at once.
		if (this._isInited)
		{
			return;
		}
		this._isInited = true;
		this.m_loadingEffect.SetActive(false);
		this.InitMyinfo();
	}

	private void InitMyinfo()
	{
		this.m_right_car_circle.enabled = false;
		this.m_txtName.text = "Name";
		this.m_leftPoint.text = "0";
		this.m_time.text = TextLocalization.Localize("arena_match_time");
		this.m_leftName.text = HAccountManager.Instance.Nickname;
		SpriteHelper.SetPhoto(this.m_leftAvatar, HAccountManager.Instance.Avatar, true);
		this.m_leftPoint.text = LadderManager.Instance.GetIntegral().ToString();


		this.m_rightAvatar.texture = null;
		this.m_rightName.text = string.Empty;
		this.m_quistion.gameObject.SetActive(false);
		this.m_rightPoint.text = string.Empty;
		int num;
		// Car choice priority: a trial car wins, then the buff car id returned here, otherwise
		// StaticData.CarId.
		bool buffCar = BuffManager.Instance.GetBuffCar(out this.m_playerCarId, out num);
		if (StaticData.IsTrialCar)
		{
			this.m_playerCarId = CarConfigManager.Instance.GetStrId(StaticData.TrialCarID);
		}
		else if (!buffCar)
		{
			this.m_playerCarId = StaticData.CarId;
		}
		this.playerCarModel = this.CreateCarModal(this.m_left_car_pos, this.m_playerCarId);
		this.StartCountDown();
	}

	private void InitOtherPlayer(bool isSuccess)
	{
		this.m_matchCallback = true;
		this.m_matchSuccess = isSuccess;
	}

	private GameObject CreateCarModal(Transform carPos, string carId)
	{
		CarModel gameItem = GameItemContainer.Instance.GetGameItem<CarModel>(carId);
		GameObject obj = null;
		if (gameItem != null)
		{
			obj = UnityEngine.Object.Instantiate<GameObject>(gameItem.ModelPrefab, Vector3.zero, Quaternion.identity);
			// The model's animation is disabled while it is reparented and given effects, then
			// replayed as "select_car".
			Animation component = obj.GetComponent<Animation>();
			if (component != null)
			{
				component.enabled = false;
			}
			// worldPositionStays is false, so the model sits at the slot's local origin rather
			// than keeping its world position.
			obj.transform.SetParent(carPos.transform, false);
			int layer = carPos.gameObject.layer;
			CommonFunction.SetLayer(obj.transform, layer);
			CarConfigManager.Instance.AddCarEffect(carId, obj, this.m_car_size_rate);
			if (component != null)
			{
				component.Play("select_car");
			}
		}
		return obj;
	}

	private void StartCountDown()
	{
		this.m_matchCallback = false;
		// The answer may come at any time; InitOtherPlayer only stores flags, and CountDown acts
		// on them.
		LadderManager.Instance.SendStartGame(new Action<bool>(this.InitOtherPlayer));
		SpriteHelper.SetPhoto(this.m_rightAvatar, "car_previews/ICON_QUESTION_1V1_MATCHING", true);
		if (this.m_rightName)
		{
			this.m_rightName.text = string.Empty;
		}
		if (this.m_quistion != null)
		{
			this.m_quistion.gameObject.SetActive(false);
		}
		this.m_countDown = DOWNCOUNT;
		// Integer Range excludes the upper bound, giving 3 to 7; with 5, m_sucessCount is 25, so
		// success shows after five ticks at the earliest.
		this.m_randomCount = UnityEngine.Random.Range(3, 8);
		this.m_sucessCount = this.m_countDown - this.m_randomCount;
		if (this.m_time != null)
		{
			this.m_time.gameObject.SetActive(true);
			// The custom format turns 30 into "00:30" and 5 into "00:05".
			this.m_time.text = TextLocalization.Localize("arena_match_time") + " " + this.m_countDown.ToString("00:00");
		}
		this.m_loadingAnim = this.LoadingAnim();
		base.StartCoroutine(this.m_loadingAnim);
		// The first tick runs one second after the start, then one runs every second.
		base.InvokeRepeating("CountDown", 1f, 1f);
	}

	private void StopCountDown()
	{
		base.StopCoroutine(this.m_loadingAnim);
		this.m_loadingEffect.SetActive(false);
		Animation component = this.m_rightAvatar.GetComponent<Animation>();
		component.Stop();
		// CancelInvoke with no arguments also cancels a pending ShowCarCamera, not only CountDown.
		base.CancelInvoke();
	}

	private void CountDown()
	{
		this.m_countDown--;
		this.m_time.text = TextLocalization.Localize("arena_match_time") + " " + this.m_countDown.ToString("00:00");
		// Branches run in order: delayed success first, then a reported failure after at least two
		// ticks, then the timeout at zero.
		if (this.m_countDown <= this.m_sucessCount && this.m_matchCallback && this.m_matchSuccess)
		{
			this.StopCountDown();
			this.m_rightAvatar.color = new Color(this.m_rightAvatar.color.r, this.m_rightAvatar.color.g, this.m_rightAvatar.color.b, 1f);
			this.m_time.text = TextLocalization.Localize("arena_match_success");
			base.StartCoroutine(this.MoneyAnim());
			LadderStartDown startInfo = LadderManager.Instance.StartInfo;
			PlayerBaceInfo info = startInfo.info;
			this.m_rightName.text = info.nickname;
			this.m_quistion.gameObject.SetActive(false);
			SpriteHelper.SetPhoto(this.m_rightAvatar, info.avatar, true);
			this.m_rightPoint.text = startInfo.aiIntegral.ToString();
			string ladderAiCarId = LadderManager.Instance.GetLadderAiCarId(startInfo.aiId);
			com.branevia.retroracers.model.item.game.race.Race raceByID = RaceManager.instance.GetRaceByID(startInfo.raceId);
			// If the server's race id is unknown, the last unlocked race is used instead.
			if (raceByID == null)
			{
				raceByID = UnlockManager.Instance.GetLastUnlockRace();
				HDebug.LogError("sever raceId error...........");
			}
			StaticData.Race = raceByID;
			// With no AI car id, the opponent is shown in the player's own car.
			if (string.IsNullOrEmpty(ladderAiCarId))
			{
				ladderAiCarId = this.m_playerCarId;
			}
			this.enemyCarModel = this.CreateCarModal(this.m_right_car_pos, ladderAiCarId);
			this.m_right_car_circle.enabled = true;
			LadderManager.Instance.CurrentAiCarId = ladderAiCarId;
		}
		else if (this.m_countDown <= 28 && this.m_matchCallback && !this.m_matchSuccess)
		{
			this.StopCountDown();
			// Retry calls StartCountDown, which sends a new start-game request; the other button
			// closes the screen.
			ModalManager.AddModal(TextLocalization.Localize("connect_error"), TextLocalization.Localize("match_time_out_content"), delegate
			{
				this.StartCountDown();
			}, delegate
			{
				this.Close();
			}, 1, null);
		}
		else if (this.m_countDown <= 0)
		{
			this.StopCountDown();
			this.m_time.gameObject.SetActive(false);
			ModalManager.AddModal(TextLocalization.Localize("match_time_out"), TextLocalization.Localize("match_time_out_content"), delegate
			{
				this.StartCountDown();
			}, delegate
			{
				this.Close();
			}, 1, null);
		}
	}

	private void Close()
	{
		UnityEngine.Object.Destroy(this.playerCarModel);
		UnityEngine.Object.Destroy(this.enemyCarModel);
		UnityEngine.Object.Destroy(base.gameObject);
		// Returns to the world map if one exists; otherwise the Map scene is loaded, but only when
		// a game instance exists.
		if (RRMap.Instance != null && RRMap.Instance.WorldMap != null)
		{
			RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
			RRMap.Instance.WorldMap.CheckCupLock();
		}
		else if (RRApplication.Instance.Game != null)
		{
			LoadingManager.LoadScene(EProjectScene.Map, 0f, false);
		}
	}

	private IEnumerator LoadingAnim()
	{
		this.m_LoadingImg.gameObject.SetActive(true);
		Animation anim = this.m_rightAvatar.GetComponent<Animation>();
		this.m_loadingEffect.SetActive(false);
		// Turning the effect off and on again restarts it on each new attempt.
		this.m_loadingEffect.SetActive(true);
		if (anim != null)
		{
			// Waits one frame before playing the avatar's colour animation.
			yield return null;
			anim.Play("color_a_change");
		}
		yield break;
	}

	private IEnumerator MoneyAnim()
	{
		yield return new WaitForSeconds(0.5f);
		base.StartCoroutine(this.EnterGame());
		yield break;
	}

	/// <summary>
	/// Runs after MoneyAnim's 0.5 second wait, adding one more second before the game scene loads.
	/// </summary>
	private IEnumerator EnterGame()
	{
		yield return new WaitForSeconds(1f);
		CurrencyManager.Instance.ContuseStrength(null);
		RRAudio.PlayRaceOrTotalScoreSound();
		LoadingManager.LoadScene(EProjectScene.Game, 0f, false);
		yield break;
	}
}
