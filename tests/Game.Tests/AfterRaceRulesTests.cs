using System;
using Xunit;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.player.race;

public class AfterRaceRulesTests
{
    private static UserProfile NewProfile()
    {
        // As the start has them: the clock, and the resource mapper (the game items take their cars from it once).
        if (HTimeManager.instance == null)
            new UnityEngine.GameObject("HTimeManager").AddComponent<HTimeManager>();
        if (ResourceMapper.Instance == null)
            UnityEngine.Object.Instantiate(UnityEngine.Resources.Load<UnityEngine.GameObject>("ResourceMapper"));
        UserProfile profile = new UserProfile();
        UserProfilePersistence.Instance.Save(profile);
        PlayerItemContainer.Instance.UpdateContainer();
        return profile;
    }

    private static Race RaceOf(string p_id) { return GameItemContainer.Instance.GetGameItem<Race>(p_id); }

    private static void Finish(string p_race, int p_position)
    {
        PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(p_race);
        if (playerRace == null)
            UserProfilePersistence.Instance.AddPlayerRaceToUserProfile(playerRace = new PlayerRace(RaceOf(p_race)));
        playerRace.BestPosition = p_position;
    }

    // Data/UnlockConfig: a San Francisco race is passed at fifth place or better; a passed race
    // unlocks the next one, a cup is finished when every race of its cities is (the tutorial city
    // aside, the bonus city in), the next cup opens with three golds in the finished one, and a bought cup unlocks its
    // cities whatever was raced.
    [Fact]
    public void RacesUnlockByPlaceAndCupsFinishWithTheirLastRace()
    {
        UserProfile profile = NewProfile();
        Assert.False(UnlockManager.Instance.CheckRaceFinishedThisTime(RaceOf("san_francisco_01"), 6, 90.0, 0));
        Assert.True(UnlockManager.Instance.CheckRaceFinishedThisTime(RaceOf("san_francisco_01"), 5, 90.0, 0));

        Finish("san_francisco_01", 6);
        Assert.False(UnlockManager.Instance.CheckRaceHasUnlock("san_francisco_02"));
        Finish("san_francisco_01", 3);
        Assert.True(UnlockManager.Instance.CheckRaceHasUnlock("san_francisco_02"));

        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>("01_california");
        Finish("san_francisco_02", 1);
        Assert.False(UnlockManager.Instance.CheckCupFinished(cup));
        Finish("san_francisco_03", 5);
        Assert.False(UnlockManager.Instance.CheckCupFinished(cup));
        Finish("los_angeles_01", 3);
        Assert.True(UnlockManager.Instance.CheckCupFinished(cup));
        Assert.False(UnlockManager.Instance.CheckCupHasUnlock("02_nevada"));
        Finish("san_francisco_01", 1);
        Finish("san_francisco_03", 1);
        Assert.True(UnlockManager.Instance.CheckCupHasUnlock("02_nevada"));

        NewProfile().ForceFinishedCupIds.Add("01_california");
        City city = GameItemContainer.Instance.GetGameItem<City>("01_san_francisco");
        Assert.True(UnlockManager.Instance.CheckCityHasUnlock(city, GameItemContainer.Instance.GetGameItem<City>("00_tutorial")));
    }

    // A later cup's first city needs no predecessor (its id starts with 01_): once three golds in California
    // (its bonus race passed too) open Nevada, Las Vegas is unlocked, checked as the validation checks a cup's
    // first city (against itself).
    [Fact]
    public void GoldsOpenTheFirstCityOfTheNextCup()
    {
        NewProfile();
        foreach (string race in new[] { "san_francisco_01", "san_francisco_02", "san_francisco_03" })
            Finish(race, 1);
        Finish("los_angeles_01", 3);
        Assert.True(UnlockManager.Instance.CheckCupHasUnlock("02_nevada"));
        City first = GameItemContainer.Instance.GetGameItem<City>(GameItemContainer.Instance.GetGameItem<Cup>("02_nevada").CityIds[0]);
        Assert.True(UnlockManager.Instance.CheckCityHasUnlock(first, first));
    }

    // The place prize drops by a fifth of the race's token prize a place, to nothing from sixth on;
    // exp past a level's need carries into the next level, past the last level it stays there.
    [Fact]
    public void PlacePrizeAndLevelsFollowTheirTables()
    {
        NewProfile();
        Assert.Equal(new[] { 100, 80, 60, 20, 0, 0 }, Array.ConvertAll(new[] { 1, 2, 3, 5, 6, 9 }, p => PlayerItemValidator.GetTokensCollected("san_francisco_01", p)));
        ExpInfo info = ExpManager.Instance.GetCurrentExpInfo(150);
        Assert.Equal((2, 50, 200), (info.Level, info.CurrentExp, info.UpgradeExp));
        info = ExpManager.Instance.GetCurrentExpInfo(1600);
        Assert.Equal((5, 100), (info.Level, info.CurrentExp));
        Assert.Equal(10, ExpManager.Instance.GetUpLevelStrength(1, 3));
        Assert.Equal(0, ExpManager.Instance.GetUpLevelStrength(2, 2));
    }
}
