/*
 * Shows the end-of-race award breakdown as a modal panel that removes itself when closed. On Start
 * it hooks the close button, plays the open animation with a sound, and fills every label from the
 * results in RRApplication.Instance.Game and the race definition in StaticData.Race. Optional
 * bonus rows appear only when their bonus is positive. Closing unhooks the button, plays the same
 * clip backward and destroys the GameObject once it stops.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Branevia.DoctorAudio;

public class AwardsDetailView : MonoBehaviour {
	/// <summary>
	/// Clip used both to open (played forward) and to close (played backward).
	/// </summary>
	private const string MODAL_ANIM = "panel_in_2";
	
	[SerializeField] private Animation m_animation;	
	[SerializeField] private Text m_text_pos_title;
	[SerializeField] private Text m_text_pos_token;
	[SerializeField] private Text m_text_pickup_token;
	[SerializeField] private Text m_text_fuel_token;
	[SerializeField] private Text m_text_gameCoin;
	
	[SerializeField] private Text m_text_coin_base_title;
	[SerializeField] private Text m_text_coin_base;
	[SerializeField] private Text m_text_coin_level_rate;
	[SerializeField] private Text m_text_coin_level_add;
	[SerializeField] private Text m_text_coin_buff_rate;
	[SerializeField] private Text m_text_coin_buff_add;
	[SerializeField] private Text m_text_coin_act_rate;
	[SerializeField] private Text m_text_coin_act_add;
	[SerializeField] private Text m_text_exp_base;
	[SerializeField] private Text m_text_exp_buff_rate;
	[SerializeField] private Text m_text_exp_buff_add;
	[SerializeField] private Text m_text_exp_act_rate;
	[SerializeField] private Text m_text_exp_act_add;
	[SerializeField] private Text m_text_total_coin;
	[SerializeField] private Text m_text_total_exp;
	[SerializeField] private Text m_text_pro_scores;
	
	[SerializeField] private GameObject m_close_button;
	
	void Start(){
		AddTrigger();
		ShowModal();
		SetData();	
	}
	
	/// <summary>
	/// Earned/maximum pairs are written as "earned/maximum", with the maxima taken from the race
	/// definition or from fixed fallbacks when no race is set.
	/// </summary>
	public void SetData(){
		
		int pos_token = RRApplication.Instance.Game.PrizeEarnedByPosition;
		int race_pos_token = GetRaceTokens();
        int coin_count = RRApplication.Instance.Game.NumberOfCoinsCollected;
        int race_coin_count = GetRaceCoins();
        int remainingFuel = RRApplication.Instance.Game.RemainingFuel;
		
		m_text_pos_title.text = string.Format(TextLocalization.Localize("rally_award_pos_coin"),RRApplication.Instance.Game.EndPlayerPosition);
		m_text_pos_token.text = pos_token + "/" + race_pos_token;
		m_text_pickup_token.text = coin_count + "/" + race_coin_count;
		m_text_fuel_token.text = remainingFuel.ToString ();	
		
		// Game coins are position tokens plus picked-up coins plus remaining fuel, shown against
		// the pro score. For example, 60 + 15 + 5 = 80 against TokenPrize 100 and NumberOfCoins 20
		// gives "80/120".
		int gameCoinNum = pos_token + coin_count + remainingFuel;
		int race_coin =GetRaceProScore ();
		
		m_text_gameCoin.text = string.Format("{0}/{1}",gameCoinNum, race_coin);
		
		m_text_coin_base_title.text = string.Format(TextLocalization.Localize("rally_award_score_change"),CurrencyManager.SCORECHANGECOIN);
		m_text_coin_base.text = RRApplication.Instance.Game.CoinDiff.ToString();
		
		// Each bonus row below shows only when its gained amount is positive; otherwise the whole
		// row is hidden through a label's parent object.
		if(RRApplication.Instance.Game.CoinLevelAddtionDiff > 0){
			m_text_coin_level_add.transform.parent.gameObject.SetActive(true);
			m_text_coin_level_rate.text = string.Format(TextLocalization.Localize("rally_award_level_addition"),RRApplication.Instance.Game.CoinLevelAddtion);
			m_text_coin_level_add.text = RRApplication.Instance.Game.CoinLevelAddtionDiff.ToString();
		}else
		{
			m_text_coin_level_add.transform.parent.gameObject.SetActive(false);
		}
		
		if(RRApplication.Instance.Game.CoinBuffAddtionDiff > 0){
			m_text_coin_buff_rate.transform.parent.gameObject.SetActive(true);
			m_text_coin_buff_rate.text = string.Format(TextLocalization.Localize("rally_award_buff_addition"),RRApplication.Instance.Game.CoinBuffAddtion);
			m_text_coin_buff_add.text = RRApplication.Instance.Game.CoinBuffAddtionDiff.ToString();
		}else
		{
			m_text_coin_buff_rate.transform.parent.gameObject.SetActive(false);
		}
		
		if(RRApplication.Instance.Game.CoinActivityAddtionDiff > 0){
			m_text_coin_act_rate.transform.parent.gameObject.SetActive(true);
			// Activity rows show a fixed localized label and carry no rate value.
			m_text_coin_act_rate.text = TextLocalization.Localize("rally_activity_addition");
			m_text_coin_act_add.text = RRApplication.Instance.Game.CoinActivityAddtionDiff.ToString();
		}else
		{
			m_text_coin_act_rate.transform.parent.gameObject.SetActive(false);
		}
		
		m_text_exp_base.text = RRApplication.Instance.Game.ExpDiff.ToString();
		
		if(RRApplication.Instance.Game.ExpBuffAddtionDiff > 0){
			m_text_exp_buff_add.transform.parent.gameObject.SetActive(true);
			m_text_exp_buff_rate.text = string.Format(TextLocalization.Localize("rally_award_buff_addition"),RRApplication.Instance.Game.ExpBuffAddtion);
			m_text_exp_buff_add.text = RRApplication.Instance.Game.ExpBuffAddtionDiff.ToString();
		}else
		{
			m_text_exp_buff_add.transform.parent.gameObject.SetActive(false);
		}
		
		if(RRApplication.Instance.Game.ExpActivityAddtionDiff > 0){
			m_text_exp_act_add.transform.parent.gameObject.SetActive(true);
			m_text_exp_act_rate.text = TextLocalization.Localize("rally_activity_addition");
			m_text_exp_act_add.text = RRApplication.Instance.Game.ExpActivityAddtionDiff.ToString();
		}else
		{
			m_text_exp_act_add.transform.parent.gameObject.SetActive(false);
		}
		
		// Totals add the base amount to the game's overall addition value rather than summing the
		// rows shown above.
		int totalCoin = RRApplication.Instance.Game.CoinDiff + RRApplication.Instance.Game.CoinAddtionDiff;
		m_text_total_coin.text = totalCoin.ToString();
		
		int totalExp = RRApplication.Instance.Game.ExpDiff + RRApplication.Instance.Game.ExpAddtionDiff;
		m_text_total_exp.text = totalExp.ToString();
		
		// The pro score row appears only when both position tokens and pickups reached the race
		// maximum, e.g. 100/100 and 20/20; it then shows 1.
		bool result = pos_token==race_pos_token&&coin_count==race_coin_count;
		if(result){
			m_text_pro_scores.transform.parent.gameObject.SetActive(true);
			m_text_pro_scores.text = "1";
		}else{
			m_text_pro_scores.transform.parent.gameObject.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// With no race set, the fallbacks are 20 coins, 100 tokens and a pro score of 100; with a race
	/// set, the pro score is TokenPrize + NumberOfCoins.
	/// </summary>
	private int GetRaceCoins(){
		if(StaticData.Race == null) return 20;
		else return StaticData.Race.NumberOfCoins;
	}
	
	private int GetRaceTokens(){
		if(StaticData.Race == null) return 100;
		else return StaticData.Race.TokenPrize;
	}
	
	private int GetRaceProScore(){
		if(StaticData.Race == null) return 100;
		else return (StaticData.Race.TokenPrize + StaticData.Race.NumberOfCoins);
	}
	
	private void ClearTriggers(){
        UIEventListener.Get(m_close_button).onClick -= OnCloseClick;
    }

    private void AddTrigger(){
	    UIEventListener.Get(m_close_button).onClick += OnCloseClick;
    }
	
	/// <summary>
	/// Unhooking first means clicks during the reverse animation cannot start a second hide.
	/// </summary>
	private void OnCloseClick(GameObject go){
		ClearTriggers();
		HideModal();
	}
	
	private void ShowModal(){
		// Speed is reset to 1 because HideModal leaves the clip at -1, and rewinding restarts it
		// from the first frame.
		m_animation[MODAL_ANIM].speed = 1;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}

	private void HideModal() {
		// Starting at the clip's end with negative speed runs the opening animation in reverse.
		m_animation[MODAL_ANIM].normalizedTime = 1.0f;
		m_animation[MODAL_ANIM].speed = -1;
		m_animation.Play(MODAL_ANIM);
		StartCoroutine(HideModalCR());
	}
	/// <summary>
	/// Polls every frame until the reversed clip stops, then destroys the panel.
	/// </summary>
	private IEnumerator HideModalCR(){
		while(m_animation.IsPlaying(MODAL_ANIM)){
			yield return null;
		}
		DestroyView();
		yield break;
	}
	
	private void DestroyView() {
		Destroy(gameObject);
	}
}
