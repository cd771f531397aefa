/*
 * Builds and runs a database store for one table row. Attributes given to StoreCommand are sorted
 * by their table column into key and non-key maps, and store hands them to a Result that marshals
 * each value into size-limited binary messages made of items. Without an existing record, the
 * Result first sends only the key values as an insert, and its Sink reads each reply to record a
 * uid or an error. Once every sent message has been answered, a new record gets its non-key values
 * in a second store pass; an already existing one is either finished or, with override set,
 * reselected and then written. With an existing record the values are sent as a store straight
 * away, and strings, numbers and bulk data each have their own packer sharing one item header and
 * footer layout.
 */
using System;

namespace lornevia.toolkit.database
{
	using com.ms.vjsharp.cor;

	using com.ms.vjsharp.lang;

	using com.ms.vjsharp.util;

	using lornevia.core;

	using lornevia.data;

	using lornevia.data.dicom;

	using lornevia.data.model;

	using lornevia.util;

	using java.io;

	using java.lang;

	using java.nio;

	using java.util;

	/// <summary>
	/// Holds the values of one pending store, keyed by Schema.Column: attributes whose column is
	/// one of the table's keys go to keys, all other mapped attributes to data, and setting the
	/// same column again replaces the earlier attribute.
	/// </summary>
	public sealed class StoreCommand : Command
	{
		/// <summary>
		/// Copied into each Result when it is created; when true and there are non-key values, an
		/// insert that finds an existing record reselects it and writes those values instead of
		/// stopping.
		/// </summary>
		private bool overrideFlag;

		public readonly HashMap keys;

		public readonly HashMap data;

		/// <summary>
		/// Message codes passed to Record.Specific; Result's code field holds one of them, which
		/// also selects the map execute packs and the header layout packHeader writes.
		/// </summary>
		private const int DBD_STORE = 1202;

		private const int DBD_INSERT = 1206;

		public StoreCommand(Schema.Table table) : base(table)
		{
			this.keys = new HashMap();
			this.data = new HashMap();
			this.overrideFlag = false;
			this.clear();
		}

		public void clear()
		{
			this.keys.clear();
			this.data.clear();
		}

		/// <summary>
		/// Returns false and stores nothing when the table has no column for the attribute's
		/// definition; a column of type 12 is rejected with an IllegalArgumentException.
		/// </summary>
		public bool set(DataAttribute att)
		{
			Schema.Column column = this.table.column(att.definition());
			bool flag;
			if (column == null)
			{
				flag = false;
			}
			else
			{
				if (column.type == 12)
				{
					throw new IllegalArgumentException(new StringBuffer().append("illegal column ").append(att.name()).ToString());
				}
				if (this.table.keys().contains(column))
				{
					this.keys.put(column, att);
				}
				else
				{
					this.data.put(column, att);
				}
				flag = true;
			}
			return flag;
		}

		/// <summary>
		/// Every element must be a DataAttribute; returns true if at least one was mapped, false
		/// for an empty collection.
		/// </summary>
		public bool set(Collection atts)
		{
			bool result = false;
			Iterator it = atts.iterator();
			while (it.hasNext())
			{
				// set is evaluated before the ||, so every element is tried even after an earlier
				// success.
				result = (this.set((DataAttribute) it.next()) || result);
			}
			return result;
		}

		/// <summary>
		/// Looks in the key map first and then in the data map; null when the tag has no column or
		/// no value was set for it.
		/// </summary>
		public DataAttribute get(int tag)
		{
			Schema.Column column = this.table.column(tag);
			DataAttribute result;
			if (column == null)
			{
				result = null;
			}
			else
			{
				DataAttribute att = (DataAttribute) this.keys.get(column);
				bool cond = att == null;
				if (cond)
				{
					att = (DataAttribute) this.data.get(column);
				}
				result = att;
			}
			return result;
		}

		public DataAttribute get(AttributeDefinition dad)
		{
			return this.get(dad.getTag());
		}

		/// <summary>
		/// Only Results created after this call see the new value, since the Result constructor
		/// copies the flag.
		/// </summary>
		public void @override(bool @override)
		{
			this.overrideFlag = @override;
		}

		public bool @override()
		{
			bool result = this.overrideFlag;
			return result;
		}

		public StoreCommand.Result store(Record @record)
		{
			return this.store(@record, null);
		}

