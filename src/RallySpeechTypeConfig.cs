/*
 * Config row for a speech type with its text, a rate and a count.
 */
using System;

public class RallySpeechTypeConfig
{
	public int Type = 0;

	public string SpeechWord = null;

	public float Rate = 0f;

	public int Count = 0;
}
