/*
 * In endless races it subscribes to the endless manager's score-coin event and spawns a copy of
 * its first child for each award. In any other race type it deactivates itself.
 */
using UnityEngine;

public class ScoreCoinAddView : MonoBehaviour 
{
    private ScoreCoinFly m_baseText;

    void Start()
    {
        if (StaticData.RaceType == RaceType.Endless)
        {
            gameObject.SetActive(true);
            EndlessManager.instance.onAddScoreCoin += AddScoreCoin;
            m_baseText = transform.GetChild(0).GetComponent<ScoreCoinFly>();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    void OnDestroy()
    {
        // Uses the same race-type check as Start, so the handler is only removed where it was
        // added.
        if (StaticData.RaceType == RaceType.Endless)
        {
            EndlessManager.instance.onAddScoreCoin -= AddScoreCoin;
        }
    }

    private void AddScoreCoin(int score)
    {
        // Scores of zero or below spawn nothing; each copy starts at this transform's origin and
        // is initialised with the score.
        if (score > 0)
        {
            ScoreCoinFly scoreCoin = Instantiate(m_baseText, transform) as ScoreCoinFly;
            scoreCoin.gameObject.SetActive(true);
            scoreCoin.transform.localPosition = Vector3.zero;
            scoreCoin.Init(score);
        }
    }
}
