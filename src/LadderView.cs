/*
 * Shows the player's current ladder phase, with its name, icon, points toward the next phase and a
 * scrollable list of every phase's awards, reading all of it from LadderManager each time the
 * panel is enabled. The next button hands off to the car selection view with the race type set to
 * Ladder. The shop button fetches store data before opening the shop panel. CloseAnim returns to
 * the world map and deactivates this panel once the "select_panel_in" clip that PlayInAnimation
 * starts is no longer playing. A missing config for the current phase shows an error modal whose
 * callback runs CloseAnim.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Branevia.HorizonChase.UINavigation.Context;

public class LadderView : MonoBehaviour
{
	const float PROGRESS_MAX = 0.935f;
	const float PROGRESS_MIN = 0.068f;

	[SerializeField] private GameObject m_nextButton;
	[SerializeField] private GameObject m_entryButton;
	[SerializeField] private GameObject m_nextLockBtn;
	[SerializeField] private GameObject m_shopButton;
	[SerializeField] private GameObject m_helpButton;
	[SerializeField] private GameObject m_tip;

	[SerializeField] private Toggle m_infoToggle;
	[SerializeField] private Toggle m_awardToggle;

	[SerializeField] private Text m_name;
	[SerializeField] private Image m_ImageProgress;
	[SerializeField] private Image m_Icon;
	[SerializeField] private Text m_progress1;
	[SerializeField] private Text m_progress2;

	[SerializeField] private Transform m_awardItemPanel;
	[SerializeField] private ScrollRect m_awardScroll;

	private Animation m_animation;
	private LadderConfig m_ladderConfig;
	/// <summary>
	/// Set on each enable so that the first OnRankToggle call afterwards plays no sound; later
	/// calls with value true do.
	/// </summary>
	private bool m_firstInfoToggleChange;

	private void Awake()
	{
		UIEventListener.Get(m_nextButton).onClick = OnNextButtonClicked;
		UIEventListener.Get(m_shopButton).onClick = OnShopButtonClicked;
		UIEventListener.Get(m_helpButton).onClick = OnHelpButton;
		m_helpButton.SetActive(false);
		m_shopButton.SetActive(true);

		m_animation = GetComponent<Animation>();
	}

	private void OnEnable()
	{
		m_firstInfoToggleChange = true;
		InitInfo();
	}

	/// <summary>
	/// Gets the data from LadderManager
	/// </summary>
	public void InitInfo()
	{
		LadderDown myInfo = LadderManager.Instance.MyInfo;
		m_ladderConfig =  LadderManager.Instance.GetConfig(myInfo.phase);
		if (m_ladderConfig == null)
		{
			ModalManager.AddModal( TextLocalization.Localize("tips"), 
			                      TextLocalization.Localize("ladder_data_error"), 
			                      ()=>CloseAnim(),
			                      1, null);
			return;
		}

		m_name.text = m_ladderConfig.phase_name;

		LadderConfig nextConfig = LadderManager.Instance.GetConfig(myInfo.phase + 1);

		m_Icon.sprite = SpriteHelper.LoadSprite("ladder", "phase_icon_" + m_ladderConfig.phase);
		m_Icon.SetNativeSize();

		// With no config for phase + 1 the player is at the top phase, so both labels show the raw
		// points and the bar is hidden.
		if (nextConfig == null) // Top Level
		{
			m_progress1.text = myInfo.integral.ToString();
			m_progress2.text = myInfo.integral.ToString();

			m_ImageProgress.gameObject.SetActive(false);
		}
		else
		{
			int current = myInfo.integral;
			// The target is the next phase's integral itself, so the label reads like "50/200".
			int total = nextConfig.integral;
			
			m_progress1.text = current + "/" + total;
			m_progress2.text = current + "/" + total;;

			m_ImageProgress.gameObject.SetActive(true);
			float percent = current * 1.0f / total;
			// Maps the ratio into the bar's range 0.068 to 0.935 instead of 0 to 1. For 50/200
			// this gives 0.25 × 0.867 + 0.068 ≈ 0.285 fill.
			m_ImageProgress.fillAmount = percent * (PROGRESS_MAX - PROGRESS_MIN) + PROGRESS_MIN;
		}
		
		InitAward(myInfo.phase);
	}
	
	private void InitAward(int myPhase)
	{
		// The panel's first child is the template for new rows, so the panel needs at least one
		// child before this runs.
		LadderItemComponent item = m_awardItemPanel.GetChild(0).GetComponent<LadderItemComponent>();
		List<LadderConfig> ladderConfigList = LadderManager.Instance.GetAllConfig();
		if (ladderConfigList != null)
		{
			int i;
			int currentIndex = 0;
			for(i = 0; i < ladderConfigList.Count; i++)
			{
				// Rows left from an earlier call are reused by index, and only the shortfall is
				// instantiated, so re-enabling doesn't grow the list.
				LadderItemComponent newItem;

				// pool the items
				if (m_awardItemPanel.childCount > i)
				{
					newItem = m_awardItemPanel.GetChild(i).GetComponent<LadderItemComponent>();
				}
				else
				{
					newItem = Instantiate(item) as LadderItemComponent;
					TransformUtils.SetParent(newItem.transform, m_awardItemPanel);
				}
				newItem.gameObject.SetActive(true);
				newItem.SetItemInfo(ladderConfigList[i], myPhase == ladderConfigList[i].phase);
				if (myPhase == ladderConfigList[i].phase)
				{
					// If no config matches myPhase, currentIndex stays 0 and the list is scrolled
					// as for index 0.
					currentIndex = i;
				}

			}

			// hide any remaining items
			for(; i < m_awardItemPanel.childCount; i++)
			{
				// i continues from the config count, so rows beyond the current list are hidden
				// rather than destroyed.
				Transform itemPanel = m_awardItemPanel.GetChild(i);
				itemPanel.gameObject.SetActive(false);
			}

			SetScorllViewPos(currentIndex);
		}
	}
	
	private void OnRankToggle(bool value)
	{
		if (!m_firstInfoToggleChange && value)
		{
			Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
		}

		if (m_firstInfoToggleChange)
		{
			m_firstInfoToggleChange = false;
		}

		// Only a toggle turning on acts. It shows its own Checkmark and hides its Background, and
		// does the reverse on the other toggle.
		if (value)
		{
			m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
			m_awardToggle.transform.Find("Background").gameObject.SetActive(value);
			
			m_infoToggle.transform.Find("Checkmark").gameObject.SetActive(value);
			m_infoToggle.transform.Find("Background").gameObject.SetActive(!value);
		}
	}

	private void OnAwardToggle(bool value)
	{
		if (value)
		{
			Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

			m_awardToggle.transform.Find("Checkmark").gameObject.SetActive(value);
			m_awardToggle.transform.Find("Background").gameObject.SetActive(!value);

			m_infoToggle.transform.Find("Checkmark").gameObject.SetActive(!value);
			m_infoToggle.transform.Find("Background").gameObject.SetActive(value);
		}
	}

	private void SetScorllViewPos(int selectIndex)
	{
		RectTransform itemPanel = m_awardItemPanel.GetComponent<RectTransform>();
		// Indexes 0–2 and any other unlisted index use 234.664. Index 3 uses 540, 4 uses 700, 5
		// uses 860, and 6 and 7 both use 1021. These offsets don't depend on the actual row count.
		switch (selectIndex) 
		{
		case 0:
		case 1:
		case 2:
			itemPanel.anchoredPosition = new Vector2(0.0f, 234.664f);
			break;
			
		case 3:
			itemPanel.anchoredPosition = new Vector2(0.0f, 540.0f);
			break;
			
		case 4:
			itemPanel.anchoredPosition = new Vector2(0.0f, 700.0f);
			break;
			
		case 5:
			itemPanel.anchoredPosition = new Vector2(0.0f, 860.0f);
			break;
			
		case 6:
			itemPanel.anchoredPosition = new Vector2(0.0f, 1021.0f);
			break;
			
		case 7:
			itemPanel.anchoredPosition = new Vector2(0.0f, 1021.0f);
			break;
			
		default:
			itemPanel.anchoredPosition = new Vector2(0.0f, 234.664f);
			break;
		}
	}

	public void PlayInAnimation() 
	{
		if (m_animation != null)
		{
			// Rewinding first restarts the clip from its beginning even if it already played.
			m_animation.Rewind("select_panel_in");
			m_animation.Play("select_panel_in");
		}
	}
	
	public void OnNextButtonClicked(GameObject go)
	{		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);

		GoCarSelect();

		HSDKManager.DlogCustomEventFlow("ladder_race_next_btn", string.Empty, string.Empty, string.Empty);
	}

	private void GoCarSelect()
	{
		StaticData.RaceType = RaceType.Ladder;

		// Deactivate the ladder panel
		UIAnimationComponent uianim = GetComponent<UIAnimationComponent>();
		uianim.PlayBackward1xAndDeactivate("select_panel_out");
		
		// Activate the CarSelectionView
		Transform newSceneTransform = RRMap.Instance.WorldMap.transform.Find("select_car");
		// The car view is looked up by name under the world map. If it or its CarSelectionView is
		// missing, nothing is shown, but the map objects are still hidden below.
		if (newSceneTransform != null)
		{	
			CarSelectionView newScene = newSceneTransform.GetComponent<CarSelectionView>();
			if (newScene != null)
			{
				newScene.gameObject.SetActive(true);
				newScene.SetupCars(string.Empty);
				UIAnimationComponent uianimViewDescription = newScene.GetComponent<UIAnimationComponent>();
				uianimViewDescription.PlayForward1x("select_car_in");
			}
		}
			
		RRMap.Instance.WorldMap.SetMapMainObjectsActive(false);
	}

	private void OnShopButtonClicked(GameObject go)
	{
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
		// The shop panel opens only inside the store-data callback, so it is built after that data
		// arrives. If the callback never runs, no panel appears.
		LadderManager.Instance.SendGetStoreData(()=>{
			HUIManager.Instance.ShowPanel("UI_LadderShop", true);
		});
	}
	
	private void OnHelpButton(GameObject go)
	{
		string help_title = TextLocalization.Localize("ladder_rule_title");
		string help_mess = string.Empty;
		
		HUIManager.Instance.ShowHelpPanel(help_title, help_mess);
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_entermenu", false);
	}

	public void CloseAnim()
	{
		// Undoes GoCarSelect's hiding of the world map objects.
		RRMap.Instance.WorldMap.SetMapMainObjectsActive(true);
		RRMap.Instance.WorldMap.CheckCupLock();
		
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu", false);
		UINavContextManager.Instance.ChangeContext(UINavContextId.WorldMap, -1f);
		this.StartCoroutine(HideModalCR());

		HSDKManager.DlogCustomEventFlow("ladder_back_btn", string.Empty, string.Empty, string.Empty);
	}
	
	private IEnumerator HideModalCR() 
	{
		// The package popup check runs only after this panel is deactivated.
		while(m_animation.IsPlaying("select_panel_in"))
		{
			yield return null;
		}
		
		this.gameObject.SetActive( false );

		ActivityManager.instance.CheckPackagePopup(PackagePopupPlace.Main, null);
	}
}
