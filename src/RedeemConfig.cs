using UnityEngine;
using JsonFx.Json;
using System;
/// <summary>
/// One redeem code entry; Type, ItemID and Amount together describe the single prize it grants.
/// </summary>
public class RedeemConfig
{
    public int RedeemID;		//兑奖码
    public string Name;			//名字
    public int Type;			//道具类型
    public int ItemID;          //道具ID
    public int Amount;          //道具数量
}
