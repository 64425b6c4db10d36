/*
 * Lists the player's mails in a recycled grid, adding a subscription mail when one exists, and
 * claims all attachments at once. OnEnable builds the slot pool once, subscribes handlers, copies
 * the mail list and schedules the opening animation. Every exit goes through PanelOut, whose
 * coroutine waits for the closing clip, unsubscribes the handlers, runs the Init callback and
 * destroys the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class MailView : MonoBehaviour 
{
	[SerializeField] private GameObject m_button_back;
	[SerializeField] private GameObject m_button_submit;
	[SerializeField] private GameObject m_slot;
	[SerializeField] private Text m_text_title;
	[SerializeField] private Text m_text_no_mail;
	[SerializeField] private GridAndLoop m_gridAndLoop;
	[SerializeField] private Animation m_animation;
	[SerializeField] private GameObject m_block;

	private bool m_isInit = false;
	/// <summary>
	/// Counts the existing m_slot too: the default 10 means m_slot plus nine clones.
	/// </summary>
	[SerializeField]private int m_slotCount = 10;
	private List<MailSlotComponent> m_lstSlotComponent;
	private List<MailManager.MailData> m_mails;
	private MailManager.MailData m_subscriptionMail;

	private const string ANIM_IN = "panel_in_3";
	private const string ANIM_OUT = "panel_out_3";
	private System.Action m_callback;

	private List<MailManager.MailData> m_lstMails
	{
		get{ return m_mails; }
	}

	private void Start () 
	{
	}

	public void Init(System.Action callback)
	{
		m_callback = callback;
	}

	void OnEnable()
	{
		// The animation starts 0.05 seconds later, while slots and data are set up in this frame.
		Invoke("PanelIn", 0.05f);
		InitSlot();
		SetTrigger();
		ResetData();
	}

	private void PanelIn()
	{
		m_animation[ANIM_IN].speed = 1f;
		m_animation.Rewind(ANIM_IN);
		m_animation.Play(ANIM_IN);
		Invoke("PlayAudio", 0.3f);
	}

	private void PlayAudio()
	{
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}

	private void PanelOut()
	{
		m_animation[ANIM_OUT].speed = 1f;
		m_animation.Rewind(ANIM_OUT);
		m_animation.Play(ANIM_OUT);

		StartCoroutine(OnClosePanelFinish());
	}

	private void InitSlot()
	{
		if (m_isInit)
		{
			return;
		}
		m_isInit = true;

		m_lstSlotComponent = new List<MailSlotComponent>();
		MailSlotComponent mailSlotComponent = m_slot.GetComponent<MailSlotComponent>();
		m_lstSlotComponent.Add(mailSlotComponent);

		// Clones start at 1 because m_slot is slot 0. Each is reset to zero position, identity
		// rotation and unit scale under the same parent.
		for (int i = 1; i < m_slotCount; ++i)
		{
			GameObject slot = GameObject.Instantiate(m_slot) as GameObject;
			slot.name = string.Format("slot{0}", i);
			slot.transform.SetParent( m_slot.transform.parent);
			slot.transform.localScale = Vector3.one;
			slot.transform.localRotation = Quaternion.identity;
			slot.transform.localPosition = Vector3.zero;

			MailSlotComponent component = slot.GetComponent<MailSlotComponent>();

			component.Init();
			m_lstSlotComponent.Add(component);
		}

		mailSlotComponent.Init();
		m_gridAndLoop.Init();
	}

	private void OnMailSubmitButtonClick(GameObject go)
	{
		// With no server mails, only the subscription mail is claimed, locally, without a request.
		// If there is none either, the button does nothing.
		if (MailManager.Instance.LstMails.Count == 0)
		{
			if (m_subscriptionMail != null)
			{
				ShowBlock(true);
				MailManager.Instance.ReceiveMailReward(m_subscriptionMail);
				HUIManager.Instance.ShowItemRewardsPanel(m_subscriptionMail.award, ()=>{
						PanelOut();
					});
			}
			return;
		}

		// The block stays up until the panel is destroyed or ResetData runs again, stopping
		// repeated submits.
		ShowBlock(true);

		List<int> mailIds = new List<int>();
		for (int i = 0; i < MailManager.Instance.LstMails.Count; ++i)
		{
			mailIds.Add(MailManager.Instance.LstMails[i].mailId);
		}

		MailManager.Instance.SendAttachmentMulti(
			mailIds, 
			(rewards) => 
			{
				// Merges the subscription award into the server result. Numbers are added, so 100
				// server coins plus 50 gives 150, and item and car arrays are concatenated with
				// the subscription entries first.
				if (m_subscriptionMail != null)
				{
					MailManager.Instance.ReceiveMailReward(m_subscriptionMail);
					if (rewards == null)
					{
						rewards = new FreeGiftResource();
					}
					rewards.coin += m_subscriptionMail.award.coin;
					rewards.diamond += m_subscriptionMail.award.diamond;
					rewards.power += m_subscriptionMail.award.power;
					rewards.point += m_subscriptionMail.award.point;
					rewards.buff += m_subscriptionMail.award.buff;
					rewards.exp += m_subscriptionMail.award.exp;
					if (m_subscriptionMail.award.items != null)
					{
						if (rewards.items != null && rewards.items.Length > 0)
						{
							List<FreeGiftItem> newItems = new List<FreeGiftItem>();
							newItems.AddRange(m_subscriptionMail.award.items);
							newItems.AddRange(rewards.items);

							rewards.items = newItems.ToArray();
						}
						else
						{
							rewards.items = m_subscriptionMail.award.items;
						}
					}

					if (m_subscriptionMail.award.cars != null)
					{
						if (rewards.cars != null && rewards.cars.Length > 0)
						{
							List<FreeGiftItem> newCars = new List<FreeGiftItem>();
							newCars.AddRange(m_subscriptionMail.award.cars);
							newCars.AddRange(rewards.cars);

							rewards.cars = newCars.ToArray();
						}
						else
						{
							rewards.cars = m_subscriptionMail.award.cars;
						}
					}
				}

				if (rewards != null)
				{
					// Any non-null items array counts as a prize, even if empty; otherwise the
					// panel just closes.
					bool containPrize = rewards.coin > 0 || rewards.diamond > 0 || rewards.exp > 0 || rewards.power > 0
					|| rewards.honor > 0 || rewards.items != null;
					
					if (containPrize)
					{
						HUIManager.Instance.ShowItemRewardsPanel(rewards, ()=>{
							PanelOut();
						});
					}
					else
					{
						PanelOut();
					}
				}
				else
				{
					PanelOut();
				}
			}, 
			()=>{
				// On failure, a network notice is shown with PanelOut as its callback.
				ModalManager.AddModal(TextLocalization.Localize("tips"),
					TextLocalization.Localize("need_net"),
					PanelOut, 1, null);
			}
		);
	}

	private void OnBackButtonClick(GameObject go)
	{
		PanelOut();
	}

	IEnumerator OnClosePanelFinish()
	{
		while(m_animation.IsPlaying(ANIM_OUT)) { yield return null; }

		ClearTriggers();
		m_callback.SafeCall();

		GameObject.Destroy(this.gameObject);
	}

	public void ResetData()
	{
		ShowBlock(false);

		// The list is copied, so appending the subscription mail, always last, leaves
		// MailManager's list unchanged.
		m_mails = new List<MailManager.MailData>(MailManager.Instance.LstMails);

		m_subscriptionMail = HAccountManager.Instance.GetSubscriptionMails();
		if (m_subscriptionMail != null)
		{
			m_mails.Add(m_subscriptionMail);
		}

		m_gridAndLoop.maxIndex = m_lstMails.Count;
		m_gridAndLoop.ConstraintCount = m_lstMails.Count;
		m_gridAndLoop.ResetPosition();
		m_gridAndLoop.RePosition();

		if (m_lstMails.Count > 0)
		{
			m_text_no_mail.gameObject.SetActive(false);
			m_gridAndLoop.gameObject.SetActive(true);
		}
		else
		{
			m_text_no_mail.gameObject.SetActive(true);
			m_gridAndLoop.gameObject.SetActive(false);
		}

		// With three server mails and a subscription mail, this reads "4/" followed by the
		// "Mail_MaxCount" value, which defaults to 0.
		m_text_title.text = string.Format("{0}/{1}", m_lstMails.Count, HSwitchManager.GetOrDefault("Mail_MaxCount", 0));
	}

	public void ShowBlock(bool isShow)
	{
		m_block.SetActive(isShow);
	}

	public void ClearTriggers()
	{
		// Removes exactly what SetTrigger added, so handlers don't pile up across enables.
		UIEventListener.Get(m_button_submit).onClick -= OnMailSubmitButtonClick;
		UIEventListener.Get(m_button_back).onClick -= OnBackButtonClick;
		m_gridAndLoop.onInitializeItem -= OnGridMove;
	}

	public void SetTrigger()
	{
		UIEventListener.Get(m_button_submit).onClick += OnMailSubmitButtonClick;
		UIEventListener.Get(m_button_back).onClick += OnBackButtonClick;
		m_gridAndLoop.onInitializeItem += OnGridMove;
	}

	public void OnGridMove(GameObject item, int wrapIndex, int realIndex)
	{
		// realIndex indexes the mail list and wrapIndex the slot pool, so wrapIndex must stay
		// below m_slotCount. Indexes past the list end leave the slot unchanged.
		if (realIndex >= m_lstMails.Count)
		{
			return;
		}

		m_lstSlotComponent[wrapIndex].SetData(m_lstMails[realIndex]);
	}
}
