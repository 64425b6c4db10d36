/*
 * Signals for zero to four arguments. AddListener registers a callback for every dispatch and
 * AddOnce registers one for the next dispatch only; Dispatch invokes both lists. Each list starts
 * as an empty delegate, so it is never null and can be invoked without a check. AddUnique keeps a
 * callback from being registered twice in the same list, and RemoveListener touches only the
 * persistent list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Branevia.Utilities
{
	public class BraneviaSignal
	{
		/// <summary>
		/// Holds the persistent listeners; the empty starting delegate stays in the list and keeps
		/// the field non-null even after every real callback is removed.
		/// </summary>
		private event Action m_listener = delegate
		{
		};

		/// <summary>
		/// Holds listeners for the next Dispatch only; Dispatch swaps in a fresh empty delegate
		/// after running them.
		/// </summary>
		private event Action m_onceListener = delegate
		{
		};

		public void AddListener(Action p_callback)
		{
			m_listener = AddUnique(m_listener, p_callback);
		}

		/// <summary>
		/// The once list is separate from the persistent list, so a callback added through both
		/// AddListener and AddOnce runs twice on the next Dispatch.
		/// </summary>
		public void AddOnce(Action p_callback)
		{
			m_onceListener = AddUnique(m_onceListener, p_callback);
		}

		/// <summary>
		/// Only the persistent list is searched, so a callback registered with AddOnce cannot be
		/// withdrawn and still runs on the next Dispatch. Removing a callback that is absent leaves
		/// the list unchanged.
		/// </summary>
		public void RemoveListener(Action p_callback)
		{
			this.m_listener = (Action)Delegate.Remove(this.m_listener, p_callback);
		}

		/// <summary>
		/// This signal has no type arguments, so the list is empty.
		/// </summary>
		public List<Type> GetTypes()
		{
			return new List<Type>();
		}

		/// <summary>
		/// Persistent listeners run before once listeners. A callback added with AddOnce inside a
		/// persistent listener runs in this same Dispatch, because the once list is read
		/// afterwards. One added inside a once listener is wiped by the reset and never runs. If a
		/// listener throws, the reset is skipped and the once listeners remain for the next
		/// Dispatch.
		/// </summary>
		public void Dispatch()
		{
			m_listener();
			m_onceListener();
			m_onceListener = delegate
			{
			};
		}

		/// <summary>
		/// GetInvocationList includes the empty starting delegate. Contains compares delegates by
		/// target and method, so the same method on the same object is added only once, while
		/// delegates bound to different target objects count as different.
		/// </summary>
		private Action AddUnique(Action listeners, Action callback)
		{
			if (!Enumerable.Contains(listeners.GetInvocationList(), callback))
			{
				listeners = (Action)Delegate.Combine(listeners, callback);
			}
			return listeners;
		}
	}
	/// <summary>
	/// Same as BraneviaSignal, with one argument passed to every listener.
	/// </summary>
	public class BraneviaSignal<T>
	{
		private event Action<T> m_listener = delegate
		{
		};

		private event Action<T> m_onceListener = delegate
		{
		};

		public void AddListener(Action<T> p_callback)
		{
			m_listener = AddUnique(m_listener, p_callback);
		}

		public void AddOnce(Action<T> p_callback)
		{
			m_onceListener = AddUnique(m_onceListener, p_callback);
		}

		public void RemoveListener(Action<T> p_callback)
		{
			this.m_listener = (Action<T>)Delegate.Remove(this.m_listener, p_callback);
		}

		public List<Type> GetTypes()
		{
			// Returns one entry, typeof(T), matching the Dispatch argument.
			return new List<Type>
			{
				typeof(T)
			};
		}

		/// <summary>
		/// Every listener receives the same argument. With Dispatch(5), persistent listeners get 5
		/// first; then once listeners get 5 and are cleared.
		/// </summary>
		public void Dispatch(T p_type1)
		{
			m_listener(p_type1);
			m_onceListener(p_type1);
			m_onceListener = delegate
			{
			};
		}

		private Action<T> AddUnique(Action<T> listeners, Action<T> callback)
		{
			if (!Enumerable.Contains(listeners.GetInvocationList(), callback))
			{
				listeners = (Action<T>)Delegate.Combine(listeners, callback);
			}
			return listeners;
		}
	}
	/// <summary>
	/// Same as BraneviaSignal, with two arguments passed to every listener.
	/// </summary>
	public class BraneviaSignal<T, U>
	{
		private event Action<T, U> m_listener = delegate
		{
		};

		private event Action<T, U> m_onceListener = delegate
		{
		};

		public void AddListener(Action<T, U> p_callback)
		{
			m_listener = AddUnique(m_listener, p_callback);
		}

		public void AddOnce(Action<T, U> p_callback)
		{
			m_onceListener = AddUnique(m_onceListener, p_callback);
		}

		public void RemoveListener(Action<T, U> p_callback)
		{
			this.m_listener = (Action<T, U>)Delegate.Remove(this.m_listener, p_callback);
		}

		public List<Type> GetTypes()
		{
			return new List<Type>
			{
				typeof(T),
				typeof(U)
			};
		}

		public void Dispatch(T p_type1, U p_type2)
		{
			m_listener(p_type1, p_type2);
			m_onceListener(p_type1, p_type2);
			m_onceListener = delegate
			{
			};
		}

		private Action<T, U> AddUnique(Action<T, U> listeners, Action<T, U> callback)
		{
			if (!Enumerable.Contains(listeners.GetInvocationList(), callback))
			{
				listeners = (Action<T, U>)Delegate.Combine(listeners, callback);
			}
			return listeners;
		}
	}
	/// <summary>
	/// Same as BraneviaSignal, with three arguments passed to every listener.
	/// </summary>
	public class BraneviaSignal<T, U, V>
	{
		private event Action<T, U, V> m_listener = delegate
		{
		};

		private event Action<T, U, V> m_onceListener = delegate
		{
		};

		public void AddListener(Action<T, U, V> p_callback)
		{
			m_listener = AddUnique(m_listener, p_callback);
		}

		public void AddOnce(Action<T, U, V> p_callback)
		{
			m_onceListener = AddUnique(m_onceListener, p_callback);
		}

		public void RemoveListener(Action<T, U, V> p_callback)
		{
			this.m_listener = (Action<T, U, V>)Delegate.Remove(this.m_listener, p_callback);
		}

		public List<Type> GetTypes()
		{
			return new List<Type>
			{
				typeof(T),
				typeof(U),
				typeof(V)
			};
		}

		/// <summary>
		/// Follows the same order and reset rules as the one-argument Dispatch, passing the three
		/// arguments through unchanged.
		/// </summary>
		public void Dispatch(T p_type1, U p_type2, V p_type3)
		{
			m_listener(p_type1, p_type2, p_type3);
			m_onceListener(p_type1, p_type2, p_type3);
			m_onceListener = delegate
			{
			};
		}

		private Action<T, U, V> AddUnique(Action<T, U, V> listeners, Action<T, U, V> callback)
		{
			if (!Enumerable.Contains(listeners.GetInvocationList(), callback))
			{
				listeners = (Action<T, U, V>)Delegate.Combine(listeners, callback);
			}
			return listeners;
		}
	}
	/// <summary>
	/// Same as BraneviaSignal, with four arguments passed to every listener.
	/// </summary>
	public class BraneviaSignal<T, U, V, W>
	{
		private event Action<T, U, V, W> m_listener = delegate
		{
		};

		private event Action<T, U, V, W> m_onceListener = delegate
		{
		};

		public void AddListener(Action<T, U, V, W> p_callback)
		{
			m_listener = AddUnique(m_listener, p_callback);
		}

		public void AddOnce(Action<T, U, V, W> p_callback)
		{
			m_onceListener = AddUnique(m_onceListener, p_callback);
		}

		public void RemoveListener(Action<T, U, V, W> p_callback)
		{
			this.m_listener = (Action<T, U, V, W>)Delegate.Remove(this.m_listener, p_callback);
		}

		public List<Type> GetTypes()
		{
			return new List<Type>
			{
				typeof(T),
				typeof(U),
				typeof(V),
				typeof(W)
			};
		}

		/// <summary>
		/// Follows the same order and reset rules as the one-argument Dispatch, passing the four
		/// arguments through unchanged.
		/// </summary>
		public void Dispatch(T p_type1, U p_type2, V p_type3, W p_type4)
		{
			m_listener(p_type1, p_type2, p_type3, p_type4);
			m_onceListener(p_type1, p_type2, p_type3, p_type4);
			m_onceListener = delegate
			{
			};
		}

		private Action<T, U, V, W> AddUnique(Action<T, U, V, W> listeners, Action<T, U, V, W> callback)
		{
			if (!Enumerable.Contains(listeners.GetInvocationList(), callback))
			{
				listeners = (Action<T, U, V, W>)Delegate.Combine(listeners, callback);
			}
			return listeners;
		}
	}
}
