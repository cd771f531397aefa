/*
 * Base for selectors that keeps an open flag, the provider that created it, and a set of cancelled
 * keys. cancel adds keys to that set under a lock on the set. close clears the flag under a lock
 * on the selector and then hands teardown to implCloseSelector in the subclass. deregister asks
 * the key's channel to remove the key.
 */
using System;

using com.ms.vjsharp.lang;

namespace java.nio.channels.spi
{
	public abstract class AbstractSelector : Selector
	{
		public AbstractSelector(SelectorProvider provider)
			: base()
		{
			this.open = true;
			this.cancelledKeySet = new java.util.HashSet();
			this.selectorProvider = provider;
		}

		public virtual void cancel(SelectionKey k)
		{

			// Locking the set rather than the selector lets cancel proceed while close holds the
			// selector lock.
			System.Object syncRoot = this.cancelledKeySet;
			lock(syncRoot)
			{
				this.cancelledKeySet.@add((System.Object)k);
			}
		}

		/// <exception cref="java.io.IOException"></exception>
		sealed public override void close()
		{

			System.Object syncRoot = this;
			lock(syncRoot)
			{
				// A repeated close returns here, so close calls implCloseSelector at most once per
				// selector.
				if (this.open == false)
					return;
				this.open = false;
				this.implCloseSelector();
			}
		}

		/// <exception cref="java.io.IOException"></exception>
		abstract public void implCloseSelector();

		sealed public override bool isOpen()
		{
			return this.open;
		}

		sealed public override SelectorProvider provider()
		{
			return this.selectorProvider;
		}

		public java.util.Set cancelledKeys()
		{
			return this.cancelledKeySet;
		}

		public void deregister(AbstractSelectionKey key)
		{

			((AbstractSelectableChannel)key.channel()).removeKey(key);
		}

		abstract public SelectionKey register(AbstractSelectableChannel ch, int ops, System.Object att);

		private volatile bool open;
		private readonly SelectorProvider selectorProvider;
		private readonly java.util.Set cancelledKeySet;
	}
}
