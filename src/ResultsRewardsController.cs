/*
 * Drives the results-and-rewards screen. It keeps the view's token count in step with the currency
 * manager, adds installed upgrades to the user profile, and runs the share flow. Sharing hides the
 * share balloon, masks the result view and waits for the "share_in" animation to stop. It then
 * opens the share panel and logs a click event. On completion it unmasks the view, may queue the
 * first-rank effect, logs success and clears the force-share flag.
 */
using UnityEngine;
using System.Collections;
using com.branevia.retroracers.model.item.game.upgrade;
using com.branevia.retroracers.model.item.player.upgrade;

public class ResultsRewardsController : BaseController
{
    private bool m_baloonVisibility;
    private bool m_isSharing;

    public bool m_playNewEffect;

    protected override string m_path
    {
        get
        {
            return "ResultsAndRewards";
        }
    }

    /// <summary>
    /// Typed access to the base controller's view; the as-cast yields null when the base view is
    /// another type.
    /// </summary>
    protected ResultsRewardsView m_view
    {
        get
        {
            return base.m_view as ResultsRewardsView;
        }
    }

    protected override void Start()
    {
        base.Start();

        this.m_view.RewardsComponent.OnUpdatePlayerScore += this.HandleUpdatePlayerScore;

        CurrencyManager.Instance.OnCoinChange += this.HandleTokensChange;
        // Calling the handler once directly shows the current coin count before any change event
        // fires.
        this.HandleTokensChange(CurrencyManager.Instance.GetCoin());

        // Seeds Unity's generator with the frame count, then gives the balloon flag roughly a 30%
        // chance of being true.
        Random.seed = Time.frameCount;
        this.m_baloonVisibility = Random.value <= .3f;
    }

    public void SetRewardsFlagActive(bool isActive)
    {
        this.m_view.RewardsComponent.SetFlagActive(isActive);
    }

    private void HandleUpdatePlayerScore()
    {
        this.m_view.SetNumberOfTokens(CurrencyManager.Instance.GetCoin());
    }

    private void HandleTokensChange(int p_numberOfTokens)
    {
        this.m_view.SetNumberOfTokens(p_numberOfTokens);
    }

    internal void OnFacebookClick()
    {
    }

    /// <summary>
    /// Removes the subscription made in Start so the currency manager stops calling into a
    /// destroyed controller.
    /// </summary>
    protected void OnDestroy()
    {
        CurrencyManager.Instance.OnCoinChange -= this.HandleTokensChange;
    }

    internal void OnInstallClick(Upgrade p_upgrade)
    {
        PlayerUpgrade t_playerUpgrade = new PlayerUpgrade(p_upgrade);
        UserProfilePersistence.Instance.AddPlayerUpgradeToUserProfile(t_playerUpgrade, true);
    }

    internal void StoreFacebookScore(double p_seconds)
    {
        this.m_view.StoreFacebookScore(p_seconds);
    }

    public void OnShareClick(Animation p_animation)
    {
        m_view.SetShareBaloonVisibility(false);
        // Stopping coroutines first cancels a share wait or first-rank effect left over from an
        // earlier click, so only one flow continues.
        StopAllCoroutines();
        m_view.SetResultViewMask (true);
        StartCoroutine(this.ShareAfterAnimation(p_animation, "share_in"));
    }

    private IEnumerator ShareAfterAnimation(Animation p_animation, string p_animationName)
    {
        // The loop yields before its first check, so at least one frame passes even when the
        // animation is not playing; the extra yield after it adds one more frame before the panel
        // opens.
        do
        {
            yield return null;
        }
        while (p_animation.IsPlaying(p_animationName));

        yield return null;

        HUIManager.Instance.ShowSharePanel(ShareUIType.Result, OnShareComplete, m_view.GetShareInfo());

        // The race id and the player's end position are logged with both click and success events.
        int raceId = RaceManager.instance.GetIDByName(StaticData.Race.ItemId);

        if(m_view.ForceShareFlag)
        {
            HSDKManager.DlogCustomEventFlow("game_result_force_share_click", RRApplication.Instance.Game.EndPlayerPosition.ToString(), raceId.ToString(), string.Empty);
        }
        else
        {
            HSDKManager.DlogCustomEventFlow("game_result_share_click", RRApplication.Instance.Game.EndPlayerPosition.ToString(), raceId.ToString(), string.Empty);
        }
    }

    private void OnApplicationPause(bool p_paused)
    {
        
        if (p_paused == false && m_isSharing)
        {
        }
    }
    private void OnShareComplete(bool isSuceess)
    {
        m_isSharing = false;
        CallManager t_dismissFlags = new CallManager(RRApplication.Instance.UI.IngameUITransform.gameObject);
        t_dismissFlags.Call("_call_results_after_share");

        m_view.SetResultViewMask(false);
        // The effect waits until the view's Animation component has stopped playing.
        if (m_playNewEffect)
        {
            StartCoroutine(PlayFirstRankEffect());
        }

        if(isSuceess)
        {
            int raceId = RaceManager.instance.GetIDByName(StaticData.Race.ItemId);

            if(m_view.ForceShareFlag)
            {
                HSDKManager.DlogCustomEventFlow("game_result_force_share_success", RRApplication.Instance.Game.EndPlayerPosition.ToString(), raceId.ToString(), string.Empty);
            }
            else
            {
                HSDKManager.DlogCustomEventFlow("game_result_share_success", RRApplication.Instance.Game.EndPlayerPosition.ToString(), raceId.ToString(), string.Empty);
            }
        }

        // Cleared whether or not the share succeeded, so the next share starts unforced unless the
        // view sets the flag again.
        m_view.ForceShareFlag = false;
    }

    IEnumerator PlayFirstRankEffect()
    {
        // Waits one frame before the first check, then polls each frame until nothing on the
        // view's Animation is playing.
        yield return null;
        Animation anim = m_view.GetComponent<Animation>();
        while(anim.isPlaying)
        {
            yield return null;
        }
        m_view.PlayeFirstRankEffect();
    }
}
