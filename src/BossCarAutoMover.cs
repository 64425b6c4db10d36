/*
 * Drives a prop car that, when its data flags it as a boss, runs a scripted chase ahead of the
 * player; non-boss data falls through to the base car behaviour with small changes. _Init reads
 * the tuning values and derives three speeds, _GetFrameOffset switches between them as
 * _moveDistance grows, and LateUpdate feeds that distance to the HUD and ends the chase once the
 * player passes the car. Ending by overtaking (FallBehindInPlayer) or by collision (DoCollision)
 * both run FlyBox for speech and award boxes, then ObjectGoneOffscreen, which sets disappear so
 * the HUD indicator stays hidden.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Branevia.DoctorAudio;

/// <summary>
/// BossCar
/// </summary>

public class BossCarAutoMover : PropCarAutoMover
{
    /// <summary>
    /// Box prefab used twice: its RaceDropBox component supplies the award ids and weights rolled
    /// in FlyBox, and it is the prefab of each box spawned by DropBox.
    /// </summary>
    [SerializeField]
    GameObject m_boxGo;
    /// <summary>
    /// Number of weighted award rolls made in FlyBox; a roll whose index falls outside
    /// m_boxAwardIds adds nothing.
    /// </summary>
    int baseBoxNum;
    /// <summary>
    /// Number of boxes DropBox spawns at the player when the boss is hit; zero or less spawns none.
    /// </summary>
    int addBoxNum;
    float firstDistance;                //第一阶段距离
    float firstTime;                    //第一阶段时间
    float variableDistance;             //第二阶段距离
    float playerCarMaxSpeed;            //玩家车最大速度
    float lapLen;                       //圈长
    /// <summary>
    /// Distance already counted at spawn; the HUD shows startDistance + _moveDistance against
    /// lapLen.
    /// </summary>
    float startDistance;

    /// <summary>
    /// Speeds for the three chase stages, assigned to _speed in turn by _GetFrameOffset.
    /// </summary>
    float _speed1;
    float _speed2;
    float _speed3;

    float _time;        // timer for all its life
    /// <summary>
    /// Distance the car has moved on its own, without the track scroll; accumulated in
    /// _GetFrameOffset.
    /// </summary>
    float _moveDistance;
    float speed1ChangeDistance;
    float speed2ChangeDistance;
    float startSplinePercentage;
    float currentSplinePercentage;
    bool isFront;
    bool isbehind;
    /// <summary>
    /// Set once the car has left play, so LateUpdate keeps the HUD indicator off.
    /// </summary>
    bool disappear;
    bool speed2Changed;
    bool speed3Changed;

    GameObject carEffect;
    int[] m_boxAwardIds;
    int[] m_boxAwardIdWeight;

    string m_collisionWord = string.Empty;
    string m_overtakeWord = string.Empty;
	const string VOICE_BASE_PATH = "Voice/GameVoice/{0}/";
	/// <summary>
	/// Seconds after spawn during which the boss keeps its hiding buff and cannot be counted as
	/// overtaken.
	/// </summary>
	float HideCD = 3.0f;

    protected override void _Init()
    {
        _carData = Data as OtherPropData;
        // isBoss is read before base._Init so that each branch can override the base setup
        // afterwards.
        isBoss = _carData.GetIntByKey("isBoss") > 0;

		// Clears any indicator left by an earlier boss; a boss turns it back on from LateUpdate.
		RRApplication.Instance.UI.HUD.SetBossCarDistance(false, 0, 0, 0);
		var icon = m_transform.Find("icon");
		var backwardIcon = m_transform.Find("backwardIcon");

		if (isBoss)
        {
            base._Init();

            baseBoxNum = _carData.GetIntByKey("baseBoxNum");
		    addBoxNum = _carData.GetIntByKey("addBoxNum");
		    firstDistance = _carData.GetFloatByKey("firstDistance");
		    firstTime = _carData.GetFloatByKey("firstTime");
		    variableDistance = _carData.GetFloatByKey("variableDistance");
		    firstDistance = _carData.GetFloatByKey("firstDistance");
		    playerCarMaxSpeed = _carData.GetFloatByKey("playerCarMaxSpeed");
		    lapLen = _carData.GetFloatByKey("lapLen");
		    startDistance = _carData.GetFloatByKey("startDistance");

		    m_collisionWord = _carData.GetStringByKey("collisionWord");
		    m_overtakeWord = _carData.GetStringByKey("overtakeWord");
		    // _speed1 divides by the same 0.2777778 factor that CurrentSpeed multiplies by, so
		    // CurrentSpeed comes out as firstDistance / 0.1 / firstTime; e.g. firstDistance 200
		    // and firstTime 10 give _speed1 = 720 and CurrentSpeed 200.
		    _speed1 = firstDistance / 0.1f / firstTime / 0.2777778f;
			// _speed2 scales playerCarMaxSpeed by the share of the lap left after the first stage;
			// e.g. lapLen 1000, variableDistance 200 and firstDistance 200 give 600 / 800 = 0.75
			// of the player's maximum.
			_speed2 = (lapLen - variableDistance - firstDistance) / (lapLen - variableDistance) * playerCarMaxSpeed;
		    _speed3 = _speed1 * 3;
		    speed1ChangeDistance = firstDistance;
		    // The third stage starts when startDistance + _moveDistance reaches lapLen; e.g.
		    // lapLen 1000 and startDistance 100 switch at _moveDistance 900.
		    speed2ChangeDistance = lapLen - startDistance;

			_offsetX = 0;
		    _speed = _speed1;
		    _time = 0;
			_moveDistance = 0;
            startSplinePercentage = _carData.SplinePercentage;
            currentSplinePercentage = startSplinePercentage;
            // With _timeLoseSpeed at 0 and _durationLoseSpeedCD at HideCD, HasHidingBuff is true
            // for the first 3 seconds, so PropCarCollidable ignores hits right after the boss
            // appears.
            _currentLoseSpeed = 0;
			_timeLoseSpeed = 0;
			_durationLoseSpeedCD = HideCD;

		    carEffect = Resourcer.LoadGameObject("Prefabs/Particles/leizhu_EF");
		    CommonFunction.SetCarEffect(m_transform.GetChild(0), carEffect.transform);
		    ShowEffect(true);

		    isFront = false;
		    isbehind = false;
		    disappear = false;
		    speed2Changed = false;
		    speed3Changed = false;

		    // FlyBox rolls against these two arrays, so they must be read here before any box can
		    // be flown.
		    var temp = m_boxGo.GetComponent<RaceDropBox>();
		    m_boxAwardIds = temp.m_awardIds;
		    m_boxAwardIdWeight = temp.m_awardWeights;

			if (icon != null)
		    {
				icon.gameObject.SetActive(true);
			}

			if (backwardIcon != null)
			{
				backwardIcon.gameObject.SetActive(false);
			}

			// play voice
			string boss_audio_path = "endless_boss_start_word";
			// The start line needs both the user's speech setting and switch_game_speech above 0;
			// its voice folder is picked Male or Female at random, whereas FlyBox follows the
			// account's sex.
			if (UserProfilePersistence.Instance.UserProfile.SpeechOn && HSwitchManager.GetOrDefault("switch_game_speech", 0) > 0)
			{
				RRApplication.Instance.UI.OtherSpeech.DisplayMessage(boss_audio_path, m_transform, 2f);
				string voice = string.Format(VOICE_BASE_PATH, (UnityEngine.Random.Range(0f,1f) > 0.5f) ? "Male" : "Female") + boss_audio_path;
				AudioManager.Instance.PlayGameClip(Resourcer.LoadAudioClip(voice));
			}
		}
		else
        {
            base._Init();
            // Starting _timeLoseSpeed equal to _durationLoseSpeedCD leaves a non-boss car without
            // a hiding buff at spawn.
            _timeLoseSpeed = 3.0f;
            _durationLoseSpeedCD = 3.0f;
            ShowEffect(false);

			if (icon != null)
			{
				icon.gameObject.SetActive(false);
			}
			if (backwardIcon != null)
			{
				backwardIcon.gameObject.SetActive(isBackward);
			}

		}
	}

	protected override float _GetFrameOffset()
    {
        if (isBoss)
        {
            // _time only advances for a boss and gates the overtake check in LateUpdate.
            _time += TimeManager.deltaTime;

            // The third-stage check is tested before the second, and each flag lets its switch
            // happen once.
            if (!speed3Changed && _moveDistance >= speed2ChangeDistance)
            {
                _speed = _speed3;
                speed3Changed = true;
            }
            else if (!speed2Changed && _moveDistance >= speed1ChangeDistance)
            {
                _speed = _speed2;
                speed2Changed = true;
            }

            // The base offset is the car's own step plus the track scroll; removing
            // ThisFrameOffset leaves the own step, negative while driving forward, so
            // _moveDistance grows. E.g. CurrentSpeed 200 in a 0.02 s frame adds 200 × 0.02 × 0.108
            // = 0.432.
            float curTrackOffSet = base._GetFrameOffset();
            _moveDistance -= curTrackOffSet - RRApplication.Instance.Track.ThisFrameOffset;

            return curTrackOffSet;
        }
        else
        {
            return base._GetFrameOffset();
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        if (isBoss)
        {
            // Turns travelled distance into a fraction of the baked normal lap, counted from the
            // spline point where the car spawned.
            currentSplinePercentage = startSplinePercentage + _moveDistance / HRaceDataManager.instance.baker.normalLapLen;

            // After HideCD seconds, the first frame the car's z is below the player's counts as an
            // overtake and ends the chase once.
            if (!isbehind && _time > HideCD)
            {
                if (m_transform.position.z < RRApplication.Instance.Game.PlayerCar.View.CarTransform.position.z)
                {
                    isbehind = true;
                    FallBehindInPlayer();
                }
            }

            if (!disappear)
            {
                var deltaZ = m_transform.position.z - RRApplication.Instance.Game.PlayerCar.View.CarTransform.position.z;
                if (deltaZ > 0f)
                {
                    var distance = startDistance + _moveDistance;
                    // deltaZ is divided by 9.240741, the same factor SetPosition uses to turn
                    // frame offsets into z.
                    RRApplication.Instance.UI.HUD.SetBossCarDistance(true, lapLen, distance, deltaZ / 9.240741f);

					// tutorial(boss distance indicator)
					if (TutorialManager.Instance.IsTutorialEnable() && !TutorialManager.Instance.IsTutorialPassed(HTutorialType.Endless_PropCar_Trace))
					{
						// The trace tutorial only fires while the boss is more than 50 of these
						// units ahead, and takes the first boss it sees as its target.
						double boss_dis_meter = (deltaZ / 9.240741f)/0.1f;
						if(boss_dis_meter > 50)
						{
							if(TutorialManager.Instance.Tutorial_Car_Boss == null)
							{
								TutorialManager.Instance.Tutorial_Car_Boss = this.gameObject;
							}
							TutorialManager.Instance.TryShowTutorial(HTutorialType.Endless_PropCar_Trace);
						}
					}
                }
                else
                {
                    RRApplication.Instance.UI.HUD.SetBossCarDistance(false, 0, 0, 0);
                }
            }
            else
            {
                RRApplication.Instance.UI.HUD.SetBossCarDistance(false, 0, 0, 0);
            }
        }
    }

    protected override bool CheckNodeConsistency(float p_z)
    {
        if (isBoss)
        {
            // Before the third stage a boss far ahead (p_z above 500) is kept, unlike the base
            // rule that removes any car past 500.
            if (_moveDistance >= speed2ChangeDistance && p_z > 500)
            {
                ObjectGoneOffscreen();
                return false;
            }
            else
            {
                // A negative p_z skips the internal node check but still keeps the car.
                if (p_z < 0f)
                {
                    return true;
                }
                CheckNodeConsistencyInternal(p_z);
                return true;
            }
        }
        else
        {
            return base.CheckNodeConsistency(p_z);
        }
    }

    protected override void ObjectGoneOffscreen()
    {
        base.ObjectGoneOffscreen();
        if (isBoss)
        {
            // Marks the chase as over and clears the indicator at once instead of waiting for
            // LateUpdate.
            disappear = true;
            RRApplication.Instance.UI.HUD.SetBossCarDistance(false, 0, 0, 0);
        }
    }

    public override void DoCollision()
    {
        if (isBoss)
        {
            // A hit flies the award boxes with the collision speech, drops addBoxNum boxes at the
            // player and removes the boss; the base tutorial hide is not run here.
            FlyBox(true);
            DropBox(addBoxNum);
            ObjectGoneOffscreen();
        }
        else
        {
            base.DoCollision();
        }
    }

    void ShowEffect(bool show)
    {
        if (carEffect != null)
            carEffect.SetActive(show);
    }

    void FallBehindInPlayer()
    {
        FlyBox(false);
        ObjectGoneOffscreen();
    }

    void FlyBox(bool isCollision)
    {
        if (isCollision)
        {
            // Speech needs a non-empty word and speech enabled; the voice path is VOICE_BASE_PATH
            // filled with the account's sex, followed by the word itself.
            if (!string.IsNullOrEmpty(m_collisionWord) && UserProfilePersistence.Instance.UserProfile.SpeechOn)
			{
				RRApplication.Instance.UI.Speech.DisplayMessage(m_collisionWord);
				string voice = string.Format(VOICE_BASE_PATH, (HAccountManager.Instance.Sex == (int)SexEnum.Female)? "Female":"Male") + m_collisionWord;
                AudioManager.Instance.PlayGameClip(Resourcer.LoadAudioClip(voice));
			}
        }
        else 
        {
            if (!string.IsNullOrEmpty(m_overtakeWord) && UserProfilePersistence.Instance.UserProfile.SpeechOn)
			{
				RRApplication.Instance.UI.Speech.DisplayMessage(m_overtakeWord);
				string voice = string.Format(VOICE_BASE_PATH, (HAccountManager.Instance.Sex == (int)SexEnum.Female)? "Female":"Male") + m_overtakeWord;
                AudioManager.Instance.PlayGameClip(Resourcer.LoadAudioClip(voice));
			}            
        }
        RRApplication.Instance.UI.HUD.BossCarDopBox();
        List<int> ids = new List<int>();
        // Each of the baseBoxNum rolls picks a weighted index; indices past the end of
        // m_boxAwardIds are skipped, so fewer ids than rolls may fly.
        for (int i = 0; i < baseBoxNum; i++)
        {
            int index = ListUtils.GetRamdomIndex(m_boxAwardIdWeight);
            if (m_boxAwardIds.Length > index)
            {
                int id = m_boxAwardIds[index];
                ids.Add(id);
            }
        }
        // Nothing flies when baseBoxNum is zero or every roll was skipped.
        if (ids.Count > 0)
            RRApplication.Instance.UI.HUD.FlyBox(this.m_transform.position, ids);
    }

    void DropBox(int num)
    {
        if (num <= 0)
            return;

        List<PropData> list = new List<PropData>();
        for (int i = 0; i < num; i++)
        {
            var _boxData = new PropData();
            _boxData.Prefab = m_boxGo;
            _boxData.Position = PropPosition.Right;
            _boxData.Scale = 1f;
            // Division binds first, so this adds 0.7 divided by the baked curve's linear length to
            // the player's CurrentTravelled, putting every box at the same point ahead.
            _boxData.SplinePercentage = RRApplication.Instance.Game.PlayerCar.CurrentTravelled + 0.7f / RRApplication.Instance.Spline.LastBakedCurve.CalculateLinearLength();
            float offsetX = GetDropBoxOffsetX(i, num);
            // All boxes share PropPosition.Right; the lateral spread comes only from the converted
            // x offset.
            _boxData.TrackOffset = RRApplication.Instance.Track.CalculateTrackPostionFromOffsetX(offsetX, _boxData.Position);
            list.Add(_boxData);
        }
        
        HRaceDataManager.instance.SetDropBox(list);
    }

    // 转化当前值至player的坐标
    float GetDropBoxOffsetX(int boxIndex, int totalNum)
    {
        float playerOffsetX = RRApplication.Instance.Game.PlayerCar.View.CarTransform.position.x;

        // Spreads up to three boxes around the player's x: two go to +0.4 and -0.4, three to +0.5,
        // 0 and -0.5; any larger count stacks all boxes at the player's x.
        if (totalNum == 1)
        {
            return playerOffsetX;
        }
        else if (totalNum == 2)
        {
            if (boxIndex == 0)
                return playerOffsetX + 0.4f;
            else
                return playerOffsetX - 0.4f;
        }
        else if (totalNum == 3)
        {
            if (boxIndex == 0)
                return playerOffsetX + 0.5f;
            else if (boxIndex == 1)
                return playerOffsetX;
            else
                return playerOffsetX - 0.5f;
        }

        return playerOffsetX;
    }
}
