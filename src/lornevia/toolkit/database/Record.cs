/*
 * Record stands for one database record on the server and talks to it over a connection. Requests
 * such as delete, lock, bind, bulk transfer, get, store and insert are built as Specific messages
 * tagged with DBD codes, and constructReply turns incoming reply codes into typed reply objects.
 * Instances are made canonical per handle through a weak Cache kept by the connection, so
 * newInstance hands back the already live Record when one exists. Requests that expect an answer
 * register an AsyncReply through addListener and pack the returned id. The Update, Retrieve and
 * Insert packers split long attribute lists across several messages and patch counts and listener
 * ids into each header before sending.
 */
using System;
using java.lang;
using java.io;
using java.util;
using lornevia.toolkit.utility;
using ref_WeakReference = java.lang.@ref.WeakReference;

using ComponentModel = System.ComponentModel;

namespace lornevia.toolkit.database
{
	sealed public partial class Record : DatabaseProxy
	{
		/// <summary>
		/// Hashes by handle alone, with the same formula as Key, so a Key and a Record for the same
		/// handle fall into the same bucket; this is what lets Cache.get search the map with a Key
		/// instead of a Record.
		/// </summary>
		public override int GetHashCode()
		{
			return 629 + this.handle;
		}
		/// <summary>
		/// Two Records, or a Record and a Key, are equal when their handles match; Key.Equals
		/// mirrors this test so equality holds in both directions, which the hash map relies on
		/// when it compares a probe against stored keys.
		/// </summary>
		public override bool Equals(Object obj)
		{
			bool retval;
			if (this == obj)
			{
				retval = true;
			}
			else if (obj is Record)
			{
				retval = this.handle == ((Record) obj).handle;
			}
			else if (obj is Record.Key)
			{
				retval = this.handle == ((Record.Key) obj).handle;
			}
			else
			{
				retval = false;
			}
			return retval;
		}
		/// <summary>
		/// Returns the table set by newInstance(Schema.Table) or newInstance(Schema.Table, int);
		/// records made from a bare connection leave it null.
		/// </summary>
		public Schema.Table table()
		{
            return this.boundTable;
		}
		
		#region InnerClasses
		
        /// <summary>
        /// Lookup key that carries only a handle, so Cache.get can search by handle without
        /// building a Record; its hash and equality must stay in step with Record's.
        /// </summary>
        private sealed class Key
        {
            public readonly int handle;

            public Key(int handle)
            {
                this.handle = handle;
            }

            /// <summary>
            /// Same formula as Record.GetHashCode; changing one without the other would make Key
            /// lookups miss cached records.
            /// </summary>
            public override int GetHashCode()
            {
                return 629 + this.handle;
            }

            public override bool Equals(Object obj)
            {
                bool retval;
                if (this == obj)
                {
                    retval = true;
                }
                else if (obj is Record)
                {
                    retval = this.handle == ((Record) obj).handle;
                }
                else if (obj is Record.Key)
                {
                    retval = this.handle == ((Record.Key) obj).handle;
                }
                else
                {
                    retval = false;
                }
                return retval;
            }
        }

        /// <summary>
        ///  Caches records by handle through weak references.
        /// </summary>
		sealed public class Cache
		{
			/// <summary>
			/// Maps each Record to a weak reference to itself. The map holds its keys weakly, and
			/// keeping the value weak as well means an entry does not keep its own key alive, so an
			/// unreferenced record can be dropped. Every access locks on this map.
			/// </summary>
			readonly java.util.WeakHashMap inner;
			/// <summary>
			/// Returns the live record for handle, or null when none was stored or the stored one
			/// has been collected and its weak reference cleared.
			/// </summary>
			public Record get(int handle)
			{
                Record i0;
                object l0;
                ref_WeakReference r0;
                l0 = this.inner;
				// java.util.WeakHashMap has no locking of its own, so get and put serialize on the
				// map object itself.
				System.Threading.Monitor.Enter(l0);
				try
				{
                    // A throwaway Key matches a stored Record with the same handle through the
                    // shared hash and Equals.
                    r0 = (ref_WeakReference) this.inner.get
                        (new Record.Key(handle));
                    i0 = (r0 == null) ? null : (Record) r0.get();
				}
				finally
				{
					System.Threading.Monitor.Exit(l0);
				}
                return i0;
			}

			/// <summary>
			/// Makes record canonical. If a live record with the same handle is already stored,
			/// that one is returned and the argument is discarded; otherwise the argument is stored
			/// and returned. Callers must keep the returned instance.
			/// </summary>
			public Record put(Record record)
			{
                Record i0;
				ref_WeakReference r1, r2;
                Record o2;
				object l0;
				l0 = this.inner;
				System.Threading.Monitor.Enter(l0);
				try
				{
					// Uses record itself as the probe; through Equals it matches any stored entry
					// with the same handle.
					r1 = (ref_WeakReference) this.inner.get(record);
                    o2 = (r1 == null) ? null : (Record) r1.get();
                    // An entry whose reference has been cleared counts as absent, so the new
                    // record replaces it.
                    if (o2 != null)
                    {
						i0 = o2;
					}
					else
					{
						r2 = new ref_WeakReference(record);
						this.inner.put(record, r2);
						i0 = record;
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(l0);
				}
				return i0;
			}

			public Cache()
			{
				inner = new java.util.WeakHashMap();
			}
		}

        /// <summary>
        /// Message builder bound to one Record and one message code. The pack overrides forward to
        /// Proxy.Specific unchanged, and each returns the builder so calls chain up to send().
        /// </summary>
        public class Specific : Proxy.Specific
        {
            public int nitems;
            public int offset;

            public Specific(Record me, int type) :
                base(me, type)
            {
            }

            /// <summary>
            /// Casts the target back to Record; the constructor accepts only a Record, so the cast
            /// holds for builders made here.
            /// </summary>
            public virtual Record record()
            {
                return (Record) target;
            }

