/*
 * A serializable pair of public key and value strings.
 */
using System;

[Serializable]
public class StringPair
{
	public string key;
	public string value;
}
