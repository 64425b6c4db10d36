/*
 * Builds the ladder shop panel from LadderManager's commodity list, placing each commodity under
 * an honor tab, a pieces tab, or both. Start wires the arrow and close buttons and then runs Init,
 * which clones one card per qualifying commodity, fills the honor counter and shows the tab chosen
 * by m_commodityType. The arrow handlers only change m_commodityType and call ChangeCommodityType.
 * Closing plays the opening clip backwards and destroys the panel once it stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LadderShopView : MonoBehaviour 
{
	private const string MODAL_ANIM = "panel_in_3";

	[SerializeField] private Animation m_animation = null;

	[SerializeField] private Text m_title = null;
	[SerializeField] private GameObject m_leftArrow = null;
	[SerializeField] private GameObject m_rightArrow = null;
	[SerializeField] private GameObject m_rightRedPoint = null;

	[SerializeField] private GameObject m_honorGroup = null;
	[SerializeField] private Text m_honorCount = null;
	[SerializeField] private GameObject m_honorItemPrefab = null;

	[SerializeField] private GameObject m_piecesGroup = null;
	[SerializeField] private Text m_piecesCount = null;
	[SerializeField] private GameObject m_piecesItemPrefab = null;

	[SerializeField] private GameObject m_commodityGroup = null;

	[SerializeField] private GameObject m_closeBtn = null;

	private enum MoveType
	{
		Invalid = 0,
		Left = 1,
		Right = 2
	}
	private MoveType m_moveType = MoveType.Invalid;
	private float m_moveDis = 0.0f;
	private const float MOVE_IDS = 1000.0f;

	private enum LadderShopType
	{
		Honor = 1,
		Pieces = 2
	}
	/// <summary>
	/// Starts at Honor, so the first ChangeCommodityType call in Init shows the honor group and
	/// hides the pieces group.
	/// </summary>
	private LadderShopType m_commodityType = LadderShopType.Honor;

	private void Start()
	{
		UIEventListener.Get(m_leftArrow).onClick = LeftHandler;
		UIEventListener.Get(m_rightArrow).onClick = RightHandler;
		UIEventListener.Get(m_closeBtn).onClick = CloseHandler;

		Init();
	}

	private void Init()
	{
		InitHonorCommodityList();
		InitPiecesCommoidtyList();

		UpdateHonorCount();
		UpdatePiecesCount();

		ChangeCommodityType();

		UpdateRightRedPoint();
	}

	private void InitHonorCommodityList()
	{
		// Each list filters the same commodities on its own field, so a commodity with both
		// itemHonor and pieces above zero gets a card in both groups, and one with neither gets
		// none.
		List<LadderCommodityInfo> commodityList = LadderManager.Instance.CommodityList;

		for (int i = 0; i < commodityList.Count; ++i)
		{
			if (commodityList[i].itemHonor <= 0)
			{
				continue;
			}

			// The prefab is a template in the layout; each clone is parented beside it and copies
			// its local scale, and each card receives this view as its owner.
			GameObject newItem = Instantiate(m_honorItemPrefab) as GameObject;
			newItem.SetActive(true);
			TransformUtils.SetParent(newItem.transform, m_honorItemPrefab.transform.parent);
			newItem.transform.localScale = m_honorItemPrefab.transform.localScale;

			LadderShopItemComponent shopItemComponent = newItem.GetComponent<LadderShopItemComponent>();
			shopItemComponent.Init(commodityList[i], this);
		}
	}

	private void InitPiecesCommoidtyList()
	{
		List<LadderCommodityInfo> commodityList = LadderManager.Instance.CommodityList;
		
		for (int i = 0; i < commodityList.Count; ++i)
		{
			if (commodityList[i].pieces <= 0)
			{
				continue;
			}
			
			GameObject newItem = Instantiate(m_piecesItemPrefab) as GameObject;
			newItem.SetActive(true);
			TransformUtils.SetParent(newItem.transform, m_piecesItemPrefab.transform.parent);
			newItem.transform.localScale = m_piecesItemPrefab.transform.localScale;

			LadderShopItemComponent shopItemComponent = newItem.GetComponent<LadderShopItemComponent>();
			shopItemComponent.Init(commodityList[i], this);
		}
	}

	private void ChangeCommodityType()
	{
		UpdateTitle();
		UpdateArrowBtn();

		m_honorGroup.SetActive(m_commodityType == LadderShopType.Honor);
		m_piecesGroup.SetActive(m_commodityType == LadderShopType.Pieces);
	}

	private void UpdateTitle()
	{
		if (m_commodityType == LadderShopType.Honor)
		{
			m_title.text = TextLocalization.Localize("ladder_shop_honor_title");
		}
		else
		{
			m_title.text = TextLocalization.Localize("ladder_shop_pieces_title");
		}
	}

	public void UpdateHonorCount()
	{
		// Reads the manager's value on each call, so calling it again refreshes the label.
		m_honorCount.text = LadderManager.Instance.MyInfo.honor.ToString();
	}

	public void UpdatePiecesCount()
	{
	}

	private void UpdateArrowBtn()
	{
		// Both arrows are hidden for either tab, so LeftHandler and RightHandler fire only if
		// something else shows the arrows.
		m_leftArrow.SetActive(false);
		m_rightArrow.SetActive(false);
	}

	private void UpdateRightRedPoint()
	{
	}

	private void LeftHandler(GameObject go)
	{
		m_commodityType = LadderShopType.Honor;
		ChangeCommodityType();
	}

	private void RightHandler(GameObject go)
	{
		m_commodityType = LadderShopType.Pieces;
		ChangeCommodityType();
	}

	private void CloseHandler( GameObject go )
	{
		HideModal();
	}

	private void HideModal() 
	{
		// normalizedTime 1 with speed -1 runs the clip backwards from its last frame, reusing the
		// opening animation to close.
		this.m_animation[MODAL_ANIM].normalizedTime = 1f;
		this.m_animation[MODAL_ANIM].speed = -1f;
		this.m_animation.Play( MODAL_ANIM );
		StartCoroutine(HideModalCR());
	}

	private IEnumerator HideModalCR()
	{
		// Polls each frame until the reversed clip ends, so the destroy doesn't cut it off.
		while(this.m_animation.IsPlaying(MODAL_ANIM))
		{
			yield return null;
		}
		DestroySelf();
	}

	private void DestroySelf()
	{
		Destroy(this.gameObject);
	}
	
}
