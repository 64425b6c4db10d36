using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Holds the callbacks handed to the native SDK under a message id. The native side answers
/// through HUnityCallbacks.HandleCallbacks with two values in one JSON object: "ID", the message
/// id that names the callback, and "DATA", the platform's reply as a JSON string (STATUS, and for
/// example the user id under its own "ID"), which is what the callback gets. A callback
/// registered with a timeout (seconds, 0 for none) that gets no answer in time is called with
/// STATUS Error and REASON Timeout.
/// </summary>
public class HCallbackHelper
{
	private const string REPLY_KEY = "DATA";

	private class CallbackEntry
	{
		public BFCallback callback;
		public float deadline;
	}

	private static readonly Dictionary<string, CallbackEntry> s_callbacks = new Dictionary<string, CallbackEntry>();
	private static int s_nextId;

	public static string AddCallbackObjectToCallbackDictionary(BFCallback p_callback, int p_timeoutSeconds)
	{
		s_nextId++;
		string id = s_nextId.ToString();
		s_callbacks[id] = new CallbackEntry
		{
			callback = p_callback,
			deadline = p_timeoutSeconds > 0 ? Time.realtimeSinceStartup + p_timeoutSeconds : float.MaxValue
		};
		return id;
	}

	public static void AddCallbackObjectToCallbackDictionaryFoUC(BFCallback p_callback, string p_id)
	{
		s_callbacks[p_id] = new CallbackEntry { callback = p_callback, deadline = float.MaxValue };
	}

	public static BFCallback GetCallbackObjectFromCallbackDictionary(string p_id)
	{
		CallbackEntry entry;
		if (p_id != null && s_callbacks.TryGetValue(p_id, out entry))
			return entry.callback;
		return null;
	}

	public static void RemoveCallbackObjectFromCallbackDictionary(string p_id)
	{
		if (p_id != null)
			s_callbacks.Remove(p_id);
	}

	/// <summary>
	/// Calls and removes the callback named by the message's ID with the reply in its DATA; an
	/// answer for an unknown or expired id is dropped.
	/// </summary>
	public static void HandleCallbacks(string p_dataJson)
	{
		Dictionary<string, object> message = JsonReader.Deserialize<Dictionary<string, object>>(p_dataJson);
		object idValue = null, replyValue = null;
		if (message == null || !message.TryGetValue(HSDKFlag.MSG_ID_KEY, out idValue) || idValue == null
			|| !message.TryGetValue(REPLY_KEY, out replyValue) || !(replyValue is string))
		{
			HDebug.LogError("HCallbackHelper: callback data without ID and DATA " + p_dataJson);
			return;
		}
		Dictionary<string, object> data = JsonReader.Deserialize<Dictionary<string, object>>((string)replyValue);
		if (data == null)
		{
			HDebug.LogError("HCallbackHelper: unreadable callback data " + p_dataJson);
			return;
		}
		string id = idValue.ToString();
		BFCallback callback = GetCallbackObjectFromCallbackDictionary(id);
		if (callback == null)
			return;
		RemoveCallbackObjectFromCallbackDictionary(id);
		foreach (string key in new List<string>(data.Keys))
			data[key] = TypeArray(data[key]);
		callback(data);
	}

	public static void CheckTimeOut()
	{
		if (s_callbacks.Count == 0)
			return;
		float now = Time.realtimeSinceStartup;
		List<string> expired = null;
		foreach (KeyValuePair<string, CallbackEntry> pair in s_callbacks)
		{
			if (pair.Value.deadline <= now)
			{
				if (expired == null)
					expired = new List<string>();
				expired.Add(pair.Key);
			}
		}
		if (expired == null)
			return;
		foreach (string id in expired)
		{
			CallbackEntry entry = s_callbacks[id];
			s_callbacks.Remove(id);
			if (entry.callback != null)
			{
				entry.callback(new Dictionary<string, object>
				{
					{ HSDKFlag.MSG_STATUS_KEY, HSDKFlag.MSG_STATUS_ERROR },
					{ HSDKFlag.MSG_REASON_KEY, HSDKFlag.MSG_REASON_TIMEOUT }
				});
			}
		}
	}

	// An array of strings is handed on as string[], as the callers cast it.
	private static object TypeArray(object p_value)
	{
		object[] array = p_value as object[];
		if (array == null)
			return p_value;
		string[] strings = new string[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			strings[i] = array[i] as string;
			if (strings[i] == null && array[i] != null)
				return p_value;
		}
		return strings;
	}
}
