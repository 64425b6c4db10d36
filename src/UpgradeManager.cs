/*
 * Scene singleton that builds the active upgrades once on Start. It fills three results: a list of
 * active upgrade ids, a combined bit mask and per-type summed values. These come either from the
 * player's owned upgrades or from inspector-selected debug upgrades. It also offers up to three
 * upgrades the player doesn't yet own. Instance is set in Awake, but ActiveUpgrades stays null
 * until Start has run.
 */
using System;
using System.Collections.Generic;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.upgrade;
using com.branevia.retroracers.model.item.player.upgrade;
using UnityEngine;

public class UpgradeManager : MonoBehaviour
{
	[SerializeField]
	private bool m_activateDebugUpgrades;

	[SerializeField]
	private BoolableStrings m_debugUpgrades;

	[Space(10f)]
	[SerializeField]
	private List<string> m_firstUpgrades;

	[SerializeField]
	private List<string> m_upgradeOrder;

	[SerializeField]
	private List<float> m_upgradeValues;

	/// <summary>
	/// Bitwise OR of the BitMaskValue of every active upgrade.
	/// </summary>
	private int m_activeUpgradesMask;

	private List<string> m_activeUpgrades;

	public static UpgradeManager Instance;

	public List<string> ActiveUpgrades
	{
		get
		{
			return m_activeUpgrades;
		}
	}

	public int ActiveUpgradesMask
	{
		get
		{
			return m_activeUpgradesMask;
		}
	}

	private void Awake()
	{
		Instance = this;
	}

	private void OnDestroy()
	{
		// Clears the static reference only if no other instance has replaced it.
		if (Instance == this)
		{
			Instance = null;
		}
	}

	private void Start()
	{
		InitializeList();
	}

	private void InitializeList()
	{
		m_activeUpgrades = new List<string>();
		// Replaces any inspector values with one zeroed slot per UpgradeType. Slots are indexed by
		// the enum value cast to int, so those values must lie in 0..count-1.
		m_upgradeValues = new List<float>();
		int length = Enum.GetValues(typeof(UpgradeType)).Length;
		for (int i = 0; i < length; i++)
		{
			m_upgradeValues.Add(0f);
		}
		if (m_activateDebugUpgrades)
		{
			PopulateWithDebug();
		}
		else
		{
			PopulateWithPlayerItem();
		}
	}

	private void PopulateWithPlayerItem()
	{
		List<PlayerUpgrade> playerItemsByType = PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerUpgrade>();
		for (int i = 0; i < playerItemsByType.Count; i++)
		{
			Upgrade gameItem = GameItemContainer.Instance.GetGameItem<Upgrade>(playerItemsByType[i].BaseGameItemId);
			m_activeUpgrades.Add(gameItem.ItemId);
			m_activeUpgradesMask |= gameItem.BitMaskValue;
			List<Upgrade.UpgradeValues> upgradeNumbers = gameItem.UpgradeNumbers;
			for (int j = 0; j < upgradeNumbers.Count; j++)
			{
				// Values for the same type add up: two upgrades each giving 0.1 to one type leave
				// 0.2 in that slot.
				m_upgradeValues[(int)upgradeNumbers[j].Type] += upgradeNumbers[j].Value;
			}
		}
	}

	private void PopulateWithDebug()
	{
		for (int i = 0; i < m_debugUpgrades.Count; i++)
		{
			if (m_debugUpgrades.IsSelected(i))
			{
				Upgrade gameItem = GameItemContainer.Instance.GetGameItem<Upgrade>(m_debugUpgrades[i]);
				m_activeUpgrades.Add(gameItem.ItemId);
				m_activeUpgradesMask |= gameItem.BitMaskValue;
				List<Upgrade.UpgradeValues> upgradeNumbers = gameItem.UpgradeNumbers;
				for (int j = 0; j < upgradeNumbers.Count; j++)
				{
					m_upgradeValues[(int)upgradeNumbers[j].Type] += upgradeNumbers[j].Value;
				}
			}
		}
	}

	public List<float> GetUpgradeValues()
	{
		return m_upgradeValues;
	}

	public List<string> GetUpgradeOrder()
	{
		return m_upgradeOrder;
	}

	internal List<Upgrade> GetAvailableUpgrades()
	{
		// A player with no owned upgrades is offered the starter list instead of the ordered one.
		if (PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerUpgrade>().Count <= 0)
		{
			return GetUpgrades(m_firstUpgrades);
		}
		return GetUpgrades(m_upgradeOrder);
	}

	private List<Upgrade> GetUpgrades(List<string> p_upgradeIds)
	{
		List<Upgrade> list = new List<Upgrade>();
		int num = 0;
		for (int i = 0; i < p_upgradeIds.Count; i++)
		{
			// Owned ids are skipped without counting toward the limit. For ids A (owned), B, C, D,
			// E, the result is B, C, D.
			if (PlayerItemContainer.Instance.HasPlayerItem(p_upgradeIds[i]))
			{
				continue;
			}
			if (num >= 3)
			{
				break;
			}
			num++;
			list.Add(GameItemContainer.Instance.GetGameItem<Upgrade>(p_upgradeIds[i]));
		}
		return list;
	}

	public void UpdateDebugList()
	{
		// Resyncs only when the counts differ; a list with the same count but different ids is
		// left unchanged.
		if (m_debugUpgrades.Count != m_upgradeOrder.Count)
		{
			m_debugUpgrades.Clear();
			m_debugUpgrades.AddRange(m_upgradeOrder);
		}
	}
}
