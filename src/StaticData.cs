/*
 * Static fields describing the current race selection: race and race type, car id, rally and PK
 * settings, trial-car flags and cup id. As statics, they keep their values across scene loads
 * until overwritten.
 */
using com.branevia.retroracers.model.item;
using com.branevia.retroracers.model.item.game.race;

public static class StaticData
{
    //Public Variables
    public static Race Race;

    public static string CarId;

    public static bool IsLoadingCredits;

    public static int RallyId;
    public static int RallyRaceId;

    public static RaceType RaceType;

    public static PKType PKType;
    public static int PKLevel;

    public static bool IsTrialCar = false;

    public static int TrialCarID;

    public static string CongratulationsCupId = string.Empty;
}
