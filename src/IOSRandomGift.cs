/*
 * Runs a modal that opens a gift either for coins or for a rewarded video, or is dismissed with
 * the close button. Open sets the callback and the price label. Each button path sets
 * m_successFlag and calls HideModal. HideModal plays the pop-up animation in reverse, waits in a
 * coroutine until it stops, then destroys the object and reports the flag to the callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IOSRandomGift : MonoBehaviour
{
    private const string MODAL_ANIM = "pop_up_in";

    [SerializeField]
    private Animation m_animation;

    [SerializeField]
    private Text m_price;

    [SerializeField]
    private GameObject m_coinBtn;

    [SerializeField]
    private GameObject m_vedioBtn;

    [SerializeField]
    private GameObject m_closeBtn;

    private Action<bool> m_callback;


    private bool m_successFlag;


    private static Action<bool> afc;


    private void Start()
    {
        UIEventListener.Get(m_coinBtn).onClick = CoinOpenGiftHandler;
        UIEventListener.Get(m_vedioBtn).onClick = WatchVedioHandler;
        UIEventListener.Get(m_closeBtn).onClick = CloseHandler;
    }

    public void Open(Action<bool> callback)
    {
        m_callback = callback;

        m_price.text = string.Format(TextLocalization.Localize("price_to_open"), HSwitchManager.GetOrDefault("ios_random_gift_price", 200));

        if (AdvertisementManager.instance.CanShowVideo(VideoIdentifier.RandomGift))
        {
            m_vedioBtn.SetActive(true);
        }
        else
        {
            m_vedioBtn.SetActive(false);
        } 
    }

    private void CoinOpenGiftHandler(GameObject go)
    {
        // The price is read again at click time from the same key as the label, falling back to
        // 200.
        int price = HSwitchManager.GetOrDefault("ios_random_gift_price", 200);

        if (CurrencyManager.Instance.GetCoin() >= price)
        {
            CurrencyManager.Instance.AddCoin(-1 * price, true, true);

            m_successFlag = true;

            HideModal();
        }
        else
        {
            // On a shortfall the missing amount is passed on, e.g. a price of 200 with 150 coins
            // gives 50, and the modal stays open.
            CurrencyManager.Instance.NotEnoughCoin(price - CurrencyManager.Instance.GetCoin(), (success) => { }, false);
        }
    }

    private void WatchVedioHandler(GameObject go)
    {
        AdvertisementManager.instance.WatchVideo(VideoIdentifier.RandomGift, (success, reward) =>
        {
            m_successFlag = success;

            HideModal();
        });
    }

    private void CloseHandler(GameObject go)
    {
        m_successFlag = false;

        HideModal();
    }

    private void HideModal()
    {
        // Starting at the end with speed -1 plays the opening animation backwards as the close.
        m_animation[MODAL_ANIM].normalizedTime = 1;
        m_animation[MODAL_ANIM].speed = -1;
        m_animation.Play(MODAL_ANIM);
        StartCoroutine(HideModalCR());
    }

    private IEnumerator HideModalCR()
    {
        while (m_animation.IsPlaying(MODAL_ANIM))
        {
            yield return null;
        }

        DestroyView();
    }

    private void DestroyView()
    {
        // Destroy takes effect after this frame, so the callback below still runs.
        GameObject.Destroy(this.gameObject);
        m_callback.SafeCall(m_successFlag);
    }
}
