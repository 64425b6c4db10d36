/*
 * Waits two seconds after start, then destroys this view and loads the PK result rank UI under the
 * in-game UI transform.
 */
using UnityEngine;
using System.Collections;

public class PKLoseView : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(DelayShowResult());
    }

    IEnumerator DelayShowResult()
    {
        yield return new WaitForSeconds(2f);
        GameObject.Destroy(gameObject);
        Resourcer.LoadGameObject("UI/UI_PKResultRank", RRApplication.Instance.UI.IngameUITransform);
    }
}
