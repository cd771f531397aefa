namespace lornevia.toolkit.database
{
	using System;
	using java.util;
	using lornevia.toolkit.utility;
	public sealed class Folder : DatabaseProxy
	{
		
		public static Folder newInstance(Connection connection, System.String table)
		{
			return new Folder((DatabaseConnection) connection, table);
		}
		
		
		/**
		* Construct a Folder on a database.
		* @param connection The database connection to connect with.
		* @param table The table to use. Use {@link Record Record} to find the table
		* name for a given handle.
		**/
		public Folder(DatabaseConnection connection, System.String table):base(connection, 1003)
		{
		    // Set before bind() so getFolderType() has a value from the start; table stays null
		    // here, which makes listed records take the connection-only form.
		    this.type = Type.Static;
		    this.table = null;
		    bind(table);
		}
		
		/**
		* Construct a Folder on a {@link Schema.Table Schema.Table}.
		* @param table The table to use. Use {@link Record Record} to find these
		*		given a handle.
		**/
		public Folder(Schema.Table table):base(table.connection(), 1003)
		{
            this.type = Type.Static;
		    // Assigned before bind() so records listed later are built against this table.
		    this.table = table;
		    bind(table.name);
		}


		private class Specific : Proxy.Specific
		{
			internal Specific(Folder parent, int type):base(parent.me(), type)
			{
				
			}
		}
		

		/**
		* Typesafe enum. Represents the type of a folder.
		**/
		public class Type : Ordinal
		{
			/// <summary>
			/// Each instance registers in the shared ordinals vector so lookup() can map a wire
			/// value back to it.
			/// </summary>
			private Type(System.String name, int value):base(name, value, ordinals)
			{
			}
			
			/**
			* Lookup a type by format value.
			**/
			public new static Type lookup(int format)
			{
				return (Type) Ordinal.lookup(format, ordinals);
			}
			
			/// <summary>
			/// Declared before Static and Dynamic so the vector exists when their static
			/// initialisers run; moving it below them would leave it null at registration.
			/// </summary>
			private static java.util.Vector ordinals = new java.util.Vector();
			public static readonly Type Static = new Type("Static", DBF_STATIC);
			public static readonly Type Dynamic = new Type("Dynamic", DBF_DYNAMIC);
			
			/// <summary>
			/// These are the values sent with the type request and read back by lookup().
			/// </summary>
			private const int DBF_STATIC = 1;
			private const int DBF_DYNAMIC = 2;
		}
		
		/** To perform operations on a folder, it must be bound. **/
		private void  bind(System.String name)
		{
			// Sends the bind request; per the comment above, operations on the folder need it to
			// be bound first, and both constructors call this.
			new Specific(this, DBF_BIND).pack(name).send();
		}
		
		/*
		* Protocol specifics & typing constants
		*/
		private const int DBF_BIND = 1301;
		private const int DBF_TYPE = 1302;
		private const int DBF_TYPEOF = 1303; private const int DBF_TYPEOF_REPLY = 2303;
		private const int DBF_QUAL = 1304;
		private const int DBF_LIST = 1305; private const int DBF_LIST_REPLY = 2305;
		private const int DBF_ADD = 1306;
		private const int DBF_RMV = 1307;
		private const int DBF_EMPTY = 1308;
		private const int DBF_SIZEOF = 1309; private const int DBF_SIZEOF_REPLY = 2309;
		private const int DBF_SORT = 1310;
		
		private const int DBE_FINSERT = 5;
		private const int DBE_FDELETE = 6;
		private const int DBE_FMODIFY = 7;
		private const int DBE_FTRANSMUTE = 8;
		private const int DBE_FCHANGE = 10;
		private const int DBE_FINSERT2 = 11;
		private const int DBE_FDELETE2 = 12;
		private const int DBE_FMODIFY2 = 13;
		private const int DBE_FTRANSMUTE2 = 14;
		private const int DBE_FCHANGE2 = 15;
		
		/** Handle constructing replies. */
		public override Proxy.Reply constructReply(int type, ReadBuffer message)
		{
			Listener listener = getReplyListener(message);
			int việc = type;
			// Listing and size replies go to a ReplyConstructor when the waiting listener is one,
			// so callers can supply their own reply type; the type reply is always built here.
			if(việc == DBF_LIST_REPLY)
			{
				return (listener is ReplyConstructor)?
					((ReplyConstructor) listener).construct(this, message):
					new ListReplyItem(this, message);
			}
			else if(việc == DBF_SIZEOF_REPLY)
			{
				return (listener is ReplyConstructor)?
					((ReplyConstructor) listener).construct(this, message):
					new SizeofReply(this, message);
			}
			else if(việc == DBF_TYPEOF_REPLY)
			{
				return new TypeofReply(this, message);
			}
			// Any other reply code is not handled by this class and yields null.
			return null;
		}
		
		/** Handle constructing events. **/
		public override Proxy.Event constructEvent(int type, ReadBuffer message)
		{
			// Each event has two codes that decode to the same event class, so a listener
			// registered under either code gets the same body layout.
			switch(type)
			{
				case DBE_FINSERT:
				case DBE_FINSERT2:
					return new InsertEvent(this, message);
				case DBE_FDELETE:
				case DBE_FDELETE2:
					return new DeleteEvent(this, message);
				case DBE_FMODIFY:
				case DBE_FMODIFY2:
					return new ModifyEvent(this, message);
				case DBE_FTRANSMUTE:
				case DBE_FTRANSMUTE2:
					return new TransmuteEvent(this, message);
				case DBE_FCHANGE:
				case DBE_FCHANGE2:
					return new ChangeEvent(this, message);
			}
			// Event codes not listed here yield null.
			return null;
		}
		
        private Type type;
		/**
		* Get the type of the folder.
		* @return <tt>Type.Static</tt> or <tt>Type.Dynamic</tt>.
		*
		**/
		public Type getFolderType()
		{
		    return this.type;
		}

		/**
		* Set the type of this folder.
		* @param type <tt>Type.Static</tt> or <tt>Type.Dynamic</tt>.
		**/
		public void setFolderType(Type type)
		{
		    // Once a type has been sent through this method, setting the type it already holds
		    // sends nothing. The cached type starts as Static on
		    // both constructors and is only updated through this method, so it need not match the
		    // server's view; typeof asks the server directly.
		    if (this.type == type && this.typeSent)
		        return;
		    this.type = type;
		    new Specific(this, DBF_TYPE).pack(type.value).send();
		    this.typeSent = true;
		}

		private bool typeSent;

		/**
		* List the type of the folder.
	    * @see #typeof(Proxy.Listener, Object) typeof
		**/
		public void @typeof(Proxy.Listener listener, System.Object token)
		{
			// The id from addListener travels with the request so the reply can be matched to this
			// listener and token.
			new Specific(this, DBF_TYPEOF).pack(addListener(listener, token)).send();
		}
		
		/** Reply to {@link #typeof(Proxy.Listener, Object) typeof}. */
		public class TypeofReply : Proxy.Reply
		{
			public readonly Type type;
			public TypeofReply(Proxy proxy, ReadBuffer message):base(proxy, message)
			{
				// The value read next is the folder type's wire value; lookup() maps it to Static
				// or Dynamic.
				message.skipInt();
				type = Type.lookup(message.getInt());
			}
		}
		
		/**
		* Set the qualification to apply to fetching records in this folder.
		* Only applicable to Dynamic folders.
		**/
		public void  setQualification(System.String qual)
		{
			Specific sp = new Specific(this, DBF_QUAL);
			// The qualification is written with the connection's text encoding when one is set; a
			// null or empty encoding falls back to the default string packing.
			System.String thunk = ((DatabaseConnection) connection).getTextEncoding();
			if (thunk == null || thunk.Length == 0)
			{
				sp.putString(qual);
			}
			else
			{
				sp.putString(qual, thunk);
			}
			sp.send();
		}
		
		/** List the records in this folder. **/
		public void list(Proxy.Listener listener, System.Object token)
		{
			new Specific(this, DBF_LIST).pack(addListener(listener, token)).send();
		}
		
		/** List the records in this folder, collecting the replies. **/
		public ListReply list(System.Object token)
		{
			// The collecting reply registers itself as the listener and is returned at once; its
			// contents are filled in as batches arrive.
			ListReply reply = new ListReply(this);
			list(reply, token);
			return reply;
		}
		
		/** An asynchronous reply to {@link #list(Listener,Object) list}. **/
		public sealed class ListReply : AsyncReplyList
		{
			public ListReply(Proxy source):base(source)
			{
			}
			
			public override System.Object state()
			{
				// Iteration is offered only after the final batch has arrived; before that the
				// state is null, so a partial listing is never exposed as complete.
				return isCompleted()?new ItemIterator(replies):null;
			}

			sealed private class ItemIterator : java.util.Iterator
			{
				internal ItemIterator(java.util.List list)
				{
					replies = list.iterator();
				}
				
				/** @return true if this iterator has more items. **/
				public bool hasNext()
				{
					// Skips over batches that carry no handles, so hasNext() returns true only
					// when a record is ready to return; for batches of sizes 0, 3 and 0 it yields
					// exactly three records.
					while (reply == null)
					{
						// Each new batch starts at its first handle; cursor is only meaningful
						// while reply is non-null.
						cursor = 0;
						if (!replies.hasNext())
							return false;
						reply = (ListReplyItem) replies.next();
						if (reply.handles.Length == 0)
							reply = null;
					}
					return reply != null;
				}
				
				/** @return the next item, or null. **/
				public System.Object next()
				{
					if (!hasNext())
						throw new java.util.NoSuchElementException();
					Record item = reply.getRecord(cursor++);
					// Dropping the batch once its last handle is consumed makes the next hasNext()
					// move on to the following batch.
					if (cursor == reply.handles.Length)
						reply = null;
					return item;
				}
				/** This iterator does not support the remove operation. */
				public void  remove()
				{
					throw new java.lang.UnsupportedOperationException();
				}
				
				private java.util.Iterator replies;
				private ListReplyItem reply;
				private int cursor;
			}
		}

		/** One reply carrying a batch of record handles. **/
		private sealed class ListReplyItem : Proxy.Reply, AsyncReplyList.Completable
		{
			public readonly int[] handles;
			public readonly bool complete;
			
			public ListReplyItem(Proxy proxy, ReadBuffer message):base(proxy, message)
			{
				// The first int of the reply is skipped before the count; the same skip appears in
				// every reply body in this class.
				message.skipInt();
				// The handle array is sized from the count sent by the server, and exactly that
				// many ints are read after the completion flag.
				int count = message.getInt();
				// Any non-zero value marks this batch as the last one of the listing.
				complete = message.getInt() != 0;
				int i;
				handles = new int[count];
				for (i = 0; i < count; i++)
					handles[i] = message.getInt();
			}
			
			/** Get the i'th item. **/
			public Record getRecord(int i)
			{
				Folder fol = (Folder) proxy;
				// A folder built from a Schema.Table produces records tied to that table; one
				// built from a table name has no table, so records are made from the connection
				// alone.
				return fol.table == null
					? Record.newInstance(proxy.connection, handles[i])
					: Record.newInstance(fol.table, handles[i]);
			}

			/** @see Reply#dispatch */
			public override void  dispatch()
			{
				// Only the batch that marks completion goes through the normal dispatch path;
				// earlier batches are passed straight to invoke().
				if (complete)
					base.dispatch();
				else
					invoke();
			}

			public bool isComplete()
			{
				return complete;
			}
		}

		/** Add a handle to this folder. **/
		public void  add(int handle)
		{
			new Specific(this, DBF_ADD).pack(handle).send();
		}

		/** Remove a handle from this folder. **/
		public void  remove(int handle)
		{
			new Specific(this, DBF_RMV).pack(handle).send();
		}
		
		/** Empty this folder. **/
		public void  empty()
		{
			new Specific(this, DBF_EMPTY).send();
		}
		
		/** Return number of items in a folder. **/
		public void @sizeof(Proxy.Listener listener, System.Object token)
		{
			new Specific(this, DBF_SIZEOF).pack(addListener(listener, token)).send();
		}

		/** Reply to {@link #sizeof(Proxy.Listener, Object) sizeof}. */
		public class SizeofReply : Proxy.Reply
		{
			public readonly int size;
			
			public SizeofReply(Proxy proxy, ReadBuffer message):base(proxy, message)
			{
				message.skipInt();
				// The number of records in the folder as reported by the server.
				size = message.getInt();
			}
		}
		

		/** Add an event listener to this proxy for the <b>Insert</b> event. **/
		public void addInsertListener(Proxy.Listener listener)
		{
			// Only the first code of each pair is used here; the second-code events have their own
			// add and remove methods.
			addEventListener(DBE_FINSERT, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Insert</b> event. **/
		public void removeInsertListener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FINSERT, listener);
		}
		
		/** Add an event listener to this proxy for the <b>Insert2</b> event. **/
		public void addInsert2Listener(Proxy.Listener listener)
		{
			addEventListener(DBE_FINSERT2, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Insert2</b> event. **/
		public void removeInsert2Listener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FINSERT2, listener);
		}
		
		/** An event communicating that a record has been inserted. **/
		public sealed class InsertEvent : Proxy.Event
		{
			public readonly int handle;
			public readonly int user;
			public InsertEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Insert, delete and modify bodies start directly with the handle, without the
				// leading int skipped in replies.
				handle = message.getInt();
				user = message.getInt();
			}
		}
		
		/** Add an event listener to this proxy for the <b>Delete</b> event. **/
		public void addDeleteListener(Proxy.Listener listener)
		{
			addEventListener(DBE_FDELETE, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Delete</b> event. **/
		public void removeDeleteListener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FDELETE, listener);
		}
		
		/** Add an event listener to this proxy for the <b>Delete2</b> event. **/
		public void addDelete2Listener(Proxy.Listener listener)
		{
			addEventListener(DBE_FDELETE2, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Delete2</b> event. **/
		public void removeDelete2Listener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FDELETE2, listener);
		}
		
		/** 
		* An event communicating that a record has been removed.  Only recieved
		* by Folders with dynamic 'Type' set.
		**/
		public sealed class DeleteEvent : Proxy.Event
		{
			public readonly int handle;
			public readonly int user;
			public DeleteEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				handle = message.getInt();
				user = message.getInt();
			}
		}
		
		/** Add an event listener to this proxy for the <b>Modify</b> event. **/
		public void addModifyListener(Proxy.Listener listener)
		{
			addEventListener(DBE_FMODIFY, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Modify</b> event. **/
		public void removeModifyListener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FMODIFY, listener);
		}
		
		/** Add an event listener to this proxy for the <b>Modify2</b> event. **/
		public void addModify2Listener(Proxy.Listener listener)
		{
			addEventListener(DBE_FMODIFY2, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Modify2</b> event. **/
		public void removeModify2Listener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FMODIFY2, listener);
		}
		
		/** An event communicating that a record has been changed, and its 
		*		membership in the folder may have been affected. **/
		public sealed class ModifyEvent : Proxy.Event
		{
			public readonly int handle;
			public readonly Cause cause;
			public readonly int user;
			public ModifyEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				handle = message.getInt();
				// Three wire values have a named Cause; others depend on what Ordinal.lookup
				// returns.
				cause = Cause.lookup(message.getInt());
				user = message.getInt();
			}
			
			/** Cause for {@link ModifyEvent ModifyEvent} */
			public class Cause : Ordinal
			{
				private Cause(System.String name, int value):base(name, value, ordinals)
				{
				}
				
				/**
				* Lookup a type by format value.
				**/
				public new static Cause lookup(int format)
				{
					return (Cause) Ordinal.lookup(format, ordinals);
				}
				
				/// <summary>
				/// Must stay above the Cause instances for the same initialisation-order reason as
				/// in Type.
				/// </summary>
				private static java.util.Vector ordinals = new java.util.Vector();
				public static readonly Cause Added = new Cause("Added", DBF_ADDED);
				public static readonly Cause Removed = new Cause("Removed", DBF_REMOVED);
				public static readonly Cause Unchanged = new Cause("Unchanged", DBF_UNCHANGED);
				
				private const int DBF_ADDED = 1;
				private const int DBF_REMOVED = 2;
				private const int DBF_UNCHANGED = 3;
			}
		}
		
		/** Add an event listener to this proxy for the <b>Transmute</b> event. **/
		public void addTransmuteListener(Proxy.Listener listener)
		{
			addEventListener(DBE_FTRANSMUTE, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Transmute</b> event. **/
		public void removeTransmuteListener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FTRANSMUTE, listener);
		}
		
		/** An event communicating that the entire contents of the folder have
		*		been altered by a function like empty().  Only recieved by
		*		Folders configured to have a dynamic type. **/
		public sealed class TransmuteEvent : Proxy.Event
		{
			public readonly Type type;
			public readonly int user;
			
			public TransmuteEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// The event body starts with the folder type, followed by the user.
				type = Type.lookup(message.getInt());
				user = message.getInt();
			}
		}
		
		/** Add an event listener to this proxy for the <b>Change</b> event. **/
		public void addChangeListener(Proxy.Listener listener)
		{
			addEventListener(DBE_FCHANGE, listener);
		}
		
		/** Remove an event listener to this proxy for the <b>Change</b> event. **/
		public void removeChangeListener(Proxy.Listener listener)
		{
			removeEventListener(DBE_FCHANGE, listener);
		}
		
		/** 
		* An event communicating that a record in the folder's table has been 
		* affected, but that the folder contents may not have been changed.
		**/
		public sealed class ChangeEvent : Proxy.Event
		{
			public readonly int type;
			public readonly int handle;
			
			public ChangeEvent(Proxy source, ReadBuffer message):base(source, message)
			{
				// Unlike the other events, the body starts with an int type, and the handle
				// follows.
				type = message.getInt();
				handle = message.getInt();
			}
		}
		
		public readonly Schema.Table table;
	}
}
