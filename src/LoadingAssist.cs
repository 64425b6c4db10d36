/*
 * Thin entry points that forward scene changes to the static LoadingManager.LoadScene, some of
 * them with an optional delay in seconds.
 */
using UnityEngine;
using com.branevia.retroracers.model.item.game.race;

public class LoadingAssist : MonoBehaviour
{
    public void GoToMap(float p_delay = 0f)
    {
        LoadingManager.LoadScene(EProjectScene.Map, p_delay);
    }

    public void GoToCredits(float p_delay = 0f)
    {
        LoadingManager.LoadScene(EProjectScene.Map, p_delay);
    }

    public void GoToRace(string p_name)
    {
        // An unknown name only logs a warning and loads nothing. A found race is stored in
        // StaticData.Race, which the Game load path reads, and its cup is saved as the last played
        // cup before loading starts.
        Race raceData = GameItemContainer.Instance.GetGameItem<Race>(p_name);
        if (raceData == null)
        {
            HDebug.LogWarning("[LoadingAssist::GoToScene] Could not load the race provided (" + p_name + ").");
        }
        else
        {
            StaticData.Race = raceData;
            UserProfilePersistence.Instance.SetLastPlayedCup(raceData.CupId);
            LoadingManager.LoadScene(EProjectScene.Game);
        }
    }

    public void GoToGameOver(float p_delay = 0f)
    {
        LoadingManager.LoadScene(EProjectScene.GameOver);
    }

    public void LoadBarryEasterEgg(float p_delay)
    {
        LoadingManager.LoadScene(EProjectScene.BarryEasterEgg, p_delay);
    }
}
