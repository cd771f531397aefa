using System;

using com.ms.vjsharp.lang;

namespace java.nio.channels.spi
{
	/// <summary>
	/// Base for selectable channels: keeps the blocking mode and the keys this channel is registered
	/// under, one per selector. Subclasses supply the closing and the switch of the blocking mode.
	/// </summary>
	public abstract class AbstractSelectableChannel : SelectableChannel
	{
		private readonly SelectorProvider selectorProvider;
		private readonly java.util.List keyList;
		private readonly System.Object regLock;
		private readonly System.Object blockLock;
		private volatile bool blocking;

		public AbstractSelectableChannel(SelectorProvider provider)
			: base()
		{
			this.selectorProvider = provider;
			this.keyList = new java.util.ArrayList();
			this.regLock = new System.Object();
			this.blockLock = new System.Object();
			this.blocking = true;
		}

		/// <exception cref="java.io.IOException"></exception>
		abstract public void implCloseSelectableChannel();

		/// <exception cref="java.io.IOException"></exception>
		abstract public void implConfigureBlocking(bool block);

		sealed public override SelectorProvider provider()
		{
			return this.selectorProvider;
		}

		sealed public override bool isRegistered()
		{
			lock (this.regLock)
			{
				return !this.keyList.isEmpty();
			}
		}

		sealed public override SelectionKey keyFor(Selector sel)
		{
			lock (this.regLock)
			{
				for (int i = 0; i < this.keyList.size(); i++)
				{
					SelectionKey key = (SelectionKey)this.keyList.get(i);
					if (key.selector() == sel)
					{
						return key;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// A channel has at most one key per selector: registering again with the same selector
		/// updates that key's interest set and attachment.
		/// </summary>
		/// <exception cref="java.nio.channels.ClosedChannelException"></exception>
		sealed public override SelectionKey register(Selector sel, int ops, System.Object att)
		{
			lock (this.regLock)
			{
				if (!this.isOpen())
				{
					throw new ClosedChannelException();
				}
				if ((ops & ~this.validOps()) != 0)
				{
					throw new java.lang.IllegalArgumentException();
				}
				lock (this.blockLock)
				{
					if (this.blocking)
					{
						throw new IllegalBlockingModeException();
					}
					SelectionKey key = this.keyFor(sel);
					if (key != null)
					{
						key.interestOps(ops);
						key.attach(att);
					}
					else
					{
						key = ((AbstractSelector)sel).register(this, ops, att);
						this.keyList.add(key);
					}
					return key;
				}
			}
		}

		/// <exception cref="java.io.IOException"></exception>
		sealed public override SelectableChannel configureBlocking(bool block)
		{
			lock (this.regLock)
			{
				if (!this.isOpen())
				{
					throw new ClosedChannelException();
				}
				lock (this.blockLock)
				{
					if (this.blocking != block)
					{
						// A channel registered with a selector must stay non-blocking.
						if (block && this.hasValidKeys())
						{
							throw new IllegalBlockingModeException();
						}
						this.implConfigureBlocking(block);
						this.blocking = block;
					}
				}
			}
			return this;
		}

		sealed public override bool isBlocking()
		{
			return this.blocking;
		}

		sealed public override System.Object blockingLock()
		{
			return this.blockLock;
		}

		/// <summary>
		/// Closes the channel, then cancels every key it is registered under.
		/// </summary>
		/// <exception cref="java.io.IOException"></exception>
		sealed public override void implCloseChannel()
		{
			this.implCloseSelectableChannel();
			SelectionKey[] keys;
			lock (this.regLock)
			{
				keys = new SelectionKey[this.keyList.size()];
				for (int i = 0; i < keys.Length; i++)
				{
					keys[i] = (SelectionKey)this.keyList.get(i);
				}
			}
			for (int i = 0; i < keys.Length; i++)
			{
				keys[i].cancel();
			}
		}

		/// <summary>
		/// Called by the selector once a cancelled key is deregistered.
		/// </summary>
		public void removeKey(SelectionKey key)
		{
			lock (this.regLock)
			{
				this.keyList.remove(key);
			}
		}

		private bool hasValidKeys()
		{
			for (int i = 0; i < this.keyList.size(); i++)
			{
				if (((SelectionKey)this.keyList.get(i)).isValid())
				{
					return true;
				}
			}
			return false;
		}
	}
}
