using System;
using System.Collections.Generic;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.upgrade;
using com.branevia.retroracers.model.item.player.race;

/// <summary>
/// The player's progress in cups, computed from the game items and the profile.
/// </summary>
public static class PlayerItemUtils
{
    /// <summary>Race counts, placings, pro scores, cars and upgrades of one cup.</summary>
    /// <summary>
    /// Counts the races of the cup's cities (tutorial cities left out): placings 1 to 5, pro scores,
    /// fuel saved (10 a race at most); the cup's prize car, and the upgrades of the game.
    /// </summary>
    public static CupProgress GetPlayerProgress(Cup p_cup)
    {
        CupProgress progress = new CupProgress();
        for (int i = 0; i < p_cup.CityIds.Count; i++)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[i]);
            if (city == null || city.ItemId.Contains("tutorial"))
            {
                continue;
            }
            for (int j = 0; j < city.RacesIds.Count; j++)
            {
                progress.RaceCount++;
                progress.ProScoreTotal++;
                progress.FuelTotal += 10;
                PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(city.RacesIds[j]);
                if (playerRace == null)
                {
                    continue;
                }
                switch (playerRace.BestPosition)
                {
                    case 1: progress.FirstPlaces++; break;
                    case 2: progress.SecondPlaces++; break;
                    case 3: progress.ThirdPlaces++; break;
                    case 4: progress.FourthPlaces++; break;
                    case 5: progress.FifthPlaces++; break;
                }
                if (playerRace.HasProScore)
                {
                    progress.ProScores++;
                }
                progress.FuelRemaining += playerRace.FuelRemaining;
            }
        }
        if (!string.IsNullOrEmpty(p_cup.PrizeCar))
        {
            progress.CarsTotal = 1;
            progress.CarsUnlocked = PlayerItemContainer.Instance.HasPlayerItem(p_cup.PrizeCar) ? 1 : 0;
        }
        List<Upgrade> upgrades = GameItemContainer.Instance.GetItemsOfType<Upgrade>();
        progress.UpgradesTotal = upgrades.Count;
        for (int i = 0; i < upgrades.Count; i++)
        {
            if (PlayerItemContainer.Instance.HasPlayerItem(upgrades[i].ItemId))
            {
                progress.UpgradesUnlocked++;
            }
        }
        return progress;
    }

    /// <summary>The progress of every cup added together.</summary>
    public static TotalProgress GetPlayerTotalProgress()
    {
        TotalProgress total = new TotalProgress();
        List<Cup> cups = GameItemContainer.Instance.GetItemsOfType<Cup>();
        for (int i = 0; i < cups.Count; i++)
        {
            total.AddProgress(GetPlayerProgress(cups[i]));
        }
        return total;
    }

    /// <summary>
    /// Completion of the cup from 0 to 1: the share of its races that UnlockManager counts as
    /// finished, over the cities that UnlockManager.CheckCupFinished counts (no tutorial city, bonus
    /// cities only when they are in the main line), so 1 means the cup is finished.
    /// </summary>
    public static float GetCupCompletionPercentage(Cup p_cup)
    {
        int total = 0;
        int finished = 0;
        for (int i = 0; i < p_cup.CityIds.Count; i++)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[i]);
            if (city == null || city.ItemId.Contains("tutorial") || (city.IsBonus && !UnlockManager.Instance.IsBonusInMainLine()))
            {
                continue;
            }
            for (int j = 0; j < city.RacesIds.Count; j++)
            {
                total++;
                if (UnlockManager.Instance.CheckRaceFinished(GameItemContainer.Instance.GetGameItem<Race>(city.RacesIds[j])))
                {
                    finished++;
                }
            }
        }
        return total == 0 ? 0f : (float)finished / total;
    }

    /// <summary>Every race of the cup is finished (UnlockManager's rule for a finished cup).</summary>
    public static bool HasFinishedCup(Cup p_cup)
    {
        return UnlockManager.Instance.CheckCupFinished(p_cup);
    }

    /// <summary>The cup has a bonus city and every race of it is finished.</summary>
    public static bool HasFinishedCupBonusCity(Cup p_cup)
    {
        for (int i = 0; i < p_cup.CityIds.Count; i++)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[i]);
            if (city != null && city.IsBonus)
            {
                return UnlockManager.Instance.CheckCityFinished(city);
            }
        }
        return false;
    }

    /// <summary>
    /// Golden cup: first place in every race of the cup's cities (tutorial cities left out, as in
    /// UnlockManager.CheckCupFinished).
    /// </summary>
    public static bool HasCompletedCup(Cup p_cup)
    {
        for (int i = 0; i < p_cup.CityIds.Count; i++)
        {
            City city = GameItemContainer.Instance.GetGameItem<City>(p_cup.CityIds[i]);
            if (city == null || city.ItemId.Contains("tutorial"))
            {
                continue;
            }
            for (int j = 0; j < city.RacesIds.Count; j++)
            {
                Race race = GameItemContainer.Instance.GetGameItem<Race>(city.RacesIds[j]);
                if (race == null)
                {
                    return false;
                }
                PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(race.ItemId);
                if (playerRace == null || playerRace.BestPosition != 1)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>Everything of the cup at its best: the counts of GetPlayerProgress.</summary>
    public static bool HasCompletedCupPro(Cup p_cup)
    {
        CupProgress p = GetPlayerProgress(p_cup);
        return HasCompletedCupPro(p.RaceCount, p.FirstPlaces, p.ProScores, p.ProScoreTotal, p.CarsUnlocked, p.CarsTotal, p.UpgradesUnlocked, p.UpgradesTotal);
    }

    /// <summary>
    /// 100% completion: a gold trophy in every race, every pro score, every car and every upgrade.
    /// </summary>
    public static bool HasCompletedCupPro(int p_raceCount, int p_goldTrophies, int p_proScores, int p_proScoresTotal, int p_carsUnlocked, int p_carsTotal, int p_upgradesUnlocked, int p_upgradesTotal)
    {
        return p_goldTrophies >= p_raceCount
            && p_proScores >= p_proScoresTotal
            && p_carsUnlocked >= p_carsTotal
            && p_upgradesUnlocked >= p_upgradesTotal;
    }
}
