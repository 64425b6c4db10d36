/*
 * A quantity picker for buying treasure hunt points. Init sets the starting count, the upper limit
 * and a callback, and UpdateValue keeps the count and diamond cost labels in step. Add and reduce
 * step by one on click and repeat while held, driven from Update; the max button jumps to the
 * limit. Buy purchases the chosen count and closes on success. Opening plays the pop-in clip
 * forward; closing plays it backward, then runs the callback and destroys the object.
 */
using Branevia.DoctorAudio;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuyTreasureHuntPointView : MonoBehaviour
{
	[SerializeField]
	private Animation m_animation;

	[SerializeField]
	private Text m_pointCount;

	[SerializeField]
	private Text m_diamondCount;

	[SerializeField]
	private GameObject m_reduceBtn;

	[SerializeField]
	private GameObject m_addBtn;

	[SerializeField]
	private GameObject m_maxBtn;

	[SerializeField]
	private GameObject m_buyBtn;

	[SerializeField]
	private GameObject m_closeBtn;

	private int m_value;

	/// <summary>
	/// Upper limit until Init replaces it.
	/// </summary>
	private int m_maxCount = 100;

	private const int MIN_VALUE = 1;

	private const string MODAL_ANIM = "pop_up_in";

	private Action m_callback;

	/// <summary>
	/// Hold state: seconds held, current repeat rate in units per second, and the fractional change
	/// not yet applied.
	/// </summary>
	private float m_pressTime;

	private float m_pressSpeed;

	private float m_changeValue;

	/// <summary>
	/// INVALID means no button is held, which turns off the repeat in Update.
	/// </summary>
	private BuyTreasureHuntPointView.PRESS_TYPE m_pressType;

	public BuyTreasureHuntPointView()
	{
	}

	private void AddHandler(GameObject go)
	{
		// Stops at m_maxCount; ReduceHandler likewise stops at 1.
		if (this.m_value >= this.m_maxCount)
		{
			return;
		}
		this.m_value++;
		this.UpdateValue();
	}

	private void BuyHandler(GameObject go)
	{
		CommodityConfig treasureHuntPointCommodity = ActivityManager.instance.GetTreasureHuntPointCommodity();
		if (treasureHuntPointCommodity != null)
		{
			// Only a successful purchase closes the popup; a failure leaves it open with the same
			// count.
			CommodityManager.Instance.BuyUrgentCommodity(treasureHuntPointCommodity.CommodityID, new Action<bool>((bool succeed) => {
				if (succeed)
				{
					this.m_callback.SafeCall();
					this.CloseHandler(null);
				}
			}), true, this.m_value);
		}
	}

	private void CloseHandler(GameObject go)
	{
		this.HideModal();
	}

	private void DestroySelf()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void HideModal()
	{
		// Starting from the clip's end at speed -1 plays the pop-in in reverse.
		this.m_animation["pop_up_in"].normalizedTime = 1f;
		this.m_animation["pop_up_in"].speed = -1f;
		this.m_animation.Play("pop_up_in");
		base.StartCoroutine(this.HideModalCR());
	}

	private IEnumerator HideModalCR()
	{
		while (this.m_animation.IsPlaying("pop_up_in"))
		{
			yield return null;
		}
		// Runs on every close, whether from the close button or after a purchase.
		this.m_callback.SafeCall();
		this.DestroySelf();
	}

	public void Init(int defaultCount, int maxCount, Action callback)
	{
		this.m_value = defaultCount;
		this.m_maxCount = maxCount;
		this.m_callback = callback;
		this.UpdateValue();
	}

	private void MaxHandler(GameObject go)
	{
		// Jumps to the limit only when a treasure hunt point commodity is configured.
		if (ActivityManager.instance.GetTreasureHuntPointCommodity() != null)
		{
			this.m_value = this.m_maxCount;
			this.UpdateValue();
		}
	}

	private void PressAddHandler(GameObject go, bool isPress)
	{
		// Each press and each release resets the hold timer, rate and remainder, so every hold
		// starts fresh.
		this.m_pressTime = 0f;
		this.m_pressSpeed = 0f;
		this.m_changeValue = 0f;
		if (!isPress)
		{
			this.m_pressType = BuyTreasureHuntPointView.PRESS_TYPE.INVALID;
		}
		else
		{
			this.m_pressType = BuyTreasureHuntPointView.PRESS_TYPE.ADD;
		}
	}

	private void PressResuceHandler(GameObject go, bool isPress)
	{
		this.m_pressTime = 0f;
		this.m_pressSpeed = 0f;
		this.m_changeValue = 0f;
		if (!isPress)
		{
			this.m_pressType = BuyTreasureHuntPointView.PRESS_TYPE.INVALID;
		}
		else
		{
			this.m_pressType = BuyTreasureHuntPointView.PRESS_TYPE.REDUCE;
		}
	}

	private void ReduceHandler(GameObject go)
	{
		if (this.m_value <= 1)
		{
			return;
		}
		this.m_value--;
		this.UpdateValue();
	}

	private void ShowModal()
	{
		this.m_animation["pop_up_in"].speed = 1f;
		this.m_animation.Rewind("pop_up_in");
		this.m_animation.Play("pop_up_in");
		DoctorAudio.Play("sfx_ui_buttonupgrades", false);
	}

	private void Start()
	{
		UIEventListener.Get(this.m_reduceBtn).onClick = new UIEventListener.VoidDelegate(this.ReduceHandler);
		UIEventListener.Get(this.m_reduceBtn).AddEventID(EventTriggerType.PointerDown);
		UIEventListener.Get(this.m_reduceBtn).AddEventID(EventTriggerType.PointerUp);
		UIEventListener.Get(this.m_reduceBtn).onPress = new UIEventListener.BoolDelegate(this.PressResuceHandler);
		UIEventListener.Get(this.m_addBtn).AddEventID(EventTriggerType.PointerDown);
		UIEventListener.Get(this.m_addBtn).AddEventID(EventTriggerType.PointerUp);
		UIEventListener.Get(this.m_addBtn).onClick = new UIEventListener.VoidDelegate(this.AddHandler);
		UIEventListener.Get(this.m_addBtn).onPress = new UIEventListener.BoolDelegate(this.PressAddHandler);
		UIEventListener.Get(this.m_maxBtn).onClick = new UIEventListener.VoidDelegate(this.MaxHandler);
		UIEventListener.Get(this.m_buyBtn).onClick = new UIEventListener.VoidDelegate(this.BuyHandler);
		UIEventListener.Get(this.m_closeBtn).onClick = new UIEventListener.VoidDelegate(this.CloseHandler);
		this.ShowModal();
	}

	private void Update()
	{
		if (this.m_pressType != BuyTreasureHuntPointView.PRESS_TYPE.INVALID)
		{
			this.m_pressTime += Time.deltaTime;
			// Repeat begins after 0.2 s held. The rate grows by 0.2 per frame but is clamped to 1
			// to 30, so it starts at 1.
			if (this.m_pressTime > 0.2f)
			{
				this.m_pressSpeed += 0.2f;
				this.m_pressSpeed = Mathf.Clamp(this.m_pressSpeed, 1f, 30f);
				if (this.m_pressType != BuyTreasureHuntPointView.PRESS_TYPE.ADD)
				{
					this.m_changeValue = this.m_changeValue - this.m_pressSpeed * Time.deltaTime;
				}
				else
				{
					this.m_changeValue = this.m_changeValue + this.m_pressSpeed * Time.deltaTime;
				}
				// Changes accumulate as floats; the whole part moves into m_value and the rest
				// carries over, truncating toward zero in both directions. Example: at rate 30 and
				// 60 frames per second each frame adds 0.5, so the count changes by one every
				// second frame.
				this.m_value = this.m_value + (int)this.m_changeValue;
				this.m_changeValue = this.m_changeValue - (int)this.m_changeValue;
				// Clamped to 1..m_maxCount, the same bounds the click handlers keep.
				this.m_value = Mathf.Clamp(this.m_value, 1, this.m_maxCount);
				this.UpdateValue();
			}
		}
	}

	private void UpdateValue()
	{
		// Cost is the count times the unit price, e.g. 5 points at 20 diamonds each show 100;
		// without a commodity the cost label is left unchanged.
		this.m_pointCount.text = this.m_value.ToString();
		CommodityConfig treasureHuntPointCommodity = ActivityManager.instance.GetTreasureHuntPointCommodity();
		if (treasureHuntPointCommodity != null)
		{
			this.m_diamondCount.text = (this.m_value * treasureHuntPointCommodity.Price).ToString();
		}
	}

	private enum PRESS_TYPE
	{
		INVALID,
		REDUCE,
		ADD
	}
}