		/// <summary>
		/// The token goes to the CommandResult base; for an insert the returned Result is completed
		/// later by its Sink, so callers check completion before reading state or uid.
		/// </summary>
		public StoreCommand.Result store(Record @record, object token)
		{
			return new StoreCommand.Result(this.table, @record, this, token).execute();
		}

		/// <summary>
		/// A bulk made of several frames; packBulk writes the frames in turn and, when given, fills
		/// the offset vector with each frame's start offset and the pixel byte attribute with the
		/// total length.
		/// </summary>
		public interface FrameVector : EncodedBulk
		{
			int size();

			object get(int i);

			IntAttribute offsetVectorAttribute();

			IntAttribute pixelBytesAttribute();
		}

		public sealed class Result : Command.CommandResult
		{
			/// <summary>
			/// Values of status: 0 while a new record is being inserted, 1 once the record is known
			/// to exist, -1 after a reply reported an error.
			/// </summary>
			private const int STATUS_INSERT = 0;

			private const int STATUS_UPDATE = 1;

			private const int STATUS_ERROR = -1;

			/// <summary>
			/// Holds the key values packed by the insert pass; it is empty for a store into an
			/// existing record, whose data map then also carries the keys.
			/// </summary>
			private readonly Map keys;

			private readonly Map data;

			private readonly StoreCommand.Result.Sink sink;

			private readonly bool @override;

			public Record @record;

			/// <summary>
			/// Set by the constructor and by Sink.construct, and read by Sink.occurred to choose
			/// the next step.
			/// </summary>
			private volatile int status;

			/// <summary>
			/// Switched from DBD_INSERT to DBD_STORE once the insert pass is done, so the next
			/// execute packs the data map and completes.
			/// </summary>
			private int code;

			/// <summary>
			/// Messages sent and not yet answered: send adds one, Sink.occurred subtracts one, and
			/// the next step starts only when it is back at zero.
			/// </summary>
			private int count;

			/// <summary>
			/// Either an IntAttribute with the record's uid or a DatabaseConnection.Exception;
			/// state and uid expose it only after completion.
			/// </summary>
			private object outcome;

			/// <summary>
			/// When fewer than this many bytes remain in the current message, packHeader sends it
			/// and starts another.
			/// </summary>
			private const int sz_Ensure = 512;

			private const int BUFSIZE = 65536;

			/// <summary>
			/// Running byte position inside the bulk value being packed; reset per bulk column and
			/// used as each chunk's header ofs, so chunks of later frames continue after earlier
			/// ones.
			/// </summary>
			private int offset;

			private Logger logger()
			{
				return Logger.getLogger(Class.FromType(typeof(StoreCommand)));
			}

			/// <summary>
			/// Without a source a new Record is made and all table keys must have values, else
			/// "ambiguous qualification" is thrown; with a source the keys are merged into data and
			/// written with the other values.
			/// </summary>
			public Result(Schema.Table table, Record source, StoreCommand command, object token) : base(table, token)
			{
				this.code = StoreCommand.DBD_INSERT;
				this.@override = command.overrideFlag;
				this.sink = new StoreCommand.Result.Sink(this);
				this.@record = (source == null ? Record.newInstance(table) : source);
				bool cond = source == null;
				if (cond)
				{
					bool cond2 = command.keys.size() != table.keys().size();
					if (cond2)
					{
						throw new IllegalArgumentException("ambiguous qualification");
					}
					this.status = 0;
					this.code = StoreCommand.DBD_INSERT;
					this.keys = (Map) command.keys.MemberwiseClone();
					this.data = (Map) command.data.MemberwiseClone();
				}
				else
				{
					this.status = 1;
					this.code = StoreCommand.DBD_STORE;
					this.keys = Command.EMPTY_MAP;
					this.data = (Map) command.data.MemberwiseClone();
					this.data.putAll(command.keys);
				}
			}

			public override void complete()
			{
				base.complete();
			}

			public override object state()
			{
				return (!base.isCompleted()) ? null : this.outcome;
			}

			/// <summary>
			/// Null until completion and whenever the outcome is an exception, including the
			/// SUCCESS-status one used when the reply carried no uid.
			/// </summary>
			public IntAttribute uid()
			{
				return (!base.isCompleted() || !(this.outcome is IntAttribute)) ? null : ((IntAttribute) this.outcome);
			}

