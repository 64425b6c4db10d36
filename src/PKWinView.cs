/*
 * Shows the player's total race time as minutes, seconds and hundredths and spawns a finish
 * particle effect under the in-game UI. After 3.5 seconds it destroys itself and opens the result
 * screen for StaticData.RaceType, which is PVP, Arena or Ladder; any other type opens nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;



public class PKWinView : MonoBehaviour {

	[SerializeField] private TimeFields					m_txtTime;

	void Start()
	{
		// retrive player data
		var playerCar = RRApplication.Instance.Game.PlayerCar;

		// calculate milliseconds, seconds, minutes
		var time = System.TimeSpan.FromSeconds(playerCar.LapTimes.TotalTime);

		m_txtTime.txtMinutes.text  = string.Format("{0:00}'", time.Minutes);
		m_txtTime.txtSeconds.text  = string.Format("{0:00}''", time.Seconds);
		// Milliseconds divided by 10 gives hundredths; 83.456 seconds shows 01' 23'' 45.
		m_txtTime.txtMillis.text   = string.Format("{0:00}",   time.Milliseconds/10);

		var particle = Resourcer.LoadGameObject("Prefabs/Particles/yanhua_EF_finish");
		particle.transform.SetParent(RRApplication.Instance.UI.IngameUITransform);
		particle.transform.localScale    = Vector3.one;
		particle.transform.localRotation = Quaternion.identity;
		particle.transform.localPosition = Vector3.zero;

		StartCoroutine(DelayShowResult());

	}



	IEnumerator DelayShowResult() {

		yield return new WaitForSeconds(3.5f);

		// Destroy is deferred to the end of the frame, so the result screen below is still opened.
		Destroy(gameObject);

		if (StaticData.RaceType == RaceType.PVP) {

			Resourcer.LoadGameObject("UI/UI_PKResultRank", RRApplication.Instance.UI.IngameUITransform);

		} else if (StaticData.RaceType == RaceType.Arena) {

			HUIManager.Instance.ShowPanel<ArenaResultView> ("ArenaResultPanel", true).Init(true);

		} else if (StaticData.RaceType == RaceType.Ladder) {

			HUIManager.Instance.ShowPanel<LadderResultView> ("LadderResultPanel", true).Init(true);

		}

	}

	[System.Serializable]
	public struct TimeFields
	{
		public Text txtMinutes;
		public Text txtSeconds;
		public Text txtMillis;
	}

}
