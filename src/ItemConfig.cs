/*
 * Name and Description return the _TD fields when LanguageHelper.IsTraditional is true, and
 * otherwise return the values last given to their setters. ItemProfileData is the serializable ID
 * and count pair that ItemManager keeps in the user profile.
 */
using System;

/// <summary>
/// Item data loaded from Data/ItemConfig; Type compares against ItemType values.
/// </summary>
public class ItemConfig 
{
	public int ID;

	// basic data
	public int Type;
	public string Icon;
	public int MaxLoadCount;

	// language data
	public string Name_TD;
	public string Description_TD;
	
	private string m_name;
	private string m_description;

	public string Name
	{
		get
		{
			if (LanguageHelper.IsTraditional()) 
			{
				return Name_TD;
			}
			return m_name;
		}

		set
		{
			this.m_name = value;
		}
	}

	public string Description
	{
		get
		{
			if (LanguageHelper.IsTraditional()) 
			{
				return Description_TD;
			}
			return m_description;
		}
		set
		{
			this.m_description = value;
		}
	}


	public ItemConfig() 
	{
	}
}

[Serializable]
public class ItemProfileData {
	
	public int ID;
	public int Count;
	
	public ItemProfileData() {}
}
