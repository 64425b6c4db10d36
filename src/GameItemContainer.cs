/*
 * A ScriptableObject, loaded lazily from Resources, that holds the race, city, cup and upgrade
 * lists. On first access it sorts the lists and indexes every item, plus the car models from
 * ResourceMapper, by ItemId. Races, cities and cups that belong to ignored cup ids are kept out of
 * the index but stay in the lists. The navigation helpers walk the sorted race list, grouped by
 * cup, then city, then id, to find neighbouring races. They look up cities and cups through their
 * id lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using com.branevia.retroracers.model.item.game;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.upgrade;

// [INFO] This class will be responsible for storing race/cup/upgrade data
public class GameItemContainer : ScriptableObject 
{
    [SerializeField] private List<Race> m_races;
    [SerializeField] private List<City> m_cities;
    [SerializeField] private List<Cup> m_cups;
    [SerializeField] private List<Upgrade> m_upgrades;
    [SerializeField] private List<string> m_ignoredCupIds;
    /// <summary>
    /// Maps ItemId to item. Ids must be unique across all item kinds, because Dictionary.Add throws
    /// on a duplicate key.
    /// </summary>
    private Dictionary<string, GameItem> m_dictionary;

    public Dictionary<string, GameItem> Dictionary { get { return m_dictionary; } }
    private static GameItemContainer m_instance;
    /// <summary>
    /// Loads the asset named GameItemContainer once and initializes it. If the asset is missing,
    /// returns null and tries to load it again on the next access.
    /// </summary>
    public static GameItemContainer Instance
    {
        get
        {
            if( m_instance == null )
            {
                UnityEngine.Object resource = Resources.Load( "GameItemContainer" );
                if( resource == null )
                    m_instance = null;
                else
                {
                    m_instance = resource as GameItemContainer;
					m_instance.Initialize();
                }
            }
			return m_instance; 
		}
    }
    
	/// <summary>
	/// The dictionary must exist before any Add, and the lists are sorted first so that the race
	/// order used for navigation is ready.
	/// </summary>
	private void Initialize()
    {
        ResetContainer();

        ReorderLists();

        InitializeRaces();
        InitializeCities();
        InitializeCups();
        InitializeCars();
        InitializeUpgrades();
    }

    private void InitializeRaces()
    {
        foreach (Race race in m_races)
        {
            AddRaceItem(race);
        }
    }

    private void InitializeCities()
    {
        foreach (City city in m_cities)
        {
            AddCityItem(city);
        }
    }

    private void InitializeCups()
    {
        foreach (Cup cup in m_cups)
        {
            AddCupItem(cup);
        }
    }

    private void InitializeUpgrades()
    {
        foreach (GameItem upgrade in m_upgrades)
        {
            AddGameItem(upgrade);
        }
    }

    private void InitializeCars()
    {
        // Without a ResourceMapper, cars are skipped. They stay missing from the lookup, because
        // Instance calls Initialize only when it loads the asset.
        if (ResourceMapper.Instance == null)
        {
            HDebug.LogWarning($"[{nameof(GameItemContainer)}::InitializeCars] Couldn't find {nameof(ResourceMapper)} at this scene. Car models won't be found.");
            return;
        }

        foreach (GameItem car in ResourceMapper.Instance.CarModelList.CarModels)
        {
            AddGameItem(car);
        }
    }

    /// <summary>
    /// Adds a kind prefix to each name in place; calling it twice turns a race named x into
    /// race_race_x.
    /// </summary>
    public void RenameItems()
    {
        for (int i = 0; i < m_races.Count; ++i)
        {
            m_races[i].ItemName = $"race_{m_races[i].ItemName}";
        }

        for (int i = 0; i < m_cities.Count; i++)
        {
            m_cities[i].ItemName = $"city_{m_cities[i].ItemName}";
        }

        for (int i = 0; i < m_cups.Count; i++)
        {
            m_cups[i].ItemName = $"cup_{m_cups[i].ItemName}";
        }
    }
    /// <summary>
    /// Logs all names in one message, one per line: cups first, then cities, then races.
    /// </summary>
    public void ItemNamesToString()
    {
        string itemNameList = string.Empty;

        for (int i = 0; i < m_cups.Count; i++)
        {
            itemNameList = $"{itemNameList}{m_cups[i].ItemName}\n";
        }

        for (int i = 0; i < m_cities.Count; i++)
        {
            itemNameList = $"{itemNameList}{m_cities[i].ItemName}\n";
        }

        for (int i = 0; i < m_races.Count; ++i)
        {
            itemNameList = $"{itemNameList}{m_races[i].ItemName}\n";
        }

        HDebug.Log(itemNameList);
    }

    public void ReorderLists()
    {
        m_races.Sort(RaceSorter);
        m_cities.Sort(CitySorter);
        m_cups.Sort(CupSorter);
    }

    /// <summary>
    /// Orders by CupId, then CityId, then ItemId using string comparison; e.g. cup 10_mexico sorts
    /// before 3_britain because '1' comes before '3'.
    /// </summary>
    private int RaceSorter(Race a, Race b)
    {
        int cmp = a.CupId.CompareTo(b.CupId);
        if (cmp == 0)
        {
            int cmp0 = a.CityId.CompareTo(b.CityId);
            return cmp0 == 0 ? a.ItemId.CompareTo(b.ItemId) : cmp0;
        }
        return cmp;
    }

    private int CitySorter(City a, City b)
    {
        int cmp = a.CupId.CompareTo(b.CupId);
        return cmp == 0 ? a.ItemId.CompareTo(b.ItemId) : cmp;
    }

    private int CupSorter(Cup a, Cup b)
    {
        return a.ItemId.CompareTo(b.ItemId);
    }

    public void ResetContainer()
    {
        if(m_dictionary!= null)
        {
            m_dictionary.Clear();
        }
        else
        {
            m_dictionary = new Dictionary<string, GameItem>();
        }

    }
    /// <summary>
    /// Races and cities are filtered by their CupId, cups by their own ItemId.
    /// </summary>
    private void AddRaceItem(Race p_race)
    {
        if (!m_ignoredCupIds.Contains(p_race.CupId))
        {
            AddGameItem(p_race);
        }
    }
    private void AddCityItem(City p_city)
    {
        if (!m_ignoredCupIds.Contains(p_city.CupId))
        {
            AddGameItem(p_city);
        }
    }
    private void AddCupItem(Cup p_cup)
    {
        if (!m_ignoredCupIds.Contains(p_cup.ItemId))
        {
            AddGameItem(p_cup);
        }
    }
    /// <summary>
    /// Null items are skipped silently, an item with a null id is logged and skipped, and a
    /// duplicate id throws.
    /// </summary>
    private void AddGameItem(GameItem item)
    {
        if (item == null) return;

        if(item.ItemId == null)
        {
            HDebug.LogError("GameItemContainer::AddGameItem Following GameItem.ItemID is null: " + item);
            return;
        }

        m_dictionary.Add(item.ItemId, item);
    }
    /// <summary>
    /// Returns null for a null, empty or unknown id.
    /// </summary>
    public GameItem GetGameItem(string itemId)
    {
        if (string.IsNullOrEmpty(itemId) || !m_dictionary.ContainsKey(itemId))
            return null;
        return m_dictionary[itemId];
    }
    public T GetGameItem<T>(string itemId) where T : GameItem
    {
        GameItem baseItem = GetGameItem(itemId);
        // Also returns null when the item exists but is not of type T.
        return baseItem is T ? baseItem as T : null;
    }
    public List<T> GetItemsOfType<T>() where T : GameItem
    {
        List<T> items = new List<T>();
        // Scans every indexed item, so the cost grows with the whole container.
        foreach( GameItem item in m_dictionary.Values )
        {
            if(item is T) items.Add(item as T);
        }
        return items;
    }

    public void ClearDictionary()
    {
        if(m_dictionary == null)
        {
            m_dictionary = new Dictionary<string, GameItem>();
        }
        else
        {
            m_dictionary.Clear();
        }
    }

    public int GetIndexOfRace(Race race)
    {
        // Index in the sorted list, which still contains races of ignored cups; -1 if the race is
        // absent.
        return m_races.IndexOf(race);
    }

    /// <summary>
    /// Returns the given race and every race after it; e.g. index 3 in a list of 10 gives 7 races.
    /// The race must be in the list.
    /// </summary>
    public List<Race> GetLeftRaces(Race race)
    {
        int index = GetIndexOfRace(race);
        return m_races.GetRange(index, m_races.Count - index);
    }

    public static int GetIndexOfCup(Cup p_cup)
    {
        // Returns 0 when either the instance or the cup is null, and -1 when the cup is not in the
        // list.
        if( Instance == null || p_cup == null ) return 0;
        return Instance.m_cups.IndexOf(p_cup);
    }

    public bool IsCupIgnored(string cupId)
    {
        return m_ignoredCupIds.Contains(cupId);
    }

    public string GetCupName(string cupId)
    {
        // The id must match a cup in the list.
        return m_cups.Find(it => it.ItemId == cupId).ItemName;
    }

    public Race GetNextRaceContainBonus(Race p_race)
    {
        if( p_race == null) return null;
        
        Race race = ListUtils.GetNext(GetIndexOfRace(p_race), m_races);

        // Getting the first race back is treated as the end of the list, so null is returned.
        if (race == m_races[0]) race = null;

        return race;
    }

    public Race GetNextRace(Race p_race)
    {
        if (p_race == null) return null;

        City actualRaceCity = Instance.GetGameItem<City>(p_race.CityId);
        Race nextRace = ListUtils.GetNext(GetIndexOfRace(p_race), m_races);
        City nextRaceCity = Instance.GetGameItem<City>(nextRace.CityId);
        // Returns the next race only when both races are in the same cup and the same non-bonus
        // city, with city ids compared ignoring case. The current race must not be a tutorial, and
        // the next race must not be the first in the list.
        if (actualRaceCity.IsBonus || nextRaceCity == null || nextRaceCity.IsBonus || 
            p_race.ItemName.Contains("tutorial") ||
            nextRace.CupId != p_race.CupId || GetIndexOfRace(nextRace) == 0 || 
            !actualRaceCity.ItemId.Equals(nextRaceCity.ItemId, StringComparison.OrdinalIgnoreCase)) return null;

        return nextRace;
    }

    public Race GetNextRaceInCup(Race p_race)
    {
        if (p_race == null) return null;

        City actualRaceCity = Instance.GetGameItem<City>(p_race.CityId);
        Race nextRace = ListUtils.GetNext(GetIndexOfRace(p_race), m_races);
        City nextRaceCity = Instance.GetGameItem<City>(nextRace.CityId);
        // Unlike GetNextRace, allows moving into another city. The next race's cup must be a
        // main-line cup.
        if ( actualRaceCity.IsBonus || p_race.ItemName.Contains("tutorial") ||
            nextRace.CupId != p_race.CupId || GetIndexOfRace(nextRace) == 0  || !IsMainLineCup(nextRace.CupId)) return null;

        return nextRace;
    }

    public Race GetPreviousRaceInCup(Race p_race)
    {
        if (p_race == null) return null;

        int indexOfRace = GetIndexOfRace(p_race);
        Race previousRace = ListUtils.GetPrevious(indexOfRace, m_races);
        // Returns null when the neighbour is in another cup or has the same ItemId, as in a
        // one-race list.
        if(previousRace.CupId != p_race.CupId || previousRace.ItemId == p_race.ItemId) return null;

        return previousRace;
    }
    
    // NOTE: Main cup line is defined as being the cups that start with any type of number (i.e: '10_mexico', '3_britain_record', etc)
    public bool IsMainLineCup(string cupId)
    {
        // Matches ids that start with a digit. The cup must also be in the lookup, so an ignored
        // cup with a numeric id gives false.
        Regex mainLineCup = new Regex("^[0-9]");
        if (mainLineCup.IsMatch(cupId))
        {
            Cup cup = Instance.GetGameItem<Cup>(cupId);

            if (cup != null)
                return true;
        }

        return false;
    }

    public Race GetPreviousRace(Race p_race)
    {
        City currentCity = Instance.GetGameItem<City>(p_race.CityId);
        // Uses the city's own RacesIds order rather than the sorted list; the first race of its
        // city has no previous race.
        int currentRaceId = currentCity.RacesIds.IndexOf(p_race.ItemId);

        if (currentRaceId == 0)
            return null;

        Race previousRace = Instance.GetGameItem<Race>(currentCity.RacesIds[currentRaceId - 1]);

        return previousRace;
    }

    public City GetPreviousCity(City p_city)
    {
        Cup currentCup = Instance.GetGameItem<Cup>(p_city.CupId);
        int currentCityId = currentCup.CityIds.IndexOf(p_city.ItemId);

        // E.g. with CityIds [A, B, C], city C gives B. The first city, a city not in the list, and
        // any city whose id starts with 01_ give null.
        City previousCity = (currentCityId > 0 && !p_city.ItemId.StartsWith("01_")) ? Instance.GetGameItem<City>(currentCup.CityIds[currentCityId - 1]) : null;

        return previousCity;
    }
}
