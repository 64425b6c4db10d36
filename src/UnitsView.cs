/*
 * Shows the saved speed unit in a miles toggle and a kilometres toggle and saves the player's
 * choice. OnEnable sets both toggles from the profile and gives UI navigation focus to the
 * selected one. Each click handler ignores the switch-off event and writes the newly selected unit
 * through UserProfilePersistence.
 */
using UnityEngine;
using Branevia.HorizonChase.UINavigation.Context;
using Branevia.HorizonChase.UINavigation.UIAction;
using UnityEngine.UI;

public class UnitsView : MonoBehaviour
{
    [SerializeField]
    private Toggle m_miles;

    [SerializeField]
    private Toggle m_kilometers;

    private void OnEnable()
    {
        var navContext = GetComponent <UINavContext>  ();
        // Any unit other than kilometres per hour is shown as miles.
        if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.Equals(SpeedConverterUtils.SpeedUnity.KilometersPerHour))
        {
            m_kilometers.isOn = true;
            m_miles.isOn = false;

            navContext.SetActiveControl(m_kilometers.GetComponent<UINavControl>());
        }
        else
        {
            m_kilometers.isOn = false;
            m_miles.isOn = true;

            navContext.SetActiveControl(m_miles.GetComponent<UINavControl>());
        }
    }

    /// <summary>
    /// 选中Miles
    /// </summary>
    public void OnMilesClick(bool p_value)
    {
        // Only the switch-on event persists, so a toggle being turned off writes nothing.
        if (p_value == false)
        {
            return;
        }

        this.SetFavoriteSpeedUnity(SpeedConverterUtils.SpeedUnity.MilesPerHour);
    }

    /// <summary>
    /// 选中Kilometers
    /// </summary>
    public void OnKilometersClick(bool p_value)
    {
        if (p_value == false)
        {
            return;
        }

        this.SetFavoriteSpeedUnity(SpeedConverterUtils.SpeedUnity.KilometersPerHour);
    }

    /// <summary>
    /// 设置速度单位
    /// </summary>
    private void SetFavoriteSpeedUnity(SpeedConverterUtils.SpeedUnity p_unity)
    {
        HDebug.Log("changing: " + p_unity);
        UserProfilePersistence.Instance.ChangeFavoriteSpeedUnity(p_unity);
    }
}
