/*
 * Holds one in-memory player profile for the whole game and funnels every change to it through one
 * lazily created instance. Load hands the persistence manager a callback chain, and
 * OnProfileLoaded stores the result, refreshes PlayerItemContainer and applies any queued
 * social-login choice. Most mutators edit fields of the current profile and call Save, which only
 * swaps the in-memory reference. CommitProfile bumps RevisionNumber and passes the profile to the
 * manager, and OnProfileSaved reconciles the revision afterwards. Every member that reads
 * UserProfile needs a profile to be loaded (or reset) first, because m_profile stays null until
 * then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.branevia.platform;
using com.branevia.retroracers.model.item.player.cup;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.race;
using com.branevia.retroracers.model.item.player.city;
using com.branevia.retroracers.model.item.player.upgrade;
using UnityEngine;
using com.branevia.retroracers.model.item.player;
using com.branevia.retroracers.model.item.game.city;



public class UserProfilePersistence
{
    /* Atributes */

    private HUserProfilePersistenceManager m_provider;

    /// <summary>
    /// Nullable so that "no request" (null) is kept apart from an explicit false. Set by
    /// SetShouldDoSocialLogin and applied in OnProfileLoaded.
    /// </summary>
    System.Nullable<bool> m_shouldDoSocialLogin;
    /* Observers */

    public Action<int> OnNumberOfTokensChange;

    /// <summary>
    /// Raised from the LastUnlockedCar setter, which AddPlayerCarModelToUserProfile uses.
    /// </summary>
    public event Action onLastUnlockedCarChanged;

    private string m_lastUnlockedCar;

    public string LastUnlockedCar
    {
        get
        {
            return m_lastUnlockedCar;
        }
        set
        {
            m_lastUnlockedCar = value;
            // Fires on every assignment, even when the new value equals the old one.
            onLastUnlockedCarChanged.SafeCall();
        }
    }


    /* Singleton */

    private static UserProfilePersistence instance;
    /// <summary>
    /// Lazy singleton with no locking, so the first access creates the instance and its persistence
    /// manager.
    /// </summary>
    public static UserProfilePersistence Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new UserProfilePersistence();
            }
            return instance;
        }
    }

    /* Constructor */
    private UserProfilePersistence()
    {
        // The instance owns its manager for its whole lifetime; Load, CommitProfile and ResetData
        // all go through it.
        m_provider = new HUserProfilePersistenceManager();
    }

    /* Getters / Setters */

    private UserProfile m_profile;

    /// <summary>
    /// Returns the user profile.
    /// </summary>
    public UserProfile UserProfile
    {
        get
        {
            // Null until a load returns a non-null profile or ResetData builds a fresh one; most
            // members below dereference it without a check.
            return m_profile;
        }
    }

    /// <summary>
    /// Loads the user profile.
    /// </summary>
    public void Load(Action<UserProfile> p_profileLoadedCallback = null)
    {
        // OnProfileLoaded is placed first in the multicast delegate, so the caller's callback runs
        // after m_profile is already assigned. Adding a null callback leaves the delegate
        // unchanged.
        Action<UserProfile> defaultCallback = OnProfileLoaded;
        defaultCallback += p_profileLoadedCallback;
        // The caller's callback is also invoked on failure, receiving whatever the manager passes
        // (null in the error branch).
        m_provider.LoadProfile(defaultCallback);
    }

    private void OnProfileLoaded(UserProfile p_profile)
    {
        if (p_profile != null)
        {
            HDebug.Log("[UserProfilePersistence] Profile loaded.");
            m_profile = p_profile;

            // Refreshes the derived item container so it reflects the newly loaded profile.
            PlayerItemContainer.Instance.UpdateContainer();

            // A queued choice is applied only when it differs from the loaded value; it is then
            // committed and cleared. When it already matches, m_shouldDoSocialLogin stays set and
            // is compared again on the next load.
            if (m_shouldDoSocialLogin != null && m_profile.ShouldDoSocialLogin != (bool)m_shouldDoSocialLogin)
            {
                m_profile.ShouldDoSocialLogin = (bool)m_shouldDoSocialLogin;
                CommitProfile();
                m_shouldDoSocialLogin = null;
            }
        }
        else
        {
            // On failure the previously held profile, possibly null, is kept.
            HDebug.Log("[UserProfilePersistence] Error loading profile.");
        }
    }

    /// <summary>
    /// Overrides the current user profile, in memory, but don't commits it.
    /// </summary>
    public void Save(UserProfile p_profile)
    {
        // Only replaces the reference held here; nothing is written to storage. Writing happens
        // through CommitProfile.
        m_profile = p_profile;
    }

    /// <summary>
    /// Saves the current profile, in memory, but doesn't commits it.
    /// </summary>
    public void SaveCurrent()
    {
    }

    /// <summary>
    /// Commits the current profile to the database.
    /// </summary>
    public void CommitProfile(bool isForce = false)
    {
        // The revision is increased before the request is sent, so each commit carries a higher
        // number; for example, a local revision of 4 is sent as 5.
        UserProfile.RevisionNumber++;
        m_provider.SaveProfile(UserProfile, OnProfileSaved, isForce);
    }

    private void OnProfileSaved(UserProfile p_profile)
    {
        if (p_profile != null)
        {
            HDebug.Log("[UserProfilePersistence] Profile successfully saved.");
            // Only moves the local revision forward: local 3 with returned 7 becomes 7, so the
            // next commit sends 8. A lower returned revision leaves the local value as it is.
            if (m_profile.RevisionNumber < p_profile.RevisionNumber)
            {
                // Usually means the scene was reloaded before the saving request got back
                m_profile.RevisionNumber = p_profile.RevisionNumber;
            }
            // Rebuilds the item container after each successful save.
            PlayerItemContainer.Instance.UpdateContainer();
        }
        else
        {
            HDebug.Log("[UserProfilePersistence] Error saving profile.");
        }
    }

    /// <summary>
    /// Clears the chosen car id and asks the manager to reset stored data. Then it swaps in a new
    /// profile that carries over telemetry from the old one and refreshes the container.
    /// </summary>
    public void ResetData()
    {
        StaticData.CarId = string.Empty;
        m_provider.ResetData();
        m_profile = UserProfile.CreateNewAndCopyTelemetryData(m_profile);

        PlayerItemContainer.Instance.UpdateContainer();
    }

    /// <summary>
    /// SystemLanguageSet makes the system language be picked only once, so a language the player
    /// chooses later is not overwritten. The selected language is applied to TextLocalization on
    /// every call.
    /// </summary>
    private void SetupGameLanguage()
    {
        if (!m_profile.SystemLanguageSet)
        {
            m_profile.SelectedLanguage = GetSystemLanguageAsGameLanguage();
            m_profile.SystemLanguageSet = true;
            SaveCurrent();
        }

        TextLocalization.SelectLanguage(m_profile.SelectedLanguage);
    }

    /// <summary>
    /// Maps the device language to a game language code. Chinese and ChineseSimplified share one
    /// code, and any language not listed falls back to "en".
    /// </summary>
    private static string GetSystemLanguageAsGameLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                return "en";
            case SystemLanguage.French:
                return "fr";
            case SystemLanguage.German:
                return "de";
            case SystemLanguage.Italian:
                return "it";
            case SystemLanguage.Portuguese:
                return "pt";
            case SystemLanguage.Spanish:
                return "es";
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.Chinese:
                return "cs";
            case SystemLanguage.ChineseTraditional:
                return "tw";
            case SystemLanguage.Japanese:
                return "jp";
            case SystemLanguage.Korean:
                return "kr";
            default:
                return "en";
        }
    }

    #region Add Item

    /// <summary>
    /// Unlocks a player race, using its information.
    /// </summary>
    public void AddPlayerRaceToUserProfile(PlayerRace p_item, bool p_save = true)
    {
        // None of the Add methods check for duplicates. Passing p_save false lets a caller add
        // several items and refresh the container once at the end.
        UserProfile.Races.Add(p_item);

        if (p_save)
        {
            Save(UserProfile);
            PlayerItemContainer.Instance.UpdateContainer();
        }
    }

    /// <summary>
    /// Unlocks a player cup, using its information.
    /// </summary>
    public void AddPlayerCupToUserProfile(PlayerCup p_item, bool p_isEvent = false, bool p_save = true)
    {
        UserProfile.Cups.Add(p_item);

        // Event cups neither become LastUnlockedCup nor reset the unlock-animation flag, so only
        // regular cups trigger the unlock animation state.
        if (!p_isEvent)
        {
            UserProfile.LastUnlockedCup = p_item.BaseGameItemId;
            UserProfile.HasSeenUnlockAnimation = false;
        }

        if (p_save)
        {
            Save(UserProfile);
            PlayerItemContainer.Instance.UpdateContainer();
        }
    }

    /// <summary>
    /// Unlocks a player city, using its information.
    /// </summary>
    public void AddPlayerCityToUserProfile(PlayerCity p_item, bool p_save = true)
    {
        UserProfile.Cities.Add(p_item);

        if (p_save)
        {
            Save(UserProfile);
            PlayerItemContainer.Instance.UpdateContainer();
        }
    }


    public void AddPlayerCarModelToUserProfile(PlayerCarModel p_item, bool p_save = true)
    {
        UserProfile.Cars.Add(p_item);
        // Combat is recomputed after the car is added, so the new value includes it.
        UserProfile.Combat = CarConfigManager.Instance.GetPlayerCombat();

        // The "explorer" car never becomes LastUnlockedCar; any other id goes through the setter
        // and raises onLastUnlockedCarChanged.
        if (!p_item.BaseGameItemId.Equals("explorer"))
            LastUnlockedCar = p_item.BaseGameItemId;

        if (p_save)
        {
            Save(UserProfile);
            PlayerItemContainer.Instance.UpdateContainer();
        }
    }

    public void AddForceFinishCupIdToUserProfile(string cupId)
    {
        // Keeps the list free of duplicates. Nothing is saved here.
        if (UserProfile.ForceFinishedCupIds.Contains(cupId))
            return;

        UserProfile.ForceFinishedCupIds.Add(cupId);
    }

    /// <summary>
    /// EndCount is the number of races already recorded for the rally, and raceIndex is the race's
    /// position in it. A race counts as recorded when EndCount &gt; raceIndex: with EndCount 2,
    /// index 1 gives true and index 2 gives false.
    /// </summary>
    public bool HadAddLocalRank(int p_rallyId, int p_raceId)
    {
        RallyLocalRank rInfo = UserProfile.RallyResult.Find(a => a.RallyId == p_rallyId);
        int raceIndex = RallyManager.Instance.GetRaceIndexOfRally(p_rallyId, p_raceId);
        if (rInfo != null && rInfo.EndCount > raceIndex) return true;
        return false;
    }

    public void AddRallyResultToUserProfile(int p_rallyId, int p_raceId, List<RallyPlayerInfo> p_players, bool p_save = true)
    {
        RallyLocalRank rInfo = UserProfile.RallyResult.Find(a => a.RallyId == p_rallyId);
        int raceIndex = RallyManager.Instance.GetRaceIndexOfRally(p_rallyId, p_raceId);
        // Same guard as HadAddLocalRank, so a result for a race already recorded is ignored.
        if (rInfo != null && rInfo.EndCount > raceIndex) return;

        if (rInfo != null)
        {
            // Because of the guard above, the index-0 branch runs only for an existing record
            // whose EndCount is 0, and then the list is rebuilt from scratch. For later races,
            // only players already in the list are updated: newcomers in p_players are ignored,
            // and absent players get no score appended.
            if (raceIndex != 0)
            {
                for (int i = 0; i < rInfo.PlayerList.Count; i++)
                {
                    RallyPlayerInfo pInfo = p_players.Find(a => a.BaseInfo.userId == rInfo.PlayerList[i].BaseInfo.userId);
                    if (pInfo != null)
                    {
                        // ScoreStr builds up comma-terminated per-race scores; for example, 120
                        // then 95 gives "120,95,". The sort below uses this for its tie-break.
                        rInfo.PlayerList[i].ScoreStr += pInfo.Score + ",";
                        rInfo.PlayerList[i].TotalScore += pInfo.Score;
                        if (!rInfo.PlayerList[i].UsedCarIds.Contains(pInfo.CarId))
                            rInfo.PlayerList[i].UsedCarIds.Add(pInfo.CarId);
                    }
                }
            }
            else
            {
                List<RallyLocalRankItem> list = new List<RallyLocalRankItem>();
                for (int i = 0; i < p_players.Count; i++)
                {
                    RallyLocalRankItem item = new RallyLocalRankItem(p_players[i].BaseInfo, p_players[i].Score + ",", p_players[i].Score, p_players[i].CarId);
                    list.Add(item);
                }
                rInfo.PlayerList = list;
            }

            // The count advances by exactly one per accepted race, which keeps the raceIndex guard
            // consistent.
            rInfo.EndCount++;
            // Sorts by TotalScore descending. On equal totals, the higher value RallyManager
            // derives from ScoreStr ranks first, and a final tie is ordered by ascending userId so
            // the order is stable.
            rInfo.PlayerList.Sort(delegate (RallyLocalRankItem a, RallyLocalRankItem b)
            {
                if (a.TotalScore == b.TotalScore)
                {
                    int aQuadraticSum = RallyManager.Instance.GetRallyScoreQuadraticSum(a.ScoreStr);
                    int bQuadraticSum = RallyManager.Instance.GetRallyScoreQuadraticSum(b.ScoreStr);
                    if (aQuadraticSum == bQuadraticSum)
                        return a.BaseInfo.userId.CompareTo(b.BaseInfo.userId);

                    return bQuadraticSum.CompareTo(aQuadraticSum);
                }
                return b.TotalScore.CompareTo(a.TotalScore);
            });
        }
        else
        {
            // First result for this rally: a new record holding one score per player.
            RallyLocalRank rInfo2 = new RallyLocalRank();
            rInfo2.RallyId = p_rallyId;
            List<RallyLocalRankItem> list = new List<RallyLocalRankItem>();
            for (int i = 0; i < p_players.Count; i++)
            {
                RallyLocalRankItem item = new RallyLocalRankItem(p_players[i].BaseInfo, p_players[i].Score + ",", p_players[i].Score, p_players[i].CarId);
                list.Add(item);
            }
            rInfo2.PlayerList = list;
            // With a single race recorded, ties are broken only by ascending userId.
            rInfo2.PlayerList.Sort(delegate (RallyLocalRankItem a, RallyLocalRankItem b)
            {
                if (a.TotalScore == b.TotalScore)
                {
                    return a.BaseInfo.userId.CompareTo(b.BaseInfo.userId);
                }
                return b.TotalScore.CompareTo(a.TotalScore);
            });
            rInfo2.EndCount = 1;
            UserProfile.RallyResult.Add(rInfo2);
        }
        // Save only swaps the in-memory reference; rally results are not committed here.
        if (p_save)
            Save(UserProfile);
    }

    public RallyLocalRank GetRallyLocalRank(int p_rallyId)
    {
        // Returns null when the rally has no stored record.
        RallyLocalRank rInfo = UserProfile.RallyResult.Find(a => a.RallyId == p_rallyId);
        return rInfo;
    }

    public void DeleteRallyRocalRank(int p_rallyId)
    {
        // If no record exists, rInfo is null and the Remove call finds nothing to delete.
        RallyLocalRank rInfo = UserProfile.RallyResult.Find(a => a.RallyId == p_rallyId);
        UserProfile.RallyResult.Remove(rInfo);
        Save(UserProfile);
    }

    public void UpdateCarUpgrade(int p_carId, int p_level, bool p_save = true)
    {
        // Inserts or updates keyed by CarId. Unlike the Add methods, p_save here commits to the
        // manager directly.
        CarUpgrade carUpgrade = UserProfile.CarUpgradeInfo.Find(p => p.CarId == p_carId);
        if (carUpgrade != null)
        {
            carUpgrade.Level = p_level;
        }
        else
        {
            carUpgrade = new CarUpgrade();
            carUpgrade.CarId = p_carId;
            carUpgrade.Level = p_level;
            UserProfile.CarUpgradeInfo.Add(carUpgrade);
        }

        if (p_save)
            CommitProfile();
    }

    public int GetCarCurLevel(int p_carId)
    {
        CarUpgrade carUpgrade = UserProfile.CarUpgradeInfo.Find(p => p.CarId == p_carId);

        if (carUpgrade == null)
            return 1;

        // Level 1 is the floor: a missing record, or a stored level of 0 or below, reads as 1.
        return Math.Max(carUpgrade.Level, 1);
    }

    public void UpdateCarUnitUpgrade(int p_unitType, int p_level, bool p_save = true)
    {
        // Inserts or updates keyed by UnitType, committing when p_save is true.
        CarUnit carUnit = UserProfile.CarUnitList.Find(p => p.UnitType == p_unitType);
        if (carUnit != null)
        {
            carUnit.Level = p_level;
        }
        else
        {
            carUnit = new CarUnit();
            carUnit.UnitType = p_unitType;
            carUnit.Level = p_level;
            UserProfile.CarUnitList.Add(carUnit);
        }

        if (p_save)
            CommitProfile();
    }

    public int GetCarUnitLevel(int p_unitType)
    {
        CarUnit carUnit = UserProfile.CarUnitList.Find(p => p.UnitType == p_unitType);

        if (carUnit == null)
            return 1;

        int maxLevel = CarUnitManager.instance.GetUnitMaxLevel(p_unitType);
        // The stored level is clamped to the range from 1 to the unit's configured maximum; a
        // missing unit reads as 1.
        return Mathf.Clamp(carUnit.Level, 1, maxLevel);
    }

    public void AddPlayerExp(int p_addExp, bool p_save = true)
    {
        // Exp is increased by p_addExp, and then the profile is saved and committed when p_save is
        // true.
        UserProfile.Exp = UserProfile.Exp + p_addExp;
        if (p_save)
        {
            Save(UserProfile);

            CommitProfile();
        }
    }

    internal void AddPlayerUpgradeToUserProfile(PlayerUpgrade playerUpgrade, bool p_save = true)
    {
        UserProfile.Upgrades.Add(playerUpgrade);
        // Recording an upgrade always clears the pending-upgrade flag, whether or not it is saved.
        UserProfile.HasPendingUpgrade = false;

        if (p_save)
        {
            Save(UserProfile);
            PlayerItemContainer.Instance.UpdateContainer();
        }
    }

    public void RemoveCupFromUserProfile(PlayerCup p_cup)
    {
        // If the cup is not in the list, the profile is still saved and the container refreshed.
        UserProfile.Cups.Remove(p_cup);
        Save(UserProfile);
        PlayerItemContainer.Instance.UpdateContainer();
    }

    #endregion
    #region Get Item

    public PlayerCup GetPlayerCup(string p_cupId)
    {
        // Returns null when the player has no cup with that base id.
        return UserProfile.Cups.Find(a => a.BaseGameItemId == p_cupId);
    }
    #endregion
    #region Set Configuration Variables

    public void SetHasPlayedTutorial(bool p_value)
    {
        UserProfile.HasPlayedTutorial = p_value;
        Save(UserProfile);
    }

    public void ChangeFavoriteSpeedUnity(SpeedConverterUtils.SpeedUnity p_unity)
    {
        UserProfile.FavoriteSpeedUnity = p_unity;
        Save(UserProfile);
    }

    public EInputType GetInputType()
    {
        return UserProfile.InputType;
    }

    public void SetInputType(EInputType p_type)
    {
        // Like most setters below, this returns early when the value is unchanged, which skips a
        // redundant Save.
        if (UserProfile.InputType != p_type)
        {
            UserProfile.InputType = p_type;
            Save(UserProfile);
        }
    }

    public void SetLoggedToFacebook(bool p_value)
    {
        if (UserProfile.IsLoggedToFacebook == p_value)
        {
            return;
        }

        UserProfile.IsLoggedToFacebook = p_value;

        // Turning the login flag on also turns on auto-login; turning it off leaves auto-login as
        // it was.
        if (p_value)
            UserProfile.FacebookAutoLogin = true;

        Save(UserProfile);
    }

    public void SetFacebookAutoLogin(bool p_value)
    {
        if (UserProfile.FacebookAutoLogin == p_value)
        {
            return;
        }

        UserProfile.FacebookAutoLogin = p_value;
        Save(UserProfile);
    }

    public void SetMusic(bool p_value)
    {
        if (UserProfile.MusicOn == p_value)
        {
            return;
        }

        UserProfile.MusicOn = p_value;
        Save(UserProfile);
    }

    public void SetSFX(bool p_value)
    {
        if (UserProfile.SFXOn == p_value)
        {
            return;
        }

        UserProfile.SFXOn = p_value;
        Save(UserProfile);
    }

    public void SetSpeech(bool p_value)
    {
        p_value = false;
        if (UserProfile.SpeechOn == p_value)
        {
            return;
        }

        UserProfile.SpeechOn = p_value;
        Save(UserProfile);
    }

    public void SetSelectedLanguage(string p_language)
    {
        UserProfile.SelectedLanguage = p_language;
        Save(UserProfile);
    }

    public void SetClassicTuneOn(bool p_value)
    {
        if (UserProfile.ClassicTuneOn == p_value)
        {
            return;
        }

        UserProfile.ClassicTuneOn = p_value;
        Save(UserProfile);
    }

    public void SetPixelCameraEnabled(bool p_enabled)
    {
        if (UserProfile.PixelCameraOn != p_enabled)
        {
            UserProfile.PixelCameraOn = p_enabled;
            Save(UserProfile);
        }
    }

    #endregion
    #region Store

    public void SetHasFinishedFirstRace(bool p_value)
    {
        if (UserProfile.HasFinishedFirstRace != p_value)
        {
            UserProfile.HasFinishedFirstRace = p_value;
            Save(UserProfile);
        }
    }

    /// <summary>
    /// Sets the count and, unless p_notify is false, pushes the new value to OnNumberOfTokensChange
    /// listeners.
    /// </summary>
    internal void SetNumberOfTokens(int p_numberOfTokens, bool p_notify = true)
    {
        UserProfile.NumberOfTokens = p_numberOfTokens;
        Save(m_profile);
        if(p_notify)
            OnNumberOfTokensChange.SafeCall(p_numberOfTokens);
    }

    internal void NotifyNumberOfTokensRefresh()
    {
        // Re-broadcasts the current count without changing it, so listeners can resync.
        OnNumberOfTokensChange.SafeCall(UserProfile.NumberOfTokens);
    }

    internal void SetSeenUnlockAnimation()
    {
        UserProfile.HasSeenUnlockAnimation = true;
        Save(m_profile);
    }

    internal void SetPendingUpgrade(bool p_value, bool p_save = true)
    {
        UserProfile.HasPendingUpgrade = p_value;

        if (p_save)
        {
            Save(m_profile);
        }
    }

    #endregion
    #region Congratulations

    /// <summary>
    /// Checks several tiers of cup progress and records a congratulation for each tier reached.
    /// Nothing happens for an unknown cup id.
    /// </summary>
    public void UpdateCongratulations(string p_cupId)
    {
        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(p_cupId);

        if (cup == null)
        {
            return;
        }

        if (PlayerItemUtils.HasFinishedCup(cup))
        {
            // Only the first finish of a non-event cup (an id without "ev_") queues a
            // congratulation and sends the unlock broadcast. The finished mark is recorded for
            // every finished cup, including event cups.
            if (!HasFinishedCupCongrats(p_cupId) && !p_cupId.Contains("ev_"))
            {
                AddPendingCongrats(p_cupId);

                Dictionary<string, string> paramDict = new Dictionary<string, string>();
                paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Player), HAccountManager.Instance.Nickname);
                paramDict.Add(BroadcastManager.Instance.GetBroadcastParameterStr(BroadcastParameter.Cup_Name), TextLocalization.Localize(cup.ItemName));
                BroadcastManager.Instance.SendBroadcastSetData(BroadcastType.Unlock_Cup, paramDict);
            }

            AddFinishedCupCongrats(p_cupId);
        }

        // The bonus-city congratulation needs a running game in which the player finished first;
        // the game flag is set only when the bonus was not counted as done before.
        if (PlayerItemUtils.HasFinishedCupBonusCity(cup) && RRApplication.Instance.Game != null && RRApplication.Instance.Game.EndPlayerPosition == 1)
        {
            if (!HasFinishedCupBonusCityCongrats(p_cupId))
            {
                RRApplication.Instance.Game.IsShowBonusCongratulation = true;
            }
            AddFinishedCupBonusCityCongrats(cup.ItemId);
        }

        if (PlayerItemUtils.HasCompletedCup(cup) && !HasGoldenCupCongrats(p_cupId))
            AddGoldenCupCongrats(p_cupId);

        // A cup can be queued both here and above; AddPendingCongrats keeps a single entry per
        // cup.
        if (PlayerItemUtils.HasCompletedCupPro(cup))
        {
            if (!HasCompletedCupCongrats(p_cupId) && !p_cupId.Contains("ev_"))
                AddPendingCongrats(p_cupId);

            AddCompletedCupCongrats(p_cupId);
        }
    }

    /// <summary>
    /// Each Add*Congrats method is idempotent: it checks its list first and saves only when it adds
    /// an entry.
    /// </summary>
    private void AddPendingCongrats(string p_cup)
    {
        if (!HasPendingCongrats(p_cup))
        {
            UserProfile.CongratsPending.Add(p_cup);

            Save(m_profile);
        }
    }

    public void AddFinishedCupCongrats(string p_cup)
    {
        if (!HasFinishedCupCongrats(p_cup))
        {
            UserProfile.CongratsFinished.Add(p_cup);

            Save(m_profile);
        }
    }

    private void AddFinishedCupBonusCityCongrats(string p_cup)
    {
        if (!HasFinishedCupBonusCityCongrats(p_cup))
        {
            UserProfile.CongratsCupBonusCityFinished.Add(p_cup);
            Save(m_profile);
        }
    }

    private void AddGoldenCupCongrats(string p_cup)
    {
        if (!HasGoldenCupCongrats(p_cup))
        {
            UserProfile.CongratsGolden.Add(p_cup);

            Save(m_profile);
        }
    }

    private void AddCompletedCupCongrats(string p_cup)
    {
        if (!HasCompletedCupCongrats(p_cup))
        {
            UserProfile.CongratsCompleted.Add(p_cup);

            Save(m_profile);
        }
    }

    private bool HasPendingCongrats(string p_cup)
    {
        return UserProfile.CongratsPending.Contains(p_cup);
    }

    private bool HasFinishedCupCongrats(string p_cup)
    {
        return UserProfile.CongratsFinished.Contains(p_cup);
    }

    /// <summary>
    /// If the player finish this cup, he previously had finished the Bonus Location?
    /// </summary>
    /// <param name="p_cup"></param>
    /// <returns></returns>
    public bool HasFinishedCupBonusCityCongrats(string p_cup)
    {
        // When the cup's last city has a first race with a positive bonus award car, the result
        // depends only on whether the player owns that car, and the recorded list is ignored. Only
        // when any of these lookups fails does the method fall back to
        // CongratsCupBonusCityFinished.
        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>(p_cup);
        if(cup != null && cup.CityIds != null && cup.CityIds.Count>0)
        {
            //check this location in game data, search for the award car of this location
            string locationId = cup.CityIds[cup.CityIds.Count-1];
            City city = GameItemContainer.Instance.GetGameItem<City>(locationId);
            if (city != null && city.RacesIds !=null && city.RacesIds.Count > 0)
            {
                int awardCarType = RaceManager.instance.GetBonusAwardCarID(RaceManager.instance.GetIDByName(city.RacesIds[0]));
                if (awardCarType>0)
                {
                    //has unlocked

                    if (PlayerItemContainer.Instance.HasPlayerItem(CarConfigManager.Instance.GetStrId(awardCarType)))
                        return true;
                    else
                        return false;

                }
            }
        }

        return UserProfile.CongratsCupBonusCityFinished.Contains(p_cup);
    }

    private bool HasGoldenCupCongrats(string p_cup)
    {
        return UserProfile.CongratsGolden.Contains(p_cup);
    }

    private bool HasCompletedCupCongrats(string p_cup)
    {
        return UserProfile.CongratsCompleted.Contains(p_cup);
    }

    public bool ShouldLoadCongratsScene()
    {
        // True while any cup waits in the pending queue.
        return UserProfile.CongratsPending.Count > 0;
    }

    public string GetPendingCongrats()
    {
        // The queue is read from its front; an empty queue yields string.Empty.
        return UserProfile.CongratsPending.Count > 0 ? UserProfile.CongratsPending[0] : string.Empty;
    }

    public void SetCongratsGiven(string p_cup)
    {
        // Removes the first matching entry once the congratulation has been shown.
        UserProfile.CongratsPending.Remove(p_cup);
        Save(UserProfile);
    }

    #endregion
    #region Tutorials

    public bool HasSeenTutorialStep(TutorialSteps p_tutorial)
    {
        // Tutorial is a flag set. The test is true when any bit of p_tutorial is set, so a
        // combined argument passes if just one of its steps was seen.
        return ((UserProfile.Tutorial & p_tutorial) != 0);
    }

    public void SetSeenTutorialStep(TutorialSteps p_tutorial)
    {
        // OR-ing only adds bits; no method here clears a seen step.
        UserProfile.Tutorial |= p_tutorial;
        Save(UserProfile);
    }

    #endregion
    #region Extras

    public bool HasShownCreditsBeforeGameOver()
    {
        return UserProfile.ShownCreditsBeforeGameOver;
    }

    public void SetShownCreditsBeforeGameOver(bool p_shown)
    {
        if (UserProfile.ShownCreditsBeforeGameOver != p_shown)
        {
            UserProfile.ShownCreditsBeforeGameOver = p_shown;
            Save(UserProfile);
        }
    }

    #endregion
    #region Telemetry

    public void SetLastPlayedCup(Cup p_cup)
    {
        if (p_cup != null)
        {
            SetLastPlayedCup(p_cup.ItemId);
        }
    }

    public void SetLastPlayedCup(string p_cup)
    {
        // Event cups are never stored as last played. A null id would throw on Contains, so
        // callers pass a non-null id; the Cup overload filters out null cups first.
        if (p_cup.Contains("ev_"))
            return;

        // Case-insensitive comparison, so a change in letter case alone does not trigger a Save.
        if (UserProfile.LastPlayedCup != null && UserProfile.LastPlayedCup.Equals(p_cup, StringComparison.InvariantCultureIgnoreCase))
        {
            return;
        }

        UserProfile.LastPlayedCup = p_cup;
        Save(UserProfile);
    }

    public void SetSessionStarted(long p_ticks)
    {
        // Starting a session marks it running and resets its race counter to zero.
        UserProfile.TelemetryData.SessionStartedTicks = p_ticks;
        UserProfile.TelemetryData.SessionRunning = true;
        UserProfile.TelemetryData.SessionRaceCount = 0;
        Save(UserProfile);
    }

    public void SetSessionStopped(long p_ticks)
    {
        UserProfile.TelemetryData.SessionStoppedTicks = p_ticks;
        Save(UserProfile);
    }

    public void SetSessionRunning(bool p_running)
    {
        if (UserProfile.TelemetryData.SessionRunning != p_running)
        {
            UserProfile.TelemetryData.SessionRunning = p_running;
            Save(UserProfile);
        }
    }

    public bool GetSessionRunning()
    {
        return UserProfile.TelemetryData.SessionRunning;
    }

    public long GetSessionStarted()
    {
        return UserProfile.TelemetryData.SessionStartedTicks;
    }

    public long GetSessionStopped()
    {
        return UserProfile.TelemetryData.SessionStoppedTicks;
    }

    public int GetSessionRaceCount()
    {
        return UserProfile.TelemetryData.SessionRaceCount;
    }

    public void RegisterRaceStarted()
    {
        Race race;

        // Races without a valid current race, and tutorial races, are not counted.
        if (GetValidRace(out race))
        {
            PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(race.ItemId);

            if (playerRace != null)
            {
                // Race counters advance only when the player owns the race item; the cup counter
                // is checked on its own below.
                playerRace.TimesRaced++;

                UserProfile.TotalRaceCount++;
                UserProfile.TelemetryData.SessionRaceCount++;

            }

            PlayerCup playerCup = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCup>(race.CupId);

            if (playerCup != null)
            {
                playerCup.TimesRaced++;
            }

            SaveCurrent();
        }
    }


    public void RegisterRaceFinishedTime(float p_raceTime, bool p_saveProfile = true)
    {
        Race race;

        // Race time is added to the profile total and, when the player has the cup, to the cup
        // total.
        if (GetValidRace(out race))
        {
            UserProfile.TotalRaceTime += p_raceTime;

            PlayerCup playerCup = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCup>(race.CupId);

            if (playerCup != null)
            {
                playerCup.TotalCupRaceTime += p_raceTime;
            }

            if (p_saveProfile)
                SaveCurrent();
        }
    }

    private bool GetValidRace(out Race p_race)
    {
        // Reads the current race from StaticData. Any id containing "tutorial" is rejected, and
        // the out value is then set back to null.
        p_race = StaticData.Race;

        if (p_race == null)
        {
            return false;
        }

        if (p_race.ItemId.Contains("tutorial"))
        {
            p_race = null;
            return false;
        }
        return true;
    }

    public void SetLastChosenCar(string p_carId)
    {
        // A null stored car is always replaced; otherwise the id is compared case-insensitively
        // before saving.
        if (UserProfile.LastChosenCar == null || !UserProfile.LastChosenCar.Equals(p_carId, StringComparison.InvariantCultureIgnoreCase))
        {
            UserProfile.LastChosenCar = p_carId;
            Save(UserProfile);
        }
    }

    public void SetUnlockedFullGame(bool p_unlocked)
    {
        // Only a real change is saved and then committed to the manager.
        if (UserProfile.UnlockedFullGame != p_unlocked)
        {
            UserProfile.UnlockedFullGame = p_unlocked;
            Save(UserProfile);
            CommitProfile();
        }
    }

    public void SetShouldDoSocialLogin(bool p_shouldLogin)
    {
        // Held until the next successful load, where OnProfileLoaded applies it.
        m_shouldDoSocialLogin = p_shouldLogin;
    }

    public string GetLastChosenCar()
    {
        return UserProfile.LastChosenCar;
    }

    #endregion
}
