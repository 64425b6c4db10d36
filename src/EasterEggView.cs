using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map regarding our APK Easter Egg
/// </summary>
public class EasterEggView : MonoBehaviour
{
    /// <summary>
    /// Clip names must exist on every card's Animation component; ShowCard and HideCard swap them
    /// when playing in reverse.
    /// </summary>
    private const string c_cardInAnimation = "card_in";
    private const string c_cardOutAnimation = "card_out";
    [SerializeField] private List<GameObject> m_rawCardList; // the list of EasterEgg cards
    private List<EasterEggCard> m_cardList;
    [SerializeField] private GameObject m_mapButton;
    private int m_currentIndex;
    private bool m_shownFirst;
    private Coroutine m_showingCR;
    private bool m_showingNext; // prevent to show next button repeatedly

    void Awake()
    {
        m_cardList = new List<EasterEggCard>();
        // One wrapper per card, in list order, so m_cardList indices match m_rawCardList indices.
        m_rawCardList.ForEach(go => m_cardList.Add(new EasterEggCard(go))); // Binding "EasterEggCard" with it's animation
        m_showingCR = null;
        m_currentIndex = 0;
    }

    /// <summary>
    /// It's the first card and always the first one to show
    /// </summary>
    public void ShowFirst()
    {
        m_showingCR = StartCoroutine(ShowFirstCR());
    }

    /// <summary>
    /// show the first card
    /// </summary>
    /// <returns></returns>
    private IEnumerator ShowFirstCR()
    {
        yield return StartCoroutine(ShowCard(m_cardList[0]));
        m_shownFirst = true;
        m_showingCR = null;
    }

    /// <summary>
    /// Show the next card
    /// </summary>
    public void ShowNext()
    {
        // Ignores input until the first card has finished showing and while any transition
        // coroutine runs, so transitions never overlap.
        if (!m_shownFirst || m_showingCR != null)
        {
            return;
        }

        // On the last card no transition starts; only the map button appears. With 5 cards this
        // triggers at index 4.
        if ((m_currentIndex + 1) >= m_rawCardList.Count) // when it's the latest card
        {
            ShowMapButton(); // when it's last card,show "To Menu" button
            return;
        }
        // Post-increment passes the old index, so the coroutine hides card p_index and shows
        // p_index + 1 while m_currentIndex already points at the new card.
        m_showingCR = StartCoroutine(ShowNextCR(m_currentIndex++));
    }

    private IEnumerator ShowNextCR(int p_index)
    {
        yield return StartCoroutine(HideCard(m_cardList[p_index]));
        yield return StartCoroutine(ShowCard(m_cardList[p_index + 1]));
        m_showingCR = null;
    }

    /// <summary>
    /// Show the previous card
    /// </summary>
    public void ShowPrevious()
    {
        if (!m_shownFirst || m_showingCR != null)
        {
            return;
        }

        // Runs before the first-card check, so the button is hidden even when no card change
        // follows.
        if (m_currentIndex == (m_rawCardList.Count - 1)) // when it's the latest card, hide "To the map" button
        {
            HideMapButton();
        }

        if ((m_currentIndex - 1) < 0) // when it is the first card
        {
            return;
        }
        // Post-decrement: the coroutine hides the old index and shows the one before it.
        m_showingCR = StartCoroutine(ShowPreviousCR(m_currentIndex--));
    }

    private IEnumerator ShowPreviousCR(int p_index)
    {
        // Going back plays the in clip backwards to hide, and the out clip backwards to show.
        yield return StartCoroutine(HideCard(m_cardList[p_index], true));
        yield return StartCoroutine(ShowCard(m_cardList[p_index - 1], true));
        m_showingCR = null;
    }

    private IEnumerator ShowCard(EasterEggCard p_card, bool p_reverse = false)
    {
        p_card.Root.SetActive(true);
        string animation = p_reverse ? c_cardOutAnimation : c_cardInAnimation;
        // Must run before Play so a reused clip starts from the matching end instead of where it
        // last stopped.
        SetAnimationDirection(p_card.Animation[animation], p_reverse); // set animation's direction: forward or backward
        p_card.Animation.Play(animation);
        while (p_card.Animation.IsPlaying(animation))
        {
            yield return null;
        }
    }

    private IEnumerator HideCard(EasterEggCard p_card, bool p_reverse = false)
    {
        // Cards never shown are skipped, so hiding an inactive card costs no frames.
        if (p_card.Root.activeSelf)
        {
            string animation = p_reverse ? c_cardInAnimation : c_cardOutAnimation;
            SetAnimationDirection(p_card.Animation[animation], p_reverse);
            p_card.Animation.Play(animation);
            while (p_card.Animation.IsPlaying(animation))
            {
                yield return null;
            }
            // Deactivated only after the clip ends, so the out animation stays visible.
            p_card.Root.SetActive(false);
        }
    }

    /// <summary>
    /// Set animation's direction: forward or backward
    /// </summary>
    /// <param name="p_state"></param>
    /// <param name="p_reverse"></param>
    private void SetAnimationDirection(AnimationState p_state, bool p_reverse)
    {
        if (p_reverse)
        {
            // Reverse playback starts at the clip's end and runs at speed -1 back to 0.
            p_state.normalizedTime = 1;
            p_state.speed = -1;
        }
        else
        {
            p_state.normalizedTime = 0;
            p_state.speed = 1;
        }
    }

    private void ShowMapButton()
    {
        if (!m_mapButton.activeSelf)
        {
            m_mapButton.SetActive(true);
        }

        // m_showingNext keeps repeated taps on the last card from restarting the button animation.
        if (m_showingNext)
        {
            return;
        }

        m_showingNext = true;

        Animation mapAnimation = m_mapButton.GetComponent<Animation>();
        AnimationState animState = mapAnimation["next_button"];
        // A near-start time rewinds to 0; otherwise the clip continues forward from where a
        // reverse play left it.
        animState.normalizedTime = (animState.normalizedTime < 0.1) ? 0 : animState.normalizedTime;
        animState.speed = 1;
        mapAnimation.Play("next_button");
    }

    private void HideMapButton()
    {
        if (!m_showingNext)
        {
            return;
        }

        m_showingNext = false;

        Animation mapAnimation = m_mapButton.GetComponent<Animation>();
        AnimationState animState = mapAnimation["next_button"];
        // Near either end the reverse play starts from 1 so the whole clip plays; in between it
        // reverses from its current point.
        animState.normalizedTime = (animState.normalizedTime < 0.1 || animState.normalizedTime > 0.95) ? 1 : animState.normalizedTime;
        animState.speed = -1;
        mapAnimation.Play("next_button");
    }

    /// <summary>
    /// Pairs a card root with its Animation; the card object must carry an Animation component.
    /// </summary>
    private class EasterEggCard
    {
        public EasterEggCard(GameObject p_parent)
        {
            Root = p_parent;
            Animation = p_parent.GetComponent<Animation>();
        }

        public GameObject Root { get; private set; }

        public Animation Animation { get; private set; }
    }
}
