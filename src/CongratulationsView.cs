/*
 * Shows the end-of-cup congratulations screen. Start finds the cup and loads the map when none
 * matches. In the editor with simulation on, the cup comes from the inspector's simulated id;
 * otherwise it comes from StaticData.CongratulationsCupId. ShowView fills the token count, the
 * gold-trophy and pro-score cards and the finished or 100 percent status, after subtracting
 * bonus-city races and golds from the cup progress. The pending cup id is then cleared, and the
 * share button is shown only when ShareManager allows it. Share opens a share panel, copies the
 * same card values into it and hides the mesh renderer until sharing completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.branevia.platform;
using com.branevia.retroracers.model.item.game.city;
using com.branevia.retroracers.model.item.game.cup;
using com.branevia.retroracers.model.item.player.race;

public class CongratulationsView : MonoBehaviour
{
    private const string c_congratulationsKey = "congratulations_title";
    private const string c_goldTrophiesKey = "card_gold_trophies";
    private const string c_proScoresKey = "card_pro_scores";
    private const string c_carsUnlockedKey = "card_cars_unlocked";
    private const string c_upgradesKey = "card_upgrades";
    private const string c_youFinishedKey = "congratulations_you_finished";
    private const string c_someCupKey = "congratulations_some_cup";
    private const string c_cupCompletedKey = "congratulations_cup_completed";
    private const string c_100PercentKey = "congratulations_100_percent";

    /// <summary>
    /// Editor-only test switches. m_simulate picks m_simulatedCup instead of the stored cup id, and
    /// m_useSimulatedInfo also replaces the player's progress with m_simulatedInfo. Outside the
    /// editor all of them are ignored.
    /// </summary>
    [Space( 10f )]
    [SerializeField]
    private bool m_simulate;

    [SerializeField]
    private string m_simulatedCup;

    [SerializeField]
    private bool m_useSimulatedInfo;

    [SerializeField]
    private CongratulationsInfo m_simulatedInfo;

    [Space( 10f )]
    [SerializeField]
    private Text m_title;
    
    [SerializeField]
    private MeshRenderer m_meshRenderer;

    [SerializeField]
    private Text m_coinCount;

    [SerializeField]
    private CongratulationsStatus m_status;

    [SerializeField]
    private CongratulationsCards m_cards;

    /// <summary>
    /// Text fields of one score card. SetCard writes the title, the amount, and the total with a
    /// leading slash, so 3 of 8 shows "3" and "/8".
    /// </summary>
    [Serializable]
    public class ScoreCard
    {
        public Transform Parent;

        public Text Title;
        public Text Amount;
        public Text Total;

        public void SetCard( string p_title, int p_amount, int p_total)
        {
            Title.text  = p_title                ;
            Amount.text = p_amount.ToString()    ;
            Total.text  = "/" + p_total.ToString();
        }
    }

    /// <summary>
    /// Card slots also returned by the share panel's GetCards, so SetShareCards can fill them with
    /// the values shown here; this class fills only Trophies and ProScores.
    /// </summary>
    [Serializable]
    public class CongratulationsCards
    {
        public ScoreCard Bonus      ;
        public ScoreCard Trophies   ;
        public ScoreCard ProScores  ;
        public ScoreCard Cars       ;
        public ScoreCard Upgrades   ;
    }

    /// <summary>
    /// One status block. Enable toggles the block and its particle effect together, and
    /// UpdateLocation writes its two text lines.
    /// </summary>
    [Serializable]
    private class CupStatus
    {
        public Transform Parent;
        public Transform Particles;

        public Text CupName;
        public Text CupDescription;

        public void Enable(bool p_enable = true)
        {
            Parent.gameObject.SetActive(p_enable);
            Particles.gameObject.SetActive(p_enable);
        }

        public void UpdateLocation(string p_namePart, string p_descriptionPart)
        {
            CupName.text = p_namePart;
            CupDescription.text = p_descriptionPart;
        }
    }

    [Serializable]
    private class CongratulationsStatus
    {
        public CupStatus Finished;
        public CupStatus Completed100;

        /// <summary>
        /// Exactly one of the two blocks is enabled. A completed cup gets the cup-completed pattern
        /// and the 100 percent line; otherwise it gets the some-cup pattern and the you-finished
        /// line. In both cases p_cupName fills the pattern's placeholder.
        /// </summary>
        public void SetStatus(bool p_completed, string p_cupName)
        {
            Completed100.Enable(p_completed);
            Finished.Enable(!p_completed);

            CupStatus cupStatus = p_completed ? Completed100 : Finished;

            string p_cupKey = p_completed ? c_cupCompletedKey : c_someCupKey;
            string p_percentKey = p_completed ? c_100PercentKey : c_youFinishedKey;

            cupStatus.UpdateLocation( 
                string.Format( TextLocalization.Localize( p_cupKey ), p_cupName ),
                TextLocalization.Localize( p_percentKey ) 
            );
        }
    }

    /// <summary>
    /// A plain copy of the player's cup progress plus the token count, serializable so it can also
    /// be filled in the inspector as m_simulatedInfo.
    /// </summary>
    [Serializable]
    private class CongratulationsInfo
    {
        public int Tokens;

        public int RaceCount        ;
        public int GoldTrophies     ;
        public int ProScores        ;
        public int ProScoresTotal   ;
        public int CarsUnlocked     ;
        public int CarsTotal        ;
        public int UpgradesUnlocked ;
        public int UpgradesTotal    ;

        public void SetFromCupProgress( CupProgress p_progress )
        {
            RaceCount         = p_progress.RaceCount        ;
            // FirstPlaces is what the card shows as gold trophies.
            GoldTrophies      = p_progress.FirstPlaces      ;
            ProScores         = p_progress.ProScores        ;
            ProScoresTotal    = p_progress.ProScoreTotal    ;
            CarsUnlocked      = p_progress.CarsUnlocked     ;
            CarsTotal         = p_progress.CarsTotal        ;
            UpgradesUnlocked  = p_progress.UpgradesUnlocked ;
            UpgradesTotal     = p_progress.UpgradesTotal    ;
        }
    }

    /// <summary>
    /// Bonus-city counts from GetBonusGoldCount, which ShowView subtracts from the cup totals.
    /// </summary>
    private int m_bonusRaceCount;
    private int m_bonusGold;

    /// <summary>
    /// Values shown on the cards, kept so SetShareCards can copy them into the share panel.
    /// </summary>
    private int m_raceCount;
    private int m_goldTrophies;
    private int m_proScores;
    private int m_proScoresTotal;
    private string m_cupName;

    [SerializeField]
    private GameObject m_share_button;

    void Start()
    {
        Cup cup = GetCongratulationsCup();

        if (cup == null)
        {
            // When no cup matches the id, for example when StaticData.CongratulationsCupId is
            // empty, the map scene loads; the rest of Start still runs.
            LoadingManager.LoadScene(EProjectScene.Map, 0.55f);
        }
        else if (
            UnityEngine.Application.isEditor &&
            m_simulate &&
            m_useSimulatedInfo
            )
        {
            // Simulated info skips GetCongratulationsInfo and does not mark the congratulations as
            // given.
            ShowView( cup, m_simulatedInfo );
        }
        else
        {
            ShowView( cup, GetCongratulationsInfo( cup ) );

            // Marks this cup's congratulations as given, only on the path that uses real progress.
            UserProfilePersistence.Instance.SetCongratsGiven( cup.ItemId );
        }

        // The pending cup id is cleared on every path, including the missing-cup path.
        StaticData.CongratulationsCupId = string.Empty;

        if (ShareManager.I.IsShareCupFinish())
        {
            // The share button field may be left unassigned, hence the null checks on both
            // branches.
            if (m_share_button != null)
            {
                m_share_button.SetActive(true);
            }
        }
        else
        {
            if (m_share_button != null)
            {
                m_share_button.SetActive(false);
            }
        }
    }

    private Cup GetCongratulationsCup()
    {
        // In the editor with m_simulate on, the inspector id replaces the stored one.
        string p_congratsItemId =
            UnityEngine.Application.isEditor && m_simulate ?
                m_simulatedCup :
                StaticData.CongratulationsCupId;

        Cup cup = GameItemContainer.Instance.GetGameItem<Cup>( p_congratsItemId );

        return cup;
    }

    private CongratulationsInfo GetCongratulationsInfo( Cup p_cup )
    {
        CupProgress p_progress = PlayerItemUtils.GetPlayerProgress( p_cup );

        CongratulationsInfo p_info = new CongratulationsInfo();

        p_info.Tokens = UserProfilePersistence.Instance.UserProfile.NumberOfTokens;

        p_info.SetFromCupProgress( p_progress );

        return p_info;
    }

    private void ShowView( Cup p_cup, CongratulationsInfo p_info )
    {
        // Bonus counts come first because the race and gold totals below exclude them. For
        // example, 12 races with 9 golds, of which 3 are bonus races with 2 golds, give 9 races
        // and 7 golds on the card.
        m_bonusGold = GetBonusGoldCount( p_cup, out m_bonusRaceCount );

        m_raceCount         =       p_info.RaceCount        - m_bonusRaceCount;
        m_goldTrophies      =       p_info.GoldTrophies     - m_bonusGold    ;
        m_proScores         =       p_info.ProScores                         ;
        m_proScoresTotal    =       p_info.ProScoresTotal                    ;

        // Uses the cup-completed pattern whether or not the cup is complete; this text is used
        // only by the share panel.
        m_cupName = string.Format(
            TextLocalization.Localize( c_cupCompletedKey ),
            TextLocalization.Localize( p_cup.ItemName )
        );

        int p_carsUnlocked      = p_info.CarsUnlocked     ;
        int p_carsTotal         = p_info.CarsTotal        ;
        int p_upgradesUnlocked  = p_info.UpgradesUnlocked ;
        int p_upgradesTotal     = p_info.UpgradesTotal    ;

        // Receives the race and gold counts with bonus races already removed, along with the raw
        // car and upgrade counts.
        bool p_completed100 = PlayerItemUtils.HasCompletedCupPro(
            m_raceCount,
            m_goldTrophies,
            m_proScores,
            m_proScoresTotal,
            p_carsUnlocked,
            p_carsTotal,
            p_upgradesUnlocked,
            p_upgradesTotal
        );

        m_coinCount.text = p_info.Tokens.ToString();

        m_title.text = TextLocalization.Localize( c_congratulationsKey );

        m_cards.Trophies.SetCard(
            TextLocalization.Localize( c_goldTrophiesKey ),
            m_goldTrophies,
            m_raceCount
        );

        m_cards.ProScores.SetCard(
            TextLocalization.Localize( c_proScoresKey ),
            m_proScores,
            m_proScoresTotal
        );

        // The status gets the localized cup name rather than m_cupName, because SetStatus applies
        // its own pattern.
        m_status.SetStatus( p_completed100, TextLocalization.Localize( p_cup.ItemName ) );
    }

    /// <summary>
    /// Walks every city of the cup and skips the non-bonus ones. Each bonus race adds 1 to
    /// p_totalCount, and also to the result when the player's best position is 1. A race with no
    /// player record still counts toward the total but never as a gold.
    /// </summary>
    private int GetBonusGoldCount( Cup p_cup, out int p_totalCount )
    {
        int count = 0;
        p_totalCount = 0;

        for( int index = 0; index < p_cup.CityIds.Count; index++ )
        {
            City city = GameItemContainer.Instance.GetGameItem<City>( p_cup.CityIds[index] );

            if( !city.IsBonus ) continue;

            for( int secondIndex = 0; secondIndex < city.RacesIds.Count; secondIndex++ )
            {
                PlayerRace playerRace = PlayerItemContainer.Instance.GetPlayerItemByTypeId<PlayerRace>( city.RacesIds[secondIndex] );

                if( playerRace != null && playerRace.BestPosition == 1 )
                {
                    count++;
                }

                p_totalCount++;
            }
        }

        return count;
    }

    /// <summary>
    /// Fills the share panel's cards with the stored values; Share calls it after the panel's Init.
    /// </summary>
    private void SetShareCards(ShareCupFinishView view)
    {
        CongratulationsCards cards = view.GetCards();

        cards.Trophies.SetCard(TextLocalization.Localize(c_goldTrophiesKey),m_goldTrophies,m_raceCount);
        cards.ProScores.SetCard(TextLocalization.Localize(c_proScoresKey), m_proScores, m_proScoresTotal);
    }

    public void Share()
    {
        Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu");

        // The mesh renderer stays hidden while the share panel is open, and OnShareComplete
        // restores it.
        m_meshRenderer.gameObject.SetActive(false);
        ShareCupFinishView view = HUIManager.Instance.ShowPanel<ShareCupFinishView>("ShareCupFinishPanel", true);
        view.Init(m_cupName, OnShareComplete);

        SetShareCards(view);
    }

    private void OnShareComplete()
    {
        m_meshRenderer.gameObject.SetActive(true);
    }
}