			/// <summary>
			/// Packers send full messages on the way; the last partly filled one is sent here. A
			/// store pass completes the Result at once, while an insert pass waits for the Sink to
			/// see all replies.
			/// </summary>
			public StoreCommand.Result execute()
			{
				StoreCommand.Result rslt = this;
				Record.Specific inner = null;
				bool cond = this.code == StoreCommand.DBD_INSERT;
				if (cond)
				{
					Iterator it = this.keys.entrySet().iterator();
					while (it.hasNext())
					{
						Map.Entry e = (Map.Entry) it.next();
						inner = rslt.packEntry(inner, (Schema.Column) e.getKey(), (DataAttribute) e.getValue());
					}
				}
				else
				{
					Iterator it2 = this.data.entrySet().iterator();
					while (it2.hasNext())
					{
						Map.Entry e2 = (Map.Entry) it2.next();
						inner = rslt.packEntry(inner, (Schema.Column) e2.getKey(), (DataAttribute) e2.getValue());
					}
				}
				// inner is null when nothing was packed since the last send.
				bool cond2 = inner != null;
				if (cond2)
				{
					rslt.send(inner);
				}
				bool cond3 = this.code == StoreCommand.DBD_STORE;
				if (cond3)
				{
					base.complete();
				}
				return this;
			}

			/// <summary>
			/// Flushes the current message when fewer than sz_Ensure bytes are left and opens a new
			/// one with the pass-specific header when needed. Each item then carries the column tag
			/// and type, sub, ofs and a zero length slot whose position is kept in inner.offset for
			/// packFooter.
			/// </summary>
			private Record.Specific packHeader(Record.Specific inner, Schema.Column column, int sub, int ofs)
			{
				StoreCommand.Result rslt = this;
				bool cond = inner != null;
				if (cond)
				{
					bool cond2 = this.capacity - inner.length() < sz_Ensure;
					if (cond2)
					{
						inner = rslt.send(inner);
					}
				}
				bool cond3 = inner == null;
				if (cond3)
				{
					// send later overwrites the values at byte offsets 16 and 24 (insert) or 16
					// (store) of this message.
					inner = new Record.Specific(this.@record, this.code);
					bool cond4 = this.code == StoreCommand.DBD_INSERT;
					if (cond4)
					{
						inner.pack(0);
						inner.pack(0);
						inner.pack(0);
						inner.pack(0);
						// The insert header counts as an item itself, so nitems is already one
						// before the first column.
						inner.nitems = inner.nitems + 1;
						inner.pack(0);
						inner.pack((short) 9);
						inner.pack((short) 0);
						inner.pack(0);
						inner.pack(1);
						inner.pack((sbyte) 0);
						inner.align(8);
					}
					else
					{
						inner.pack(0);
						inner.pack(0);
					}
				}
				inner.nitems = inner.nitems + 1;
				inner.pack(column.tag);
				inner.pack(column.type);
				inner.pack((short) sub);
				inner.pack(ofs);
				inner.offset = inner.length();
				inner.pack(0);
				return inner;
			}

			/// <summary>
			/// Writes the payload length into the slot reserved by packHeader and pads to 8 bytes
			/// so the next item starts aligned.
			/// </summary>
			private Record.Specific packFooter(Record.Specific inner, int length)
			{
				inner.poke(inner.offset, length);
				inner.align(8);
				return inner;
			}

			/// <summary>
			/// For an insert the Sink is registered on the record and the returned value is written
			/// at offset 16 with the item count at 24; a store only gets the item count at 16.
			/// Returns null so the next packHeader opens a fresh message.
			/// </summary>
			private Record.Specific send(Record.Specific inner)
			{
				bool cond = this.code == StoreCommand.DBD_INSERT;
				if (cond)
				{
					inner.poke(16, this.@record.addListener(this.sink, null));
					inner.poke(24, inner.nitems);
				}
				else
				{
					inner.poke(16, inner.nitems);
				}
				inner.send();
				this.count = this.count + 1;
				return null;
			}

			/// <summary>
			/// Elements of the column's type that still fit, e.g. 800 free bytes and an element
			/// size of 8 give 100.
			/// </summary>
			private int available(Record.Specific inner, Schema.Column column)
			{
				return (this.capacity - inner.length()) / Command.DT_size[(int) column.type];
			}

