/*
 * Keeps a scene-wide reference to itself and a name lookup of upgrade icons, and resets every
 * upgrade button each time the object is enabled.
 */
using UnityEngine;
using System.Collections.Generic;


public class UpgradeView : MonoBehaviour
{
	public List<Sprite>	m_smallIcons;
	
	public static UpgradeView Instance;
	
	private Dictionary<string, Sprite> m_dicSmallIcons;
	
	[SerializeField]
	private List<UpgradeButtonComponent> m_buttons;

	private void Awake()
	{
		Instance = this;
		this.InitializeSmallDictionary();
	}

	private void InitializeSmallDictionary()
	{
		m_dicSmallIcons = new Dictionary<string, Sprite>();

		for (int i = 0; i < m_smallIcons.Count; ++i)
		{
			// Icons are keyed by sprite name. Two sprites with the same name make Add throw, and
			// GetUpgradeSprite throws for an id that has no sprite.
			m_dicSmallIcons.Add(m_smallIcons[i].name, m_smallIcons[i]);
		}
	}
		
	public Sprite GetUpgradeSprite(string p_id)
	{
		return m_dicSmallIcons[p_id];
	}
	
	private void OnEnable()
	{
		for (int i = 0; i < m_buttons.Count; ++i)
		{
			m_buttons[i].SetUpgrade(true);
		}	
	}
	
	private void OnDestroy()
	{
		Instance = null;
	}
}
