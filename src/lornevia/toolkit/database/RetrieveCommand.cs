/*
 * Collects columns of one table and fetches their values for a record, sending the column requests
 * in size-limited batches and decoding the replies into a map from attribute definition to data
 * attribute. The add overloads resolve tags, columns, definitions or mixed collections to columns
 * of the command's table and gather them in a hash set. retrieve builds a Result whose constructor
 * packs and sends the batches at once, registering its Sink as the record's listener before the
 * first send. The Sink decodes each reply batch straight into the Result's entries, keeping bulk
 * values as byte buffers until the batch flagged complete arrives; it then unpacks them and
 * completes the Result. Until completion the Result's accessors report null, zero or no entry.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.util;
using java.io;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.util;

namespace lornevia.toolkit.database
{
	public class RetrieveCommand : Command
	{
		/// <summary>
		/// Columns to request, filled by the add overloads; being a hash set, its iteration order,
		/// and so the order of requests in the batches, need not match the order of adding.
		/// </summary>
		private readonly java.util.Set @params;

        /// <summary>
        /// Message code given to every request batch that Result.pack starts.
        /// </summary>
        private const int DBD_GET = 1203;

		public RetrieveCommand(Schema.Table table) : base(table)
		{
			this.@params = new java.util.HashSet();
		}

		/// <summary>
		/// Adds the tags in order; an unknown tag throws at that point, leaving the earlier tags
		/// already added.
		/// </summary>
		public virtual RetrieveCommand add(int[] tags)
		{
			for (int i = 0; i < tags.Length; i++)
			{
				add(tags[i]);
			}
			return this;
		}

		/// <summary>
		/// Resolves the tag through the infospace's attribute definitions, then to this table's
		/// column.
		/// </summary>
		public virtual RetrieveCommand add(int tag)
		{
			return add(ContextBroker.infospace().getAttributeDefinition(tag));
		}

		/// <summary>
		/// The column is looked up again in this command's table by its definition, so a column
		/// whose definition this table lacks is rejected.
		/// </summary>
		public virtual RetrieveCommand add(Schema.Column column)
		{
			return add(column.definition);
		}

		/// <summary>
		/// Every overload ends here: the definition must map to a column of this command's table,
		/// else IllegalArgumentException names it; on success the column joins the set and the
		/// command is returned for chaining.
		/// </summary>
		public virtual RetrieveCommand add(AttributeDefinition dad)
		{
			Schema.Column column = table.column(dad);
			if (column == null)
			{
				throw new IllegalArgumentException("illegal column " + Command.qname(dad));
			}
			else
			{
				@params.add(column);
				return this;
			}
		}

		/// <summary>
		/// Accepts a mixed collection: columns and definitions go through the definition overload,
		/// and any other element is cast to Integer and treated as a tag.
		/// </summary>
		public virtual RetrieveCommand add(Collection collection)
		{
			Iterator iterator = collection.iterator();
			while (iterator.hasNext())
			{
				object obj = iterator.next();
				if (obj is Schema.Column)
				{
					add(((Schema.Column)obj).definition);
				}
				else if (obj is AttributeDefinition)
				{
					add((AttributeDefinition)obj);
				}
				else
				{
					add(((Integer)obj).intValue());
				}
			}
			return this;
		}

		public virtual Result retrieve(Record record)
		{
			return retrieve(record, null);
		}

		/// <summary>
		/// The request is already sent while the Result is constructed, so the returned object is
		/// waiting for replies; the token is handed to the base result unchanged.
		/// </summary>
		public virtual Result retrieve(Record record, object token)
		{
			return new Result(table, record, @params, token);
		}

		/// <summary>
		/// Holds the values of one retrieval and drives its request and reply traffic through pack,
		/// send and the Sink.
		/// </summary>
		public sealed class Result : Command.CommandResult 
        {
            public readonly Record record;

            /// <summary>
            /// Maps each AttributeDefinition to its DataAttribute or, for a bulk column still
            /// arriving, to a WriteBuffer that grows across batches until unpackBulks replaces it.
            /// </summary>
            private readonly Map entries;

            private readonly Sink sink;
            /// <summary>
            /// Listener key returned by the record; int.MinValue until send() registers the sink
            /// for the first batch.
            /// </summary>
            private int key;
            /// <summary>
            /// Read-only view of entries, so callers of state() and values() see later changes but
            /// cannot make them.
            /// </summary>
            private object outcome;

            /// <summary>
            /// Bytes one column request takes in a batch: the three ints pack writes (tag, zero,
            /// count).
            /// </summary>
            private const int sz_dbdRequest = 12;

            private Logger logger()
            {
                return Logger.getLogger(Class.FromType(typeof(RetrieveCommand)));
            }

            /// <summary>
            /// Bridges the record's replies to its Result: construct decodes each raw batch into
            /// entries, and occurred completes the Result when a reply flagged complete is
            /// delivered.
            /// </summary>
            private class Sink : Proxy.Listener, DatabaseProxy.ReplyConstructor
            {
                [EditorBrowsable(EditorBrowsableState.Never)]
                private Result result;

                public virtual void occurred(Proxy.Message message)
                {
                    // The cast expects the message to be the InternalReply that construct built.
                    if (((Result.InternalReply)message).complete)
                    {
                        result.complete();
                    }
                }

                /// <summary>
                /// Reads one batch of retrieved values: strings and numbers become attributes of
                /// their column, bulk values are kept as buffers until the last batch (flagged
                /// complete) has come, when they are unpacked.
                /// </summary>
                public virtual Proxy.Reply construct(DatabaseProxy proxy, ReadBuffer message)
                {
                    InternalReply reply = new InternalReply(proxy, message);
                    // The reply header is four ints: one skipped, the entry count, the complete
                    // flag, and one more skipped.
                    message.skipInt();
                    int count = message.getInt();
                    reply.complete = message.getInt() != 0;
                    message.skipInt();
                    // Each entry is a tag int, a type short, a short and an int that are skipped,
                    // and the byte length, followed by the value padded to 8 bytes.
                    for (int i = 0; i < count; i++)
                    {
                        int tag = message.getInt();
                        short type = message.getShort();
                        message.getShort();
                        message.getInt();
                        int length = message.getInt();
                        Schema.Column column = result.table.column(tag);
                        // A tag not in this table still has its value bytes read and dropped, so
                        // the reader stays in step with the next entry.
                        if (column == null)
                        {
                            message.getBytes(length);
                        }
                        else if (Command.isStringDT(type))
                        {
                            // getByteArray copies up to length bytes, stopping at the first zero,
                            // and rewinds; the next read then moves past the full length. E.g.
                            // length 8 holding two characters then zeros gives an 8-byte array,
                            // end = 2 and a two-character string.
                            sbyte[] text = result.getByteArray(length, message);
                            message.getBytes(length);
                            int end = 0;
                            while (end < text.Length && text[end] != 0)
                                end++;
                            // An empty string, whose first byte is zero, adds no entry.
                            if (end > 0)
                            {
                                DataAttribute da = ContextBroker.infospace().createDataAttribute(column.definition);
                                DataCluster.addValueToAttribute(da, com.ms.vjsharp.lang.StringImpl.createString(text, 0, end));
                                result.entries.put(column.definition, da);
                            }
                        }
                        else if (Command.isNumberDT(type))
                        {
                            DataAttribute da = ContextBroker.infospace().createDataAttribute(column.definition);
                            // The value count is the byte length over the type's element size,
                            // e.g. 12 bytes of a 4-byte type give 3 values; each is read as double
                            // for float and double attributes and as int otherwise. The entry is
                            // put even when there are no values.
                            int n = length / Command.DT_size[type];
                            for (int k = 0; k < n; k++)
                            {
                                if (da is FloatAttribute || da is DoubleAttribute)
                                    da.add(unpackDouble(message, type));
                                else
                                    da.add(unpackInt(message, type));
                            }
                            result.entries.put(column.definition, da);
                        }
                        else
                        {
                            // Bulk values may span batches: the first piece creates a buffer sized
                            // to it, and later pieces for the same column are appended.
                            WriteBuffer bulk = (WriteBuffer) result.entries.get(column.definition);
                            if (bulk == null)
                            {
                                bulk = new WriteBuffer(length);
                                result.entries.put(column.definition, bulk);
                            }
                            bulk.put(message.getBytes(length));
                        }
                        // Entries start on 8-byte boundaries, so the padding after each value is
                        // skipped here.
                        message.align(8);
                    }
                    // Bulk buffers are whole only after the final batch, so they are turned into
                    // attributes here, before that reply is returned.
                    if (reply.complete)
                        result.unpackBulks();
                    return reply;
                }

                public Sink(Result result)
                {
                    this.result = result;
                    if (result == null)
                    {
                        ObjectImpl.getClass(result);
                    }
                }
            }

            /// <summary>
            /// Reply for one batch; complete starts true and construct overwrites it from the
            /// header.
            /// </summary>
            private class InternalReply : Proxy.Reply
            {
                public bool complete;

                public InternalReply(DatabaseProxy source, ReadBuffer message) : base(source, message)
                {
                    complete = true;
                }

                /// <summary>
                /// Batches not flagged complete stop here; only the final one goes on to the base
                /// dispatch.
                /// </summary>
                public override void dispatch()
                {
                    if (complete)
                    {
                        base.dispatch();
                    }
                }
            }

            /// <summary>
            /// Packs each column into the current batch as it iterates, with pack sending full
            /// batches and opening new ones.
            /// </summary>
            public Result(Schema.Table table, Record source, Set @params, object token) : base(table, token)
            {
                Result result = this;
                key = int.MinValue;
                record = source;
                entries = new HashMap();
                outcome = java.util.Collections.unmodifiableMap(entries);
                sink = new Result.Sink(this);
                Record.Specific specific = null;
                Iterator iterator = @params.iterator();
                while (iterator.hasNext())
                {
                    Schema.Column column = (Schema.Column)iterator.next();
                    specific = result.pack(specific, column);
                }
                // The last batch is still open after the loop and is sent here. With an empty
                // column set there is no batch, and the result completes with an empty map.
                if (specific != null)
                {
                    result.send(specific);
                }
                else
                {
                    result.complete();
                }
            }

            public override void complete()
            {
                base.complete();
            }

            /// <summary>
            /// Null until completed, then the read-only view of entries.
            /// </summary>
            public override object state()
            {
                return !isCompleted() ? null : outcome;
            }

            /// <summary>
            /// Null before completion, EMPTY_MAP when outcome is an exception, otherwise the
            /// read-only view of entries.
            /// </summary>
            public Map values()
            {
                Map map;
                if (isCompleted())
                {
                    if (outcome is java.lang.Exception)
                    {
                        map = Command.EMPTY_MAP;
                    }
                    else
                    {
                        map = (Map)outcome;
                    }
                }
                else
                {
                    map = null;
                }
                return map;
            }

            /// <summary>
            /// Zero until completed.
            /// </summary>
            public int size()
            {
                return !isCompleted() ? 0 : !(outcome is java.lang.Exception) ? entries.size() : 0;
            }

            /// <summary>
            /// Null until completed, and for a definition with no retrieved value.
            /// </summary>
            public DataAttribute get(AttributeDefinition dad)
            {
                return !isCompleted() ? null : !(outcome is java.lang.Exception) ? (DataAttribute)entries.get(dad) : null;
            }

            /// <summary>
            /// Appends one 12-byte request. If the open batch has 12 bytes or fewer of capacity
            /// left, e.g. exactly 12, it is sent first and a new one is started, so the returned
            /// batch always has the new request in it.
            /// </summary>
            private Record.Specific pack(Record.Specific inner, Schema.Column column)
            {
                Result result = this;
                int free;
                if (inner != null)
                {
                    free = capacity - inner.length();
                    if (free <= sz_dbdRequest)
                    {
                        result.send(inner);
                        inner = null;
                    }
                }
                if (inner == null)
                {
                    inner = new Record.Specific(record, DBD_GET);
                    // Two zero ints reserve room for the listener key and request count that
                    // send() pokes in.
                    inner.pack(0);
                    inner.pack(0);
                }
                inner.pack(column.tag);
                inner.pack(0);
                // Non-number columns ask for one value, number columns for column.occurs values.
                inner.pack(!Command.isNumberDT(column.type) ? 1 : column.occurs);
                return inner;
            }

            /// <summary>
            /// Registers the sink on the record for the first batch only and reuses the key for the
            /// rest. The count is (length − 16) / 12 with integer division, e.g. a length of 48
            /// gives 32 / 12 = 2.
            /// </summary>
            private void send(Record.Specific inner)
            {
                if (key == int.MinValue)
                {
                    key = record.addListener(sink, null);
                }
                inner.poke(16, key);
                inner.poke(20, (inner.length() - 16) / sz_dbdRequest);
                inner.send();
            }

            /// <summary>
            /// Returns a zero-filled array of len bytes holding the bytes before the first zero
            /// within len, then restores the read position so the caller skips the whole value
            /// itself; a negative len throws NegativeArraySizeException.
            /// </summary>
            private sbyte[] getByteArray(int len, ReadBuffer message)
            {
                sbyte[] bytes;
                int count;
                int start;
                sbyte value;
                int size = len;
                if (size < 0)
                {
                    throw new NegativeArraySizeException();
                }
                bytes = new sbyte[size];
                count = 0;
                start = message.offset();
                while (count < len)
                {
                    value = message.getByte();
                    if (value == 0)
                    {
                        break;
                    }
                    else
                    {
                        bytes[count] = value;
                        count++;
                    }
                }
                message.position(start);
                return bytes;
            }

            /// <summary>
            /// Reads one value of the wire type code as int: 1 byte, 2 short, 3 and 12 int, 5 float
            /// and 6 double converted by Utilities; the nested switch in default covers 3, 5 and 6,
            /// and any other code throws IllegalStateException.
            /// </summary>
            private static int unpackInt(ReadBuffer mess, int type)
            {
                int num;
                switch (type)
                {
                    case 1:
                        {
                            num = mess.getByte();
                            break;
                        }
                    case 2:
                        {
                            num = mess.getShort();
                            break;
                        }
                    default:
                        {
                            switch (type)
                            {
                                case 3:
                                    {
                                        num = mess.getInt();
                                        break;
                                    }
                                case 5:
                                    {
                                        num = Utilities.floatToInt(mess.getFloat());
                                        break;
                                    }
                                case 6:
                                    {
                                        num = Utilities.doubleToInt(mess.getDouble());
                                        break;
                                    }
                                default:
                                    {
                                        throw new IllegalStateException("unsupported int marshalling: " + type);
                                    }
                            }
                            break;
                        }
                    case 12:
                        {
                            num = mess.getInt();
                            break;
                        }
                }
                return num;
            }

            /// <summary>
            /// Same type codes as unpackInt, widened to double; code 6 is returned as read.
            /// </summary>
            private static double unpackDouble(ReadBuffer mess, int type)
            {
                double num;
                switch (type)
                {
                    case 1:
                        {
                            num = (double)mess.getByte();
                            break;
                        }
                    case 2:
                        {
                            num = (double)mess.getShort();
                            break;
                        }
                    default:
                        {
                            switch (type)
                            {
                                case 3:
                                    {
                                        num = (double)mess.getInt();
                                        break;
                                    }
                                case 5:
                                    {
                                        num = (double)mess.getFloat();
                                        break;
                                    }
                                case 6:
                                    {
                                        num = mess.getDouble();
                                        break;
                                    }
                                default:
                                    {
                                        throw new IllegalStateException("unsupported float marshalling: " + type);
                                    }
                            }
                            break;
                        }
                    case 12:
                        {
                            num = (double)mess.getInt();
                            break;
                        }
                }
                return num;
            }

            /// <summary>
            /// Turns each WriteBuffer entry into a data attribute in place. Empty buffers are
            /// removed, as are unhandled type codes, which are also logged. Numeric codes read
            /// bytes / element size values capped at the attribute's maxOccurs, e.g. a 10-byte
            /// buffer for code 8 gives 2 ints, leaving 2 bytes unread.
            /// </summary>
            private void unpackBulks()
            {
                Result result = this;
                // Created on the first 512 entry and reused for later ones.
                DcmReader dcmReader = null;
                DataSet dataSet = null;
                Iterator itEntry = result.entries.entrySet().iterator();
                while (itEntry.hasNext())
                {
                    java.util.Map.Entry entrySD = (java.util.Map.Entry)itEntry.next();
                    if (entrySD.getValue() is WriteBuffer)
                    {
                        WriteBuffer bulk = (WriteBuffer) entrySD.getValue();
                        if (bulk.length() == 0)
                        {
                            itEntry.remove();
                        }
                        else
                        {
                            AttributeDefinition definitionAD = (AttributeDefinition)entrySD.getKey();
                            DataAttribute dataAttributeDA = null;
                            DcmIO dcmIO;
                            BulkBuffer.Reader reader;
                            int count;
                            switch (definitionAD.getTypeCode())
                            {
                                // Keeps the raw bytes, wrapped in a BulkBuffer, as the attribute's
                                // value.
                                case 1024:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, 1024);
                                    dataAttributeDA.set(new BulkBuffer(bulk));
                                    break;
                                // Parses the bytes as a DICOM sequence for the entry's tag into
                                // the scratch data set and takes the resulting attribute out of
                                // it.
                                case 512:
                                    try
                                    {
                                        if (dcmReader == null)
                                        {
                                            dcmReader = new DcmReader();
                                            dataSet = ContextBroker.infospace().createDataSet(Command.dsdCode);
                                        }
                                        dcmIO = new DcmIO(new ByteArrayInputStream(bulk.array()), bulk.length());
                                        dcmIO.setPosition((long) 0);
                                        dcmReader.readSequence(dataSet, dcmIO, definitionAD.getTag());
                                        dataAttributeDA = dataSet.remove(definitionAD.getTag());
                                    }
                                    finally
                                    {
                                        // Cleared even when reading fails, so the next 512 entry
                                        // starts from an empty data set.
                                        dataSet.clear();
                                    }
                                    break;
                                // One value per buffer byte.
                                case 1:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, definitionAD.getTypeCode());
                                    reader = new BulkBuffer.Reader(new BulkBuffer(bulk));
                                    count = reader.length();
                                    if (count > dataAttributeDA.maxOccurs())
                                    {
                                        count = dataAttributeDA.maxOccurs();
                                    }
                                    for (int i = 0; i < count; i++)
                                    {
                                        ((ByteAttribute) dataAttributeDA).add((int)reader.getByte());
                                    }
                                    break;
                                // Two bytes per value, read as shorts.
                                case 2:
                                case 4:
                                case 6:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, definitionAD.getTypeCode());
                                    reader = new BulkBuffer.Reader(new BulkBuffer(bulk));
                                    count = reader.length() / 2;
                                    if (count > dataAttributeDA.maxOccurs())
                                    {
                                        count = dataAttributeDA.maxOccurs();
                                    }
                                    for (int i = 0; i < count; i++)
                                    {
                                        ((ShortAttribute) dataAttributeDA).add((int)reader.getShort());
                                    }
                                    break;
                                // Four bytes per value, read as ints.
                                case 8:
                                case 16:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, definitionAD.getTypeCode());
                                    reader = new BulkBuffer.Reader(new BulkBuffer(bulk));
                                    count = reader.length() / 4;
                                    if (count > dataAttributeDA.maxOccurs())
                                    {
                                        count = dataAttributeDA.maxOccurs();
                                    }
                                    for (int i = 0; i < count; i++)
                                    {
                                        ((IntAttribute) dataAttributeDA).add(reader.getInt());
                                    }
                                    break;
                                // Four bytes per value, read as floats and widened to double.
                                case 64:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, definitionAD.getTypeCode());
                                    reader = new BulkBuffer.Reader(new BulkBuffer(bulk));
                                    count = reader.length() / 4;
                                    if (count > dataAttributeDA.maxOccurs())
                                    {
                                        count = dataAttributeDA.maxOccurs();
                                    }
                                    for (int i = 0; i < count; i++)
                                    {
                                        ((FloatAttribute) dataAttributeDA).add((double)reader.getFloat());
                                    }
                                    break;
                                // Eight bytes per value, read as doubles.
                                case 128:
                                    dataAttributeDA = ContextBroker.infospace().createDataAttribute(definitionAD, definitionAD.getTypeCode());
                                    reader = new BulkBuffer.Reader(new BulkBuffer(bulk));
                                    count = reader.length() / 8;
                                    if (count > dataAttributeDA.maxOccurs())
                                    {
                                        count = dataAttributeDA.maxOccurs();
                                    }
                                    for (int i = 0; i < count; i++)
                                    {
                                        ((DoubleAttribute) dataAttributeDA).add(reader.getDouble());
                                    }
                                    break;
                                // continue skips setValue, as the entry has just been removed.
                                default:
                                    result.logger().error("unsupported marshalling: " + (object)result.table.column(definitionAD));
                                    itEntry.remove();
                                    continue;
                            }
                            // Replaces the buffer with the attribute through the iterator's own
                            // entry.
                            entrySD.setValue(dataAttributeDA);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Presents an in-memory WriteBuffer as a BulkMapping: no file name, offset 0, the written
        /// length, and no native address; Reader and Writer give typed access to the same store.
        /// </summary>
        private class BulkBuffer : BulkMapping
        {
            private readonly WriteBuffer store;

            public BulkBuffer(WriteBuffer store)
            {
                this.store = store;
            }

            public virtual bool canRead()
            {
                return true;
            }

            public virtual bool canWrite()
            {
                return true;
            }

            public virtual string getFileName()
            {
                return (string) null;
            }

            public virtual int getOffset()
            {
                return 0;
            }

            public virtual int getLength()
            {
                return store.length();
            }

            /// <summary>
            /// Memory-only data has no address to hand out, so this throws
            /// UnsupportedOperationException, and releaseAddress has nothing to release.
            /// </summary>
            public virtual long obtainAddress()
            {
                throw new UnsupportedOperationException();
            }

            public virtual void releaseAddress()
            {
            }

            /// <summary>
            /// A fixed UID, the DICOM Implicit VR Little Endian transfer syntax.
            /// </summary>
            public virtual string getTransferSyntax()
            {
                return "1.2.840.10008.1.2";
            }

            /// <summary>
            /// Disposes the wrapped store itself, the same WriteBuffer passed to the constructor,
            /// not a copy.
            /// </summary>
            public virtual void dispose()
            {
                store.dispose();
            }

            public class Writer
            {
                [EditorBrowsable(EditorBrowsableState.Never)]
                private BulkBuffer owner;

                public virtual BulkBuffer.Writer putByte(sbyte value)
                {
                    owner.store.putByte(value);
                    return this;
                }

                public virtual BulkBuffer.Writer putShort(short value)
                {
                    owner.store.putShort(value);
                    return this;
                }

                public virtual BulkBuffer.Writer putInt(int value)
                {
                    owner.store.putInt(value);
                    return this;
                }

                public virtual BulkBuffer.Writer putFloat(float value)
                {
                    owner.store.putFloat(value);
                    return this;
                }

                /// <summary>
                /// Doubles go through putDoubleNotAligned; any padding is left to align().
                /// </summary>
                public virtual BulkBuffer.Writer putDouble(double value)
                {
                    owner.store.putDoubleNotAligned(value);
                    return this;
                }

                /// <summary>
                /// Moves the position to the next multiple of boundary at or above the written
                /// length: length 13 with boundary 8 gives (13 + 7) / 8 × 8 = 16; boundaries of 1
                /// or less change nothing.
                /// </summary>
                public virtual BulkBuffer.Writer align(int boundary)
                {
                    if (boundary > 1)
                    {
                        owner.store.position((owner.store.length() + boundary - 1) / boundary * boundary);
                    }
                    return this;
                }

                public virtual BulkBuffer.Writer clear()
                {
                    owner.store.reset();
                    return this;
                }

                public virtual int length()
                {
                    return owner.store.length();
                }

                public Writer(BulkBuffer owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                }
            }

            /// <summary>
            /// Reads typed values from position 0 over the store's backing array; length() is the
            /// ReadBuffer's length over that array, which unpackBulks uses to count elements.
            /// </summary>
            public class Reader
            {
                private ReadBuffer inner;

                [EditorBrowsable(EditorBrowsableState.Never)]
                private BulkBuffer owner;

                public Reader(BulkBuffer owner)
                {
                    this.owner = owner;
                    if (owner == null)
                    {
                        ObjectImpl.getClass(owner);
                    }
                    inner = new ReadBuffer(owner.store.array());
                }

                public virtual sbyte getByte()
                {
                    return inner.getByte();
                }

                public virtual short getShort()
                {
                    return inner.getShort();
                }

                public virtual int getInt()
                {
                    return inner.getInt();
                }

                public virtual float getFloat()
                {
                    return inner.getFloat();
                }

                public virtual double getDouble()
                {
                    return inner.getDouble();
                }

                public virtual int position()
                {
                    return inner.offset();
                }

                public virtual int remaining()
                {
                    return inner.remaining();
                }

                public virtual int length()
                {
                    return inner.length;
                }

                public virtual void position(int newpos)
                {
                    inner.position(newpos);
                }

                /// <summary>
                /// Same rounding as Writer.align but from the read offset, e.g. offset 5 goes to 8
                /// for boundary 4; a boundary below 1 is ignored.
                /// </summary>
                public virtual void align(int boundary)
                {
                    if (boundary < 1)
                    {
                        return;
                    }
                    inner.position((inner.offset() + boundary - 1) / boundary * boundary);
                }
            }
        }
	}
}