			/// <summary>
			/// Types that are neither string nor number go to packBulk, which packs only type 11.
			/// </summary>
			private Record.Specific packEntry(Record.Specific inner, Schema.Column column, DataAttribute value)
			{
				StoreCommand.Result rslt = this;
				Record.Specific result;
				if (Command.isStringDT(column.type))
				{
					result = rslt.packString(inner, column, value);
				}
				else
				{
					if (Command.isNumberDT(column.type))
					{
						result = rslt.packNumber(inner, column, value);
					}
					else
					{
						result = rslt.packBulk(inner, column, value);
					}
				}
				return result;
			}

			/// <summary>
			/// Encodes the DICOM string form with the connection's text encoding, or the default
			/// one when none is set, and writes it in chunks whose header ofs is the byte position;
			/// an unknown encoding becomes an IllegalArgumentException.
			/// </summary>
			private Record.Specific packString(Record.Specific inner, Schema.Column column, DataAttribute att)
			{
				StoreCommand.Result rslt = this;
				string value = att.toDcmString();
				string code = this.table.connection().getTextEncoding();
				sbyte[] bytes;
				try
				{
					bool cond = code == null || code.Length == 0;
					if (cond)
					{
						bytes = StringImpl.getBytes(value);
					}
					else
					{
						bytes = StringImpl.getBytes(value, code);
					}
				}
				catch (UnsupportedEncodingException e)
				{
					throw new IllegalArgumentException(new StringBuffer().append("Encoding ").append(code).append(" is not supported by the system: ").append(e.ToString()).ToString());
				}
				int max = bytes.Length;
				// Zero bytes appended after each chunk: bytes per character by integer division,
				// e.g. 6 bytes for 3 characters gives 2, 5 bytes for 4 gives 1; an empty string
				// gets 1 and is packed as one item holding just that byte.
				int padding = (value.Length <= 0) ? 1 : (bytes.Length / value.Length);
				// Except for type 10 columns, a value longer than the column's occurs is cut to
				// occurs bytes.
				bool cond2 = column.type != 10 && column.occurs < bytes.Length;
				if (cond2)
				{
					max = column.occurs;
				}
				int pos = 0;
				do
				{
					inner = rslt.packHeader(inner, column, 0, pos);
					int n = rslt.available(inner, column);
					bool cond3 = n > max - pos;
					if (cond3)
					{
						n = max - pos;
					}
					for (int i = 0; i < n; i++)
					{
						inner.pack(bytes[pos + i]);
					}
					// Padding follows every chunk, not just the last, and is counted in the length
					// given to packFooter.
					for (int j = 0; j < padding; j++)
					{
						inner.pack((sbyte) 0);
					}
					pos += n;
					rslt.packFooter(inner, n + padding);
				}
				while (pos < max);
				return inner;
			}

			/// <summary>
			/// For the listed types, writes column.occurs elements in chunks, with the element
			/// index as the header's sub; missing values become zeros and extra ones are dropped,
			/// e.g. occurs 4 with two values gives v0, v1, 0, 0.
			/// </summary>
			private Record.Specific packNumber(Record.Specific inner, Schema.Column column, DataAttribute att)
			{
				StoreCommand.Result rslt = this;
				int pos = 0;
				do
				{
					inner = rslt.packHeader(inner, column, pos, 0);
					int n = rslt.available(inner, column);
					bool cond = n > column.occurs - pos;
					if (cond)
					{
						n = column.occurs - pos;
					}
					// A chunk starting past the attribute's values is all zeros; inside the range
					// getInt and getDouble also give 0 for indices past the end.
					bool cond2 = pos < att.size();
					if (cond2)
					{
						// Width by column type: 1 byte, 2 short, 3 and 12 int, 5 float, 6 double,
						// each converted from the attribute's own type.
						switch (column.type)
						{
						case 1:
							for (int i = 0; i < n; i++)
							{
								inner.pack((sbyte) rslt.getInt(att, pos + i));
							}
							break;
						case 2:
							for (int i = 0; i < n; i++)
							{
								inner.pack((short) rslt.getInt(att, pos + i));
							}
							break;
						case 3:
						case 12:
							for (int i = 0; i < n; i++)
							{
								inner.pack(rslt.getInt(att, pos + i));
							}
							break;
						case 5:
							for (int i = 0; i < n; i++)
							{
								inner.pack((float) rslt.getDouble(att, pos + i));
							}
							break;
						case 6:
							for (int i = 0; i < n; i++)
							{
								inner.pack(rslt.getDouble(att, pos + i));
							}
							break;
						}
					}
					else
					{
						switch (column.type)
						{
						case 1:
							for (int i = 0; i < n; i++)
							{
								inner.pack((sbyte) 0);
							}
							break;
						case 2:
							for (int i = 0; i < n; i++)
							{
								inner.pack((short) 0);
							}
							break;
						case 3:
						case 12:
							for (int i = 0; i < n; i++)
							{
								inner.pack(0);
							}
							break;
						case 5:
							for (int i = 0; i < n; i++)
							{
								inner.pack(0f);
							}
							break;
						case 6:
							for (int i = 0; i < n; i++)
							{
								inner.pack(0.0);
							}
							break;
						}
					}
					pos += n;
					rslt.packFooter(inner, n * Command.DT_size[(int) column.type]);
				}
				while (pos < column.occurs);
				return inner;
			}

