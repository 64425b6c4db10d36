/*
 * A PropertyAttribute that carries an optional EnumFlagAttributeOption. The parameterless
 * constructor leaves the option at its default value.
 */
using UnityEngine;

public class EnumFlagsAttribute : PropertyAttribute
{
	private EnumFlagAttributeOption m_option;
	public EnumFlagsAttribute() { }
	public EnumFlagsAttribute(EnumFlagAttributeOption p_option)
	{
		m_option = p_option;
	}
	public EnumFlagAttributeOption Option { get { return m_option; } }
}
