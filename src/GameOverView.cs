/*
 * Runs the game-over screen as a set of animated pieces: a percentage counter, reward glass boxes,
 * reward and goal popups, and a next button, grouped in GameOverScene and set in the inspector.
 * These nested classes are plain serializable objects, so they start nested animation coroutines
 * through the static m_crSurrogate, which Awake points at this view and OnDestroy clears. The
 * popups wait for an OK click by polling a flag that their click handler sets. Start only checks
 * for a user profile and returns to the map scene when there is none, unless a simulation is
 * running in the editor.
 */
using System;
using System.Collections;
using Branevia.DoctorAudio;
using Branevia.HorizonChase.UINavigation.Context;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// View part of the the Game Over scene.
/// </summary>
public class GameOverView : MonoBehaviour 
{
    /// <summary>
    /// Counts a percentage label up frame by frame with tick sounds, then plays a glow animation
    /// once.
    /// </summary>
    [Serializable]
    private class PercentageCounter
    {
        [SerializeField]
        private Text m_text;

        [SerializeField]
        private Animation m_glowAnimation;

        [SerializeField]
        private float m_percentagePerSecond = 50;

        [SerializeField]
        private float m_soundsPerSecond = 50;

        public IEnumerator CountFromToCR(float p_from, float p_to)
        {
            // Show the initial percentage.
            m_text.text = AsPercentText(p_from);

            // The count climbs from 0 whatever p_from is; p_from only sets the first label shown.
            float currentPercent = 0;
            float soundTimer = 0;

            // Increase it a little bit every frame.
            while (currentPercent < p_to)
            {
                yield return null;
                // At the default 50 per second, reaching 120 takes about 2.4 seconds. The last
                // step can overshoot p_to, so the final label is set to p_to after the loop.
                currentPercent += Time.deltaTime * m_percentagePerSecond;
                m_text.text = AsPercentText(currentPercent);
                soundTimer += Time.deltaTime * m_soundsPerSecond;

                // The timer resets to 0 rather than subtracting 1, so at most one tick plays per
                // frame. At 60 fps and 50 sounds per second it gains about 0.83 a frame, so it
                // ticks every second frame.
                if (soundTimer >= 1)
                {
                    soundTimer = 0;
                    DoctorAudio.Play("sfx_ui_positionpoints");
                }
            }

            // Display the final one.
            m_text.text = AsPercentText(p_to);

            DoctorAudio.Play("sfx_ui_positionpoints_shine");
            // The glow object is only active while its clip plays and is hidden again once the
            // nested coroutine returns.
            m_glowAnimation.gameObject.SetActive(true);
            yield return GameOverView.m_crSurrogate.StartCoroutine(m_glowAnimation.RewindAndWaitPlayCR(
                    c_percentageGlowAnimationName, AnimationExtensionMethods.PlayDirection.Forward));
            m_glowAnimation.gameObject.SetActive(false);
        }


        public IEnumerator ResetCountCR(float p_number)
        {
            // Show the initial percentage.
            m_text.text = AsPercentText(p_number);
            // Sets the label at once and finishes without waiting or animating.
            yield break;
        }


        private string AsPercentText(float p_value)
        {
            // The cast truncates toward zero, so 99.9 shows as 99% and a value just below 0 shows
            // as 0%.
            return ((int) (p_value)) + "%";
        }
    }


    [Serializable]
    private class RewardGlassBox
    {
        [SerializeField]
        private Animation m_glassAnimation;


        /// <summary>
        /// Plays the glass-opening clip forward from its start and waits until it finishes.
        /// </summary>
        public IEnumerator UnlockGlassBoxCR()
        {
            yield return GameOverView.m_crSurrogate.StartCoroutine(m_glassAnimation.RewindAndWaitPlayCR(
                    c_glassAnimationName, AnimationExtensionMethods.PlayDirection.Forward));
        }


        public IEnumerator HideGlassBoxCR()
        {
            // Hiding is instant; no closing clip is played.
            m_glassAnimation.gameObject.SetActive(false);
            yield break;
        }
    }


    [Serializable]
    private class RewardPopup
    {
        public enum RewardType
        {
            Soundtrack = 0,
            Car = 1,
            RetroMode = 2
        }


        [SerializeField]
        private Animation m_popupAnimation;

