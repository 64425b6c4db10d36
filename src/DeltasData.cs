/*
 * Collects integer values as entries that each get the next version number, and reports whether
 * any entries are waiting; a separate holder keeps such a list under honor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;

[Serializable   ]
public class VersionAndValue
{
	public int version;
	public int value;
}

[Serializable   ]
public class DeltasData {
	public int MaxVersion = 1;
	public List<VersionAndValue> data = new List<VersionAndValue>();

	public DeltasData()
	{
		
	}

	public void AddValue(int value)
	{
		// MaxVersion is incremented before it is stored, so starting from 1 the first entry gets
		// version 2.
		data.Add (new VersionAndValue {
			version = MaxVersion+=1,
			value = value
		});
	}

	public bool IsNeedCommity()
	{
		if(data.Count>0)
			return true;
		return false;
	}

}

[Serializable]
public class DeltasResString
{
	public List<VersionAndValue> honor;
}
