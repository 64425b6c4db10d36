/*
 * Shows a pop-up with one row per race of a rally and a total award line. Init clones a hidden row
 * template for each rallyData entry, sets up the total line, and plays the pop-in clip. The close
 * button plays the same clip in reverse, and a coroutine destroys the whole object once the clip
 * stops.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RallyAwardDetailView : MonoBehaviour
{
	private const string MODAL_ANIM = "pop_up_in";

	[SerializeField]
	private RallyAwardDetailPosAwardComponent m_posInfo;

	[SerializeField]
	private RallyAwardRaceItemComponent raceItemInfo;

	[SerializeField]
	private Image m_totalBg;

	[SerializeField]
	private RallyAwardDetailPosAwardComponent m_totalInfo;

	[SerializeField]
	private GameObject m_closeButton;

	[SerializeField]
	private Animation m_animation;

	private void Start()
	{
		UIEventListener.Get(m_closeButton.gameObject).onClick += OnButtonClick;
	}

	public void Init(int p_pos, RallyInfoDown p_rallyInfo, FreeGiftResource awards, int posAwardId = 0)
	{
		// A posAwardId of zero or less hides the position award block.
		if (posAwardId > 0)
		{
			m_posInfo.gameObject.SetActive(true);
			m_posInfo.SetPosAwardInfo(p_pos, posAwardId);
		}
		else
		{
			m_posInfo.gameObject.SetActive(false);
		}

		raceItemInfo.gameObject.SetActive(false);

		var count = 0;
		if (p_rallyInfo.rallyData != null)
		{
			for (int i = 0; i < p_rallyInfo.rallyData.Length; i++)
			{
				var go = GameObject.Instantiate(raceItemInfo) as RallyAwardRaceItemComponent;
				TransformUtils.SetParent(go.transform, raceItemInfo.transform.parent);
				go.gameObject.SetActive(true);
				go.Init(p_rallyInfo.rallyData[i]);

				var bg = go.GetComponent<Image>();
				if (bg != null)
				{
					// Rows with an odd index show their background, giving alternating stripes.
					bg.enabled = i % 2 != 0 ? true : false;
				}

				count++;
			}
		}
		else
		{
			// When there is no race data, every child of the row container is hidden, the template
			// included.
			for (int i = 0; i < raceItemInfo.transform.parent.childCount; i++)
			{
				Transform child = raceItemInfo.transform.parent.GetChild(i);
				child.gameObject.SetActive(false);
			}
		}


		// The total line continues the striping as row number count. Example: with 3 rows, index 3
		// is odd, so its background shows.
		m_totalBg.enabled = count % 2 == 0 ? false : true;

		var awardInfos = CommonAwardManager.Instance.GetAwardInfos(awards);
		m_totalInfo.SetTotalAwardInfo(awardInfos);
		m_totalBg.rectTransform.SetAsLastSibling();
		ShowModal();
	}

	private void OnButtonClick(GameObject go)
	{
		HideModal();
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_backmenu");
	}

	private void ShowModal()
	{
		m_animation[MODAL_ANIM].speed = 1.0f;
		m_animation.Rewind(MODAL_ANIM);
		m_animation.Play(MODAL_ANIM);
		Branevia.DoctorAudio.DoctorAudio.Play("sfx_ui_buttonupgrades");
	}

	private void HideModal()
	{
		// Starting at normalizedTime 1 with speed −1 plays the pop-in clip backwards as the close
		// animation.
		m_animation[MODAL_ANIM].normalizedTime = 1.0f;
		m_animation[MODAL_ANIM].speed = -1f;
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
		Destroy(gameObject);
	}
}
