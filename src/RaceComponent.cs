/*
 * Fills the UI of one race entry on a race-selection screen, with subclasses supplying the race,
 * the navigation control, the race button and the FacebookInfo block through abstract members.
 * Nested serializable helpers each hold a group of Unity UI references and set them from one call.
 * BestInformation combines PositionFields, TimeFields and TrophyIcons, so a single
 * SetBestInformation call switches the bars, squares, time and trophy together. Static helpers
 * rebuild a LineRenderer minimap under a parent transform, rotating and uniformly scaling the
 * point list to fit a fixed box.
 */
using com.branevia.retroracers.model.item.game.race;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public abstract class RaceComponent : MonoBehaviour
{
    /// <summary>
    /// Scene references read through the abstract FacebookInfo property: FacebookHolderRef receives
    /// the leaderboard request and FriendList is the object the visibility helpers switch off.
    /// </summary>
    [Serializable]
    protected class FacebookInformation
    {
        public FacebookScoreHolder FacebookHolderRef;
        public GameObject FriendList;
    }
    [Serializable]
    protected struct RaceInformation
    {
        public Text NumberOfLaps;
        public Text TrackLength;
        public Text LengthUnit;
        /// <summary>
        /// The length is taken as meters and converted to the user's favorite speed unit.
        /// Kilometers divide it by 1000, miles divide by 1000 and then by 1.6, and any other unit
        /// keeps meters. Example: 3500 with miles per hour gives 3500 / 1000 / 1.6 = 2.1875, which
        /// the one-decimal format shows as "2.2" next to the localized miles abbreviation.
        /// </summary>
        public void SetRaceInformation(int p_numberOfLaps, float p_length)
        {
            this.NumberOfLaps.text = p_numberOfLaps.ToString();
            if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.Equals(SpeedConverterUtils.SpeedUnity.KilometersPerHour))
            {
                p_length /= 1000f;
                this.LengthUnit.text = TextLocalization.Localize("kilometers_abbreviation");
            }
            else if (UserProfilePersistence.Instance.UserProfile.FavoriteSpeedUnity.Equals(SpeedConverterUtils.SpeedUnity.MilesPerHour))
            {
                p_length = p_length / 1000f / 1.6f;
                this.LengthUnit.text = TextLocalization.Localize("miles_abbreviation");
            }
            else
            {
                this.LengthUnit.text = TextLocalization.Localize("meters_abbreviation");
            }
            this.TrackLength.text = string.Format("{0:0.0}", p_length);
        }
    }
    [Serializable]
    protected class ScoreValue
    {
        public Text CoinCount;
        public Text MaxCount;
        /// <summary>
        /// A negative count is shown as "0", and the maximum gets a leading slash, so (12, 30)
        /// shows "12" and "/30".
        /// </summary>
        public void ShowPrize(int p_count, int p_max)
        {
            this.CoinCount.text = ((p_count >= 0) ? p_count.ToString() : "0");
            this.MaxCount.text = "/" + p_max.ToString();
        }
    }
    [Serializable]
    protected class ScoreSection
    {
        public Transform Parent;
        public RaceComponent.ScoreValue ScoreInfo;
    }
    [Serializable]
    protected class ScoreInformation
    {
        public RaceComponent.ScoreSection NormalScoreBar;
        public RaceComponent.ScoreSection ProScoreBar;
        public GameObject ProIcon;
        public void SetScore(bool p_proScore, int p_count, int p_max)
        {
            this.ProIcon.SetActive(p_proScore);
        }
    }
    [Serializable]
    protected class RankInformation
    {
        public Image RankBg;
        public Text RankText;
        private Color GrayColor = new Color(0.33333334f, 0.36862746f, 0.4117647f);
        private Color BlueColor = new Color(0f, 0.5411765f, 0.62352943f);
        /// <summary>
        /// Without the achievement, the text is shown with the localized "race_achievement_no"
        /// message on the gray background. With it, the background turns blue and the text is
        /// hidden and emptied.
        /// </summary>
        public void SetRank(bool achievemenet)
        {
            if (!achievemenet)
            {
                this.RankText.gameObject.SetActive(true);
                this.RankBg.color = this.GrayColor;
                this.RankText.text = TextLocalization.Localize("race_achievement_no");
                return;
            }
            this.RankBg.color = this.BlueColor;
            this.RankText.gameObject.SetActive(false);
            this.RankText.text = string.Empty;
        }
    }
    [Serializable]
    protected struct PositionFields
    {
        public Text Position;
        public Text Suffix;
        /// <summary>
        /// Returns the Position text's GameObject; BestInformation switches this object on or off
        /// as the square for one qualification state.
        /// </summary>
        public GameObject gameObject
        {
            get
            {
                return this.Position.gameObject;
            }
        }
        /// <summary>
        /// Position 0 means no ranking and shows "--" with an empty suffix. Any other value shows
        /// the number and the upper-cased result of HudController.GetOrdinal for it.
        /// </summary>
        public void SetPosition(int p_position)
        {
            if (p_position == 0)
            {
                this.Position.text = "--";
                this.Suffix.text = string.Empty;
            }
            else
            {
                this.Position.text = p_position.ToString();
                this.Suffix.text = HudController.GetOrdinal(p_position).ToUpper();
            }
        }
    }
    [Serializable]
    protected struct TimeFields
    {
        public Text Minutes;
        public Text Seconds;
        public Text Milisseconds;
        public Text TimeText;
        /// <summary>
        /// A zero sum is treated as "no time", and every field gets dashes. Milliseconds are
        /// divided by 10 so two digits show hundredths. Example: 1 min, 5 s, 347 ms gives "01'",
        /// "05\"", "34" (347 / 10 = 34 by integer division) and the combined "01'05\"34".
        /// </summary>
        public void SetTime(int p_minutes, int p_seconds, int p_milissecs)
        {
            if (p_minutes + p_seconds + p_milissecs == 0)
            {
                this.Minutes.text = "--'";
                this.Seconds.text = "--\"";
                this.Milisseconds.text = "--";
                this.TimeText.text = "--'--\"--";
                return;
            }
            this.Minutes.text = string.Format("{0:00}'", p_minutes);
            this.Seconds.text = string.Format("{0:00}\"", p_seconds);
            this.Milisseconds.text = string.Format("{0:00}", p_milissecs / 10);
            this.TimeText.text = string.Format("{0:00}'", p_minutes) + string.Format("{0:00}\"", p_seconds) + string.Format("{0:00}", p_milissecs / 10);
        }
    }
    /// <summary>
    /// Qualification band returned by GetQualification. Each value matches one bar and one square
    /// in BestInformation.
    /// </summary>
    protected enum EQualification
    {
        NotQualified,
        Qualified,
        First
    }
    [Serializable]
    protected class BestInformation
    {
        public RectTransform BarNotQualified;
        public RectTransform BarQualified;
        public RectTransform BarFirst;
        public RaceComponent.PositionFields SquareNotQualified;
        public RaceComponent.PositionFields SquareQualified;
        public RaceComponent.PositionFields SquareFirst;
        public RaceComponent.TimeFields BestTime;
        public RaceComponent.TrophyIcons Trophies;
        /// <summary>
        /// Last position that still counts as Qualified. A subclass can override it to move the
        /// band's upper edge.
        /// </summary>
        protected virtual int QualificationPosition
        {
            get
            {
                return 5;
            }
        }
        /// <summary>
        /// Exactly one bar and one square are activated, namely those matching the qualification,
        /// but all three squares receive the position text. The best time in seconds is split with
        /// TimeSpan. Example: 83.456 gives 1 minute, 23 seconds and 456 ms, shown as 01'23"45.
        /// </summary>
        public void SetBestInformation(int p_position, double p_bestTime)
        {
            RaceComponent.EQualification qualification = GetQualification(p_position);
            TimeSpan timeSpan = TimeSpan.FromSeconds(p_bestTime);
            this.BarNotQualified.gameObject.SetActive(qualification == RaceComponent.EQualification.NotQualified);
            this.BarQualified.gameObject.SetActive(qualification == RaceComponent.EQualification.Qualified);
            this.BarFirst.gameObject.SetActive(qualification == RaceComponent.EQualification.First);
            this.SquareNotQualified.gameObject.SetActive(qualification == RaceComponent.EQualification.NotQualified);
            this.SquareQualified.gameObject.SetActive(qualification == RaceComponent.EQualification.Qualified);
            this.SquareFirst.gameObject.SetActive(qualification == RaceComponent.EQualification.First);
            this.SquareNotQualified.SetPosition(p_position);
            this.SquareQualified.SetPosition(p_position);
            this.SquareFirst.SetPosition(p_position);
            this.BestTime.SetTime(timeSpan.Minutes, timeSpan.Seconds, timeSpan.Milliseconds);
            // The cast relies on the ETrophyColor order: 1, 2 and 3 become Gold, Silver and
            // Bronze, and 0 becomes None. A negative position casts to a value no trophy matches,
            // so all three stay hidden, as they do above 3.
            this.Trophies.SetTrophy((p_position <= 3) ? ((RaceComponent.ETrophyColor)p_position) : RaceComponent.ETrophyColor.None);
        }
        /// <summary>
        /// 1 is First. 2 up to QualificationPosition (5 unless overridden) is Qualified. 0,
        /// negatives and anything higher are NotQualified. Example: 5 gives Qualified, 6 gives
        /// NotQualified, 0 gives NotQualified.
        /// </summary>
        protected RaceComponent.EQualification GetQualification(int p_position)
        {
            if (p_position.Equals(1))
            {
                return RaceComponent.EQualification.First;
            }
            if (p_position > 1 && p_position <= this.QualificationPosition)
            {
                return RaceComponent.EQualification.Qualified;
            }
            return RaceComponent.EQualification.NotQualified;
        }
    }
    /// <summary>
    /// Member order is load-bearing, because SetBestInformation casts race positions 0 to 3
    /// straight to these values.
    /// </summary>
    protected enum ETrophyColor
    {
        None,
        Gold,
        Silver,
        Bronze
    }
    [Serializable]
    protected struct ConditionIcons
    {
        public RectTransform DayIcon;
        public RectTransform SunsetIcon;
        public RectTransform NightIcon;
        public RectTransform CloudyIcon;
        public RectTransform RainIcon;
        public RectTransform SnowIcon;
        /// <summary>
        /// Each icon slot is optional, and a null or destroyed reference is skipped through Unity's
        /// object comparison. Among the present icons, only the one matching the time of day and
        /// the one matching the weather are shown. Weather other than Cloudy, Rain or Snow leaves
        /// all three weather icons hidden.
        /// </summary>
        public void SetConditions(RaceConditions p_conditions)
        {
            if (this.DayIcon != null)
            {
                this.DayIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Day);
            }
            if (this.SunsetIcon != null)
            {
                this.SunsetIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Sunset);
            }
            if (this.NightIcon != null)
            {
                this.NightIcon.gameObject.SetActive(p_conditions.TimeOfDay == ETimeOfDay.Night);
            }
            if (this.CloudyIcon != null)
            {
                this.CloudyIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Cloudy);
            }
            if (this.RainIcon != null)
            {
                this.RainIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Rain);
            }
            if (this.SnowIcon != null)
            {
                this.SnowIcon.gameObject.SetActive(p_conditions.Weather == EWeather.Snow);
            }
        }
    }
    [Serializable]
    protected struct TrophyIcons
    {
        public RectTransform Gold;
        public RectTransform Silver;
        public RectTransform Bronze;
        /// <summary>
        /// None, or any value other than the three colors, hides all three trophy icons.
        /// </summary>
        public void SetTrophy(RaceComponent.ETrophyColor p_trophy)
        {
            this.Gold.gameObject.SetActive(p_trophy == RaceComponent.ETrophyColor.Gold);
            this.Silver.gameObject.SetActive(p_trophy == RaceComponent.ETrophyColor.Silver);
            this.Bronze.gameObject.SetActive(p_trophy == RaceComponent.ETrophyColor.Bronze);
        }
    }
    /// <summary>
    /// Read on every call by SetupFacebookLeaderboard and the FriendList helpers, so the subclass
    /// must have it assigned before those run.
    /// </summary>
    protected abstract RaceComponent.FacebookInformation FacebookInfo { get; }

    /// <summary>
    /// Its ItemId keys the leaderboard request in SetupFacebookLeaderboard.
    /// </summary>
    public abstract Race race { get; }

    public abstract Branevia.HorizonChase.UINavigation.UIAction.UINavControl NavControl { get; }

    protected abstract RectTransform RaceButton { get; }

    public abstract void Initialize(RaceSelectionComponent p_owner);

    public abstract void SetupRace(Race p_race);

    /// <summary>
    /// Builds one LineRenderer through the minimap points, with the texture and two shader
    /// parameters. The rotated bounding box is fitted into 300 by 190 units with one uniform scale.
    /// Example: an extent of 600 by 200 gives min(300/600, 190/200) = min(0.5, 0.95) = 0.5. A zero
    /// extent on one axis gives an infinite ratio there, so Min takes the other axis. The same
    /// fitScale feeds _Scale together with the race length.
    /// </summary>
    protected static void SetupTrackRenderer(RectTransform p_trackParent, List<Vector3> p_minimapPoints, Texture p_minimapTexture, float p_minimapRotation, float p_raceLength, float p_finishLinePercentage)
    {
        // Destroy only takes effect at the end of the frame. DetachChildren unparents the old
        // objects at once, so the new track is the only child from here on.
        for (int i = p_trackParent.childCount - 1; i >= 0; i--)
        {
            UnityEngine.Object.Destroy(p_trackParent.GetChild(i).gameObject);
        }
        p_trackParent.DetachChildren();
        // One rotation about Z is used both for measuring the limits and as the line's local
        // rotation, so the fitted box matches what is drawn.
        Quaternion quaternion = Quaternion.Euler(new Vector3(0f, 0f, p_minimapRotation));
        Vector3 vector;
        Vector3 vector2;
        RaceComponent.GetMinimapLimits(p_minimapPoints, quaternion, out vector, out vector2);
        Vector3 vector3 = vector2 - vector;
        // Only x and y are fitted, so the z extent of the points does not affect the scale.
        Vector3 vector4 = new Vector3(300f / vector3.x, 190f / vector3.y, 0f);
        float fitScale = Mathf.Min(vector4.x, vector4.y);
        float f = 5.819E-05f * p_raceLength * fitScale;
        GameObject gameObject = new GameObject("track_stuffs");
        gameObject.layer = LayerMask.NameToLayer("UI");
        LineRenderer lineRenderer = gameObject.AddComponent<LineRenderer>();
        // Positions are local, so the transform's rotation and fitScale below apply to the raw
        // minimap points.
        lineRenderer.useWorldSpace = false;
        lineRenderer.sortingOrder = 17;
        lineRenderer.SetWidth(0.1f, 0.1f);
        lineRenderer.material = new Material(Shader.Find("Custom/Minimap"));
        lineRenderer.material.mainTexture = p_minimapTexture;
        lineRenderer.material.SetFloat("_Scale", f);
        lineRenderer.material.SetFloat("_Offset", p_finishLinePercentage);
        // The vertex count has to be set before SetPosition writes index 0 to Count - 1.
        lineRenderer.SetVertexCount(p_minimapPoints.Count);
        Transform transform = gameObject.transform;
        // worldPositionStays is false, so the child keeps local values and the explicit position,
        // rotation and scale below are taken as relative to the parent.
        transform.SetParent(p_trackParent, false);
        transform.localPosition = Vector3.zero;
        transform.localRotation = quaternion;
        transform.localScale = new Vector3(fitScale, fitScale, fitScale);
        for (int j = 0; j < p_minimapPoints.Count; j++)
        {
            Vector3 pos = p_minimapPoints[j];
            lineRenderer.SetPosition(j, pos);
        }
    }

    /// <summary>
    /// Sums consecutive segment lengths and then closes the loop from the last point back to the
    /// first. Example: (0,0), (1,0), (1,1), (0,1) gives 3 + 1 = 4. A single point gives 0. The list
    /// needs at least one point, because the closing step indexes Count - 1.
    /// </summary>
    protected static float GetMinimapLength(List<Vector3> p_points)
    {
        float length = 0f;
        for (int i = 0; i < p_points.Count - 1; i++)
        {
            length += Vector3.Distance(p_points[i], p_points[i + 1]);
        }
        return length + Vector3.Distance(p_points[p_points.Count - 1], p_points[0]);
    }

    /// <summary>
    /// Rotates each point and tracks the maximum and minimum per axis. The maximum starts at
    /// float.MinValue and the minimum at float.MaxValue, so the first point sets both. Example:
    /// points (0,0) and (2,1) rotated 90° about Z become (0,0) and (-1,2), giving a bottom-left of
    /// (-1,0) and a top-right of (0,2).
    /// </summary>
    protected static void GetMinimapLimits(List<Vector3> p_points, Quaternion p_rotation, out Vector3 p_botLeft, out Vector3 p_topRight)
    {
        Vector3 vector = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        Vector3 vector2 = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        for (int i = 0; i < p_points.Count; i++)
        {
            Vector3 vector3 = p_rotation * p_points[i];
            for (int j = 0; j < 3; j++)
            {
                if (vector3[j] > vector[j])
                {
                    vector[j] = vector3[j];
                }
                if (vector3[j] < vector2[j])
                {
                    vector2[j] = vector3[j];
                }
            }
        }
        p_botLeft = vector2;
        p_topRight = vector;
    }
    /// <summary>
    /// No-op by default. Subclasses override it to join the given toggle group.
    /// </summary>
    public virtual void ToggleRace(ToggleGroup p_group)
    {
    }

    /// <summary>
    /// Hides FriendList first, then asks the holder to set up the leaderboard for the current
    /// race's ItemId.
    /// </summary>
    protected void SetupFacebookLeaderboard()
    {
        this.SetFriendListVisibility();
        this.FacebookInfo.FacebookHolderRef.SetupFacebookLeaderboard(this.race.ItemId);

    }

    protected void SetFriendListVisibility()
    {
        FacebookInfo.FriendList.SetActive(false);
    }

    protected void HideFacebookLeaderboard()
    {
        FacebookInfo.FriendList.SetActive(false);
    }
}
