using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A list of strings, each with a selected flag set in the inspector.
/// </summary>
[Serializable]
public class BoolableStrings
{
	[SerializeField]
	private List<string> m_strings = new List<string>();

	[SerializeField]
	private List<bool> m_selected = new List<bool>();

	public int Count
	{
		get { return m_strings.Count; }
	}

	public string this[int i]
	{
		get { return m_strings[i]; }
	}

	public bool IsSelected(int i)
	{
		return i < m_selected.Count && m_selected[i];
	}

	public void Clear()
	{
		m_strings.Clear();
		m_selected.Clear();
	}

	public void AddRange(IEnumerable<string> p_strings)
	{
		foreach (string s in p_strings)
		{
			m_strings.Add(s);
			m_selected.Add(false);
		}
	}
}
