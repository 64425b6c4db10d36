/*
 * Base for panels shown inside ActivityView. Init must run first, since it supplies the activity
 * data and owning view that CloseWindow and UpdateRedPoint call back into. Show and Hide are
 * overridable no-ops.
 */
using UnityEngine;

public class ActivityPanelBase : MonoBehaviour
{
	protected ActivityView m_view;

	protected ActivityData m_activityInfo;

	public ActivityPanelBase()
	{
	}

	public void CloseWindow()
	{
		if (this.m_view != null)
		{
			this.m_view.CloseHandler(null);
		}
	}

	public virtual void Hide()
	{
	}

	public void Init(ActivityData activityInfo, ActivityView view)
	{
		this.m_activityInfo = activityInfo;
		this.m_view = view;
	}

	public virtual void Show(bool fromGarage = false)
	{
	}

	public void UpdateRedPoint()
	{
		if (this.m_view != null && this.m_activityInfo != null)
		{
			this.m_view.UpdateRedPoint(this.m_activityInfo.templateId);
		}
	}
}