        [SerializeField]
        private EventTrigger m_okTrigger;

        [SerializeField]
        private GameObject m_soundtrackDescription;

        [SerializeField]
        private GameObject m_carDescription;

        [SerializeField]
        private GameObject m_retroModeDescription;

        /// <summary>
        /// m_done is set by the OK click and reset after the wait. m_open marks the popup as shown
        /// until CloseRewardCR runs, and a second UnlockRewardCR while it is set returns at once
        /// without waiting.
        /// </summary>
        private bool m_done;
        private bool m_open;

        public IEnumerator UnlockRewardCR(RewardType p_type)
        {
            if (!m_open)
            {
                // Marking the popup open before the first yield keeps a second call made during
                // the pop-in from starting it again.
                m_open = true;

                // Show the right description.
                m_soundtrackDescription.SetActive(p_type == RewardType.Soundtrack);
                m_carDescription.SetActive(p_type == RewardType.Car);
                m_retroModeDescription.SetActive(p_type == RewardType.RetroMode);

                // Pop it up!
                if (!m_popupAnimation.gameObject.activeSelf)
                    m_popupAnimation.gameObject.SetActive(true);
                
                yield return GameOverView.m_crSurrogate.StartCoroutine(m_popupAnimation.RewindAndWaitPlayCR(
                    c_itemInAnimationName, AnimationExtensionMethods.PlayDirection.Forward));

                // The click handler is only registered after the pop-in finishes, so clicks during
                // the clip are ignored. OnOkClick unregisters it, so one click ends exactly one
                // wait.
                m_okTrigger.AddTrigger(EventTriggerType.PointerClick, OnOkClick);

                // Wait until the user clicks okay.
                while (!m_done)
                {
                    yield return null;
                }

                // Resetting the flag makes the next unlock wait for a fresh click. The popup
                // itself stays open until CloseRewardCR.
                m_done = false;
            }
        }

        private void OnOkClick()
        {
            m_done = true;
            m_okTrigger.RemoveTrigger(EventTriggerType.PointerClick, OnOkClick);
        }

        public IEnumerator CloseRewardCR()
        {
            if (m_open)
            {
                // Close it I said!
                yield return GameOverView.m_crSurrogate.StartCoroutine(m_popupAnimation.RewindAndWaitPlayCR(
                    c_itemOutAnimationName, AnimationExtensionMethods.PlayDirection.Backward));
                // The out clip plays backward and the object is deactivated afterwards, after
                // which the popup can be unlocked again.
                m_popupAnimation.gameObject.SetActive(false);
                m_open = false;
            }
        }
    }

    /// <summary>
    /// Follows the same open, wait-for-OK and close sequence as RewardPopup, with goal descriptions
    /// and the new_goal clips.
    /// </summary>
    [Serializable]
    private class GoalPopup
    {
        public enum GoalType
        {
            GoldenTrophies = 0,
            ProScores = 1,
            Done = 2
        }


        [SerializeField]
        private Animation m_popupAnimation;

        [SerializeField]
        private EventTrigger m_okTrigger;

        [SerializeField]
        private GameObject m_goldenTrophiesDescription;

        [SerializeField]
        private GameObject m_proScoresDescription;

        [SerializeField]
        private GameObject m_doneDescription;

        private bool m_done;
        private bool m_open;

        public IEnumerator ShowGoalCR(GoalType p_type)
        {
            if (!m_open)
            {
                m_open = true;

                // Show the right description.
                m_goldenTrophiesDescription.SetActive(p_type == GoalType.GoldenTrophies);
                m_proScoresDescription.SetActive(p_type == GoalType.ProScores);
                m_doneDescription.SetActive(p_type == GoalType.Done);

                // Pop it up!
                if (!m_popupAnimation.gameObject.activeSelf)
                    m_popupAnimation.gameObject.SetActive(true);

                yield return GameOverView.m_crSurrogate.StartCoroutine(m_popupAnimation.RewindAndWaitPlayCR(
                    c_goalInAnimationName, AnimationExtensionMethods.PlayDirection.Forward));

                m_okTrigger.AddTrigger(EventTriggerType.PointerClick, OnOkClick);

                // Wait until the user clicks okay.
                while (!m_done)
                {
                    yield return null;
                }

                m_done = false;
            }
        }

