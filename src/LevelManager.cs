/*
 * Loads a level's data asset and pushes its spline, gameplay data and environment visuals into the
 * RRApplication services. Load and LoadCurrent both clear those services before SetInfo reapplies
 * them, so content from the previous level is removed first. SetLevelData only stores the data and
 * its minimap values, and nothing is applied until LoadCurrent runs.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class LevelManager : MonoBehaviour {

	[SerializeField]
	private LevelData m_data;
	public LevelData Data {get {return m_data;}}

	public float MinimapScale;
	public float MinimapRotation;

    private string m_path;

	public void Load( string p_level )
	{
        // For p_level "desert" the path is "LevelData/desert_level". If the load fails, m_data and
        // the applied services stay as they were.
        m_path = string.Format("LevelData/{0}_level", p_level);
		LevelData data = Resources.Load( m_path ) as LevelData;

		if( data != null )
		{
			m_data = data;
			// Clear previous stuff.
			Clear();
		   
            SetInfo();
		}
		else
		{
			HDebug.LogError( string.Format( "Couldn't find LevelData from Resources path={0}", m_path ) );
		}
	}

    private void SetInfo()
    {
        RRApplication.Instance.Spline.SetSpline(m_data.Spline);

        RRApplication.Instance.RaceDataManager.Data = m_data.GameplayData;

        RRApplication.Instance.Environment.SetAnimation(m_data.EnvironmentAnimationClip);
        RRApplication.Instance.Environment.SetBackground(m_data.DayTexture, m_data.NightTexture, m_data.AlphaTexture);
    }

    public void SetLevelData(LevelData p_data)
    {
        m_data = p_data;
        MinimapRotation = p_data.MinimapRotation;
        MinimapScale = p_data.MinimapScale;
    }

	public void Clear()
	{
		RRApplication.Instance.Spline.Clear();
		RRApplication.Instance.RaceDataManager.Clear();
		RRApplication.Instance.Environment.Clear();
	}

	public void LoadCurrent()
	{
		if ( m_data != null )
		{
			// Clear previous stuff.
			Clear();
			// Recreate stuff.
			SetInfo();
		}
	}

    internal void SetGameplayData(RaceData gameData)
    {
    }

}
