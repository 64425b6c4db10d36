/*
 * Config row for a skill: id, type, value, and a name and description. The getters return the
 * Name_TD and Desc_TD fields when LanguageHelper reports traditional.
 */
using System;

public class SkillConfig
{
	public int Id = 0;

	public int Type = 0;

	public float Value = 0f;

    public string Name_TD = null;

    public string Desc_TD = null;

    private string m_name = null;

	private string m_desc = null;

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
		// The setters fill only the default fields; Name_TD and Desc_TD are assigned directly.
		set
		{
			m_name = value;
		}
	}

	public string Desc
	{
		get
		{
            if (LanguageHelper.IsTraditional())
            {
                return Desc_TD;
            }
            return m_desc;
        }
		set
		{
			m_desc = value;

		}
	}
}
