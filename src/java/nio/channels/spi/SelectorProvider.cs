/*
 * Supplies one shared provider for the process, while subclasses create selectors and socket
 * channels through the abstract open methods. provider() builds a JsSelectorProvider on its first
 * call and returns that same instance afterwards. MemberwiseClone and ToString route through
 * ObjectImpl.
 */
using System;

using talvetro.jsharp.nio;
using com.ms.vjsharp.lang;

namespace java.nio.channels.spi
{
	public abstract class SelectorProvider
	{
		public SelectorProvider()
			: base()
		{
		}

		/// <exception cref="java.lang.CloneNotSupportedException"></exception>
		public virtual System.Object MemberwiseClone()
		{
			System.Object result;
			ObjectImpl.clone(this);
			result = base.MemberwiseClone();

			return result;
		}

		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		public static SelectorProvider provider()
		{

			// The static lock makes the null check and the creation one step, so concurrent first
			// callers all receive the same instance, which is never reassigned afterwards.
			System.Object syncRoot = @lock;
			lock(syncRoot)
			{
				if (SelectorProvider.instance == null)
				{
					SelectorProvider.instance = new JsSelectorProvider();
				}
			}

			return SelectorProvider.instance;
		}

		/// <exception cref="java.io.IOException"></exception>
		abstract public AbstractSelector openSelector();

		/// <exception cref="java.io.IOException"></exception>
		abstract public ServerSocketChannel openServerSocketChannel();

		/// <exception cref="java.io.IOException"></exception>
		abstract public SocketChannel openSocketChannel();

		private static readonly System.Object @lock = new System.Object();
		private static SelectorProvider instance = null;
	}
}
