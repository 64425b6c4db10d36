/*
 * Draws the acceleration stat bars and label for a car. SetElement reads this stat's entries by
 * Type from the four value lists. It converts the current, next and max upgrade amounts into
 * zero-to-100 values with CarModelUtils.GetZeroTo100, then maps them onto the bars with
 * GetPercentage over MinMax. Nothing happens unless ReferenceModel is set and a ResourceMapper
 * instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaxAccelerationCarStatsElement : CarStatsElement
{
    public CarModel ReferenceModel { private get; set; }

    public override void SetElement(System.Collections.Generic.List<float> p_carValues,
        System.Collections.Generic.List<float> p_upgradeValues,
        System.Collections.Generic.List<float> p_nextUpgradeValues,
        System.Collections.Generic.List<float> p_maxUpgradeValues)
    {
        if (ReferenceModel != null)
        {
            m_carValue = p_carValues[(int)this.Type];
            m_combinedUpgradeValue = p_upgradeValues[(int)this.Type];
            // The selected upgrade is the gain from the next level and is never negative: next 12
            // with current 10 gives 2, and next 8 gives 0.
            m_selectedUpgradeValue = Mathf.Max(p_nextUpgradeValues[(int)this.Type] - p_upgradeValues[(int)this.Type], 0);
            m_maxUpgradeValue = p_maxUpgradeValues[(int)this.Type];

            ResourceMapper mapper = ResourceMapper.Instance;
            if (mapper != null)
            {
                float currCarValue = CarModelUtils.GetZeroTo100(ReferenceModel, mapper.BasePlayerData.GearCurve, 0);
                float c = CarModelUtils.GetZeroTo100(ReferenceModel, mapper.BasePlayerData.GearCurve, m_combinedUpgradeValue);
                // c is the value at the current upgrade, and d is its change at the next upgrade.
                float d = CarModelUtils.GetZeroTo100(ReferenceModel, mapper.BasePlayerData.GearCurve, m_combinedUpgradeValue + m_selectedUpgradeValue) - c;
                float maxCarValue = CarModelUtils.GetZeroTo100(ReferenceModel, mapper.BasePlayerData.GearCurve, m_maxUpgradeValue);

                float percentageCurrCarValue = GetPercentage(currCarValue, MinMax.x, MinMax.y);
                float percentageMaxValue = GetPercentage(maxCarValue, MinMax.x, MinMax.y);
                float percentageC = GetPercentage(c, MinMax.x, MinMax.y);
                float percentageC_d = GetPercentage(c + d, MinMax.x, MinMax.y);

                m_imgBarCar.fillAmount = percentageC;
                m_imgBarUpgrade.fillAmount = percentageC_d;
                // The selected-upgrade bar is reused to show the maximum value, recolored dark
                // with its parent background image disabled.
                m_imgBarSelectedUpgrade.fillAmount = percentageMaxValue;
                m_imgBarSelectedUpgrade.color = new Color(56 / 255f, 65 / 255f, 60 / 255f);
                m_imgBarSelectedUpgrade.transform.parent.GetComponent<Image>().enabled = false;
              
                if (m_selectedUpgradeValue > 0)
                {
                    //计算c和d的差值的时候,都用系统四舍五入的值计算
                    double cValue = System.Math.Round((double)c);
                    // Both ends are rounded before subtracting, so c 5.4 and c+d 6.6 show +2
                    // rather than +1.2.
                    double cdValue = System.Math.Round((double)(c + d));
                    m_txtSelectedUpgradePercentage.gameObject.SetActive(true);
                    m_txtSelectedUpgradePercentage.text = "+" + (cdValue - cValue).ToString();
                }
                else
                {
                    m_txtSelectedUpgradePercentage.gameObject.SetActive(false);
                }

                // Only the label changes with the speed unit; c is printed the same way in both
                // cases, e.g. 5.46 becomes "5.5 ".
                if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity == SpeedConverterUtils.SpeedUnity.MilesPerHour)
                {
                    m_txtInfo.text = c.ToString("0.# ") + TextLocalization.Localize("time_to_60mph");
                }
                else
                {
                    m_txtInfo.text = c.ToString("0.# ") + TextLocalization.Localize("time_to_100kph");
                }
            }
        }
    }
}