            public sealed override Proxy.Specific pack(int value)
            {
                return base.pack(value);
            }

            public override Proxy.Specific pack(sbyte value)
            {
                return base.pack(value);
            }

            public override Proxy.Specific pack(short value)
            {
                return base.pack(value);
            }

            public override Proxy.Specific pack(float value)
            {
                return base.pack(value);
            }

            public override Proxy.Specific pack(double value)
            {
                return base.pack(value);
            }

            public override Proxy.Specific pack(System.String value)
            {
                return base.pack(value);
            }

            public sealed override Proxy.Specific poke(int ofs, int value)
            {
                return base.poke(ofs, value);
            }

            public sealed override void send()
            {
                base.send();
            }
        }
		#endregion

		Schema.Table boundTable;
        #region Message-Definitions
		/// <summary>
		/// Request codes are 12xx and each reply code is its request code plus 1000; for example
		/// DBD_LOCK 1207 is answered by DBD_LOCK_REPLY 2207. constructReply switches on the reply
		/// codes.
		/// </summary>
		const int DBD_DELETE = 1204;

        const int DBD_LOCK = 1207;

        const int DBD_UNLOCK = 1208;

        const int DBD_LOCKINFO = 1209;

        const int DBD_LOCK_REPLY = 2207;

        const int DBD_LOCKINFO_REPLY = 2209;

        const int DBD_PUT_USER_BULK_FILE = 1216;

        const int DBD_GET_USER_BULK_FILE = 1217;

        const int DBD_PUT_USER_BULK_FILE_REPLY = 2216;

        const int DBD_GET_USER_BULK_FILE_REPLY = 2217;

        const int DBD_BIND = 1201;

        /// <summary>
        /// Attribute data type codes; DT_BULK's value 11 is the one Attribute.ToString tests to
        /// print "&lt;bulk&gt;".
        /// </summary>
        const short DT_INT8 = 1;

        const short DT_INT16 = 2;

        const short DT_INT32 = 3;

        const short DT_INT64 = 4;

        const short DT_FLOAT = 5;

        const short DT_DOUBLE = 6;

        const short DT_DATE = 7;

        const short DT_TIME = 8;

        const short DT_STR = 9;

        const short DT_VSTR = 10;

        const short DT_BULK = 11;

        const short DT_UID = 12;

        const int DBD_STORE = 1202;

        const int sz_dbdFormat = 16;

        const int sz_byte = 1;

        const int sz_short = 2;

        const int sz_int = 4;

        const int sz_float = 4;

        const int sz_double = 8;

        const int sz_long = 8;

        const int DBD_GET = 1203;

        const int sz_dbdRequest = 12;

        const int DBD_INSERT = 1206;

        const int DBD_GET_MEMBULK = 1210;

        const int DBD_PUT_MEMBULK = 1211;

        const int DBD_UNMAP_FILE = 1213;

        const int DBD_GET_REPLY = 2203;

        const int DBD_INSERT_REPLY = 2206;

        const int DBD_GET_MEMBULK_REPLY = 2210;

        const int DBD_PUT_MEMBULK_REPLY = 2211;
        #endregion
        /// <summary>
        /// Constructors are private to the class, so callers go through newInstance, which passes
        /// every instance through the connection's record cache.
        /// </summary>
        Record(Connection connection) :
            base((DatabaseConnection) connection, 1004)
        {
        }

        /// <summary>
        /// Wraps an existing handle; the handle-taking newInstance overloads call this only when
        /// the cache has no live record for that handle.
        /// </summary>
        Record(Connection connection, int handle) :
            base((DatabaseConnection) connection, 1004, handle)
        {
        }

        /// <summary>
        /// The cast requires a DatabaseConnection and throws otherwise. The record returned may not
        /// be the one built here if the cache already holds one with an equal handle.
        /// </summary>
        static public Record newInstance(Connection connectn)
        {
            DatabaseConnection connection = (DatabaseConnection) connectn;
            Record.Cache cache = connection.recordCache();
            return cache.put(new Record(connection));
        }

        /// <summary>
        /// Binds on the server by sending DBD_BIND with the table name, and sets boundTable, before
        /// caching. If put hands back an earlier instance, the bind has still been sent, and the
        /// returned instance keeps its own boundTable.
        /// </summary>
        static public Record newInstance(Schema.Table table)
        {
            DatabaseConnection connection = table.connection();
            Record record = new Record(connection);
            record.boundTable = table;
            record.bind(table.name);

            Record.Cache cache = connection.recordCache();
            record = cache.put(record);
            return record;
        }

        /// <summary>
        /// Checks the cache first and constructs only on a miss. The get and put are separate
        /// locked steps, but put returns whichever instance got there first, so two threads asking
        /// for the same handle still end up with one Record.
        /// </summary>
        static public Record newInstance(Connection connection, int handle)
        {
            Record.Cache cache = ((DatabaseConnection) connection).recordCache();
            Record record = cache.get(handle);
            if (record == null)
            {
                record = cache.put(new Record(connection, handle));
            }
            return record;
        }

        /// <summary>
        /// Same lookup as the connection overload, then checks the table. An unbound record adopts
        /// table, a record bound to this same table object passes, and one bound to any other
        /// object (by reference) throws IllegalArgumentException.
        /// </summary>
        static public Record newInstance(Schema.Table table, int handle)
        {
            DatabaseConnection connection = table.connection();
            Record.Cache cache = connection.recordCache();
            Record record = cache.get(handle);
            if (record == null)
            {
                record = cache.put(new Record(connection, handle));
            }
            if (record.boundTable == null)
            {
                record.boundTable = table;
            }
            else if (record.boundTable != table)
            {
                throw new IllegalArgumentException("invalid table");
            }
            return record;
        }

        /// <summary>
        ///  This message deletes a record.
        /// </summary>
        public void delete()
        {
            // No listener is registered, so no reply is tracked for the delete.
            new Specific(this, DBD_DELETE).send();
        }

