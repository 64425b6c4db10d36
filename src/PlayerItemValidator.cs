/*
 * Brings the player's owned items in line with the game's unlock rules, then stores a recomputed
 * token total. Validate first sums tokens over the races already owned. It then walks the cups,
 * the cities of unlocked cups and the races of unlocked cities, creating any missing player items
 * the unlock checks allow. Finally it grants the starting car and raises old car levels. Items are
 * looked up in GameItemContainer and PlayerItemContainer and added through UserProfilePersistence.
 * GiveCar, GetTokensCollected and ValidateProScore can also be called on their own.
 */
using UnityEngine;
using System.Collections.Generic;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.player.cup;
using com.branevia.retroracers.model.item.player.race;
using com.branevia.retroracers.model.item.player.city;

public static class PlayerItemValidator 
{	
	public const int MIN_RACE_POSITION_REQUIREMENT							= 5;
	public const int MIN_BONUS_RACE_POSITION_REQUIREMENT					= 3;
	public const int MIN_USERPROFILE_VERSION_CAR_LEVEL_MAX15				= 1;
	public const string FIRST_CAR											= "legend";

	public static void Validate(bool p_notifyChanges = true) {

		// Summed before any item checks run, from the races owned at this point.
		int numOfTokens			= PlayerItemValidator.GetUpdatedNumberOfTokens();

		PlayerItemValidator.ValidateCups(numOfTokens);
		PlayerItemValidator.ValidateCars();
		PlayerItemValidator.ValidateUpgrades();
		PlayerItemValidator.ValidateCarLevels();
		PlayerItemValidator.ValidateUnlocks();

		UserProfilePersistence.Instance.SetNumberOfTokens(numOfTokens, p_notifyChanges);
	}

	private static void ValidateCarLevels() {

		// Applies only to profiles at version 1 or below. Levels up to 15 are shifted by MaxLevel
		// − 15 and then capped: with MaxLevel 20, level 10 becomes 15 and level 15 becomes 20.
		if(UserProfilePersistence.Instance.UserProfile.UserProfileVersion <= MIN_USERPROFILE_VERSION_CAR_LEVEL_MAX15) {

			List<CarUpgrade> carsUpgradesInfo	= UserProfilePersistence.Instance.UserProfile.CarUpgradeInfo;

			for(int i = 0; i < carsUpgradesInfo.Count; ++i) {

				CarUpgradeConfig carUpgradeConfig	= CarUpgradeManager.Instance.GetUpgradeConfig(carsUpgradesInfo[i].CarId, 1);

				if(carsUpgradesInfo[i].Level <= 15) {
					carsUpgradesInfo[i].Level		+= carUpgradeConfig.MaxLevel - 15;
				}

				if(carsUpgradesInfo[i].Level > carUpgradeConfig.MaxLevel ) {
					carsUpgradesInfo[i].Level		= carUpgradeConfig.MaxLevel;
				}
			}
		}
	}

	private static void ValidateUnlocks() {

	}

	private static void ValidateCars () {				
		GiveCar(FIRST_CAR);
	}

	private static void ValidateUpgrades() {

	}

