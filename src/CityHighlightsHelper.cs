/*
 * Shows at most one of four highlight objects, chosen by CurrentType. Awake and OnDisable hide all
 * four, and OnEnable reapplies the current type. A CurrentType set while the object is disabled
 * takes effect on the next enable. One set while it is active needs an explicit UpdateHighlight
 * call, because the property setter does not refresh anything.
 */
using UnityEngine;

public class CityHighlightsHelper : MonoBehaviour
{
    public GameObject NeutralGO;
    public GameObject BonusGO;
    public GameObject PassedGO;
    public GameObject GoldGO;

    public HighlightType CurrentType { get; set; }

    private void Awake()
    {
        DisableHighlights();
    }

    void OnEnable()
    {
        UpdateHighlight();
    }

    private void OnDisable()
    {
        DisableHighlights();
    }

    /// <summary>
    /// Activates the chosen object and hides the others. None activates nothing.
    /// </summary>
    public void UpdateHighlight()
    {
        DisableHighlights();
        GameObject highlightGO = null;

        switch (CurrentType)
        {
            case HighlightType.Neutral:
                {
                    highlightGO = NeutralGO;
                }
                break;

            case HighlightType.Bonus:
                {
                    highlightGO = BonusGO;
                }
                break;

            case HighlightType.Passed:
                {
                    highlightGO = PassedGO;
                }
                break;

            case HighlightType.Gold:
                {
                    highlightGO = GoldGO;
                }
                break;
        }

        if (highlightGO != null)
            highlightGO.SetActive(true);
    }

    /// <summary>
    /// All four object fields must be assigned. A missing one makes this throw, and Awake,
    /// OnDisable and UpdateHighlight all go through here.
    /// </summary>
    void DisableHighlights()
    {
        NeutralGO.SetActive(false);
        BonusGO.SetActive(false);
        PassedGO.SetActive(false);
        GoldGO.SetActive(false);
    }

    public enum HighlightType
    {
        None,

        Neutral,
        Bonus,
        Passed,
        Gold,
    }
}
