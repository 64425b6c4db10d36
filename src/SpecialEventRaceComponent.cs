/*
 * Fills a bonus-race info panel for a special event race: it selects the race on the owner, then
 * shows weather, lap and distance data, the player's best result if one exists, a preview of the
 * cup's prize car, the minimap track and the leaderboard.
 */
using UnityEngine;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.race;
using com.branevia.retroracers.model.item.game.race.ui;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.player.race;

public class SpecialEventRaceComponent : BonusRaceComponent
{
	public override void SetupRace (Race p_race)
	{
		// Without a parent panel nothing is set up, not even m_race.
		if (m_info.Parent == null) {
			return;
		}
		
		m_race = p_race;

		PlayerRace pRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>(m_race.ItemId);

		m_owner.OnSelectRace (p_race);

		RaceUIData data = RRMap.GetCachedUIData(p_race.ItemId);

		bool show = true;
		m_info.NewRaceFlag.gameObject.SetActive(show);

		m_info.Conditions.SetConditions(HCacheManager.Instance.GetWeather(data.EnvironmentAnimation));
		m_info.RaceInfo.SetRaceInformation(p_race.NumberOfLaps, p_race.RaceDistance);

		// pRace is null when the player has no record for this race, and the best-result block is
		// then left as it was.
		if (pRace != null) {
			m_info.BestResultInfo.SetBestInformation(pRace.BestPosition, pRace.BestTime);
		}

		string carModelName = GameItemContainer.Instance.GetGameItem<Cup>(p_race.CupId).PrizeCar;

		if (m_carImage != null) {
			Texture carImage = Resources.Load(string.Format("car_previews/{0}", carModelName)) as Texture;
			m_carImage.texture = carImage;
		}

		RaceComponent.SetupTrackRenderer(m_info.TrackParent, p_race.MinimapPoints, m_minimapTexture, p_race.MinimapRotation, p_race.RaceDistance, p_race.FinishLinePercentage);

		SetupFacebookLeaderboard();
	}
}