        private void OnOkClick()
        {
            m_done = true;
            m_okTrigger.RemoveTrigger(EventTriggerType.PointerClick, OnOkClick);
        }

        public IEnumerator CloseGoalCR()
        {
            if (m_open)
            {
                // Close it I said!
                yield return GameOverView.m_crSurrogate.StartCoroutine(m_popupAnimation.RewindAndWaitPlayCR(
                    c_goalOutAnimationName, AnimationExtensionMethods.PlayDirection.Backward));
                m_popupAnimation.gameObject.SetActive(false);
                m_open = false;
            }
        }
    }

    [Serializable]
    private class NextButton
    {
        [SerializeField]
        private Animation m_nextButtonAnimation;


        public IEnumerator ShowButtonCR()
        {
            // Once the button's clip has finished, UI navigation switches to the confirmation
            // modal context, so input moves only after the button is visible.
            yield return GameOverView.m_crSurrogate.StartCoroutine(m_nextButtonAnimation.RewindAndWaitPlayCR(
                    c_showNextButtonAnimationName, AnimationExtensionMethods.PlayDirection.Forward));

            // Change the UI navigation context!
            RRScene.Instance.UIContextManager.ChangeContext(UINavContextId.ConfirmationModal);
        }
    }


    [Serializable]
    private class GameOverScene
    {
        public PercentageCounter PercentageCount;

        public RewardGlassBox SoundtrackGlassBox;
        public RewardGlassBox CarGlassBox;
        public RewardGlassBox RetroModeGlassBox;

        public RewardPopup AllRewardsPopup;
        public GoalPopup AllGoalsPopup;

        public NextButton NextButton;
    }


    /// <summary>
    /// Simulate unlock for debugging purposes.
    /// </summary>
    [Serializable]
    private class SimulateUnlock
    {
        public ProfileUnlockable Soundtrack;
        public ProfileUnlockable Car;
        public ProfileUnlockable RetroMode;
        public float Percent = 120;
    }


    /// <summary>
    /// Clip names played on the nested classes' Animation components; each must match a clip on the
    /// Animation it is played on.
    /// </summary>
    private const string c_glassAnimationName        = "glass_box_opening";

    private const string c_itemInAnimationName       = "new_item_in";
    private const string c_itemOutAnimationName      = "new_item_out";

    private const string c_goalInAnimationName       = "new_goal_in";
    private const string c_goalOutAnimationName      = "new_goal_out";

    private const string c_percentageGlowAnimationName = "percentage_glow";

    private const string c_showNextButtonAnimationName = "next_button";

    [SerializeField]
    private GlobalConfiguration m_globalConfiguration;

    [Header("View")]
    [SerializeField]
    private GameOverScene m_scene;

    [Header("Simulation")]
    [SerializeField]
    private bool m_simulate;

    [SerializeField]
    private SimulateUnlock m_simulatedInfo;



    /// <summary>
    /// Static, so the nested classes can reach it without a reference. It holds the last view to
    /// run Awake and is null after OnDestroy, so their coroutines can only start while a view is
    /// alive.
    /// </summary>
    private static MonoBehaviour m_crSurrogate { get; set; }

    private void Awake()
    {
        GameOverView.m_crSurrogate = this;
    }


    private void OnDestroy()
    {
        GameOverView.m_crSurrogate = null;
    }


    private IEnumerator Start()
    {
        UserProfile userProfile = UserProfilePersistence.Instance.UserProfile;

        // The condition equals "not simulating in the editor": only an editor session with
        // m_simulate set may stay here without a profile.
        if (userProfile == null)
        {
            if (!m_simulate || (m_simulate && !Application.isEditor))
            {
                HDebug.LogWarning("[GameOverView::Start] User somehow got into the game over scene without having a profile.");
                LoadingManager.LoadScene(EProjectScene.Map);
                yield break;
            }
        }
        yield break;
    }

    /// <summary>
    /// Waits p_duration seconds of scaled game time.
    /// </summary>
    private IEnumerator DelayInSecondsCR(float p_duration)
    {
        yield return new WaitForSeconds(p_duration);
    }

    private IEnumerator DelayInFramesCR(int p_frames)
    {
        // Yields once per frame, so a count of 0 or less finishes without waiting.
        for (int i = 0; i < p_frames; i++)
        {
            yield return null;
        }
    }
}
