/*
 * Maps a player's total experience onto per-level configs loaded from Data/ExpConfig and applies
 * the effects of levelling up. The singleton is created by the static field initializer, whose
 * constructor loads the list. GetCurrentExpInfo adds up each level's Exp until the total is
 * passed. AddPlayerExp compares the level before and after storing the new exp, grants strength
 * for the levels gained, and raises OnExpChange.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ExpManager
{
    public event Action OnExpChange;

    static ExpManager m_instance = new ExpManager();
    static public ExpManager Instance { get { return m_instance; } }

    List<ExpConfig> m_configs;

    public ExpManager()
    {
        // When the static initializer runs, m_instance is still null, so Init loads the configs;
        // any later new ExpManager() logs an error and keeps no configs.
        if(m_instance != null)
        {
            HDebug.LogError("Please Call instance to get CarIDConfig");
            return;
        }
        Init();
    }

    #region Private methods -----------------

    void Init()
    {
        var tempConfigs = Resourcer.LoadConfig<ExpConfig>("Data/ExpConfig");
        if(tempConfigs == null)
        {
            m_configs = null;
            return;
        }
        m_configs = new List<ExpConfig>(tempConfigs);
    }

    public ExpConfig GetConfig(int p_level)
    {
        // Returns the first config with that level, or null if none matches.
        return m_configs.Find(p => p.Level == p_level);
    }

    public ExpInfo GetPlayerExpInfo()
    {
        int totalExp = UserProfilePersistence.Instance.UserProfile.Exp;
        return GetCurrentExpInfo(totalExp);
    }

    public float GetCoinAddtion()
    {
        var info = GetPlayerExpInfo();
        return info.CoinAddition;
    }

    public ExpInfo GetCurrentExpInfo(int totalExp)
    {
        int lastTotalExp = 0;

        int currentExp = 0;
        ExpConfig config = null;
        // The configs are taken in list order as consecutive levels: with Exp 100, 200 and 300, a
        // total of 250 passes 100, stops at 300 and picks the second level with currentExp 250 -
        // (300 - 200) = 150.
        for(int i = 0; i < m_configs.Count;i++ )
        {
            lastTotalExp += m_configs[i].Exp;
            if(totalExp < lastTotalExp)
            {
                config = m_configs[i];
                currentExp = totalExp - (lastTotalExp - m_configs[i].Exp);
                break;
            }
        }

        // A total at or beyond the sum of all levels stays at the last level, with the excess as
        // current exp: a sum of 600 and a total of 700 gives 100.
        if(config == null && totalExp >= lastTotalExp && m_configs.Count > 0)
        {
            config = m_configs[m_configs.Count - 1];
            currentExp = totalExp - lastTotalExp;
        }

        if(config == null)
        {
            //默认等级0的情况
            config = m_configs[0];
            currentExp = Mathf.Max(0, totalExp);
        }

        return new ExpInfo() 
        {
            Level = config.Level,
            UpgradeExp = config.Exp,
            CurrentExp = currentExp,
            CoinAddition = config.CoinAddition,
        };
    }

    public int GetPlayerLevel()
    {
        var info = GetPlayerExpInfo();
        if(info != null)
            return info.Level;
        return 1;
    }

    public void AddPlayerExp(int p_addExp,bool p_save = true,bool p_notify = true)
    {
        // Reading the level before and after storing rewards several levels gained in one call
        // together.
        int beforeLvl = GetPlayerLevel();
        UserProfilePersistence.Instance.AddPlayerExp(p_addExp, p_save);
        int afterlvl = GetPlayerLevel();

        int upLvlStrength = GetUpLevelStrength(beforeLvl,afterlvl);
        if(upLvlStrength > 0)
        {
            CurrencyManager.Instance.AddStrength(upLvlStrength, false, true);

            if(afterlvl > beforeLvl && RRMap.Instance != null)
            {
                // The hint is shown only while a map instance exists.
                HHintPanel.Show(string.Format(TextLocalization.Localize("player_level_up_tip"), afterlvl, upLvlStrength), 3);
            }
        }

        if(p_notify)
        {
            OnExpChange.SafeCall();
        }
    }

    public int GetUpLevelStrength(int beforLevel,int afterLevel)
    {
        int addStrength = 0;
        if(afterLevel > beforLevel)
        {
            var jsonData = HSwitchManager.GetOrDefault("player_level_up_add_strength", string.Empty);
            var values = LitJson.JsonMapper.ToObject<int[]>(jsonData);
            // values[i] is the reward for leaving level i: with values [5,6,7,8], going from level
            // 1 to 3 adds values[1] + values[2] = 13.
            if(values != null && values.Length > beforLevel)
            {
                for(int i = beforLevel; i < Mathf.Min(afterLevel, values.Length); i++)
                {
                    addStrength += values[i];
                }
            }
            else
            {
                // When the switch gives no array, or one too short to reach the starting level,
                // each level gained is worth 5.
                addStrength = (afterLevel - beforLevel) * 5;
            }
        }
        return addStrength;
    }

    #endregion Private methods --------------
}

public class ExpConfig
{
    public int Level;
    public int Exp;
    public float CoinAddition;
}

public class ExpInfo
{
    public int Level;
    public int UpgradeExp;
    public int CurrentExp;
    public float CoinAddition;
}
