/*
 * Plain data classes for ladder mode. Start and end results carry integral and honor changes plus
 * refreshed user data, and the start result also names the race and the AI opponent. Shop info
 * holds two commodity lists, each entry giving an item id, honor, pieces and resources.
 */
using JsonFx.Json;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using com.branevia.retroracers.model.item.game.race;

#region Data Type

public class LadderStartDown
{
    public int raceId;
    public int aiId;
    public int aiIntegral;
    public int userIntegralChange;
    public int userHonorChange;
    public int aiIntegralChange;
    public PlayerBaceInfo info;
    public LadderDown newUserData;
}

public class LadderEndDown
{
    public int userIntegralChange;
    public int aiIntegralChange;
    public int userHonorChange;
    public LadderDown newUserData;
}

public class LadderShopInfo
{
    public LadderCommodityInfo[] storeList;
    public LadderCommodityInfo[] fragmentList;
}

public class LadderCommodityInfo
{
    public int itemId;
    public int itemHonor;
    public int pieces;
    public FreeGiftResource resources;
}
#endregion