			/// <summary>
			/// Any column type other than 11 returns inner unchanged, so nothing is written. The
			/// attribute's type code picks how the value becomes bytes: a Bulk, an encoded
			/// sequence, or a numeric array copied into a native-order ByteBuffer.
			/// </summary>
			private Record.Specific packBulk(Record.Specific inner, Schema.Column column, DataAttribute att)
			{
				StoreCommand.Result rslt = this;
				bool cond = column.type != 11;
				Record.Specific result;
				if (cond)
				{
					result = inner;
				}
				else
				{
					this.offset = 0;
					int num = att.typeCode();
					switch (num)
					{
					case 1024:
						// Only the first element is used; an empty attribute becomes one
						// zero-length item.
						Bulk bulk = (att.size() == 0) ? null : ((Bulk) att.getAt(0));
						bool cond2 = bulk == null;
						if (cond2)
						{
							inner = rslt.packBulk(inner, column, (ByteBuffer) null);
						}
						else
						{
							bool cond3 = bulk is StoreCommand.FrameVector;
							if (cond3)
							{
								StoreCommand.FrameVector fv = (StoreCommand.FrameVector) bulk;
								IntAttribute offsvector = fv.offsetVectorAttribute();
								bool cond4 = offsvector != null;
								if (cond4)
								{
									// The offset vector is emptied and rebuilt with each frame's
									// start, e.g. frames of 1000 and 1200 bytes give 0 and 1000
									// and an end of 2200.
									offsvector.set((object) null);
								}
								for (int i = 0; i < fv.size(); i++)
								{
									bool cond5 = offsvector != null;
									if (cond5)
									{
										offsvector.add(this.offset);
									}
									inner = rslt.packBulk(inner, column, (EncodedBulk) fv.get(i));
								}
								int end = this.offset;
								bool cond6 = offsvector != null;
								if (cond6)
								{
									// Offset vector and pixel byte count are packed after the
									// frames, so they hold final values, and only into columns the
									// table has.
									Schema.Column target_column = this.table.column(offsvector.definition());
									bool cond7 = target_column != null;
									if (cond7)
									{
										inner = rslt.packEntry(inner, target_column, offsvector);
									}
								}
								IntAttribute pixlen = fv.pixelBytesAttribute();
								bool cond8 = pixlen != null;
								if (cond8)
								{
									pixlen.set((object) null);
									pixlen.set(0, end);
									Schema.Column target_column2 = this.table.column(pixlen.definition());
									bool cond9 = target_column2 != null;
									if (cond9)
									{
										inner = rslt.packEntry(inner, target_column2, pixlen);
									}
								}
							}
							else
							{
								inner = rslt.packBulk(inner, column, (EncodedBulk) bulk);
							}
						}
						break;
					case 512:
						DcmIO stream = new DcmIO(null, BUFSIZE);
						try
						{
							// The buffer wraps the written part of the stream's memory, so packing
							// happens inside the try, before dispose runs.
							DcmWriter.encodeSequence((SequenceAttribute) att, "1.2.840.10008.1.2.1", stream);
							ByteBuffer bbf = Platform.Nio.wrap(stream.getMapAddress(), stream.getPosition());
							inner = rslt.packBulk(inner, column, bbf);
						}
						finally
						{
							stream.dispose();
						}
						break;
					case 1:
						int max1 = att.size();
						// Buffer size is count times element width: 1 for code 1, 2 for 2 and 4, 4
						// for 8, 16 and 64, 8 for 128; three shorts give 6 bytes. flip makes the
						// written bytes the remaining range packBulk reads.
						ByteBuffer bbf1 = ByteBuffer.allocate(max1).order(ByteOrder.nativeOrder());
						for (int i1 = 0; i1 < max1; i1++)
						{
							bbf1.put((sbyte) ((ByteAttribute) att).get(i1));
						}
						bbf1.flip();
						inner = rslt.packBulk(inner, column, bbf1);
						break;
					case 2:
					case 4:
						int max2 = att.size();
						ByteBuffer bbf2 = ByteBuffer.allocate(max2 * 2).order(ByteOrder.nativeOrder());
						for (int i2 = 0; i2 < max2; i2++)
						{
							bbf2.putShort((short) ((ShortAttribute) att).get(i2));
						}
						bbf2.flip();
						inner = rslt.packBulk(inner, column, bbf2);
						break;
					case 8:
					case 16:
						int max3 = att.size();
						ByteBuffer bbf3 = ByteBuffer.allocate(max3 * 4).order(ByteOrder.nativeOrder());
						for (int i3 = 0; i3 < max3; i3++)
						{
							bbf3.putInt(((IntAttribute) att).get(i3));
						}
						bbf3.flip();
						inner = rslt.packBulk(inner, column, bbf3);
						break;
					case 64:
						int max4 = att.size();
						ByteBuffer bbf4 = ByteBuffer.allocate(max4 * 4).order(ByteOrder.nativeOrder());
						for (int i4 = 0; i4 < max4; i4++)
						{
							bbf4.putFloat((float) ((FloatAttribute) att).get(i4));
						}
						bbf4.flip();
						inner = rslt.packBulk(inner, column, bbf4);
						break;
					case 128:
						int max5 = att.size();
						ByteBuffer bbf5 = ByteBuffer.allocate(max5 * 8).order(ByteOrder.nativeOrder());
						for (int i5 = 0; i5 < max5; i5++)
						{
							bbf5.putDouble(((DoubleAttribute) att).get(i5));
						}
						bbf5.flip();
						inner = rslt.packBulk(inner, column, bbf5);
						break;
					default:
						// Any other type code only logs a warning and packs nothing.
						rslt.logger().warn(new StringBuffer().append("unsupported marshalling '").append(column).append("'").ToString());
						break;
					}
					result = inner;
				}
				return result;
			}

