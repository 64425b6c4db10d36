/*
 * Lazily builds one shared instance of T through reflection. T must declare a parameterless
 * constructor that is neither public nor internal-only, and each closed Singleton<T> has its own
 * instance field.
 */
using System;
using System.Reflection;

namespace Branevia.Utilities
{
	public static class Singleton<T> where T : class
	{
		private static T m_instance;

		static Singleton()
		{
		}

		public static T Instance
		{
			get
			{
				if (m_instance == null)
				{
					ConstructorInfo constructorInfo = null;
					try
					{
						constructorInfo = typeof(T).GetConstructor(BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[0], null);
					}
					catch (Exception innerException)
					{
						throw new SingletonException(innerException);
					}
					if (constructorInfo == null || constructorInfo.IsAssembly)
					{
						throw new SingletonException(string.Format("A private or protected constructor is missing for '{0}'.", typeof(T).Name));
					}
					m_instance = (T)constructorInfo.Invoke(null);
				}
				return m_instance;
			}
		}

		/// <summary>
		/// After Release, the next Instance read builds a new object; references already handed out
		/// keep the old one.
		/// </summary>
		public static void Release()
		{
			if (m_instance != null)
			{
				m_instance = (T)((object)null);
			}
		}
	}
}
