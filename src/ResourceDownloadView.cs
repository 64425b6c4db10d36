/*
 * Drives the startup screen. It asks for a version check and, when an update is needed, downloads
 * updated config while a progress bar shows. In every outcome it hands over to the splash screen
 * manager after half a second. New players get a random name assigned at that point.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResourceDownloadView : MonoBehaviour
{
    private const string ANIM_TWEEN = "scale_tween";

    [SerializeField]
    private Slider m_downSlider = null;

    [SerializeField]
    private Text m_percentageTxt = null;

    [SerializeField]
    private Text m_txtName = null;

    [SerializeField]
    private GameObject m_buttonRandomName = null;

    [SerializeField]
    private Animation m_randomNameAnim;

    [SerializeField]
    private SplashScreenManager _splashScreenManager;

    private bool m_isNewPlayer;

	void Start ()
	{
        m_downSlider.gameObject.SetActive(false);
        m_buttonRandomName.transform.parent.gameObject.SetActive(false);

        // Every path through the callback, success or failure, ends in ShowEnterClick.
        HVersionManager.Instance.CheckVersion(CheckVersionCallBack);
        UIEventListener.Get(m_buttonRandomName).onClick = OnRandomNameClick;

        m_isNewPlayer = HAccountManager.Instance.IsNewPlayer;
        HSDKManager.DlogCustomEventFlow("show_login", string.Empty, string.Empty, string.Empty);

        DlogStayTimeHelper.ReportStayTime("ralnonia_logo_stay");
        DlogStayTimeHelper.RecordTime();
    }

    private void OnRandomNameClick(GameObject go)
    {
        m_txtName.text = HAccountManager.Instance.GetRandomName();
        m_randomNameAnim[ANIM_TWEEN].speed = 1;
        m_randomNameAnim.Rewind(ANIM_TWEEN);
        m_randomNameAnim.Play(ANIM_TWEEN);
    }

    private void CheckVersionCallBack(bool sucess)
    {
        HDebug.Log("CheckVersion:" + sucess + ";needUpdate:" + HVersionManager.NeedUpdate);
        if (sucess)
        {
            if (HVersionManager.NeedUpdate)
            {
                m_downSlider.gameObject.SetActive(true);
                HVersionManager.Instance.UpdateConfigFile(UpdateConfigCallback, UpdateProgress);
            }
            else
            {
                ShowEnterClick();
            }
        }
        else
        {
            ShowEnterClick();
        }
    }

    void UpdateConfigCallback(bool success)
    {
        if (success)
        {
            // The switch manager is initialized again only when new config has arrived.
            HSwitchManager.Instance.Init();
        }
        ShowEnterClick();
    }

    private void ShowEnterClick()
    {
        StartCoroutine(ActivateWithDelay(.5f));
    }

    public void UpdateProgress(float p_value)
    {
        m_downSlider.value = p_value;
        // The P0 format shows the fraction as a whole percent, so 0.456 shows as 46 percent.
        m_percentageTxt.text = TextLocalization.Localize("resource_update") + ": " + string.Format("{0:P0}", p_value);
    }

    IEnumerator ActivateWithDelay(float p_delay)
    {
        yield return new WaitForSeconds(p_delay);
        if (HAccountManager.Instance.IsNewPlayer)
        {
            // The click handler is reused to pick and animate a random name; its GameObject
            // argument is not read, so null is passed.
            OnRandomNameClick(null);
            HAccountManager.Instance.SetNewPlayerName(m_txtName.text);
        }

        m_downSlider.gameObject.SetActive(false);

        // The handoff is skipped when no splash screen manager is assigned.
        if (_splashScreenManager != null)
        {
            _splashScreenManager.ResourceDownloadComplete();
        }
    }
}
