/*
 * Base class for proxies bound to a DatabaseConnection: each instance registers itself with the
 * connection when constructed, and getReplyListener recovers the listener for an incoming reply
 * from the key stored in its buffer. AsyncReplyList gathers a multi-message answer until a message
 * reports itself complete.
 */
namespace lornevia.toolkit.database
{
	using lornevia.util;
	using java.util;
	using lornevia.toolkit.utility;

	public class DatabaseProxy : Proxy
	{

		/// <summary>
		/// Position 16 in a reply buffer, where getReplyListener reads the listener key.
		/// </summary>
		private const int ofsReplyKey = 0x10;

		public DatabaseProxy(DatabaseConnection connection, int type)
			:base(connection, type)
		{
			// DatabaseConnection.register leaves Record proxies out of the base registry; every
			// other proxy is registered there.
			connection.register(this);
		}

		public DatabaseProxy(DatabaseConnection connection, int type, int handle)
			:base(connection, type, handle)
		{
			connection.register(this);
		}

		public override int addListener(Proxy.Listener listener, object token)
		{
			return base.addListener(listener, token);
		}

		public override Proxy.Listener removeListener(int key)
		{
			return base.removeListener(key);
		}

		public virtual Proxy.Listener getReplyListener(ReadBuffer buffer)
		{
			return base.getListener(buffer.peekInt(DatabaseProxy.ofsReplyKey));
		}


		/// <summary>
		/// A shared, generic implementation of an asynchronous list-returning
		/// facility which handles any number of replies, completing itself
		/// when the last message is received.
		/// </summary>
		public class AsyncReplyList : AbstractAsyncResult, Proxy.Listener
		{
			private readonly Proxy source;

			public readonly ArrayList replies;

			public AsyncReplyList(Proxy source)
			{
				this.source = source;
				this.replies = new ArrayList(1);
			}

			public override object state()
			{
				// Stays null until completion, then is a read-only view over replies.
				return !isCompleted() ? null : Collections.unmodifiableList(replies);
			}

			public override object identity()
			{
				return source;
			}

			public virtual void occurred(Proxy.Message message)
			{
				replies.add(message);
				// Each message is added before the check, so the final one is kept; a message that
				// does not implement Completable throws InvalidCastException.
				if (((Completable) message).isComplete()) complete();
			}

			public interface Completable
			{
				bool isComplete();
			}
		}


		public interface ReplyConstructor
		{
			Proxy.Reply construct(DatabaseProxy proxy, ReadBuffer message);
		}
	}
}