	/// <summary>
	/// Returns the first city in the cup's order that is flagged as bonus, or null if there is
	/// none.
	/// </summary>
	private static City GetBonusCity(Cup cup) {

		for(int i = 0; i < cup.CityIds.Count; i++) {

			City city		= GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[i]);

			if(city.IsBonus) {

				return city;
			}
		}
		return null;
	}
		
	/// <summary>
	/// Does nothing for an empty id or a car already owned. Otherwise it adds the car, raises
	/// OnGetCar and logs a get_car event with the car's integer id.
	/// </summary>
	public static void GiveCar(string p_carId, bool p_save = true) {

		if(string.IsNullOrEmpty(p_carId)) {
			return;
		}

		if(PlayerItemContainer.Instance.HasPlayerItem(p_carId)) {
			return;
		}

		CarModel car						= GameItemContainer.Instance.GetGameItem<CarModel>(p_carId);
		
		HDebug.Log("giving car: " + p_carId);

		PlayerCarModel pcm					= new PlayerCarModel(car);

		UserProfilePersistence.Instance.AddPlayerCarModelToUserProfile(pcm, p_save);

		CarConfigManager.Instance.OnGetCar.SafeCall(p_carId);

		HSDKManager.DlogCustomEventFlow("get_car",CarConfigManager.Instance.GetIntId(p_carId).ToString());

	} 

	private static bool ValidateCups(int p_tokens) {

		List<Cup> gameItems	= GameItemContainer.Instance.GetItemsOfType<Cup>();

		bool added			= false;

		for(int i = 0; i < gameItems.Count; ++i) {

			Cup cup			= gameItems[i];

			Cup lastGameCup = null;
			
			if( i > 0) {
				lastGameCup = gameItems[i - 1];
			}
				
			// Each cup is checked against the one before it in list order, and the first cup is
			// checked against null.
			bool shouldUnlock	= UnlockManager.Instance.CheckCupHasUnlock(cup, lastGameCup);

			if(!shouldUnlock) {
				
				continue;
			}

			PlayerCup playerCup	= PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCup>(gameItems[i].ItemId);

			// Cups with ev_ in their id are added with the first flag set to true and never become
			// LastUnlockedCup. LastUnlockedCup therefore ends as the last unlockable non-event cup
			// in the list.
			bool isEventItem = cup.ItemId.Contains("ev_");

			if(playerCup == null) {

				if(isEventItem)
				{
					added					= true;
					playerCup 				= new PlayerCup(cup);
					UserProfilePersistence.Instance.AddPlayerCupToUserProfile(playerCup, true, true);
					HDebug.Log(string.Format("Giving event PlayerCup:{0}",cup.ItemId));
				}
				else
				{
					added					= true;
					playerCup 				= new PlayerCup(cup);				
					UserProfilePersistence.Instance.AddPlayerCupToUserProfile(playerCup, false, true);
					HDebug.Log(string.Format("Giving PlayerCup:{0}",cup.ItemId));
				}
			}

			if(!isEventItem){

				UserProfilePersistence.Instance.UserProfile.LastUnlockedCup		= cup.ItemId;
			}

			// ValidateCities is called before the || so that it still runs when added is already
			// true.
			added					= ValidateCities(gameItems[i], p_tokens) || added;
		}

		return added;
	}

	private static bool ValidateCities(Cup cup, int p_tokens) {

		bool added				= false;

		for(int i = 0; i < cup.CityIds.Count; ++i) {

			City gameItem		= GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[i]);
			// For i = 0 the clamp yields index 0, so the first city is checked against itself.
			City lastGameItem	= GameItemContainer.Instance.GetGameItem<City>(cup.CityIds[Mathf.Clamp(i - 1, 0, cup.CityIds.Count)]);

			bool shouldUnlock	= UnlockManager.Instance.CheckCityHasUnlock(gameItem, lastGameItem);

			if(!shouldUnlock) {

				continue;
			}

			PlayerCity playerItem	= PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerCity>(gameItem.ItemId);

			if(playerItem == null) {

				added				= true;
				playerItem 			= new PlayerCity(gameItem);				
				UserProfilePersistence.Instance.AddPlayerCityToUserProfile(playerItem, true);

				RaceManager.instance.RecordLastUnlockCity(gameItem);
			}

			added	= ValidateRaces(gameItem) || added;
		}

		return added;
	}
	
	private static bool ValidateRaces(City p_city) {

		bool added				= false;

		for(int i = 0; i < p_city.RacesIds.Count; ++i) {

			Race gameItem		= GameItemContainer.Instance.GetGameItem<Race>(p_city.RacesIds[i]);
			
			PlayerRace playerItem = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(gameItem.ItemId);

			if(playerItem != null) {
				continue;
			}

			Race lastGameItem	= GameItemContainer.Instance.GetGameItem<Race>(p_city.RacesIds[Mathf.Clamp(i - 1, 0, p_city.RacesIds.Count)]);
			
			PlayerRace pLastItem = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(lastGameItem.ItemId);

			// The first race of an unlocked city is always added. Later races need
			// CheckRaceHasUnlock to pass against the previous race.
			if(i == 0) {
				lastGameItem	= null;
			}

			bool shouldUnlock	= UnlockManager.Instance.CheckRaceHasUnlock(gameItem, lastGameItem);

			if(i == 0 || shouldUnlock) {

				added			= true;
				playerItem		= new PlayerRace(gameItem);
				UserProfilePersistence.Instance.AddPlayerRaceToUserProfile(playerItem, true);
			}
		}

		return added;
	}

	public static int GetTokensCollected(string p_raceId, int p_position) {
		
		Race race	= GameItemContainer.Instance.GetGameItem<Race>(p_raceId);

		int prize	= race.TokenPrize;

		// Integer arithmetic, multiplying before dividing. With prize 100, position 3 gives 100 −
		// 2·100/5 = 60, position 6 gives 0, and position 7 gives −20, which is clamped to 0.
		return Mathf.Clamp(prize - (p_position - 1) * prize / MIN_RACE_POSITION_REQUIREMENT, 0, prize);
	}

	public static int GetUpdatedNumberOfTokens() {

		int tokens = 0;
		List<PlayerRace> races	= PlayerItemContainer.Instance.GetPlayerItemsByType<PlayerRace>();

		for(int i = 0; i < races.Count; ++i){			
			// The tokens, coins and remaining fuel of every owned race all add into one total.
			tokens				+= races[i].TokensCollected + races[i].CoinsCollected + races[i].FuelRemaining;
		}

		return tokens;
	}

	public static void ValidateProScore(Race p_race, int p_endPosition, int p_tokensEarned, int p_coinsCollected)
	{
		// A pro score needs first place with the full token prize and every coin. A race the
		// player does not own is left alone.
		if(p_endPosition == 1 && (p_tokensEarned == p_race.TokenPrize && p_coinsCollected == p_race.NumberOfCoins))
		{
			PlayerRace pr	= PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(p_race.ItemId);

			if(pr != null)
			{
				pr.HasProScore	= true;
				UserProfilePersistence.Instance.SaveCurrent();
			}
		}
	}
}