			/// <summary>
			/// A DeferredBulk is replaced by its provided value only when provide has already
			/// completed. A mapping is wrapped and its address released even if packing throws, a
			/// streaming bulk hands its stream to the matching overload, and anything else is
			/// logged and skipped.
			/// </summary>
			private Record.Specific packBulk(Record.Specific inner, Schema.Column column, EncodedBulk bulk)
			{
				StoreCommand.Result rslt = this;
				bool cond = bulk is DeferredBulk;
				if (cond)
				{
					AsyncResult ares = ((DeferredBulk) bulk).provide();
					bool cond2 = ares.isCompleted();
					if (cond2)
					{
						bulk = (EncodedBulk) ares.state();
					}
				}
				bool cond3 = bulk is BulkMapping;
				if (cond3)
				{
					BulkMapping map = (BulkMapping) bulk;
					try
					{
						ByteBuffer bbf = Platform.Nio.wrap(map.obtainAddress(), map.getLength());
						inner = rslt.packBulk(inner, column, bbf);
					}
					finally
					{
						map.releaseAddress();
					}
				}
				else if (bulk is BulkStreaming)
				{
					inner = rslt.packBulk(inner, column, ((BulkStreaming) bulk).getStream());
				}
				else
				{
					rslt.logger().warn(new StringBuffer().append("unsupported bulk marshalling '").append(ObjectImpl.getClass(bulk)).append("'").ToString());
				}
				return inner;
			}

