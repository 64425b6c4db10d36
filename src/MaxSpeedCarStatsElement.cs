/*
 * Shows the max speed stat as a rounded number in the player's chosen unit, plus a +N gain label
 * when the next level is faster.
 */
using UnityEngine;

public class MaxSpeedCarStatsElement : CarStatsElement
{
    public void SetSpeedElement(float speed, float nextLevelSpeed)
    {
        if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity == SpeedConverterUtils.SpeedUnity.MilesPerHour)
        {
            // Input speeds are converted from km/h only when the preferred unit is miles per hour.
            speed = SpeedConverterUtils.ConvertSpeed(SpeedConverterUtils.SpeedUnity.KilometersPerHour, SpeedConverterUtils.SpeedUnity.MilesPerHour, speed);
            nextLevelSpeed = SpeedConverterUtils.ConvertSpeed(SpeedConverterUtils.SpeedUnity.KilometersPerHour, SpeedConverterUtils.SpeedUnity.MilesPerHour, nextLevelSpeed);
        }

        // The key is the lowercased enum name, e.g. milesperhour_abbreviation.
        string abbreviationKey = string.Format("{0}_abbreviation", UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.ToString().ToLower());

        // 改變Max Speed的顯示(想讓小數點後面的數字去掉)
        double roundedSpeed = System.Math.Round((double)speed);
        double roundedNextLevelSpeed = System.Math.Round((double)nextLevelSpeed);
        // Both values are rounded before subtracting: 199.6 and 201.4 become 200 and 201, so the
        // label shows +1, while a zero or negative gain hides it.
        double diffValue = roundedNextLevelSpeed - roundedSpeed;

        m_txtInfo.text = string.Format("{0} {1}", roundedSpeed, TextLocalization.Localize(abbreviationKey));

        if (diffValue > 0)
        {
            m_txtSelectedUpgradePercentage.gameObject.SetActive(true);
            m_txtSelectedUpgradePercentage.text = "+" + diffValue.ToString();
        }
        else
        {
            m_txtSelectedUpgradePercentage.gameObject.SetActive(false);
        }
    }
}
