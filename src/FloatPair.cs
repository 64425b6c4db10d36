/*
 * A serializable pair of a string key and a float value.
 */
using System;

[Serializable]
public class FloatPair
{
	public string key;
	public float value;
}