        /// <summary>
        /// This message requests a lock of the specified type.
        /// The "type" parameter specifies a lock which will return
        /// the status (if fastlock) or request the server to be notified with
        /// lock status codese.g Granted, Duplicate, Denied, Bound, etc.
        /// </summary>
        /// <param name="type">
        /// Lock.None, Lock.Read or Lock.Write
        /// </param>
        public lornevia.toolkit.utility.AsyncReply @lock(Lock type, System.Object token)
        {
            // Lock.None is rejected before any message is built, so nothing is sent for it.
            if (type == Lock.None)
            {
                 throw new IllegalArgumentException("Lock.Read or Lock.Write must be specified");
            }
       
            lornevia.toolkit.utility.AsyncReply reply = 
                new lornevia.toolkit.utility.AsyncReply(this);

            // Body order is listener id, lock type value, then a zero word. The DBD_LOCK_REPLY
            // answer is turned into a LockReply by constructReply.
            new Specific(this, DBD_LOCK).
                pack(base.addListener(reply, token)).
                pack(type.value).
                pack(0).
                send();

            return reply;
        }

        /// <summary>
        /// This message requests the server release locks owned
        /// by the client and upgrade the record state to from ToLocked to Locked.
        /// </summary>
        public void unlock()
        {
            // The body is empty and no reply object is made.
            new Specific(this, DBD_UNLOCK).send();
        }

        /// <returns>
        /// Reply containing lock information when it arrives.
        /// </returns>
        public lornevia.toolkit.utility.AsyncReply queryLockInfo(System.Object token)
        {
            lornevia.toolkit.utility.AsyncReply reply = 
                new lornevia.toolkit.utility.AsyncReply(this);

            // The body holds only the listener id; the answer is parsed into a LockInfoReply.
            new Specific(this, DBD_LOCKINFO).
                pack(this.addListener(reply, token)).
                send();

            return reply;
        }

        public lornevia.toolkit.utility.AsyncReply putUserBulkFile(Object token, int tag, int frame,
            System.String file, int offset, int length)
        {
            lornevia.toolkit.utility.AsyncReply reply = 
                new lornevia.toolkit.utility.AsyncReply(this);

            // Body order is listener id, tag, a zero word, frame, offset, length and file name.
            // PutUserBulkFileReply reads tag and frame back with a skipped word between them, in
            // the same relative positions.
            new Specific(this, DBD_PUT_USER_BULK_FILE).
                pack(this.addListener(reply, token)).
                pack(tag).
                pack(0).
                pack(frame).
                pack(offset).
                pack(length).
                pack(file).
                send();

            return reply;
        }

        public lornevia.toolkit.utility.AsyncReply getUserBulkFile(Object token, int tag, int frame)
        {
            lornevia.toolkit.utility.AsyncReply reply =
                new lornevia.toolkit.utility.AsyncReply(this);

            // Same leading words as putUserBulkFile but without offset, length or file;
            // GetUserBulkFileReply reads those back from the answer.
            new Specific(this, DBD_GET_USER_BULK_FILE).
                pack(this.addListener(reply, token)).
                pack(tag).
                pack(0).
                pack(frame).
                send();

            return reply;
        }

        public void bind(System.String table)
        {
            // Only the table name is packed; no reply is awaited.
            new Specific(this, DBD_BIND).
                pack(table).
                send();
        }

        public lornevia.toolkit.utility.AsyncReply getBulk(System.Object token, int tag,
            System.String file, int @base, int ofs, int len)
        {
            lornevia.toolkit.utility.AsyncReply reply = 
                new lornevia.toolkit.utility.AsyncReply(this);

            // Here the order is base, then len, then ofs, which is the reverse of the offset and
            // length order in putUserBulkFile; the receiver reads by position, so this order must
            // be kept.
            new Specific(this, DBD_GET_MEMBULK).
                pack(this.addListener(reply, token)).
                pack(tag).
                pack(0).
                pack(@base).
                pack(len).
                pack(ofs).
                pack(file).
                send();

            return reply;
        }

        public lornevia.toolkit.utility.AsyncReply putBulk(System.Object token, int tag,
            System.String file, int ofs, int len)
        {
            lornevia.toolkit.utility.AsyncReply reply = 
                new lornevia.toolkit.utility.AsyncReply(this);

            // Packs zero in the slot where getBulk packs base, then len before ofs, then the file
            // name.
            new Specific(this, DBD_PUT_MEMBULK).
                pack(this.addListener(reply, token)).
                pack(tag).
                pack(0).
                pack(0).
                pack(len).
                pack(ofs).
                pack(file).
                send();

            return reply;
        }

        public void unmapBulk(String file)
        {
            // Sends only the file name; no reply is awaited.
            new Specific(this, DBD_UNMAP_FILE).
                pack(file).
                send();
        }

        /// <summary>
        /// Picks the reply class by reply code. For get and insert replies, a listener that
        /// implements DatabaseProxy.ReplyConstructor builds its own reply object; otherwise the
        /// default class is used. Other codes ignore the listener, and an unknown code gives null.
        /// </summary>
        public override Proxy.Reply constructReply(int type, ReadBuffer message)
        {
            // Fetched before the switch, but only the get and insert branches use it.
            Proxy.Listener listener = getReplyListener(message);
            Proxy.Reply reply;
            switch (type)
            {
                case DBD_GET_REPLY:
                    if (listener is DatabaseProxy.ReplyConstructor)
                    {
                        reply = ((DatabaseProxy.ReplyConstructor) listener).construct(this, message);
                    }
                    else
                    {
                        reply = new Record.RetrieveReplyItem(this, message);
                    }
                    break;
                case DBD_INSERT_REPLY:
                    if (listener is DatabaseProxy.ReplyConstructor)
                    {
                        reply = ((DatabaseProxy.ReplyConstructor) listener).construct(this, message);
                    }
                    else
                    {
                        reply = new Record.InsertReply(this, message);
                    }
                    break;
                case DBD_LOCK_REPLY:
                    reply = new Record.LockReply(this, message);
                    break;
                case DBD_LOCKINFO_REPLY:
                    reply = new Record.LockInfoReply(this, message);
                    break;
                case DBD_GET_MEMBULK_REPLY:
                    reply = new Record.GetBulkReply(this, message);
                    break;
                case DBD_PUT_MEMBULK_REPLY:
                    reply = new Record.PutBulkReply(this, message);
                    break;
                case DBD_GET_USER_BULK_FILE_REPLY:
                    reply = new Record.GetUserBulkFileReply(this, message);
                    break;
                case DBD_PUT_USER_BULK_FILE_REPLY:
                    reply = new Record.PutUserBulkFileReply(this, message);
                    break;
                default:
                    reply = null;
                    break;
            }
            return reply;
        }
        #region Packer

