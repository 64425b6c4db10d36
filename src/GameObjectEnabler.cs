/*
 * Links a list of objects to this component's enabled state. Enabling the component sets each
 * listed object's active state to m_enable, and disabling it sets the opposite. ExecuteInEditMode
 * makes this happen in the editor too, so toggling the component in edit mode changes the scene.
 */
using UnityEngine;
using System.Collections.Generic;
//--------------------------------------------------------------
[ExecuteInEditMode]
public class GameObjectEnabler : MonoBehaviour
{
	[SerializeField] private List<GameObject> m_list;
	[SerializeField] private bool m_enable = true;
	//--------------------------------------------------------------
	private void OnEnable()
	{
		SetValue( m_enable );
	}
	//--------------------------------------------------------------
	private void OnDisable()
	{
		SetValue( !m_enable );
	}
	//--------------------------------------------------------------
	private void SetValue( bool p_value )
	{
		for( int i = 0; i < m_list.Count; ++i )
		{
			// Null entries are skipped, and only objects whose own active flag differs are
			// changed.
			if(  m_list[i] != null && m_list[i].activeSelf != p_value )
			{
				m_list[i].SetActive( p_value );
			}
		}
	}
}
