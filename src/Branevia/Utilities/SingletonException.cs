/*
 * Singleton<T>.Instance raises this exception when the constructor lookup fails or T lacks a
 * suitable constructor; each constructor forwards to Exception.
 */
using System;

namespace Branevia.Utilities
{
	public class SingletonException : Exception
	{
		public SingletonException()
		{
		}

		public SingletonException(string message)
			: base(message)
		{
		}

		public SingletonException(Exception innerException)
			: base(null, innerException)
		{
		}

		public SingletonException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
