/*
 * Config row for one speech line: its type, text, voice clip name and sex.
 */
using System;

public class RallySpeechConfig
{
	public int Type = 0;

	public string SpeechWord = null;

	public string SpeechVoice = null;

	public int Sex = 0;
}
