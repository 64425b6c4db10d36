/*
 * Turns award lists from the commonAwardConfig data into FreeGiftResource bundles and then into
 * rows for display. The single instance is built by the static initializer, which loads the rows
 * once. GetAward collects every row with a given AwardID, using a fixed amount or rolling a random
 * one. CombineFreeGiftResource folds bundles together by adding currencies and summing items and
 * cars by id. GetAwardInfos turns a bundle into icon, name and count rows, looking up item and car
 * data through ItemManager and CarConfigManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CommonAwardManager
{
    /// <summary>
    /// This runs in the static initializer while m_instance is still null, so this first
    /// construction passes the constructor's check and loads the configs.
    /// </summary>
    private static CommonAwardManager m_instance = new CommonAwardManager();
    private List<CommonAwardConfig> m_configs;
    public CommonAwardManager()
    {
        // Any construction after the static one logs an error and returns early, leaving that
        // object's m_configs null; only Instance holds loaded data.
        if (m_instance != null)
        {
            HDebug.LogError("Please Call instance to get CommonAwardManager");
            return;
        }

        InitConfig();
    }

    public static CommonAwardManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    private void InitConfig()
    {
        // When LoadConfig yields null, m_configs stays null, and GetAward reads m_configs.Count,
        // so award lookups need this load to have returned an array.
        CommonAwardConfig[] configs = Resourcer.LoadConfig<CommonAwardConfig>("Data/commonAwardConfig");
        if (configs == null)
        {
            m_configs = null;
        }
        else
        {
            m_configs = new List<CommonAwardConfig>(configs);
        }
    }

    /// <summary>
    /// Scans every config row and merges those whose AwardID equals id into one bundle. An id with
    /// no matching rows yields a bundle with zero currencies and empty, non-null items and cars
    /// arrays.
    /// </summary>
    public FreeGiftResource GetAward(int id)
    {
        FreeGiftResource possessResource = new FreeGiftResource();
        Dictionary<int, int> Items = new Dictionary<int, int>();
        List<int> cars = new List<int>();
        for (int i = 0; i < m_configs.Count; i++)
        {
            if (m_configs[i].AwardID == id)
            {
                CommonAwardConfig config = m_configs[i];
                int amount = 0;

                if (config.Amount != 0)
                {
                    amount = config.Amount;   
                }
                else
                {
                    // Random.Range with int bounds excludes the upper bound, so the +1 makes
                    // MaxAmount reachable: MinAmount 10 and MaxAmount 20 give any value from 10 to
                    // 20. The roll happens even for car rows, whose amount goes unused, and each
                    // call rolls again.
                    amount = UnityEngine.Random.Range(config.MinAmount, config.MaxAmount + 1);
                } 

                // Currency types assign rather than add, so if two Coin rows share this AwardID,
                // the later row's amount is kept. Types not listed are skipped.
                switch (config.Type)
                {
                    case (int)CommonAwardConfigType.Coin:
                        {
                            possessResource.coin = amount;
                            break;
                        }
                    case (int)CommonAwardConfigType.Diamond:
                        {
                            possessResource.diamond = amount;
                            break;
                        }
                    case (int)CommonAwardConfigType.Strength:
                        {
                            possessResource.power = amount;
                            break;
                        }
                    case (int)CommonAwardConfigType.Exp:
                        {
                            possessResource.exp = amount;
                            break;
                        }
                    case (int)CommonAwardConfigType.Honor:
                        {
                            possessResource.honor = amount;
                            break;
                        }
                    case (int)CommonAwardConfigType.Items:
                        {
                            // Only the first row for each ItemID counts; a later row with the same
                            // item id is ignored rather than summed.
                            if(!Items.ContainsKey(config.ItemID))
                            {
                                Items.Add(config.ItemID, amount);
                            }
                            break;
                        }
                    case (int)CommonAwardConfigType.CarType:
                        {
                            // Cars are kept as distinct ids and each is granted once, whatever the
                            // row's amount.
                            if (!cars.Contains(config.ItemID))
                            {
                                cars.Add(config.ItemID);
                            }
                            break;
                        }
                }
            }
        }

        // The array follows the dictionary's enumeration order, not the row order in the config.
        possessResource.items = new FreeGiftItem[Items.Count];

        int j = 0;
        foreach (KeyValuePair<int,int> pair in Items)
        {
            possessResource.items[j++] = new FreeGiftItem { id = pair.Key, num = pair.Value };
        }

        possessResource.cars = new FreeGiftItem[cars.Count];
        for (int i = 0; i < cars.Count; i++)
        {
            possessResource.cars[i] = new FreeGiftItem { id = cars[i], num = 1 };
        }

        return possessResource;
    }

    /// <summary>
    /// Starts from an empty bundle and folds each list entry into it in turn, so the input bundles
    /// are only read. Null entries are skipped by the two-argument overload.
    /// </summary>
    public FreeGiftResource CombineFreeGiftResource(List<FreeGiftResource> list)
    {
        FreeGiftResource result = new FreeGiftResource();

        for (int i=0;i<list.Count;i++)
        {
            CombineFreeGiftResource(result, list[i]);
        }

        return result;
    }

    /// <summary>
    /// Adds branch into trunk in place: every numeric field is summed, and items and cars are
    /// merged by id with their num values added. For example, trunk items {5:2} and branch items
    /// {5:3, 7:1} leave trunk.items as {5:5, 7:1}. A null branch leaves trunk unchanged, and a
    /// trunk array is rebuilt only when branch has the matching array. Ids within trunk.items or
    /// trunk.cars must be distinct, because each one goes into the dictionary through Add, which
    /// throws on a repeat.
    /// </summary>
    public void CombineFreeGiftResource(FreeGiftResource trunk, FreeGiftResource branch)
    {
        if(trunk == null)
        {
            trunk = new FreeGiftResource();
        }

        if(branch == null)
        {
            //No need to combine
            return;
        }

        trunk.coin += branch.coin;
        trunk.diamond += branch.diamond;
        trunk.power += branch.power;
        trunk.point += branch.point;
        trunk.buff += branch.buff;
        trunk.exp += branch.exp;
        trunk.honor += branch.honor;

        if (branch.items != null)
        {
            Dictionary<int, int> itemRedeem = new Dictionary<int, int>();
            if(trunk.items != null)
            {
                for (int i = 0; i < trunk.items.Length; i++)
                {
                    itemRedeem.Add(trunk.items[i].id, trunk.items[i].num);
                }
            }

            for (int i = 0; i < branch.items.Length; i++)
            {
                if (itemRedeem.ContainsKey(branch.items[i].id))
                {
                    itemRedeem[branch.items[i].id] += branch.items[i].num;
                }
                else
                {
                    itemRedeem.Add(branch.items[i].id, branch.items[i].num);
                }
            }
            trunk.items = new FreeGiftItem[itemRedeem.Count];

            int index = 0;
            foreach (int key in itemRedeem.Keys)
            {
                trunk.items[index] = new FreeGiftItem();
                trunk.items[index].id = key;
                trunk.items[index].num = itemRedeem[key];
                index++;
            }
        }

        // Unlike GetAward, merging sums car counts, so the same car id from two bundles ends with
        // num 2.
        if (branch.cars != null)
        {
            Dictionary<int, int> carsRedeem = new Dictionary<int, int>();
            if (trunk.cars != null)
            {
                for (int i = 0; i < trunk.cars.Length; i++)
                {
                    carsRedeem.Add(trunk.cars[i].id, trunk.cars[i].num);
                }
            }

            for (int i = 0; i < branch.cars.Length; i++)
            {
                if (carsRedeem.ContainsKey(branch.cars[i].id))
                {
                    carsRedeem[branch.cars[i].id] += branch.cars[i].num;
                }
                else
                {
                    carsRedeem.Add(branch.cars[i].id, branch.cars[i].num);
                }
            }
            trunk.cars = new FreeGiftItem[carsRedeem.Count];

            int index = 0;
            foreach (int key in carsRedeem.Keys)
            {
                trunk.cars[index] = new FreeGiftItem();
                trunk.cars[index].id = key;
                trunk.cars[index].num = carsRedeem[key];
                index++;
            }
        }
    }
    /// <summary>
    /// Builds display rows in a fixed order: coin, diamond, exp, strength, honor, then items, then
    /// cars. Currency rows appear only for positive values, and point and buff never produce a row.
    /// freeGift itself must not be null.
    /// </summary>
    public List<AwardInfo> GetAwardInfos(FreeGiftResource freeGift)
    {
        List<AwardInfo> result = new List<AwardInfo>();
        if(freeGift.coin > 0)
        {
            AwardInfo award = new AwardInfo();
            award.Icon = SpriteHelper.GetCoinSprite();
            award.Num = freeGift.coin;
            award.Name = TextLocalization.Localize("coin");
            result.Add(award);
        }

        if (freeGift.diamond > 0)
        {
            AwardInfo award = new AwardInfo();
            award.Icon = SpriteHelper.GetDiamondSprite();
            award.Num = freeGift.diamond;
            award.Name = TextLocalization.Localize("diamond");
            result.Add(award);
        }

        if (freeGift.exp > 0)
        {
            AwardInfo award = new AwardInfo();
            award.Icon = SpriteHelper.GetExpSprite();
            award.Num = freeGift.exp;
            award.Name = TextLocalization.Localize("exp");
            result.Add(award);
        }

        if (freeGift.power > 0)
        {
            AwardInfo award = new AwardInfo();
            award.Icon = SpriteHelper.GetStrengthSprite();
            award.Num = freeGift.power;
            award.Name = TextLocalization.Localize("strength");
            result.Add(award);
        }

        if (freeGift.honor > 0)
        {
            AwardInfo award = new AwardInfo();
            award.Icon = SpriteHelper.GetHonorSprite();
            award.Num = freeGift.honor;
            award.Name = TextLocalization.Localize("ladder_honor");
            result.Add(award);
        }

        if(freeGift.items != null)
        {
            for (int i=0;i<freeGift.items.Length;i++)
            {
                AwardInfo award = new AwardInfo();
                // Items with num zero or below are left out; car entries below are listed without
                // this check.
                if(freeGift.items[i].num > 0)
                {
                    // config.Name is read directly, so every listed item id needs an ItemConfig
                    // from ItemManager.
                    ItemConfig config = ItemManager.Instance.GetItemConfig(freeGift.items[i].id);
                    award.Icon = SpriteHelper.GetItemSprite(config);
                    award.Num = freeGift.items[i].num;
                    award.Name = config.Name;
                    result.Add(award);
                }
            }
        }

        if(freeGift.cars != null)
        {
            for (int i=0;i<freeGift.cars.Length;i++)
            {
                AwardInfo award = new AwardInfo();
                // The icon comes from the item config looked up by the car id, while the name uses
                // a localization key formed from the car's string id followed by _name.
                award.Icon = SpriteHelper.GetItemSprite(ItemManager.Instance.GetItemConfig(freeGift.cars[i].id));
                award.Num = freeGift.cars[i].num;
                string strId = CarConfigManager.Instance.GetStrId(freeGift.cars[i].id);
                award.Name = TextLocalization.Localize(string.Format("{0}_name", strId));
                result.Add(award);
            }
        }

        return result;
    }
    /// <summary>
    /// Rolls a fresh bundle through GetAward, so random amounts can differ between two calls with
    /// the same id.
    /// </summary>
    public List<AwardInfo> GetAwardInfos(int awardId)
    {
        FreeGiftResource resource = GetAward(awardId);
        return GetAwardInfos(resource);
    }
}

/// <summary>
/// One award row; all rows that share an AwardID together form one award list.
/// </summary>
public class CommonAwardConfig
{
    public int AwardID;		//清单ID
    public string Name;		//名字
    public int Type;		//类型
    public int ItemID;		//道具ID
    /// <summary>
    /// A nonzero value is granted as is; zero makes GetAward draw from MinAmount to MaxAmount
    /// inclusive.
    /// </summary>
    public int Amount;		//指定数量
    public int MinAmount;		//随机数量下限
    public int MaxAmount;		//随机数量上限
}

/// <summary>
/// One display row produced by GetAwardInfos.
/// </summary>
public class AwardInfo
{
    public Sprite Icon;
    public string Name;
    public int Num;
}
