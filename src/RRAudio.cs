/*
 * Plays the race total-score sound chosen by the current car id, using "fury" when no car id is
 * set.
 */
using UnityEngine;
using Branevia.DoctorAudio;

public static class RRAudio {

    public static void PlayRaceOrTotalScoreSound()
    {
        string temp = StaticData.CarId;
        if (string.IsNullOrEmpty(temp))
        {
            temp = "fury";
        }
		DoctorAudio.Play("sfx_ui_race_totalscoreshine_" + temp);
    }
}
