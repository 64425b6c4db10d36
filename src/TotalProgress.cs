/*
 * Holds one cup's race placings and unlock counters, with a weighted trophy score over its races.
 * TotalProgress sums several cups by adding each counter of every CupProgress passed to
 * AddProgress; QualifiedRaceCount is computed on read, so it follows the sums.
 */
using UnityEngine;

public class CupProgress
{
    public int RaceCount;

    public int FirstPlaces;
    public int SecondPlaces;
    public int ThirdPlaces;
    public int FourthPlaces;
    public int FifthPlaces;

    public int QualifiedRaceCount
    {
        get { return FirstPlaces + SecondPlaces + ThirdPlaces + FourthPlaces + FifthPlaces; }
    }

    public int ProScores;
    public int ProScoreTotal;

    public int CarsUnlocked;
    public int CarsTotal;

    public int UpgradesUnlocked;
    public int UpgradesTotal;

    public int FuelRemaining;
    public int FuelTotal;

    /// <summary>
    /// Placings weigh 1, 0.8, 0.6, 0.4 and 0.2; e.g. 2 firsts and 1 third over RaceCount 5 gives
    /// 2.6 / 5 = 0.52. A RaceCount of 0 yields Infinity or NaN from float division rather than an
    /// exception.
    /// </summary>
    public float CalculateTrophyRatio()
    {
        float t_totalRaces = FirstPlaces;
        t_totalRaces += SecondPlaces * .8f;
        t_totalRaces += ThirdPlaces * .6f;
        t_totalRaces += FourthPlaces * .4f;
        t_totalRaces += FifthPlaces * .2f;
        return (float)t_totalRaces / RaceCount;
    }
}

public class TotalProgress : CupProgress
{
    /// <summary>
    /// Counters start at 0, so a fresh instance fed each cup once ends with the totals.
    /// </summary>
    public void AddProgress(CupProgress p_progress)
    {
        this.RaceCount += p_progress.RaceCount;
        this.FirstPlaces += p_progress.FirstPlaces;
        this.SecondPlaces += p_progress.SecondPlaces;
        this.ThirdPlaces += p_progress.ThirdPlaces;
        this.FourthPlaces += p_progress.FourthPlaces;
        this.FifthPlaces += p_progress.FifthPlaces;
        this.ProScores += p_progress.ProScores;
        this.ProScoreTotal += p_progress.ProScoreTotal;
        this.CarsUnlocked += p_progress.CarsUnlocked;
        this.CarsTotal += p_progress.CarsTotal;
        this.UpgradesUnlocked += p_progress.UpgradesUnlocked;
        this.UpgradesTotal += p_progress.UpgradesTotal;
        this.FuelRemaining += p_progress.FuelRemaining;
        this.FuelTotal += p_progress.FuelTotal;
    }

    public bool HasAllGoldenAndProScores()
    {
        // True when every race was won and every pro score earned; with all counts at 0 it is also
        // true.
        return FirstPlaces == RaceCount && ProScores == ProScoreTotal;
    }
}
