/*
 * Holds the client-side state for PK matches. A single instance loads the PK config table when it
 * is constructed and offers lookups by type and level. Its request methods send authenticated
 * commands through HClientManager. On success they either cache the reply (status, ladder and
 * gamble results) or hand extracted values to the success callback; on failure they call the fail
 * callback instead.
 */
using System;
using LitJson;
using UnityEngine;
using System.Collections.Generic;

public class HPKManager
{
	/// <summary>
	/// The static initializer runs the constructor while _instance is still null, so this one
	/// instance loads the config.
	/// </summary>
	private static HPKManager _instance = new HPKManager();
	public static HPKManager 
		instance{ get{ return _instance; } }

	private PKStatus _pkStatus;
	public PKStatus 
		pkStatus{ get{ return _pkStatus; } }

	private PKConfigItem[] _items;
	public PKConfigItem[] 
		items{ get{ return _items; } }

	private PKLadderResultInfo _pkLadderResult;
	public PKLadderResultInfo 
		pkLadderResult{ get{ return _pkLadderResult; } }

	private PKGambleResultInfo _pkGambleResult;
	public PKGambleResultInfo 
		pkGambleResult{ get{ return _pkGambleResult; } }

	public bool MapShowDialog = false;

	public bool MapShowRoom = false;

	public HPKManager()
	{
		// Any later construction logs an error and returns before Init, leaving that object's
		// items unset.
		if(_instance != null)
		{
			HDebug.LogError("Please use PHKManager.instance to get HPKManager");
			return ;
		}

		Init();
	}

	private void Init()
	{
		_items = Resourcer.LoadConfig<PKConfigItem>("Data/PKConfig");
	}

	public bool IsPKOpen()
	{
		// A missing switch defaults to 0, which counts as closed.
		return HSwitchManager.GetOrDefault("is_pk_open", 0) > 0;
	}

	public PKConfigItem[] GetPKConfigItemsByType(PKType type)
	{
		// Returns every item whose int type equals the enum value; no match gives an empty array.
		return Array.FindAll(_items, (it) =>
		{
			return it.type == (int)type;
		});
	}
	
	public PKConfigItem GetPKConfigItem(PKType type, int level)
	{
		// Returns the first item that matches both type and level, or null.
		return Array.Find(_items, (it) =>
		{
			return it.type == (int)type && it.level == level;
		});
	}

	public void GetPKStatus(Action onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		HClientManager.instance.SendByAuthenticate<PKStatus>(HClientManager.URL_PK_STATUS, up, (isSuccess, down)=>{
			if (isSuccess)
			{
				// Cached for readers of pkStatus and overwritten only on success.
				_pkStatus = down.data;
				
				if (onSuccess != null)
				{
					onSuccess();
				}
			}
			else
			{
				if (onFail != null)
				{
					onFail();
				}
			}
		});
	}

	public void GetLadderReward(Action<int> onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		HClientManager.instance.SendByAuthenticate<Dictionary<string, int>>(HClientManager.URL_PK_GETLADDERREWARD, up, (isSuccess, down)=>{
			if (isSuccess)
			{
				// A reply without "pkpoint" reports 0.
				int rewardPK = down.data.GetOrDefault("pkpoint", 0);

				if (onSuccess != null)
				{
					onSuccess(rewardPK);
				}
			}
			else
			{
				if (onFail != null)
				{
					onFail();
				}
			}
		});

	}

	public void PHP_Signup(PKType type, int level, Action<string, int> onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		up.Add("type", (int)type);
		HClientManager.instance.SendByAuthenticate<Dictionary<string, object>>(HClientManager.URL_PK_SIGNUP, up, (isSuccess, down) =>
		{
			if (isSuccess)
			{
				// A missing address yields null and port 0, and these are still handed to
				// onSuccess.
				string ip = down.data.GetOrDefault<string>("server_ip", null);
				int port = down.data.GetOrDefault<int>("server_port", 0);
				if (onSuccess != null)
				{
					onSuccess( ip, port);
				}
			}
			else
			{
				if (onFail != null)
				{
					onFail();
				}
			}
		});
	}

	public void PHP_StartGame(PKType type, int level, int roomId, Action<int> onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		up.Add("type", (int)type);
		up.Add("level", level);
		up.Add("roomId", roomId);
		HClientManager.instance.SendByAuthenticate<int>(HClientManager.URL_PK_STARTGAME, up, (isSuccess, down) =>
		{
			if(isSuccess)
			{
				// The reply's integer payload is passed to the caller unchanged.
				int hashCode = down.data;
				if (onSuccess != null)
				{
					onSuccess(hashCode);
				}
			}
			else
			{
				if(onFail != null)
				{
					onFail();
				}
			}
		});
	}

	public void PHP_LadderSettlement(int roomID, Action onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		up.Add("roomId", roomID);
		HClientManager.instance.SendByAuthenticate<PKLadderResultInfo>(HClientManager.URL_PK_LDSETTLEMENT, up, (isSuccess, down) =>
		{
			// Success also needs a zero code in the reply; a nonzero code goes to onFail.
			if(isSuccess && down.code == 0)
			{
				_pkLadderResult = down.data;
				onSuccess.SafeCall();
			}
			else
			{
				onFail.SafeCall();
			}
		});
	}

	public void PHP_GambleSettlement(int roomID, Action onSuccess, Action onFail)
	{
		CmdUp up = new CmdUp(true);
		up.Add("roomId", roomID);
		HClientManager.instance.SendByAuthenticate<PKPlayerResultData[]>(HClientManager.URL_PK_DDSETTLEMENT, up, (isSuccess, down) =>
		{
			if(isSuccess && down.code == 0)
			{
				// A new wrapper is built each time, so earlier results held by callers stay
				// unchanged.
				_pkGambleResult = new PKGambleResultInfo();
				_pkGambleResult.data = down.data;
				onSuccess.SafeCall();
			}
			else
			{
				onFail.SafeCall();
			}
		});
	}

}

public class PKConfigItem
{
	/// <summary>
	/// Matched against (int)PKType in the lookups.
	/// </summary>
	public int type;
	public int level;
	public int condition;
	public int reward;
	public string name;
}

public class PKStatus
{
	public int ladderLevel, ladderStar;
	public bool hasLadderReward;
	public int rank, pkPoint, dayAward, ifInit, mmr;
}

public class PKLadderResultInfo
{
	public int type;
	public PKPlayerResultData[] data;
}

public class PKPlayerResultData
{
	public string userId;
	public string avatar, nickname;
	public int star, newStar;
	public int level, rank;
	public int pkPoint;
}

public class PKGambleResultInfo
{
	public PKPlayerResultData[] data;
}