        /// <summary>
        /// Base for attribute packers that may span several messages. inner is the current message
        /// and nstructs counts the entries packed into it. When an entry does not fit, the packer
        /// seals (sends) the message, resets to a fresh one with the same header, and carries on.
        /// </summary>
        public abstract class AttributeList
        {
            readonly int type;
            public readonly int start;
            public Specific inner;
            public int nstructs;
            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            private Record outer;

            /// <summary>
            /// reset is virtual and runs here, before any subclass constructor body, so subclass
            /// overrides of reset must use only what the base has set. start is then the header
            /// length those overrides produced, and it stays valid for every later message because
            /// each reset writes the same header.
            /// </summary>
            public AttributeList(Record outer, int type)
            {
                this.outer = outer;
                this.type = type;
                this.reset();
                this.start = this.inner.length();
            }

            /// <summary>
            /// Starts a new message of the stored type with a zero entry count; subclasses append
            /// their header words after calling this.
            /// </summary>
            public virtual void reset()
            {
                this.nstructs = 0;
                this.inner = new Record.Specific(
                    this.outer, this.type);
            }

            /// <summary>
            /// Bytes still free in the current message: the proxy's capacity for outer minus what
            /// inner already holds.
            /// </summary>
            int available()
            {
                int i0 = 
                    Proxy.Specific.capacity(this.outer) - this.inner.length();
                return i0;
            }

