using System;
using System.Collections.Generic;
using UnityEngine.Events;

public static class ActionExtensionMethods
{
	private static readonly Dictionary<UnityAction, Delegate> s_encapsulated = new Dictionary<UnityAction, Delegate>();

	public static void SafeCall(this Action self)
	{
		if (self != null) self();
	}

	public static void SafeCall<T>(this Action<T> self, T p0)
	{
		if (self != null) self(p0);
	}

	public static void SafeCall<T1, T2>(this Action<T1, T2> self, T1 p0, T2 p1)
	{
		if (self != null) self(p0, p1);
	}

	public static void SafeCall<T1, T2, T3>(this Action<T1, T2, T3> self, T1 p0, T2 p1, T3 p2)
	{
		if (self != null) self(p0, p1, p2);
	}

	public static void SafeCall<T1, T2, T3, T4>(this Action<T1, T2, T3, T4> self, T1 p0, T2 p1, T3 p2, T4 p3)
	{
		if (self != null) self(p0, p1, p2, p3);
	}

	public static void SafeCall(this UnityAction self)
	{
		if (self != null) self();
	}

	public static void SafeCall<T>(this UnityAction<T> self, T p0)
	{
		if (self != null) self(p0);
	}

	public static void SafeCall(this HDelegateReference self, params object[] data)
	{
		if (self != null) self.Call(data);
	}

	/// <summary>
	/// Wraps a parameterless action as a one-argument action that ignores its argument. The same
	/// action always gives the same wrapper, so a listener added with it can be removed with it.
	/// </summary>
	public static UnityAction<T> Encapsulate<T>(this UnityAction self)
	{
		if (self == null)
			return null;
		lock (s_encapsulated)
		{
			Delegate wrapper;
			if (!s_encapsulated.TryGetValue(self, out wrapper) || !(wrapper is UnityAction<T>))
			{
				UnityAction action = self;
				wrapper = new UnityAction<T>(arg => action());
				s_encapsulated[self] = wrapper;
			}
			return (UnityAction<T>)wrapper;
		}
	}
}