			/// <summary>
			/// A null or empty buffer becomes one zero-length item. Otherwise each chunk's ofs is
			/// offset plus bytes already written from this buffer, e.g. offset 1000 and chunks of
			/// 2000 and 1000 give ofs 1000 and 3000, and offset ends at 4000.
			/// </summary>
			private Record.Specific packBulk(Record.Specific inner, Schema.Column column, ByteBuffer rbf)
			{
				StoreCommand.Result rslt = this;
				bool cond = rbf == null || rbf.remaining() == 0;
				if (cond)
				{
					inner = rslt.packHeader(inner, column, 0, 0);
					rslt.packFooter(inner, 0);
				}
				else
				{
					int sbp = rbf.remaining();
					int off = 0;
					while (off < sbp)
					{
						inner = rslt.packHeader(inner, column, 0, this.offset + off);
						bool cond2 = rbf.isDirect();
						if (cond2)
						{
							inner.direct(true);
						}
						int len = rslt.available(inner, column);
						bool cond3 = len > rbf.remaining();
						if (cond3)
						{
							len = rbf.remaining();
						}
						inner.put(rbf, len);
						rslt.packFooter(inner, len);
						off += len;
					}
					this.offset += sbp;
				}
				return inner;
			}

			/// <summary>
			/// Past the end gives 0; byte, short and int codes are read as they are, float and
			/// double go through Utilities.doubleToInt, and any other code throws.
			/// </summary>
			private int getInt(DataAttribute att, int i)
			{
				bool cond = i >= att.size();
				int result;
				if (cond)
				{
					result = 0;
				}
				else
				{
					switch (att.typeCode())
					{
					case 1:
						result = ((ByteAttribute) att).get(i);
						break;
					case 2:
					case 4:
						result = ((ShortAttribute) att).get(i);
						break;
					case 8:
					case 16:
						result = ((IntAttribute) att).get(i);
						break;
					case 64:
						result = Utilities.doubleToInt(((FloatAttribute) att).get(i));
						break;
					case 128:
						result = Utilities.doubleToInt(((DoubleAttribute) att).get(i));
						break;
					default:
						throw new IllegalStateException(new StringBuffer().append("unsupported 'int' marshalling for '").append(att.name()).append("'").ToString());
					}
				}
				return result;
			}

			/// <summary>
			/// Same type codes as getInt but widened to double; past the end gives 0.0, and an
			/// unknown code throws.
			/// </summary>
			private double getDouble(DataAttribute att, int i)
			{
				if (i >= att.size())
				{
					return 0.0;
				}
				int num = att.typeCode();
				double result;
				switch (num)
				{
				case 1:
					result = (double) ((ByteAttribute) att).get(i);
					break;
				case 2:
				case 4:
					result = (double) ((ShortAttribute) att).get(i);
					break;
				case 8:
				case 16:
					result = (double) ((IntAttribute) att).get(i);
					break;
				default:
					switch (num)
					{
					case 64:
						result = (double) ((FloatAttribute) att).get(i);
						break;
					case 128:
						result = ((DoubleAttribute) att).get(i);
						break;
					default:
						throw new IllegalStateException(new StringBuffer().append("unsupported 'double' marshalling for '").append(att.name()).append("'").ToString());
					}
					break;
				}
				return result;
			}

			/// <summary>
			/// Registered by send on each insert message; construct turns a reply into outcome and
			/// status, and occurred acts on them.
			/// </summary>
			private class Sink : Proxy.Listener, DatabaseProxy.ReplyConstructor
			{
				private StoreCommand.Result owner;

				/// <summary>
				/// An error finishes the Result at once. Otherwise nothing happens until count
				/// reaches zero: an existing record is finished or, with override and non-key
				/// values, reselected by its keys; a new record switches to the store pass.
				/// </summary>
				public virtual void occurred(Proxy.Message message)
				{
					owner.count = owner.count - 1;
					bool cond = this.owner.status == -1;
					if (cond)
					{
						bool cond2 = !this.owner.isCompleted();
						if (cond2)
						{
							this.owner.complete();
						}
					}
					else
					{
						bool cond3 = this.owner.count == 0;
						if (cond3)
						{
							bool cond4 = this.owner.status == 1;
							if (cond4)
							{
								bool cond5 = this.owner.@override && this.owner.data.size() > 0;
								if (cond5)
								{
									this.owner.count = 0;
									(new SelectCommand(this.owner.table)).select(this.owner.keys.values()).notify(new StoreCommand.Result.Sink.ReselectListener(this));
								}
								else
								{
									bool cond6 = !this.owner.isCompleted();
									if (cond6)
									{
										owner.complete();
									}
								}
							}
							else
							{
								// Switching code first makes execute pack the data map and
								// complete after sending.
								this.owner.code = StoreCommand.DBD_STORE;
								this.owner.execute();
							}
						}
					}
				}

