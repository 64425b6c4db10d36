/*
 * Shows an earned amount against a total as text and an optional fill bar, with a highlight and a
 * sound for a good result. SetAmount must run first: it stores both numbers, picks the text colour
 * and draws the starting state. StartAnimation then runs a coroutine that jumps to the final
 * state, plays the good-result sound, waits and invokes the callback. IsInverted reverses the bar:
 * it normally ends at earned/total, and inverted it ends empty.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using Branevia.DoctorAudio;

public class RewardsElement : MonoBehaviour 
{
	[SerializeField]
	protected Text m_txtEarnedAmount;

	[SerializeField]
	protected Text m_txtTotalAmount;

	[SerializeField]
	protected GameObject m_goBright;

	[SerializeField]
	protected Image m_imgBar;

	[SerializeField]
	protected bool IsInverted;

    [SerializeField]
    protected string m_incrementSound;

    [SerializeField]
    protected string m_totalEarnedSound;

    protected int m_earnedAmount;

	protected int m_totalAmount;

	public Action OnAnimationEnd;

	[SerializeField]
	private Color m_proScoreTextColor = new Color(0x54/255f , 0xe2/255f, 0xf6/255f, 255/255f);

	[SerializeField]
	private Color m_normalScoreTextColor = new Color(1f, 1f, 1f, 1f);
	public void SetAmount(int p_earnedAmount, int p_totalAmount, bool p_forceNormal = false)
	{
		m_earnedAmount = p_earnedAmount;

		m_totalAmount = p_totalAmount;

		// The pro colour is used only when earned is at least total and the caller does not force
		// normal, the same test as HasEarnedGoodResult; 5 of 5 or 6 of 5 get it, 4 of 5 does not.
		bool showNormalColor = p_earnedAmount < p_totalAmount || p_forceNormal;
		m_txtEarnedAmount.color = showNormalColor? m_normalScoreTextColor : m_proScoreTextColor;

		m_goBright.SetActive(m_earnedAmount == m_totalAmount);
		
		// Non-inverted starts with an empty bar for the animation to fill; inverted starts at
		// earned/total.
		UpdateAmountEarned(!IsInverted);
		
		UpdateAmountTotal();

	}
	
	public virtual void StartAnimation(float p_seconds, Action p_callBack)
	{
		StartCoroutine(PlayAnimation(p_seconds, p_callBack));
	}

	protected virtual IEnumerator PlayAnimation(float p_seconds, Action p_callBack)
	{
		// In inverted mode SetAmountEarned(0) still shows the earned number as text (earned - 0)
		// but empties the bar; for 3 of 5 the bar ends at 0.6 normally and at 0 inverted.
		int amount = !IsInverted? m_earnedAmount : 0;
		
		SetAmountEarned(amount);

		CheckGoodResultFeedback();

		yield return new WaitForSeconds(p_seconds);
       
	    p_callBack.SafeCall();
	}

	public virtual bool HasEarnedGoodResult()
	{
		return m_earnedAmount >= m_totalAmount;
	}

    public void CheckGoodResultFeedback()
    {
        if (HasEarnedGoodResult() && !string.IsNullOrEmpty(m_totalEarnedSound))
        {
            DoctorAudio.Play(m_totalEarnedSound, false);
        }
    }

    protected virtual void PlayIncrementSound()
    {
        if (!string.IsNullOrEmpty(m_incrementSound))
        {
            DoctorAudio.Play(m_incrementSound, false);
        }
    }

	private void SetAmountEarned(int p_earnedAmount)
	{
		m_txtEarnedAmount.text = (IsInverted? m_earnedAmount - p_earnedAmount : p_earnedAmount).ToString();

		if(m_imgBar != null)
		{
            m_imgBar.fillAmount = p_earnedAmount / (float)m_totalAmount;
        }
    }
	
	private void UpdateAmountEarned(bool p_setEmptyBar = false)
	{
		m_txtEarnedAmount.text = m_earnedAmount.ToString();

		if(m_imgBar != null)
		{
            m_imgBar.fillAmount = (p_setEmptyBar ? 0 : m_earnedAmount / (float)m_totalAmount);
		}
	}
	
	private void UpdateAmountTotal()
	{
		if(m_txtTotalAmount == null)
		{
			return;
		}

		// Inverted mode shows the earned amount after the slash, e.g. "/3" rather than "/5".
		int totalAmount = IsInverted? m_earnedAmount : m_totalAmount;

		m_txtTotalAmount.text = string.Format("/{0}", totalAmount.ToString());
	}

	public void CheckProScoreTotalColor()
	{
		if(HasEarnedGoodResult())
		{
			int totalAmount = IsInverted? m_earnedAmount : m_totalAmount;
			m_txtTotalAmount.text = string.Format("<color=#8EA4B3FF>/{0}</color>", totalAmount.ToString());
		}
	}


	public virtual void SkipAnimation()
	{
		// Stopping the coroutine means the StartAnimation callback is not invoked; the bar goes
		// straight to its end state.
		StopAllCoroutines();

		UpdateAmountEarned(IsInverted);
	}
}
