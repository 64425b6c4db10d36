/*
 * Runs a firecracker red envelope button: a click plays a firecracker animation, then either shows
 * a real red envelope fetched from a service or flies a coin to a target. About one click in ten,
 * while the red envelope limit is not reached, requests a real envelope. A failed request and
 * every other click take the coin path, which also respects a coin limit. The firecrackers are
 * hidden while the garage is shown.
 */
using System.Collections;
using UnityEngine;

public class RedEnvelopeView : MonoBehaviour 
{
    [SerializeField]
    private Animator m_animator = null;
    [SerializeField]
    private GameObject m_firecrackers = null;
    [SerializeField]
    private GameObject m_button = null;
    [SerializeField]
    private GameObject m_effect = null;
	[SerializeField]
	private GameObject m_BoomEffect = null;
    [SerializeField]
    private Transform m_coinTarget = null;
    [SerializeField]
    private Transform m_coin = null;

    private bool m_isClicked = false;//点击锁

    private Branevia.DoctorAudio.PlayingSound m_sound;

	void Start ()
	{
		UIEventListener.Get(m_button).onClick = OnOpenClicked;
        HUIManager.Instance.OnGarageShow += GarageShowHandler;
        RedEnvelopes.RedEnvelopesPage.OnSave += CopyToClipboard;

        m_effect.SetActive(false);
		m_BoomEffect.SetActive(false);
	}

    void OnDestroy()
    {
        // Both subscriptions are on objects that outlive this view, so they are removed here to
        // stop calls into a destroyed view.
        HUIManager.Instance.OnGarageShow -= GarageShowHandler;
        RedEnvelopes.RedEnvelopesPage.OnSave -= CopyToClipboard;
    }

    private void CopyToClipboard(string cdk)
    {
        HSDKManager.CopyToClipboard(cdk);
        RedEnvelopes.RedEnvelopesManager.ShowTips(TextLocalization.Localize("user_info_copy_sucess"));
    }

    //点击打开
    private void OnOpenClicked(GameObject go) 
    {
        if(m_isClicked)
        {
            return;
        }
        m_isClicked = true;
        // A value below 0.1 from this range gives the roughly 10 percent chance of requesting a
        // real envelope.
        float fakeRate = Random.Range(0.0f, 1.0f);
        if (fakeRate < 0.1f && !RedEnvelopeManager.Instance.IsGotRedEnvelopeMax())
        {
            // The loading mask stays up until OnLoad answers.
            HUIManager.Instance.ShowLoadingMask(true);
            RedEnvelopes.RedEnvelopesManager.Load(System.Convert.ToInt32(HAccountManager.Instance.UserId), HAccountManager.Instance.realChannelId, "jffc", OnLoad);
        }
        else
        {
            PlayEffectAndAnim(false);
        }

        HSDKManager.DlogCustomEventFlow("redEnvelope_click_times", string.Empty, string.Empty, string.Empty);
    }

    private void OnLoad(RedEnvelopes.NetCode code, string msg)
    {
        HUIManager.Instance.ShowLoadingMask(false);
        if(code == RedEnvelopes.NetCode.SUCCESS)
        {
            PlayEffectAndAnim(true);
            RedEnvelopeManager.Instance.AddRedEnvelope();
            HSDKManager.DlogCustomEventFlow("redEnvelope_show_count", string.Empty, string.Empty, string.Empty);
        }
        else
        {
            // A failed request falls back to the same sequence as a plain click, with no envelope
            // shown.
            PlayEffectAndAnim(false);
        }
    }

    //播放特效和动画
    private void PlayEffectAndAnim(bool hasRedRnvelope)
    {
        m_animator.SetBool("open", true);
        // Sets the bool and doubles the animator speed for the firecracker run; ChangeState clears
        // the bool one frame later, and PlayEffect restores speed 1 when the bursts end.
        m_animator.speed = 2;
        StartCoroutine(PlayEffect(hasRedRnvelope));
        StartCoroutine(ChangeState(false));
    }

    //播放炸开动画
    private IEnumerator ChangeState(bool open)
    {
        yield return null;
        m_animator.SetBool("open", open);
    }

    //鞭炮
    private IEnumerator PlayEffect(bool hasRedRnvelope)
    {
        m_effect.transform.localPosition = new Vector3(0, 0, 0);

        m_sound = Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_firecrackers", false);
        // Nine bursts 0.15 s apart, each restarted by toggling the object and placed 24 units
        // higher than the last, run from y 0 to 192 and take about 1.35 s in all.
        for (int i = 0; i < 9; i++)
        {
            m_effect.SetActive(false);
            m_effect.SetActive(true);
            m_effect.transform.localPosition = new Vector3(0, i * 24, 0);
            yield return new WaitForSeconds(0.15f);
        }
        m_effect.SetActive(false);
        m_sound.Stop();
        m_animator.speed = 1;

        if (hasRedRnvelope)
        {
            RedEnvelopes.RedEnvelopesManager.Show();
            Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_show_redenvelope", false);
        }
        else
        {
            StartCoroutine(CoinFly());
        }
        // The click lock is released here while CoinFly may still be running, since StartCoroutine
        // does not wait for it to finish.
        m_isClicked = false;
    }

    private IEnumerator CoinFly()
    {
        m_firecrackers.SetActive(false);
        m_BoomEffect.SetActive(true);
        m_sound = Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_boom_redenvelope", false);
        if (!RedEnvelopeManager.Instance.IsGotCoinMax())
        {
            m_coin.gameObject.SetActive(true);
            float totalTime = 0.7f;
            Vector3 targetPos = m_coinTarget.position;
            Vector3 orgPos = m_coin.position;
            // The coin moves in a straight line at constant velocity and reaches the target in 0.7
            // s.
            Vector3 speed = (targetPos - orgPos) / totalTime;
            Vector3 curPos = orgPos;
            float flyTime = 0;
            while (flyTime < totalTime)
            {
                flyTime += Time.deltaTime;
                curPos = orgPos + flyTime * speed;

                // This holds only on the final frame, when the added deltaTime has pushed flyTime
                // past 0.7.
                if (flyTime > 0.7f)
                {
                    m_coin.localScale = new Vector3(0.95f, 0.95f, 0.95f);
                }

                if ((curPos.x - orgPos.x) * (targetPos.x - curPos.x) >= 0)//防止假鞭炮的时候飞出金币才检测
                {
                    m_coin.position = curPos;
                }
                else
                {
                    break;
                }
                yield return null;
            }

            // After the flight or the break, the coin is snapped to the target, hidden, and put
            // back at its start position and scale for the next click.
            m_coin.transform.position = targetPos;

             m_coin.gameObject.SetActive(false);

            m_coin.transform.position = orgPos;
            m_coin.localScale = Vector3.one;
            RedEnvelopeManager.Instance.AddCoin();
        }
        // The boom effect stays visible for 0.3 s more before the firecrackers return.
        yield return new WaitForSeconds(0.3f);
        m_firecrackers.SetActive(true);
        m_BoomEffect.SetActive(false);
    }

    private void GarageShowHandler(bool isShow)
    {
        // Unity's overloaded null check also skips a firecracker object that has been destroyed.
        if (m_firecrackers != null)
        {
            m_firecrackers.SetActive(!isShow);
        }
    }
}