				/// <summary>
				/// After one skipped int, a nonzero status is a database error; with status 0, code
				/// 0 means new and 1 existing, each followed after one skipped int by the uid, and
				/// any other code is an ambiguous qualification.
				/// </summary>
				public virtual Proxy.Reply construct(DatabaseProxy proxy, ReadBuffer message)
				{
					StoreCommand.Result.InternalReply reply = new StoreCommand.Result.InternalReply(proxy, message);
					message.skipInt();
					int stat = message.getInt();
					bool cond = stat == 0;
					if (cond)
					{
						int code = message.getInt();
						message.skipInt();
						bool cond2 = code == 0 || code == 1;
						if (cond2)
						{
							int uid = message.getInt();
							bool cond3 = uid != 0 && this.owner.table.uid() != null;
							if (cond3)
							{
								AttributeDefinition dad = this.owner.table.uid().definition;
								IntAttribute big = (IntAttribute) ContextBroker.infospace().createDataAttribute(dad, dad.getTypeCode());
								big.add(uid);
								this.owner.outcome = big;
							}
							else
							{
								this.owner.outcome = new DatabaseConnection.Exception("record has no uid", DatabaseConnection.Status.SUCCESS);
							}
							// Code 1 marks the record as existing, so occurred does not start the
							// store pass for it.
							bool cond4 = code != 0;
							if (cond4)
							{
								this.owner.status = 1;
							}
						}
						else
						{
							this.owner.outcome = new DatabaseConnection.Exception(new StringBuffer().append(this.owner.table.name).append(" ambiguous qualification").ToString(), DatabaseConnection.Status.QUAL_MATCH);
							this.owner.status = -1;
						}
					}
					else
					{
						this.owner.outcome = new DatabaseConnection.Exception("database access error", DatabaseConnection.Status.fromCode(stat));
						this.owner.status = -1;
					}
					return reply;
				}

				public Sink(StoreCommand.Result a)
				{
					this.owner = a;
					bool cond = a == null;
					if (cond)
					{
						ObjectImpl.getClass(a);
					}
				}

				/// <summary>
				/// Exactly one matching row becomes the target record and is stored with the data
				/// map; zero or several rows finish the Result with an ambiguous qualification
				/// error.
				/// </summary>
				public class ReselectListener : lornevia.util.AsyncResult.Listener
				{
					private StoreCommand.Result.Sink sink;

					public virtual void completed(AsyncResult result)
					{
						SelectCommand.Result theq = (SelectCommand.Result) result;
						bool cond = theq.size() == 1;
						if (cond)
						{
							this.sink.owner.@record = theq.get(0);
							this.sink.owner.code = StoreCommand.DBD_STORE;
							this.sink.owner.execute();
						}
						else
						{
							this.sink.owner.outcome = new DatabaseConnection.Exception(new StringBuffer().append(this.sink.owner.table.name).append(" ambiguous qualification").ToString(), DatabaseConnection.Status.QUAL_MATCH);
							bool cond2 = !this.sink.owner.isCompleted();
							if (cond2)
							{
								this.sink.owner.complete();
							}
						}
					}

					public ReselectListener(StoreCommand.Result.Sink a)
					{
						this.sink = a;
						bool cond = a == null;
						if (cond)
						{
							ObjectImpl.getClass(a);
						}
					}
				}
			}

			/// <summary>
			/// complete is set to true here, so dispatch passes the reply on; only a reply with
			/// complete false would remove its listener by key instead.
			/// </summary>
			private class InternalReply : Proxy.Reply
			{
				public bool complete;

				public InternalReply(DatabaseProxy source, ReadBuffer message) : base(source, message)
				{
					this.complete = true;
				}

				public override void dispatch()
				{
					bool cond = this.complete;
					if (cond)
					{
						base.dispatch();
					}
					else
					{
						((DatabaseProxy) this.proxy).removeListener(this.key);
					}
				}
			}
		}
	}
}
