/*
 * Reads or resets the delegate stored behind an object's event by reflection. It finds an instance
 * field with the event's name whose type is a delegate type. TryGetInvocationList reports through
 * success whether such a field exists, GetInvocationList turns a missing field into an exception,
 * and ClearInvocationList overwrites the field.
 */
using System;
using System.Reflection;

namespace Branevia.Utilities
{
	public static class EventUtilities
	{
		public static Delegate[] GetInvocationList(string eventName, object obj)
		{
			bool success;
			// Throws InvalidOperationException only when no matching field exists; a field that
			// exists but holds null yields null, not an exception.
			Delegate[] array = TryGetInvocationList(eventName, obj, out success);
			if (success)
			{
				return array;
			}
			throw new InvalidOperationException();
		}

		public static Delegate[] TryGetInvocationList(string eventName, object obj, out bool success)
		{
			success = false;
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (eventName == null)
			{
				throw new ArgumentNullException("eventName");
			}
			FieldInfo field = GetField(eventName, obj.GetType());
			if (field == null)
			{
				return null;
			}
			// success is set once the field is found, before its value is read, so a found field
			// with no subscribers returns null with success true.
			success = true;
			MulticastDelegate multicastDelegate = field.GetValue(obj) as MulticastDelegate;
			if (multicastDelegate == null)
			{
				return null;
			}
			return multicastDelegate.GetInvocationList();
		}

		public static bool ClearInvocationList(string eventName, object obj)
		{
			if (obj == null)
			{
				throw new ArgumentNullException("obj");
			}
			if (eventName == null)
			{
				throw new ArgumentNullException("eventName");
			}
			FieldInfo field = GetField(eventName, obj.GetType());
			if (field == null)
			{
				return false;
			}
			// The field gets an empty Action when its delegate type accepts an Action,
			// otherwise null.
			Action value = delegate
			{
			};
			field.SetValue(obj, field.FieldType.IsInstanceOfType(value) ? value : null);
			return true;
		}

		private static FieldInfo GetField(string eventName, Type type)
		{
			// NonPublic with FlattenHierarchy still does not return private fields declared on
			// base classes, so an event whose backing field is private to a base type is not
			// found.
			FieldInfo field = type.GetField(eventName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
			if (field == null)
			{
				return null;
			}
			if (field.FieldType == typeof(MulticastDelegate))
			{
				return field;
			}
			if (field.FieldType.IsSubclassOf(typeof(MulticastDelegate)))
			{
				return field;
			}
			return null;
		}
	}
}
