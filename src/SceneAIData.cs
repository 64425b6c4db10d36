using System;
using UnityEngine;

/// <summary>
/// One row of Data/qualifyingRaceAIConfig: an AI opponent of a ladder race. CustomModelRange and
/// CustomModelRangeWeight are comma-separated lists, GroupColor a hex colour ("RRGGBB" or
/// "#RRGGBBAA"); the Real properties give them parsed. CustomModel "Random,probably" means no
/// fixed model.
/// </summary>
public class SceneAIData
{
	public int AIIndex;
	public int CarId;
	public string GroupName;
	public string GroupColor;
	public string CustomModel;
	public string CustomModelRange;
	public string CustomModelRangeWeight;
	public float Speed;
	public float Speed2;
	public float Acceleration;
	public float HoverFactor;
	public float ObstructPassage;
	public bool AvoidFrontalCollision;
	public int NumberOfLaneOccupations;
	public int NumberOfNitros;
	public bool ActivateTrackBalance;
	public float TrackBalanceDistance;
	public float TrackBalanceDistance2;
	public float TrackBalanceBuffFactor;
	public float TrackBalanceBuffFactor2;
	public bool ActivateLapBalance;
	public int BalancedLapCount;
	public float LapBalanceBuffFactor;

	public string[] RealCustomModelRange
	{
		get { return SplitList(CustomModelRange); }
	}

	public int[] RealCustomModelRangeWeight
	{
		get { return Array.ConvertAll(SplitList(CustomModelRangeWeight), int.Parse); }
	}

	/// <summary>
	/// White when no colour is set.
	/// </summary>
	public Color RealGroupColor
	{
		get
		{
			if (string.IsNullOrEmpty(GroupColor))
				return Color.white;
			string hex = GroupColor.Trim().TrimStart('#');
			float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
			float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
			float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
			float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
			return new Color(r, g, b, a);
		}
	}

	private static string[] SplitList(string p_value)
	{
		if (string.IsNullOrEmpty(p_value))
			return new string[0];
		string[] items = p_value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < items.Length; i++)
			items[i] = items[i].Trim();
		return items;
	}
}
