/*
 * Looks up reward packages in the PackageConfig table. On the first request for an id it parses
 * that package's JSON data into details, then caches the result by id.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class HPackageManager
{
	private static HPackageManager _instance = new HPackageManager();
	public static HPackageManager 
		instance{ get{ return _instance; } }

	private PackageData[] _all;
	private Dictionary<int, PackageDetail[]> _packages;

	public HPackageManager()
	{
		if(_instance != null)
		{
			HDebug.LogError("Please Call HPackageManager.instance to get HPackageManager");
			return ;
		}

		_Init();
	}

	private void _Init()
	{
		_all = Resourcer.LoadConfig<PackageData>("Data/PackageConfig");
		if(_all == null)
		{
			// A missing config becomes an empty array, so lookups find nothing instead of failing.
			_all = new PackageData[0];
		}

		_packages = new Dictionary<int, PackageDetail[]>();
	}

	public PackageDetail[] GetDetail(int packageId)
	{
		if(_packages.ContainsKey(packageId))
		{
			return _packages[packageId];
		}
		else
		{
			var package = Array.Find(_all, (it) =>
			{
				return it.id == packageId;
			});

			if(package != null)
			{
				// data is a JSON array of [type, id, count] triples; "[[1,100,5]]" gives one
				// detail with type 1, id 100 and count 5.
				var datas = LitJson.JsonMapper.ToObject<int[][]>(package.data);
				var details = new PackageDetail[datas.Length];
				for(int i = 0; i < datas.Length; i++)
				{
					details[i] = new PackageDetail(){ type = (CommodityType)datas[i][0], id = datas[i][1] , count = datas[i][2] };
				}
                _packages.Add(packageId, details);
			}
			else
			{
				// Unknown ids are cached as null, so later calls return null without searching
				// again.
				_packages.Add(packageId, null);
			}
		}

		return _packages[packageId];
	}
}


public class PackageData
{
	public int id;
	public string data;
}

public class PackageDetail
{
	public CommodityType type;
	public int id;
	public int count;
}
