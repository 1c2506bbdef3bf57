/*
 * Keeps one combined delegate per event key, so many events can share one dictionary. Handlers are
 * added and removed with Delegate.Combine and Delegate.Remove, and Fire invokes whatever is stored
 * for a key with (sender, args). Synchronized wraps a set in a subclass that forwards every member
 * to it under a private lock.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace ZalriLio.Util
{
	public class EventHandlerSet
	{
		public virtual Delegate this[object eventKey]
		{
			get
			{
				// An unknown key reads as null rather than throwing.
				if (false == this.handlers.ContainsKey(eventKey))
				{
					return null;
				}
				else
				{
					return this.handlers[eventKey];
				}
			}

			set
			{
				this.handlers[eventKey] = value;
			}
		}

		public virtual void AddHandler(object eventKey, Delegate handler)
		{
			if (null == handler)
			{
				throw new ArgumentNullException("handler", "Cannot register a null reference as an event handler.");
			}

			this.handlers[eventKey] = Delegate.Combine(
				(this.handlers.ContainsKey(eventKey))
					? (this.handlers[eventKey])
					: (null),
				handler);
		}

		public virtual void RemoveHandler(object eventKey, Delegate handler)
		{
			if (null == handler)
			{
				throw new ArgumentNullException("handler", "Cannot unregister a null reference as an event handler.");
			}

			if (this.handlers.ContainsKey(eventKey))
			{
				// Removing the last handler leaves the key mapped to null, which the getter and
				// Fire then treat as having no handlers.
				this.handlers[eventKey] = Delegate.Remove(this.handlers[eventKey], handler);
			}
		}

		public virtual void Fire(object eventKey, object sender, EventArgs args)
		{
			Delegate handler;
			this.handlers.TryGetValue(eventKey, out handler);
			if (null != handler)
			{
				// DynamicInvoke runs the whole multicast delegate. A handler that throws stops the
				// ones after it, and its exception arrives wrapped in TargetInvocationException.
				handler.DynamicInvoke(sender, args);
			}
		}

		public static EventHandlerSet Synchronized(EventHandlerSet source)
		{
			if (null == source)
			{
				throw new ArgumentNullException("source");
			}

			// A set that is already wrapped is returned as it is, so wrapping twice never adds a
			// second lock layer.
			if (source is SynchronizedEventHandlerSet)
			{
				return source;
			}
			else
			{
				return new SynchronizedEventHandlerSet(source);
			}
		}

		internal IDictionary<object, Delegate> handlers = new Dictionary<object, Delegate>();

		private class SynchronizedEventHandlerSet
			: EventHandlerSet
		{
			private EventHandlerSet unsynchronized;

			internal SynchronizedEventHandlerSet(EventHandlerSet unsynchronized)
			{
				this.unsynchronized = unsynchronized;
				// The wrapper's own dictionary is dropped because all state lives in the wrapped
				// set. Only calls made through the wrapper are serialized.
				this.handlers = null;
			}

			public override Delegate this[object eventKey]
			{
				get
				{
					Delegate d;
					lock (this.syncRoot)
					{
						d = this.unsynchronized[eventKey];
					}
					return d;
				}

				set
				{
					lock (this.syncRoot)
					{
						this.unsynchronized[eventKey] = value;
					}
				}
			}

			public override void AddHandler(object eventKey, Delegate handler)
			{
				lock (this.syncRoot)
				{
					this.unsynchronized.AddHandler(eventKey, handler);
				}
			}

			public override void RemoveHandler(object eventKey, Delegate handler)
			{
				lock (this.syncRoot)
				{
					this.unsynchronized.RemoveHandler(eventKey, handler);
				}
			}

			public override void Fire(object eventKey, object sender, EventArgs args)
			{
				Delegate[] invocationList = null;
				lock (this.syncRoot)
				{
					Delegate handler = this.unsynchronized[eventKey];
					if (null != handler)
					{
						// This is the synchronization trick, in action.  We grab a list of
						// delegates out of the handlers (our critical section) and then
						// unleash the handlers (outside of the critical section).
						invocationList = handler.GetInvocationList();
					}
				}

				if ((null == invocationList) || (0 == invocationList.Length))
				{
					return;
				}

				var argsList = new object[2] { sender, args };
				// Handlers added or removed during this loop affect only the next Fire, since the
				// copied list stays fixed. Each delegate is invoked separately, so one that throws
				// skips those after it.
				foreach (var method in invocationList)
				{
					method.DynamicInvoke(argsList);
				}
			}

			private readonly object syncRoot = new object();
		}
	}
}
