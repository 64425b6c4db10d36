/*
 * Maps project scene enum values to scene file names and, in reverse, identifies the current scene
 * from its loaded name.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class ProjectSceneExtensionMethods
{
	private static Dictionary<EProjectScene, string> m_stringMap;

	static ProjectSceneExtensionMethods()
	{
		m_stringMap = new Dictionary<EProjectScene, string>();
        // InvalidScene shares "title" with Title, so the reverse lookup skips it.
        m_stringMap.Add(EProjectScene.InvalidScene, "title" );
		m_stringMap.Add( EProjectScene.Title, "title" );
		m_stringMap.Add( EProjectScene.Map, "map" );
		m_stringMap.Add( EProjectScene.Loading, "loading" );
		m_stringMap.Add( EProjectScene.Game, "game" );
        m_stringMap.Add( EProjectScene.Congratulations, "congratulations" );
        m_stringMap.Add(EProjectScene.BarryEasterEgg, "easter_egg");
        m_stringMap.Add(EProjectScene.GameOver, "game_over");
    }

    public static string GetSceneName( this EProjectScene p_scene )
	{
		return m_stringMap[ p_scene ];
	}

    /// <summary>
    /// ContainsValue compares exactly, so only names that match a table entry reach the loop. Any
    /// other name, such as a race scene named by its ItemId, yields Game.
    /// </summary>
    public static EProjectScene GetCurrentScene()
    {
        string sceneName = Application.loadedLevelName;

        if ( m_stringMap.ContainsValue(sceneName) )
        {
            foreach (KeyValuePair<EProjectScene, string> KeyValue in m_stringMap)
            {
                if ( KeyValue.Key != EProjectScene.InvalidScene && KeyValue.Value.Equals(sceneName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return KeyValue.Key;
                }
            }
        }

        return EProjectScene.Game;
    }
}