            /// <summary>
            /// Packs the whole array as elements 0 to Length-1; a null array throws on
            /// value.Length.
            /// </summary>
            public virtual void append(int tag, short vr, sbyte[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            /// <summary>
            /// Each element becomes one entry: tag, vr, the element index as a short, a zero word,
            /// then the value. Each check holds back 16 bytes of room. After a split, setting the
            /// loop index to the end stops this pass, because the two recursive calls have already
            /// covered the rest.
            /// </summary>
            void append(int tag, short vr, sbyte[] value, int start, int count)
            {
                AttributeList l0 = this;
                int i0 = 1;
                int i1 = start + count;
                for (int i2 = start; i2 < i1; i2++)
                {
                    int i3 = l0.available() - 16;
                    // Splits the run when the remaining room cannot hold the elements left at this
                    // size; the first part takes as many elements as fit and the rest goes into a
                    // fresh message after sealing.
                    if (i3 < i0 * (i1 - i2))
                    {
                        // Rounds down, so with 30 bytes free and 4-byte elements the first part
                        // takes the 7 elements that fit.
                        int i4 = i3 / i0;
                        l0.append(tag, vr, value, i2, i4);
                        this.seal();
                        this.reset();
                        // The second part restarts at i2 + i4 and runs to the end of this pass's
                        // range; keep these two calls in step with each other.
                        l0.append(tag, vr, value, i2 + i4,
                            i1 - i2 - i4);
                        i2 = i1;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        // The index is cast to short, so positions above 32767 wrap when packed.
                        this.inner.pack((short) i2);
                        this.inner.pack(0);
                        this.inner.pack(value[i2]);
                        this.nstructs++;
                    }
                }
            }

            public virtual void append(int tag, short vr, short[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            void append(int tag, short vr, short[] value, int start, int count)
            {
                AttributeList l0 = this;
                int i0 = 2;
                int i1 = start + count;
                for (int i2 = start; i2 < i1; i2++)
                {
                    int i3 = l0.available() - 16;
                    // For example, with 100 bytes of room after the margin and 80 shorts left, 2 ×
                    // 80 = 160 exceeds 100. So 100 / 2 = 50 go into this message and the other 30
                    // follow in a new one.
                    if (i3 < i0 * (i1 - i2))
                    {
                        int i4 = i3 / i0;
                        l0.append(tag, vr, value, i2, i4);
                        this.seal();
                        this.reset();
                        l0.append(tag, vr, value, i2 + i4,
                            i1 - i2 - i4);
                        i2 = i1;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        this.inner.pack((short) i2);
                        this.inner.pack(0);
                        this.inner.pack(value[i2]);
                        this.nstructs++;
                    }
                }
            }

            public virtual void append(int tag, short vr, int[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            void append(int tag, short vr, int[] value, int start, int count)
            {
                AttributeList l0 = this;
                int i0 = 4;
                int i1 = start + count;
                for (int i2 = start; i2 < i1; i2++)
                {
                    int i3 = l0.available() - 16;
                    if (i3 < i0 * (i1 - i2))
                    {
                        // When the room after the margin is smaller than one element, such as 3
                        // bytes for a 4-byte int, i4 is 0. Nothing is packed before the seal, and
                        // the whole remainder moves to the next message.
                        int i4 = i3 / i0;
                        l0.append(tag, vr, value, i2, i4);
                        this.seal();
                        this.reset();
                        l0.append(tag, vr, value, i2 + i4,
                            i1 - i2 - i4);
                        i2 = i1;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        this.inner.pack((short) i2);
                        this.inner.pack(0);
                        this.inner.pack(value[i2]);
                        this.nstructs++;
                    }
                }
            }

            public virtual void append(int tag, short vr, float[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            void append(int tag, short vr, float[] value, int start, int count)
            {
                AttributeList l0 = this;
                // Floats are sized at four bytes here, matching sz_float.
                int i0 = 4;
                int i1 = start + count;
                for (int i2 = start; i2 < i1; i2++)
                {
                    int i3 = l0.available() - 16;
                    if (i3 < i0 * (i1 - i2))
                    {
                        int i4 = i3 / i0;
                        l0.append(tag, vr, value, i2, i4);
                        this.seal();
                        this.reset();
                        l0.append(tag, vr, value, i2 + i4,
                            i1 - i2 - i4);
                        i2 = i1;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        this.inner.pack((short) i2);
                        this.inner.pack(0);
                        this.inner.pack(value[i2]);
                        this.nstructs++;
                    }
                }
            }

            public virtual void append(int tag, short vr, double[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            void append(int tag, short vr, double[] value, int start, int count)
            {
                AttributeList l0 = this;
                // This overload uses eight bytes per element when it reserves room for the split,
                // as a double is sizeof eight.
                int i0 = 8;
                int i1 = start + count;
                for (int i2 = start; i2 < i1; i2++)
                {
                    int i3 = l0.available() - 16;
                    if (i3 < i0 * (i1 - i2))
                    {
                        int i4 = i3 / i0;
                        l0.append(tag, vr, value, i2, i4);
                        this.seal();
                        this.reset();
                        l0.append(tag, vr, value, i2 + i4,
                            i1 - i2 - i4);
                        i2 = i1;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        this.inner.pack((short) i2);
                        this.inner.pack(0);
                        this.inner.pack(value[i2]);
                        this.nstructs++;
                    }
                }
            }

            public virtual void append(int tag, short vr, String[] value)
            {
                this.append(tag, vr, value, 0, value.Length);
            }

            /// <summary>
            /// Strings are never cut. If the current string's character count plus one does not fit
            /// in the room left after the margin, the message is sealed and reset, and this string
            /// and the rest are packed recursively into the fresh message.
            /// </summary>
            void append(int tag, short vr, String[] value, int start, 
                int count)
            {
                AttributeList l0 = this;
                int i0 = start + count;
                for (int i1 = start; i1 < i0; i1++)
                {
                    int i2 = l0.available() - 16;
                    if (i2 < value[i1].Length + 1)
                    {
                        this.seal();
                        this.reset();
                        l0.append(tag, vr, value, i1, i0 - i1);
                        i1 = i0;
                    }
                    else
                    {
                        this.inner.pack(tag);
                        this.inner.pack(vr);
                        this.inner.pack((short) i1);
                        this.inner.pack(0);
                        this.inner.pack(value[i1]);
                        this.nstructs++;
                    }
                }
            }

            /// <summary>
            /// Sends the buffer's contents from 0 to length(); each entry carries its offset, so a
            /// blob split across messages records where each piece starts.
            /// </summary>
            public virtual void append(int tag, short vr, WriteBuffer blob)
            {
                this.append(tag, vr, blob, 0, blob.length());
            }

            /// <summary>
            /// Packs one entry for the span, with index 0 and the blob offset ofs. For example, len
            /// 1000 with 600 bytes of room packs bytes 0–599 here, then seals, resets and packs
            /// 600–999 from offset 600 into the next message, which may split again.
            /// </summary>
            void append(int tag, short vr, WriteBuffer blob, int ofs, int len)
            {
                AttributeList l0 = this;
                int i0 = l0.available() - 16;
                if (i0 < len)
                {
                    l0.append(tag, vr, blob, ofs, i0);
                    this.seal();
                    this.reset();
                    l0.append(tag, vr, blob, ofs + i0, len - i0);
                }
                else
                {
                    this.inner.pack(tag);
                    this.inner.pack(vr);
                    this.inner.pack((short) 0);
                    this.inner.pack(ofs);
                    this.inner.put(blob.array(), ofs, len);
                    this.nstructs++;
                }
            }

            /// <summary>
            /// Sends the current message as it stands; callers must reset before packing more, as
            /// append does.
            /// </summary>
            public virtual void seal()
            {
                this.inner.send();
            }
        }
		
        /// <summary>
        /// Packer for DBD_STORE. Its header is two words, and the first is patched with the entry
        /// count at seal time.
        /// </summary>
        public class Update : AttributeList
        {
            public Update(Record outer) :
                base(outer, DBD_STORE)
            {
            }

            /// <summary>
            /// Two zero words follow the base header, so start-8 points at the first of them.
            /// </summary>
            public override void reset()
            {
                base.reset();
                this.inner.pack(0);
                this.inner.pack(0);
            }

            public override void seal()
            {
                // Each sealed message gets its own count, so a split list reports entries per
                // message rather than a running total.
                this.inner.poke(this.start - 8, this.nstructs);
                base.seal();
            }

            /// <summary>
            /// Seals the last message and drops inner, so the Update cannot be reused; a later
            /// append would dereference null.
            /// </summary>
            public virtual void send()
            {
                this.seal();
                this.inner = null;
            }
        }

		/// <summary>
		/// Builder for DBD_GET requests. Unlike AttributeList, it packs fixed 12-byte entries of
		/// tag, sub and count. All messages from one Retrieve share a single RetrieveReply, and
		/// each sealed message registers it through addListener under the same token.
		/// </summary>
		public class Retrieve
		{
            readonly object token;
            readonly int start;
			RetrieveReply async;
			Proxy.Specific inner;
			int nstructs;
			[ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
			private Record outer;

			public Retrieve(Record outer, Object token)
			{
				Retrieve r0 = this;
				this.outer = outer;
				this.token = token;
				r0.reset();
				
                // start is the offset of the first of the two zero header words just packed; seal
                // writes the listener id there and the count at start+4.
                this.start = this.inner.length() - 8;
			}

			void reset()
			{
				this.inner = new Record.Specific(this.outer, DBD_GET);
				this.inner.pack(0);
				this.inner.pack(0);
				this.nstructs = 0;
				// The reply list is made only once, so after a split the reply returned by
				// complete collects every message.
				if (this.async == null)
				{
					this.async = new Record.RetrieveReply(this.outer);
				}
			}

			/// <summary>
			/// Seals and starts a new message when 12 or fewer bytes remain, so even exactly 12
			/// free bytes trigger a seal first. Then it packs the entry and returns this so appends
			/// can chain.
			/// </summary>
			virtual public Retrieve append(int tag, int sub, int count)
			{
				Retrieve r0 = this;
				if (Proxy.Specific.capacity(this.outer) - this.inner.length() <= 12)
				{
					r0.seal();
					r0.reset();
				}
				this.inner.pack(tag);
				this.inner.pack(sub);
				this.inner.pack(count);
				this.nstructs++;
				r0 = this;
				return r0;
			}

			/// <summary>
			/// Shorthand for a single item with sub 0.
			/// </summary>
			virtual public Retrieve append(int tag)
			{
                return append(tag, 0, 1);
			}

			/// <summary>
			/// Registers the shared reply list afresh for each message, so every split message has
			/// its own listener id that leads to the same list.
			/// </summary>
			void seal()
			{
				this.inner.poke(this.start + 0, this.outer.addListener(this.async, this.token));
				this.inner.poke(this.start + 4, this.nstructs);
				this.inner.send();
			}

			/// <summary>
			/// Sends the pending message even if it holds no entries (count 0), then clears inner
			/// and async so the builder is spent. The returned list gathers the replies to every
			/// message this builder sent.
			/// </summary>
			virtual public RetrieveReply complete()
			{
				Retrieve r0 = this;
				RetrieveReply i0 = this.async;
				r0.seal();
				this.inner = null;
				this.async = null;
				return i0;
			}
		}
		
        /// <summary>
        /// Packer for DBD_INSERT. Its header is four words: the listener id goes at start-16 and
        /// the entry count at start-8, while the second and fourth words stay zero.
        /// </summary>
        public class Insert : AttributeList
        {
            public readonly lornevia.toolkit.utility.AsyncReply async;
            readonly Object token;
            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            private Record outer;

            /// <summary>
            /// async is created once, after the base constructor has already run reset, so every
            /// sealed message registers this same AsyncReply.
            /// </summary>
            public Insert(Record outer, Object token) :
                base(outer, DBD_INSERT)
            {
                this.outer = outer;
                this.async = 
                    new lornevia.toolkit.utility.AsyncReply(outer);
                this.token = token;
            }

            public override void reset()
            {
                base.reset();
                this.inner.pack(0);
                this.inner.pack(0);
                this.inner.pack(0);
                this.inner.pack(0);
            }

            public override void seal()
            {
                this.inner.poke(this.start - 16, 
                    this.outer.addListener(this.async, this.token));
                this.inner.poke(this.start - 8, this.nstructs);
                base.seal();
            }

            /// <summary>
            /// Sends the final message and drops inner; the returned reply is shared by all
            /// messages of this insert.
            /// </summary>
            public virtual lornevia.toolkit.utility.AsyncReply complete()
            {
                this.seal();
                this.inner = null;
                return this.async;
            }
        }
        #endregion
		
        #region Reply
        /// <summary>
        ///  This class represents the asynchronous reply to retrieve 
        ///  database records.
        ///  This list will be complete when the final ack from the server
        ///  has been received.
        /// </summary>
        sealed class RetrieveReplyItem : Proxy.Reply, DatabaseProxy.AsyncReplyList.Completable
        {
            public readonly bool complete;
            public readonly Attribute[] attrs;
            /// <summary>
            /// After the common reply header it skips a word, reads the attribute count and a
            /// completion flag, skips another word, and parses that many Attributes. Items without
            /// the flag are intermediate parts of a larger answer.
            /// </summary>
            public RetrieveReplyItem(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.skipInt();
                int nattrs = message.getInt();
                complete = message.getInt() != 0;

                message.skipInt();
                // A negative count read from the message makes this array creation throw
                // OverflowException.
                attrs = new Attribute[nattrs];
                for (int i = 0; i < attrs.Length; i++)
                {
                    attrs[i] = new Attribute(message);
                }
            }

   
            /// <summary>
            /// Only the item that carries the completion flag goes through the base dispatch; the
            /// others call invoke().
            /// </summary>
            public override void dispatch()
            {
                if (complete)
                {
                    base.dispatch();
                }
                else
                {
                    invoke();
                }
            }

            /// <summary>
            /// Exposes the flag through DatabaseProxy.AsyncReplyList.Completable.
            /// </summary>
            public bool isComplete()
            {
                return complete;
            }
        }
        #endregion

        #region Reply Classes
        /// <summary>
        /// Reply list for a Retrieve. state gives nothing until the list reports completion, and
        /// then an iterator over all attributes of all items in arrival order.
        /// </summary>
        sealed public class RetrieveReply :
            DatabaseProxy.AsyncReplyList
        {
            public RetrieveReply(Proxy source) :
                base(source)
            {
            }

            /// <summary>
            /// Builds a new iterator on each call, so callers can walk the attributes more than
            /// once.
            /// </summary>
            public override Object state()
            {
                Object r0 = !isCompleted() ? 
                    (Object) null : (Object) new RetrieveReply.ItemIterator(replies);
                return r0;
            }

            /// <summary>
            /// Flattens the attribute arrays of successive RetrieveReplyItems into one sequence.
            /// reply is the item being read and cursor is the next index in it; reply is null
            /// between items.
            /// </summary>
            sealed class ItemIterator : java.util.Iterator
            {
                java.util.Iterator replies;
                RetrieveReplyItem reply;
                int cursor;

                public ItemIterator(java.util.List list)
                {
                    this.replies = list.iterator();
                }

                public void remove()
                {
                    throw new UnsupportedOperationException();
                }

                /// <summary>
                /// Skips items that have no attributes and resets cursor for each new item. For
                /// example, items holding 2, 0 and 1 attributes yield 3 attributes, with the empty
                /// item skipped. Every list element must be a RetrieveReplyItem, or the cast
                /// throws.
                /// </summary>
                public bool hasNext()
                {
                    while (this.reply == null)
                    {
                        this.cursor = 0;
                        if (!this.replies.hasNext())
                        {
                            return false;
                        }
                        RetrieveReply.ItemIterator l2 = this;
                        RetrieveReplyItem l1 = (RetrieveReplyItem) 
                            l2.replies.next();
                        l2.reply = l1;
                        if (this.reply.attrs.Length == 0)
                        {
                            this.reply = null;
                        }
                    }
                    return this.reply != null;
                }

                /// <summary>
                /// Returns the attribute at cursor and advances. On reaching the end of the current
                /// item it clears reply, so the next hasNext moves on to the following item.
                /// </summary>
                public Object next()
                {
                    if (!hasNext())
                    {
                        throw new NoSuchElementException();
                    }

                    RetrieveReply.ItemIterator l1 = this;
                    Attribute[] i0 = l1.reply.attrs;
                    int i1 = this.cursor;
                    Object r4;
                    l1.cursor = i1 + 1;
                    Attribute l2 = i0[i1];
                    if (this.cursor == this.reply.attrs.Length)
                    {
                        this.reply = null;
                    }
                    r4 = (Object) l2;
                    return r4;
                }
            }
        }
        #endregion

        #region Inner Classes
        #region Attribute Class

        public partial class Attribute
        {
            public readonly int tag;
            public readonly short type;
            public readonly int sub;
            public readonly int ofs;
            public readonly Object content;

            virtual public Object value()
            {
                return content;
            }

            /// <summary>
            /// Formats the hex tag, a comma and the type. (sub:ofs) is added only when both are
            /// non-zero, so sub 2 with ofs 0 prints neither. Strings are quoted, type 11 (DT_BULK)
            /// prints "&lt;bulk&gt;", and any other content must be an array, printed as
            /// comma-separated elements.
            /// </summary>
            public override String ToString()
            {
                StringBuffer l1 = new StringBuffer(
                    Integer.toHexString(this.tag)).append(',').append(
                    (int) this.type);
                if (this.sub != 0 && this.ofs != 0)
                {
                    l1.append('(').append(this.sub).append(':').append(
                        this.ofs).append(')');
                }
                l1.append(" = ");
                if (this.content is String)
                {
                    l1.append('"').append(this.content).append('"');
                }
                else if (this.type == 11)
                {
                    l1.append("<bulk>");
                }
                else
                {
                    int i0 = java.lang.reflect.Array.getLength(this.content);
                    for (int i1 = 0; i1 < i0; ++i1)
                    {
                        l1.append(java.lang.reflect.Array.get(
                            this.content, i1)).append(",");
                    }
                    // Drops the last character, which is the trailing comma; for an empty array it
                    // is instead the space after "=".
                    l1.setLength(l1.length() - 1);
                }
                return l1.ToString();
            }
        }
        #endregion

        #region InsertReply Class
        /// <summary>
        ///   Reply packet for asynchronous record creation.
        /// </summary>
        sealed public class InsertReply : Proxy.Reply
        {
            public readonly int status;
            public readonly int matches;
            public readonly int qualstat;
            public readonly int uid;
            /// <summary>
            /// Skips the leading word, then reads status, matches, qualstat and uid in that order.
            /// </summary>
            public InsertReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                this.status = message.getInt();
                this.matches = message.getInt();
                this.qualstat = message.getInt();
                this.uid = message.getInt();
            }
        }
        #endregion

        #region LockReply
        sealed public class LockReply :
            Proxy.Reply
        {
            public readonly LockStatus status;
            /// <summary>
            /// Skips the leading word and maps the next one through LockStatus.lookup.
            /// </summary>
            public LockReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                LockStatus l0 = LockStatus.lookup(message.getInt());
	             this.status = l0;
            }
        }
        #endregion

        #region LockInfoReply
        sealed public class LockInfoReply :
            Proxy.Reply
        {
            public readonly LockStatus status;
            public readonly Lock type;
            public readonly int count;
            public readonly bool self;
            /// <summary>
            /// After a skipped word it reads status, lock type, count and a self flag, where any
            /// non-zero word counts as true.
            /// </summary>
            public LockInfoReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                LockStatus l0 = LockStatus.lookup(message.getInt());
	             this.status = l0;
                Lock l2 = Lock.lookup(message.getInt());
	             this.type = l2;
                int value0 = message.getInt();
	             this.count = value0;
                int value1 = (message.getInt() != 0) ? 1 : 0;
	             this.self = value1 != 0;
            }
        }
        #endregion

        #region GetBulkReply
        sealed public class GetBulkReply :
            Proxy.Reply
        {
            readonly int status;
            public readonly int actual;
            public readonly int request;
            /// <summary>
            /// Reads status, actual and request after a skipped word. status stays private and is
            /// exposed only through success, which treats 0 as success.
            /// </summary>
            public GetBulkReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                int value0 = message.getInt();
	             this.status = value0;
                int value1 = message.getInt();
	             this.actual = value1;
                int value2 = message.getInt();
	             this.request = value2;
            }

            public bool success()
            {
                return this.status == 0;
            }
        }
        #endregion

        #region PutBulkReply
        sealed public class PutBulkReply :
            Proxy.Reply
        {
            public readonly int status;
            public PutBulkReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                int value0 = message.getInt();
	             this.status = value0;
            }

            public bool success()
            {
                return this.status == 0;
            }
        }
        #endregion

        #region PutUserBulkFileReply
        sealed public class PutUserBulkFileReply :
            Proxy.Reply
        {

            public readonly int tag;
            public readonly int frame;
            public readonly int status;
            /// <summary>
            /// Layout is a skipped word, tag, a skipped word, frame, status and a skipped trailing
            /// word; the buffer is read in sequence, so this order must match the message.
            /// </summary>
            public PutUserBulkFileReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                int value0 = message.getInt();
	             this.tag = value0;
                message.getInt();
                int value1 = message.getInt();
	             this.frame = value1;
                int value2 = message.getInt();
	             this.status = value2;
                message.getInt();

            }
            public bool success()
            {
                return this.status == 0;
            }
        }
        #endregion

        #region GetUserBulkFileReply
        sealed public class GetUserBulkFileReply :
            Proxy.Reply
        {
            public readonly int tag;
            public readonly int frame;
            public readonly int status;
            public readonly int offset;
            public readonly int length;
            public readonly String file;
            /// <summary>
            /// Layout is a skipped word, tag, a skipped word, frame, offset, length, status, a
            /// skipped word, then the file name as a string; the reads consume the buffer in
            /// sequence, so their order fixes the field mapping.
            /// </summary>
            public GetUserBulkFileReply(Record source, ReadBuffer message) :
                base(source, message)
            {
                message.getInt();
                int value0 = message.getInt();
	             this.tag = value0;
                message.getInt();
                int value1 = message.getInt();
	             this.frame = value1;
                int value2 = message.getInt();
	             this.offset = value2;
                int value3 = message.getInt();
	             this.length = value3;
                int value4 = message.getInt();
	             this.status = value4;
                message.getInt();
                String r9 = message.getString();
                this.file = r9;
            }

            public bool success()
            {
                return this.status == 0;
            }
        }
        #endregion
        #endregion

        #region LockStatus Class
        /// <summary>
        ///  Lock status codes.
        /// </summary>
        sealed public class LockStatus : Ordinal
        {
            /// <summary>
            /// Each constructor call passes ordinals to Ordinal, which lookup later searches by
            /// value.
            /// </summary>
            private LockStatus(System.String n, int v) :
                base(n, v, LockStatus.ordinals)
            {
            }

            static public LockStatus lookup(int value)
            {
                return (LockStatus) Ordinal.lookup(value, ordinals);
            }
            const int DBLOCK_GRANTED = 0;
            const int DBLOCK_DUPLICATE = 1;
            const int DBLOCK_UNAVAIL = 2;
            const int DBLOCK_READONLY = 3;
            const int DBLOCK_UNPROM = 4;
            const int DBLOCK_TIMEOUT = 5;
            const int DBLOCK_UNBOUND = 6;
            const int DBLOCK_USEERR = 7;
            const int DBLOCK_PARAMERR = 8;
            const int DBLOCK_SERVERR = 9;
            /// <summary>
            /// Static fields are initialized in textual order, so ordinals must stay declared above
            /// the instances; placed below them, it would still be null when their constructors
            /// pass it to Ordinal.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            // Locking status
            // The lock has been granted and is valid.
            static public readonly LockStatus Granted = new LockStatus("Granted", DBLOCK_GRANTED);
            // A lock has been requested by a client who already holds it.
            static public readonly LockStatus Duplicate = new LockStatus("Duplicate", DBLOCK_DUPLICATE);
            // The lock is unavailable.
            static public readonly LockStatus Unavailable = new LockStatus("Unavailable", DBLOCK_UNAVAIL);
            // The lock has been downgraded to Lock.Read because of insufficient permissions.
            static public readonly LockStatus ReadOnly = new LockStatus("ReadOnly", DBLOCK_READONLY);
            // The lock has been granted but is unpromotable.
            static public readonly LockStatus Unpromotable = new LockStatus("Unpromotable", DBLOCK_UNPROM);
            // The lock has expired since establishment.
            static public readonly LockStatus Expired = new LockStatus("Expired", DBLOCK_TIMEOUT);
            // The object was not bound when the lock request was made.
            static public readonly LockStatus Unbound = new LockStatus("Unbound", DBLOCK_UNBOUND);
            // Improper usage of the request.
            static public readonly LockStatus BadUsage = new LockStatus("BadUsage", DBLOCK_USEERR);
            // Improper parameter of the request.
            static public readonly LockStatus BadParam = new LockStatus("BadParam", DBLOCK_PARAMERR);
            // Internal server error.
            static public readonly LockStatus InternalError = new LockStatus("InternalError", DBLOCK_SERVERR);
        }
        #endregion
		
        #region Lock
        /// <summary>
        ///  Specifies the type of end-user lock requested on a Record.
        ///  Lock.Read specifies a Read-Lock
        ///  Lock.Write specifies a Write-lock
        /// </summary>
        sealed public class Lock : Ordinal
        {

            private Lock(System.String n, int v)
            : base(n, v, Lock.ordinals)
            {
            }

            static public Lock lookup(int value)
            {
                return (Lock) Ordinal.lookup(value, ordinals);
            }
            /// <summary>
            /// Wire values for lock types: lock() packs the chosen value, and LockInfoReply maps it
            /// back through lookup.
            /// </summary>
            const int DBD_NOLOCK = 0;
            const int DBD_READLOCK = 1;
            const int DBD_WRITELOCK = 2;
            /// <summary>
            /// The same ordering rule as in LockStatus applies: this must stay above None, Read and
            /// Write.
            /// </summary>
            private static readonly java.util.Vector ordinals = new java.util.Vector();
            // don't do any locking
            static public readonly Lock None = new Lock("None", DBD_NOLOCK);
            // Request non-exclusive record lock
            static public readonly Lock Read = new Lock("Read", DBD_READLOCK);
            // Request exclusive record lock
            static public readonly Lock Write = new Lock("Write", DBD_WRITELOCK);
        }
        #endregion
    }
}
