/*
 * Collects DICOM attributes and pixel-data frames pushed through a begin/add/end session and
 * serializes them through a DcmEncoder. Callers run beginUpdate, beginDataset, addAttribute or
 * beginSequence/endSequence, endDataset, then endUpdate, and every call is forwarded to the inner
 * CacheTransformer. That cache buffers top-level attributes into a dataset and frame sources into
 * a 1-based list. endUpdate opens the sink, resolves one transfer syntax, optionally transcodes
 * into a second cache, encodes the cached attributes, and hands the frames to FrameWriter.
 * FrameWriter wraps each frame in a stream, mapped or asynchronously mapped BulkWriter, feeds
 * pixel bytes to the encoder in steps, and on complete() disposes the encoder and resets the
 * writer.
 */
namespace lornevia.data.dicom
{
	using System;
	
	using VJ = com.ms.vjsharp.cor;
	using VB = com.ms.vjsharp.lang;
	
	using data = lornevia.data;
	using dicom = lornevia.data.dicom;
	using core = lornevia.core;
	using model = lornevia.data.model;
	using util = lornevia.util;
	
	[VJ.JavaInterfaces("1;lornevia/data/DataTransformer;")]
	public partial class DcmWriter : data.DataTransformer
	{
		/// <summary>
		/// Buffers one update session: ordinary attributes go into a dataset created from the
		/// infospace, frame sources go into _bulkArray, and the tag 0x20075084 value goes into
		/// _ffh.
		/// </summary>
		[VJ.InnerAttribute]
		[VJ.JavaFlags(0x22)]
		private class CacheTransformer : DatasetTransformer
		{
			public CacheTransformer(DcmWriter enclosingThis) : base(core.ContextBroker.infospace().createDataSet(data.Config.Element))
			{
				this.enclosingThis = enclosingThis;
				if (enclosingThis == null)
				{
					VB.ObjectImpl.getClass(enclosingThis);
				}
				// These start values are the same ones that reset() and beginUpdate() restore.
				_currentFrame = null;
				_currentFrameIndex = 0;
				_datasetCount = 0;
				_bulkArray = new System.Collections.ArrayList();
				_ffh = null;
			}
			private DcmWriter enclosingThis;
			
			
			/// <summary>
			/// Looks the tag up in the cached dataset.
			/// </summary>
			[System.Runtime.CompilerServices.IndexerName("Attribute")]
			public virtual data.model.DataAttribute this[int tag]
			{
				[VJ.JavaFlags(0x2)]
				get
				{
					return dataset.get(tag);
				}
				
			}
			
			/// <summary>
			/// Holds the single Bulk given for tag 0x20075084; the CacheTransformer overload of
			/// encodeValues writes it as OB before the other attributes.
			/// </summary>
			protected internal data.model.Bulk _ffh;
			
			/// <summary>
			/// Holds the part of the first beginDataSet type before any backslash; later datasets
			/// in the session must match it.
			/// </summary>
			public string _sopClassUID;
			
			/// <summary>
			/// Frame sources stored at position frame-1. Unfilled positions hold null, and pixel
			/// data given as an array may add non-Bulk objects.
			/// </summary>
			protected internal System.Collections.ArrayList _bulkArray;
			
			/// <summary>
			/// Counts finished datasets. Once it is positive, non-frame attributes and sequences
			/// are ignored, so only the first dataset's attributes are cached.
			/// </summary>
			protected internal int _datasetCount;
			
            /// <summary>
            /// The 1-based frame index taken from tag 0x2001107C in the current dataset. Zero means
            /// the dataset count is used instead.
            /// </summary>
            protected internal int _currentFrameIndex;
			
			/// <summary>
			/// The frame source seen in the current dataset; endDataSet moves it into _bulkArray.
			/// </summary>
			protected internal object _currentFrame;
			
			
			
			/// <summary>
			/// Returns the syntax of the first EncodedBulk in the list and skips other kinds and
			/// null gaps. Returns null when there is none, which endUpdate treats as "no bulk
			/// syntax".
			/// </summary>
			[VJ.JavaFlags(0x2)]
			public virtual System.String getBulkTransferSyntax()
			{
				System.String transferSyntax = null;
				for (System.Collections.IEnumerator it = _bulkArray.GetEnumerator(); it.MoveNext(); )
				{
					
					System.Object src = it.Current;
					if (src is data.EncodedBulk)
					{
						transferSyntax = ((data.EncodedBulk) src).getTransferSyntax();
						break;
					}
				}
				return transferSyntax;
			}
			
			/// <summary>
			/// Pixel data and tag 0x2001107D both return a fresh array copy of the frame list. Tag
			/// 0x20075084 returns _ffh, and every other tag returns null.
			/// </summary>
			[VJ.JavaFlags(0x2)]
			public virtual System.Object get_BulkAttribute(int tag)
			{
				System.Object result;
				if (tag == dicom.Dicom.pixelData || tag == 0x2001107D)
				{
					data.model.Bulk[] barray = bulkArrayFromList();
					result = barray;
				}
				else if (tag == 0x20075084)
				{
					result = _ffh;
				}
				else
				{
					result = null;
				}
				return result;
			}
			
			/// <summary>
			/// A full reset: unlike beginUpdate, it also drops the SOP Class UID and replaces the
			/// dataset.
			/// </summary>
			public override void  reset()
			{
				base.reset();
				dataset = core.ContextBroker.infospace().createDataSet(data.Config.Element);
				_currentFrame = null;
				_currentFrameIndex = 0;
				_datasetCount = 0;
				_sopClassUID = null;
				_bulkArray.Clear();
				_ffh = null;
			}
			
			/// <summary>
			/// Clears frame and count state but keeps _sopClassUID and the dataset. A SOP class
			/// fixed earlier therefore still constrains beginDataSet until reset() runs.
			/// </summary>
			public override void  beginUpdate()
			{
				_currentFrame = null;
				_currentFrameIndex = 0;
				_datasetCount = 0;
				_ffh = null;
				_bulkArray.Clear();
				base.beginUpdate();
			}
			
			/// <summary>
			/// Each element is cast to Bulk, so every non-null entry must be a Bulk or the cast
			/// throws.
			/// </summary>
			private data.model.Bulk[] bulkArrayFromList()
			{
				data.model.Bulk[] temp;
				int count = _bulkArray.Count;
				temp = new data.model.Bulk[count];
				for (int i = 0; i < _bulkArray.Count; i++)
				{
					temp[i] = (data.model.Bulk) _bulkArray[i];
				}
				
				return temp;
			}
			
			public override void  endUpdate()
			{
				// Every beginSequence that reached the base must have been closed by endSequence
				// before the session can end.
				if (!sequences.empty())
				{
					throw new java.lang.IllegalStateException("Sequence is not finished");
				}
				base.endUpdate();
			}
			
			public virtual void  beginDataSet(System.String type)
			{
				
				// Only the text before the first backslash is kept, so "A\B" becomes "A". A null
				// type becomes "", so a null followed by a non-null type counts as a mismatch.
				if (type != null)
				{
					int idx = type.IndexOf('\\');
					if (idx >= 0)
					{
						type = type.Substring(0, (System.Math.Min(idx, type.Length)) - (0));
					}
				}
				else
				{
					type = "";
				}
				// The first dataset fixes the SOP class; a later different value throws instead of
				// mixing classes in one object.
				if (_sopClassUID != null && type.CompareTo(_sopClassUID) != 0)
				{
					throw new java.lang.IllegalStateException("Mismatched SOP Class UID");
				}
				_sopClassUID = type;
			}
			
			/// <summary>
			/// Index is 1-based and must be at least 1. With two entries and index 4, nulls are
			/// appended until the count is 4 and then slot 3 is overwritten.
			/// </summary>
			private void  setFrame(int index, System.Object source)
			{
				
				for (int i = _bulkArray.Count; i < index; i++)
				{
					_bulkArray.Add(null);
				}
				_bulkArray[index - 1] = source;
			}
			
			/// <summary>
			/// Files the dataset's frame under its explicit index, or else under the dataset's
			/// position. For example, three datasets that each carry a bulk but no index become
			/// frames 1, 2 and 3.
			/// </summary>
			public virtual void  endDataSet()
			{
				
				_datasetCount++;
				if (_currentFrame != null)
				{
					if (_currentFrameIndex == 0)
					{
						_currentFrameIndex = _datasetCount;
					}
					setFrame(_currentFrameIndex, _currentFrame);
					_currentFrame = null;
					_currentFrameIndex = 0;
				}
			}
			
			public override void  addAttribute(int tag, System.Object value)
			{
				
				// The first value of a DataAttribute becomes the frame index only if it is a
				// Number; anything else is ignored.
				if (tag == 0x2001107C)
				{
					if (value is data.model.DataAttribute)
					{
						if (((data.model.DataAttribute) value).size() > 0)
						{
							value = ((data.model.DataAttribute) value).getAt(0);
						}
						if (value is java.lang.Number)
						{
							_currentFrameIndex = ((java.lang.Number) value).intValue();
						}
					}
				}
				else if (tag == 0x2001107D || (tag == dicom.Dicom.pixelData && !isSequence()))
				{
					if (value is data.model.DataAttribute)
					{
						if (((data.model.DataAttribute) value).size() > 0)
						{
							_currentFrame = ((data.model.DataAttribute) value).getAt(0);
						}
					}
					else if (value is data.model.Bulk)
					{
						_currentFrame = value;
					}
					else if (value is System.Object[])
					{
						for (int i = 0; i < ((System.Object[]) value).Length; i++)
						{
							setFrame(i + 1, ((System.Object[]) value)[i]);
						}
					}
				}
				else if (tag == 0x20075084)
				{
					// Unwraps a DataAttribute to its first value, then keeps only null or a Bulk;
					// any other value leaves _ffh unchanged.
					if (value is data.model.DataAttribute)
					{
						data.model.DataAttribute dat = (data.model.DataAttribute) value;
						if (dat.size() > 0)
						{
							value = dat.getAt(0);
						}
					}
					if (value == null || value is data.model.Bulk)
					{
						_ffh = (data.model.Bulk) value;
					}
				}
				else if (_datasetCount <= 0)
				{
					data.model.AttributeDefinition adef = enclosingThis.dicomset.getAttributeDefinition(tag);
					if (adef != null && adef.getValueRepresentation() != dicom.ValueRepresentation.None)
					{
						if (adef.getPrivateGroupDefinition() != null && adef.getPrivateGroupDefinition().isTagMappable())
						{
							return ;
						}
						// Each item is replayed as beginSequence, its attributes, then
						// endSequence. An empty sequence still gets one open/close pair so the tag
						// is kept with no items.
						if (adef.getValueRepresentation() == dicom.ValueRepresentation.SQ)
						{
							if (!(value is data.model.SequenceAttribute))
							{
								throw new java.lang.IllegalStateException("Sequence value must be a SequenceAttribute (0x" + System.Convert.ToString(tag, 16) + ")");
							}
							data.model.SequenceAttribute attrs = (data.model.SequenceAttribute) value;
							for (int i = 0; i < attrs.size(); i++)
							{
								beginSequence(tag);
								DcmWriter.encode(attrs.get(i), this);
								endSequence();
							}
							if (attrs.size() == 0)
							{
								beginSequence(tag);
								endSequence();
							}
						}
						else if (value is data.model.DataAttribute)
						{
							base.addAttribute(tag, value);
						}
						else if (dataset.contains(tag))
						{
							data.model.DataAttribute da = dataset.get(tag);
							da.add(value);
						}
						else
						{
							// When no attribute can be built from the value, a DB-null placeholder
							// is created so the tag still appears.
							data.model.DataAttribute da = data.DataCluster.createAttribute(adef, value);
							if (da == null)
							{
								da = adef.getInfoset().createDataAttribute(adef, adef.getTypeCode());
								da.setDBNull(true);
							}
							base.addAttribute(tag, da);
						}
					}
				}
			}
			
			/// <summary>
			/// True while at least one sequence is open on the base transformer's stack.
			/// </summary>
			private bool isSequence()
			{
                bool empty = (sequences.size() == 0);
				return !empty;
			}
			
			/// <summary>
			/// After the first dataset ends it returns true without touching the stack, and
			/// endSequence likewise does nothing, so the calls stay balanced while the content is
			/// discarded.
			/// </summary>
			public override bool beginSequence(int tag)
			{
				bool ctd = false;
				if (_datasetCount > 0)
				{
					ctd = true;
				}
				else
				{
					ctd = base.beginSequence(tag);
				}
				return ctd;
			}
			
			public override void  endSequence()
			{
				if (_datasetCount == 0)
				{
					base.endSequence();
				}
			}
		}
		
		/// <summary>
		/// The progress handle returned by the encode methods. Callers poll or wait on it until all
		/// frames are written.
		/// </summary>
		[VJ.InnerAttribute]
		[VJ.JavaFlags(0x421)]
		public abstract class DcmWriterStatus : util.AbstractAsyncResult
		{
            
			public DcmWriterStatus(DcmWriter enclosingInstance)
            {
				this.enclosingInstance = enclosingInstance;
				if (enclosingInstance == null)
				{
					VB.ObjectImpl.getClass(enclosingInstance);
				}
			}
			private DcmWriter enclosingInstance;
			
			/// <summary>True while a frame cannot be read yet.</summary>
			public abstract bool bulksPending();
			
			/// <summary>True while frames are being written.</summary>
			public abstract bool isWriting();
			
			/// <summary>Tells the listener once every frame can be read.</summary>
			public abstract void notifyOnFramesReady(DcmWriter.FramesReadyListener listener);
			
			/// <summary>Writes what can be written now; true once the write is complete.</summary>
			public abstract bool write();
			
			[VJ.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[VJ.JavaFlags(0x408005) ]
			public override System.Object MemberwiseClone()
			{
				System.Object o = base.MemberwiseClone();
				VB.ObjectImpl.clone(o);
				return o;
			}
			
			[VJ.JavaFlags(0x408001) ]
			public override System.String ToString()
			{
                return VB.ObjectImpl.jloToString(this);
			}
		}
		
		[VJ.JavaFlags(0x22) ]
		public partial class FrameWriter : DcmWriter.DcmWriterStatus
		{
			/// <summary>
			/// Shadows the base class's private field so nested writers can reach the owning
			/// DcmWriter.
			/// </summary>
			private void  InitBlock(DcmWriter enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			new private DcmWriter enclosingInstance;
			
			
			
			[VJ.InnerAttribute]
			[VJ.JavaFlags(0x422) ]
			private abstract partial class BulkWriter
			{
				private DcmWriter.FrameWriter enclosingInstance;
				
				
				/// <summary>
				/// A no-op by default; only the async writer uses the syntax to request its
				/// mapping.
				/// </summary>
				public virtual void  setTS(System.String ts)
				{
				}
				
				/// <summary>
				/// A frame is ready at once unless a subclass still waits for data.
				/// </summary>
				public virtual bool isAvailable()
				{
					return true;
				}
				
				[VJ.JavaFlags(0x2)]
				public BulkWriter(DcmWriter.FrameWriter enclosingInstance)
				{
					this.enclosingInstance = enclosingInstance;
					if (enclosingInstance == null)
					{
						VB.ObjectImpl.getClass(enclosingInstance);
					}
				}
				
				
				[VJ.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;") ]
				[VJ.JavaFlags(0x408005) ]
                public virtual System.Object MemberwiseClone()
                {
					System.Object o = base.MemberwiseClone();
					VB.ObjectImpl.clone(o);
					return o;
				}
				
				[VJ.JavaFlags(0x408001) ]
				public override System.String ToString()
				{
                    return VB.ObjectImpl.jloToString(this);
				}
			}
			
			[VJ.InnerAttribute]
			[VJ.JavaFlags(0x22) ]
			private partial class MapBulkWriter : DcmWriter.FrameWriter.BulkWriter
			{
				private DcmWriter.FrameWriter enclosingInstance;
				
				/// <summary>
				/// A length of -1 marks "not started"; the length and the mapped address are
				/// fetched on the first write.
				/// </summary>
				public MapBulkWriter(DcmWriter.FrameWriter enclosingInstance, data.BulkMapping source) : base(enclosingInstance)
				{
                    this.enclosingInstance = enclosingInstance;

					if (enclosingInstance == null)
					{
						VB.ObjectImpl.getClass(enclosingInstance);
					}
					len = - 1;
					this.source = source;
				}

				public override int getLength()
				{
					return source.getLength();
				}
				
				public override System.String getTS()
				{
					return source.getTransferSyntax();
				}
				
				/// <summary>
				/// Still writing until the first write has run and the offset has reached the
				/// length.
				/// </summary>
				public override bool isWriting()
				{
					return (len < 0 || offset < len);
				}
				
				/// <summary>
				/// The encoder may accept fewer bytes than offered, so the offset advances and
				/// false asks the caller to call again. For example, with length 1000 and 600
				/// accepted it returns false, and the next call writes the remaining 400 and
				/// returns true. The address is released once, when the last byte is accepted.
				/// </summary>
				public override bool write()
				{
					if (len == - 1)
					{
						len = getLength();
						address = source.obtainAddress();
						offset = 0;
					}
					long remainder = len - offset;
					if (remainder > 0)
					{
						long framewritten = enclosingInstance.encoder.writePixels(address + offset, remainder);
						offset += framewritten;
					}
					bool result;
					if (offset != len)
					{
						result = false;
					}
					else
					{
						if (address != 0)
						{
							address = 0;
							source.releaseAddress();
						}
						result = true;
					}
					return result;
				}
				
				public virtual long bytesRemaining()
				{
					return len - offset;
				}
			}
			
			[VJ.InnerAttribute]
			[VJ.JavaFlags(0x22) ]
			[VJ.JavaInterfaces( "1;lornevia/data/BulkMappingAsync+Reader;") ]
			private partial class AsyncMapBulkWriter : DcmWriter.FrameWriter.MapBulkWriter, data.BulkMappingAsync.Reader
			{
				private DcmWriter.FrameWriter enclosingInstance;
				
				/// <summary>
				/// Starts without a mapping; the base source stays null until available() delivers
				/// one.
				/// </summary>
				public AsyncMapBulkWriter(DcmWriter.FrameWriter enclosingInstance, data.BulkMappingAsync source): base(enclosingInstance, null)
                {
                    this.enclosingInstance = enclosingInstance;

					if (enclosingInstance == null)
					{
						VB.ObjectImpl.getClass(enclosingInstance);
					}
					this.async = source;
				}

				/// <summary>
				/// The first call asks the async source for a mapping in this syntax and passes
				/// this object as the reader. Clearing async makes later calls no-ops.
				/// </summary>
				public override void  setTS(System.String ts)
				{
					if (async != null)
					{
						async.obtain(this, ts);
                        async = null;
					}
				}
				
				public override System.String getTS()
				{
					// An empty syntax stops FrameWriter.getTransferSyntax at this frame, and
					// DcmWriter.getTransferSyntax then treats the blank value as no bulk syntax.
					return "";
				}
				
				/// <summary>
				/// Reads the source under the same lock that available() uses to set it.
				/// </summary>
				public override bool isAvailable()
				{
					bool result = false;
					lock (this)
					{
						int dummyVar = this.source == null?0:1;
                        result = (dummyVar != 0); 
					}
                    return result;
				}
				
				/// <summary>
				/// Callback from the async source: stores the mapping, then resumes
				/// FrameWriter.encode so the waiting frame can be written.
				/// </summary>
				public virtual void  available(data.BulkMappingAsync source, data.BulkMapping map)
				{
					lock (this)
					{
						this.source = map;
					}
					enclosingInstance.encode();
				}
			}
			
			[VJ.InnerAttribute]
			[VJ.JavaFlags(0x22) ]
			private partial class StreamBulkWriter : DcmWriter.FrameWriter.BulkWriter
			{
				private DcmWriter.FrameWriter enclosingInstance;
				
				/// <summary>
				/// Takes the stream and its total length up front; the buffer is created lazily in
				/// write().
				/// </summary>
				public StreamBulkWriter(DcmWriter.FrameWriter enclosingInstance, data.BulkStreaming source): base(enclosingInstance)
				{
                    this.enclosingInstance = enclosingInstance;

					if (enclosingInstance == null)
					{
						VB.ObjectImpl.getClass(enclosingInstance);
					}
					offset = 0;
					address = 0;
					this.source = source.getStream();
					len = this.source.getLength();
				}
				
				public override int getLength()
				{
					return len;
				}
				
				public override System.String getTS()
				{
					return source.getTransferSyntax();
				}
				
				public override bool isWriting()
				{
					// Stops when every byte has been read, or when the last read returned nothing,
					// even if the stream is shorter than its reported length.
					bool more = (offset != len && bufferDataLen != 0);
					return (more);
				}
				
				/// <summary>
				/// Refills the buffer from the start. The offset here counts bytes read from the
				/// stream, not bytes accepted by the encoder.
				/// </summary>
				private void  fillBuffer()
				{
					bufferOffset = 0;
					bufferDataLen = source.read(address, bufferLen);
					offset += bufferDataLen;
				}
				
				/// <summary>
				/// The buffer holds at most MaxBufferLen bytes, so a stream 2.5 times that size is
				/// read in three fills. Whenever the encoder accepts less than what is buffered, it
				/// returns false and keeps bufferOffset, so the next call resumes mid-buffer. The
				/// buffer is disposed only after the final drain.
				/// </summary>
				public override bool write()
				{

					if (offset < len && buffer == null)
					{
						bufferLen = (len <= MaxBufferLen)?len:MaxBufferLen;
						buffer = new DcmIO(null, (len <= MaxBufferLen)?len:MaxBufferLen);
						address = buffer.getMapAddress();
						offset = 0;
						fillBuffer();
					}
					while (true)
					{
						if (bufferOffset < bufferDataLen)
						{
							long framerem = bufferDataLen - bufferOffset;
							long framewritten = enclosingInstance.encoder.writePixels(address + bufferOffset, framerem);
							bufferOffset = (int) (bufferOffset + framewritten);
							if (framewritten < framerem)
							{
								return false;
							}
						}
						if (!isWriting())
						{
							break;
						}
						fillBuffer();
					}
					if (address != 0)
					{
						buffer.dispose();
						address = 0;
					}
					return len > 0;
					
				}
			}
			/// <summary>
			/// Keeps one BulkWriter per frame in frames, at position frame-1, with null for frames
			/// that were never set.
			/// </summary>
			[VJ.JavaFlags(0x2)]
			public FrameWriter(DcmWriter enclosingInstance): base(enclosingInstance)
			{
				InitBlock(enclosingInstance);
				if (enclosingInstance == null)
				{
					VB.ObjectImpl.getClass(enclosingInstance);
				}
				frames = new java.util.ArrayList();
			}
			
			/// <summary>
			/// Pads with null up to the 1-based index. Creating the writer may block while a
			/// deferred bulk is resolved, and a syntax that was already set is applied to frames
			/// added later.
			/// </summary>
			public virtual void  setFrame(System.Object source, int index)
			{
				
				for (int i = frames.size(); i < index; i++)
				{
					frames.add(null);
				}
				BulkWriter bw = createWriter(source);
				frames.set(index - 1, bw);
				if (tsyntax != null)
					bw.setTS(tsyntax);
			}
			
			[VJ.JavaFlags(0x4) ]
			public override void  complete()
			{
				// The encoder is disposed before the base completion, and then the owning writer
				// is reset, which clears the frames and releases an owned sink.
				if (encoder != null)
				{
					encoder.dispose();
					encoder = null;
				}
				base.complete();
				enclosingInstance.reset();
			}
			
			public virtual int getFrameCount()
			{
				// The count includes null gap slots.
				return frames.size();
			}
			
			public virtual System.String getTransferSyntax()
			{
				System.String ts = null;
				// Returns the syntax of the first non-null frame, even when that syntax is empty.
				for (int i = 0; ts == null && i < frames.size(); i++)
				{
					BulkWriter bw = (BulkWriter) frames.get(i);
					if (bw != null)
					{
						ts = bw.getTS();
					}
				}
				return ts;
			}
			
			public virtual void  setTransferSyntax(System.String ts)
			{
				// The syntax is kept for frames added later, but a null syntax is not pushed to
				// existing writers.
				tsyntax = ts;
				for (int i = 0; ts != null && i < frames.size(); i++)
				{
					BulkWriter bw = (BulkWriter) frames.get(i);
					if (bw != null)
					{
						bw.setTS(ts);
					}
				}
			}
			
			/// <summary>
			/// Calls the listener at once when nothing is pending; otherwise the listener is kept
			/// in bulkListener.
			/// </summary>
			public override void  notifyOnFramesReady(DcmWriter.FramesReadyListener listener)
			{
				if (!bulksPending())
				{
					bulkListener = null;
					listener.framesReady(this);
				}
				else
				{
					bulkListener = listener;
				}
			}
			
			public virtual void  setEncoder(dicom.DcmEncoder encoder)
			{
				
				// With no frames there is nothing to stream: the encoder is disposed and the
				// status completes right away.
				if (frames.size() == 0)
				{
					encoder.dispose();
					complete();
					enclosingInstance.reset();
				}
				else
				{
					if (tsyntax == null)
					{
						throw new java.lang.IllegalStateException("Transfer syntax is not set");
					}
					// Applying the syntax again makes each async writer request its mapping before
					// encoding starts.
					setTransferSyntax(tsyntax);
					this.encoder = encoder;

                    encode();

					// If encoding has already stopped with a stored failure, the exception is
					// cleared and thrown to the caller.
					if (!isWriting() && writeException != null)
					{
						java.lang.RuntimeException e = writeException;
						writeException = null;
						throw e;
					}
				}
			}
			
			/// <summary>
			/// True when any non-null frame writer is not yet available. Null slots are skipped,
			/// and an empty list gives false.
			/// </summary>
			public override bool bulksPending()
			{
				bool pending;
				bool allAvailable = true;
				for (int i = 0; allAvailable && i < frames.size(); i++)
				{
					BulkWriter bw = (BulkWriter) frames.get(i);
					if (bw != null)
					{
						allAvailable = bw.isAvailable();
					}
				}
				pending = allAvailable;
				pending ^= true;

				return pending;
			}
			
			/// <summary>
			/// True while any frame writer still has bytes to write.
			/// </summary>
			public override bool isWriting()
			{
				bool w = false;
				for (int i = 0; !w && i < frames.size(); i++)
				{
					BulkWriter bw = (BulkWriter) frames.get(i);
					if (bw != null)
					{
						w = bw.isWriting();
					}
				}

				return w;
			}

			private BulkWriter createWriter(System.Object source)
			{
				
				// A deferred bulk is resolved synchronously through the context's postmaster
				// before its type is checked.
				if (source is data.DeferredBulk)
				{
					data.DeferredBulk db = (data.DeferredBulk) source;
					util.AsyncResult ar = db.provide();
					util.Postable pm = enclosingInstance.context.getPostmaster();
					pm.wait(ar, -1, false);
					source = ar.state();
				}
				BulkWriter bw = null;
				// The checks run in this order, so a source that is both streaming and mapped is
				// written as a stream.
				if (source is data.BulkStreaming)
				{
					bw = new StreamBulkWriter(this, (data.BulkStreaming) source);
				}
				else if (source is data.BulkMapping)
				{
					bw = new MapBulkWriter(this, (data.BulkMapping) source);
				}
				else if (source is data.BulkMappingAsync)
				{
					bw = new AsyncMapBulkWriter(this, (data.BulkMappingAsync) source);
				}
				else
				{
					throw new java.lang.IllegalStateException("Unknown bulk type " + source);
				}
				// Frames shorter than one byte are rejected when the frame is added rather than
				// during writing.
				if (bw.getLength() < 1)
				{
					throw new java.lang.IllegalStateException("Empty bulk [length =" + bw.getLength() + "] not supported. " + source);
				}
				return bw;
			}
			
			public virtual java.lang.Exception getException()
			{
				return writeException;
			}
			
			public override System.Object state()
			{
				// Reports the write failure as the state when there is one, otherwise this status
				// object.
				return (writeException != null) ? (System.Object) writeException : (System.Object) this;
			}
			
            public override System.Object identity()
            {
                // Identifies the status by the DcmWriter that produced it.
                return enclosingInstance.me();
			}
			
			/// <summary>
			/// Rethrows a stored failure instead of completing.
			/// </summary>
			private void  confirm()
			{
				if (writeException != null)
				{
					throw writeException;
				}
				complete();
			}
			
		}
		
		public DcmWriter()
		{
			InitBlock();
		}
		/// <summary>
		/// Defaults: the "DicomDefault" context, no sink yet, and ownership of any sink it opens.
		/// The dicom infoset supplies the attribute definitions, and one FrameWriter and one cache
		/// are reused across sessions.
		/// </summary>
		new private void  InitBlock()
		{
			context = dicom.DicomContext.getContext("DicomDefault");
			destination = null;
			ownSink = true;
			datasetOnly = false;
			dicomset = core.ContextBroker.infospace().getInfosetByPrefix("dicom");
			frameWriter = new DcmWriter.FrameWriter(this);
			encoder = null;
			_cache = new DcmWriter.CacheTransformer(this);
		}
		
		/// <summary>
		/// The file is opened lazily by initSink during endUpdate.
		/// </summary>
		public DcmWriter(System.String file)
		{
			InitBlock();
			fileName = file;
		}
		
		/// <summary>
		/// The caller keeps ownership of this destination, so reset() does not dispose it.
		/// </summary>
		public DcmWriter(DcmIO destination)
		{
			InitBlock();
			this.destination = destination;
			ownSink = false;
		}
		
		
		
        /// <summary>
        /// Dataset-only mode skips the media stream header. The returned status drives the
        /// asynchronous writing of any frames.
        /// </summary>
        public static dicom.DcmWriter.DcmWriterStatus encodeDataset(model.DataSet data, System.String syntax, lornevia.data.dicom.DcmIO destination)
        {
            DcmWriter writer = new DcmWriter(destination);
            writer.setDatasetOnly();
            writer.beginUpdate();
            writer.beginDataset(null);
            if (syntax != null)
            {
                writer.addAttribute(dicom.Dicom.transferSyntaxUid, syntax);
            }
            DcmWriter.encode(data, writer);
            writer.endDataset();
            writer.endUpdate();
            return writer.getBulkWriter();
        }
		
		public static dicom.DcmWriter.DcmWriterStatus encodeImage(lornevia.data.model.DataNode image, dicom.DcmIO destination)
		{
			return new dicom.DcmWriter(destination).encodeObject(image, null);
		}
		
		public static dicom.DcmWriter.DcmWriterStatus encodeImage(lornevia.data.model.DataNode image, dicom.DcmIO destination, dicom.DicomContext dicomContext)
		{
			DcmWriter dw = new DcmWriter(destination);
			dw.setDicomContext(dicomContext);
			return dw.encodeObject(image, null);
		}
		
		/// <summary>
		/// Runs a whole session for one object. The node and each of its ancestors are encoded into
		/// the same dataset, and each child contributes one frame.
		/// </summary>
		public virtual dicom.DcmWriter.DcmWriterStatus encodeObject(lornevia.data.model.DataNode image, System.String syntax)
		{
			beginUpdate();
			beginDataset(null);
			if (syntax != null)
			{
				addAttribute(dicom.Dicom.transferSyntaxUid, syntax);
			}
			// A node that carries tag 0x2001107D is a frame node, so its parent is encoded
			// instead.
			if (image.contains(0x2001107D))
			{
				// 'image' was actually 'bulk'
				image = image.getParent();
			}
			lornevia.data.model.DataNode provider = image;
			while (provider != null)
			{
				DcmWriter.encode(provider, this);
				provider = provider.getParent();
			}
			int bulkCount = image.children().size();
			if (bulkCount > 0)
			{
				lornevia.data.model.Bulk[] theArray;
				theArray = new lornevia.data.model.Bulk[bulkCount];
				for (int i = 0; i < bulkCount; i++)
				{
					provider = (lornevia.data.model.DataNode) image.children().get(i);
					// A child's frame number comes from tag 0x2001107C and defaults to its
					// position. Children numbered 2 and 1 fill slots 1 and 0; a number outside
					// 1..count throws.
					int f = provider.getIntAt(0x2001107C, 0, i + 1) - 1;
					theArray[f] = provider.getBulkAt(0x2001107D, 0, null);
				}
				addAttribute(dicom.Dicom.pixelData, theArray);
			}
			endDataset();
			endUpdate();
			return getBulkWriter();
		}
		
		/// <summary>
		/// The writer has no destination, so endUpdate gets no peer and keeps the encoder. The
		/// encoded sequence is then copied into the destination, and the encoder is disposed here.
		/// </summary>
		public static void  encodeSequence(model.SequenceAttribute seq, System.String syntax, dicom.DcmIO destination)
		{
			DcmWriter writer = new DcmWriter((dicom.DcmIO) null);
			writer.setDatasetOnly();
			writer.beginUpdate();
			writer.beginDataset(null);
			if (syntax != null)
			{
				writer.addAttribute(dicom.Dicom.transferSyntaxUid, syntax);
			}
			for (int i = 0; i < seq.size(); i++)
			{
				writer.beginSequence(seq.tag());
				DcmWriter.encode(seq.get(i), writer);
				writer.endSequence();
			}
			writer.endDataset();
			writer.endUpdate();
			writer.encoder.getEncodedSequence(seq.tag(), destination);
			writer.encoder.dispose();
			writer.encoder = null;
			
		}
		
		/// <summary>
		/// Pushes every attribute of the dataset into the sink in dataset order.
		/// </summary>
		private static void  encode(lornevia.data.model.DataSet data, lornevia.data.DataTransformer sink)
		{
			for (int i = 0; i < data.size(); i++)
			{
				lornevia.data.model.DataAttribute att = data.getAt(i);
				sink.addAttribute(att.tag(), att);
			}
		}
		
		/// <summary>
		/// The new destination belongs to the caller, and any file name is dropped.
		/// </summary>
		public virtual void  setDestination(dicom.DcmIO destination)
		{
			this.destination = destination;
			fileName = null;
			ownSink = false;
		}
		
		/// <summary>
		/// The file is opened and owned by this writer; any destination is dropped.
		/// </summary>
		public virtual void  setFile(System.String file)
		{
			ownSink = true;
			destination = null;
			fileName = file;
		}
		
		private void  initSink()
		{
			// With neither a file name nor a destination there is no sink, and endUpdate later
			// uses peer 0.
			if ((fileName == null || fileName.Length == 0) && destination == null)
			{
				return ;
			}

			if (destination == null)
			{
				destination = new DcmIO(fileName, false, true);
			}
			// When the context supplies a media security filter, the output is chained into it and
			// the filter becomes the destination. The replaced sink is disposed only if it was
			// owned, and the filter is always owned.
			DcmIO sink = context.getMediaSecurityFilter();
			if (sink != null)
			{
                sink.connect(0, destination, 1);
				DcmIO temp = destination;
				destination = sink;
				if (ownSink)
				{
					temp.dispose();
				}
				ownSink = true;
			}
		}
		
		public virtual void  setDatasetOnly()
		{
			datasetOnly = true;
		}
		
		public virtual System.String getFile()
		{
			return fileName;
		}
		/// <summary>
		/// The methods from here to addAttribute only forward to the cache, so its rules apply to
		/// them.
		/// </summary>
		public virtual void  beginDataset(System.String type)
		{
            _cache.beginDataSet(type);
		}
		
		public virtual void  endDataset()
		{
			_cache.endDataSet();
		}
		
		public virtual bool beginSequence(int tag)
		{
			bool result = _cache.beginSequence(tag);
			return (result);
		}
		
		public virtual void  endSequence()
		{
			_cache.endSequence();
		}

        public virtual void addAttribute(int tag, System.Object value)
        {
            _cache.addAttribute(tag, value);
        }
		
		/// <summary>
		/// Clears the frames and the cache, disposes the destination only if this writer owns it,
		/// and always drops the reference.
		/// </summary>
		public virtual void  reset()
		{
            frameWriter.clear();
			_cache.reset();
			if (ownSink && destination != null)
			{
				destination.dispose();
			}
			destination = null;
        }
		
		public virtual void  beginUpdate()
		{
			// A non-empty cache means an earlier session ended without reset, so a new session is
			// refused, as it is while frames are still being written.
			if (_cache.getDataset().size() > 0)
			{
				throw new java.lang.IllegalStateException("Another update session is in progress");
			}
			if (frameWriter.isWriting())
			{
				throw new java.lang.IllegalStateException("Asynchronous write is in progress");
			}
            model.DataSet dummyDataSet
                = core.ContextBroker.infospace().createDataSet(data.Config.Element);
            
			_cache.beginUpdate();
			frameWriter.clear();
		}
		
		/// <summary>
		/// getResult and getBulkWriter return the same FrameWriter.
		/// </summary>
		public virtual dicom.DcmWriter.DcmWriterStatus getResult()
        {
            return frameWriter;
		}
		[VJ.JavaFlags(0x0)]
		public virtual DcmWriter.FrameWriter getBulkWriter()
        {
            return frameWriter;
		}
		/// <summary>
		/// Returns a clone of the cached dataset.
		/// </summary>
		[VJ.JavaFlags(0x0)]
		public virtual data.model.DataSet get_CachedAttributes()
		{
            data.model.DataSet result;
            if (_cache == null)
			{
                result = null;
			}
			else
			{
                result = (data.model.DataSet) _cache.getDataset().MemberwiseClone();
			}
			return result;
		}
		private java.util.SortedMap getValues()
		{
			throw new java.lang.UnsupportedOperationException();
		}
		/// <summary>
		/// Resolves the output syntax from the requested syntax attribute and the frame writers'
		/// syntax, treating blank values as null. With neither, Explicit Little Endian is used.
		/// With one, it is used if valid, otherwise the default. Two that are equal, or both
		/// uncompressed little endian, give the requested one; any other pair throws.
		/// </summary>
		[VJ.JavaFlags(0x0)]
		public virtual System.String getTransferSyntax()
		{
            System.String inputSyntax = getString(dicom.Dicom.transferSyntaxUid, 0, null);
			if (inputSyntax != null && inputSyntax.Trim().Length == 0)
			{
				inputSyntax = null;
			}
			System.String bulkSyntax = frameWriter.getTransferSyntax();
			if (bulkSyntax != null && bulkSyntax.Trim().Length == 0)
			{
				bulkSyntax = null;
			}
			System.String defsyn = dicom.StandardTransferSyntaxUID.LittleEndian;
			System.String result;
			if (bulkSyntax == null && inputSyntax == null)
			{
                result = defsyn;
			}
			else if (bulkSyntax == null)
			{
				if (dicom.StandardTransferSyntaxUID.isValid(inputSyntax))
				{
                    result = inputSyntax;
				}
				else
				{
                    result = defsyn;
				}
			}
			else if (inputSyntax == null)
			{
				if (dicom.StandardTransferSyntaxUID.isValid(bulkSyntax))
				{
					result = bulkSyntax;
                }
				else
				{
					result = defsyn;
				}
			}
			else if (inputSyntax.CompareTo(bulkSyntax) == 0)
			{
                result = bulkSyntax;
			}
            else if (isUncompLE(inputSyntax) && isUncompLE(bulkSyntax))
            {
                result = inputSyntax;
            }
            else
            {
                throw new java.lang.IllegalStateException("Transfer syntax mismatch: requested "
                                                           + inputSyntax + " but the bulk is " + bulkSyntax);
		    }
			return result;
		}
		
	    /// <summary>
	    /// True for explicit or implicit little endian; these two count as interchangeable.
	    /// </summary>
	    private bool isUncompLE(System.String syntax)
        {
            return syntax.CompareTo(dicom.StandardTransferSyntaxUID.LittleEndian) == 0 || syntax.CompareTo(dicom.StandardTransferSyntaxUID.ImplicitLittleEndian) == 0;
		}
		
		/// <summary>
		/// Frames keep their 1-based positions and null slots are skipped.
		/// </summary>
		private static void  writeBulksToFrameWriter(DcmWriter.CacheTransformer cache, DcmWriter.FrameWriter fwriter)
		{
            System.Object map = cache.get_BulkAttribute(dicom.Dicom.pixelData);
            data.model.Bulk[] b;
			b = (data.model.Bulk[]) map;

            for (int i = 0; b != null && i < b.Length; i++)
			{
				if (b[i] != null)
				{
					fwriter.setFrame(b[i], i + 1);
				}
			}
		}

        /// <summary>
        /// Transcoding happens only when both syntaxes are given, they differ, and they are not
        /// both uncompressed little endian. An invalid bulk syntax with no requested syntax throws.
        /// </summary>
        private bool transcodingRequired(System.String bulkSyntax, System.String inputSyntax)
        {
            bool result;

            if (bulkSyntax == null && inputSyntax == null)
            {
                result = false;
            }
            else if (bulkSyntax == null)
            {
                if (dicom.StandardTransferSyntaxUID.isValid(inputSyntax))
                {
                    result = false;
                }
                else
                {
                    result = false;
                }
            }
            else if (inputSyntax == null)
            {
                if (dicom.StandardTransferSyntaxUID.isValid(bulkSyntax))
                {
                    result = false;
                }
                else
                {
                    throw new java.lang.IllegalStateException("Invalid Bulk transfer syntax: " + bulkSyntax);
                }
            }
            else if (inputSyntax.CompareTo(bulkSyntax) == 0)
            {
                result = false;
            }
            else if (isUncompLE(inputSyntax) && isUncompLE(bulkSyntax))
            {
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
		
		/// <summary>
		/// Replays a clone of the cached attributes and the frame array into the transcoder, whose
		/// output is a fresh cache.
		/// </summary>
		private void  transcode(Transcoder transcoder)
		{
			transcoder.beginUpdate();
			DcmWriter.CacheTransformer cache = new CacheTransformer(this);
			transcoder.OutputTransformer = cache;
			transcoder.beginDataset(_cache._sopClassUID);
			data.model.DataSet ds = (data.model.DataSet) _cache.getDataset().MemberwiseClone();
			for (java.util.Iterator att = ds.iterator(); att.hasNext(); )
			{
				data.model.DataAttribute da = (data.model.DataAttribute) att.next();
				transcoder.addAttribute(da.tag(), da);
			}
			
			if (_cache._bulkArray.Count != 0)
			{
				transcoder.addAttribute(dicom.Dicom.pixelData, _cache.get_BulkAttribute(dicom.Dicom.pixelData));
			}
			transcoder.endDataset();
			transcoder.endUpdate();
		}

        /// <summary>
        /// Synchronized, so two sessions cannot finish on one writer at the same time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public virtual void endUpdate()
        {
            DcmWriter dw = this;

            _cache.endUpdate();
			// The sink is opened before its peer is read below.
			dw.initSink();
			System.String inputSyntax = getString(dicom.Dicom.transferSyntaxUid, 0, null);
			System.String bulkSyntax = _cache.getBulkTransferSyntax();
			bool transcodingRequired = dw.transcodingRequired(bulkSyntax, inputSyntax);
			DcmWriter.CacheTransformer caches = _cache;

            // When transcoding runs, frames and attributes come from the transcoder's output cache
            // instead of _cache.
            if (transcodingRequired)
			{
				Transcoder t = dw.performTranscoding(bulkSyntax, inputSyntax);
				caches = (DcmWriter.CacheTransformer) t.OutputTransformer;
				if (caches == null)
				{
					throw new java.lang.IllegalStateException("image transcoding failure.");
				}
			}
             
            DcmWriter.writeBulksToFrameWriter(caches, frameWriter);

			// This must run after the frames are handed over, because it reads the frame writers'
			// syntax.
			System.String transferSyntax = getTransferSyntax();
			
			long peer = 0;
			// A media stream with file meta information is built only for a real destination
			// outside dataset-only mode. The SOP class falls back to the beginDataset type, and
			// the instance UID is required.
			if (destination != null && !datasetOnly)
			{
				System.String sopclassuid = getString(dicom.Dicom.sopClassUid, 0, _cache._sopClassUID);
				if (sopclassuid == null)
				{
					throw new java.lang.IllegalStateException("SOP Class UID is missing");
				}
                System.String sopinstuid = dw.getString(dicom.Dicom.sopInstanceUid, 0, null);
				if (sopinstuid == null)
				{
					throw new java.lang.IllegalStateException("SOP Instance UID is missing");
				}
				peer = DcmDicomTk.createWriteMediaStream(destination.getPeer(), transferSyntax, sopclassuid, sopinstuid);
                // The media stream replaces the destination; the old sink is disposed only if it
                // was owned.
                DcmIO olddest = destination;
				destination = null;
				if (ownSink)
				{
					olddest.dispose();
				}
				ownSink = true;
				System.String privateCreatorUID = getString(tagPrivateCreatorUID, 0, null);
				data.model.DataAttribute tag = getValue(tagPrivateInfo);
				// Private media info is written only when both attributes are present. A string
				// value is converted to bytes, and anything else must already be an sbyte array.
				if (privateCreatorUID != null && tag != null)
				{
					System.Object pinfo = tag.toArray();
					if (pinfo is System.String)
					{
						pinfo = VB.StringImpl.getBytes(pinfo.ToString());
					}
					if (pinfo is System.SByte[])
					{
						DcmDicomTk.dcmMedSetPrivateMediaInfo(peer, privateCreatorUID, (sbyte[]) pinfo);
					}
					else
					{
						throw new java.lang.IllegalStateException("invalid format of Private info attribute");
					}
				}
			}
			else if (destination != null)
			{
				peer = destination.getPeer();
			}
			encoder = new dicom.DcmEncoder(peer, transferSyntax, context);
			// The transcoding output does not carry _ffh, so it is copied from the original cache.
			caches._ffh = _cache._ffh;
			dw.encodeValues(encoder, caches);
			// With no peer the encoder stays in this writer's field, which is how encodeSequence
			// reads the encoded result.
			if (peer != 0)
			{
                frameWriter.setTransferSyntax(transferSyntax);
				frameWriter.setEncoder(encoder);
				encoder = null;
			}
        }
		
		/// <summary>
		/// Sequence items are encoded recursively into child encoders. Empty items are skipped
		/// unless the context allows empty items.
		/// </summary>
		private void  encodeValues(dicom.DcmEncoder encoder, data.model.DataSet cachedAttributesDataset)
		{
			DcmWriter dw = this;
			for (java.util.Iterator it = cachedAttributesDataset.iterator(); it.hasNext(); )
			{
				
				data.model.DataAttribute da = (data.model.DataAttribute) it.next();
				if (da is data.model.SequenceAttribute)
				{
					data.model.SequenceAttribute seq = (data.model.SequenceAttribute) da;
					encoder.addAttribute(null, seq.tag(), dicom.ValueRepresentation.SQ);
					for (int i = 0; i < seq.size(); i++)
					{
						data.model.DataSet cachedItem;
						cachedItem = seq.get(i);
						if (cachedItem.size() > 0 || encoder.getDicomContext().getAllowEncodeEmptyItems())
						{
							dicom.DcmEncoder childEncoder = encoder.addSequenceItem(seq.tag());
							dw.encodeValues(childEncoder, cachedItem);
						}
					}
				}
				else
				{
					encoder.addAttribute(da, da.tag());
				}
			}
		}
		
		private void  encodeValues(dicom.DcmEncoder encoder, DcmWriter.CacheTransformer cachedAttributes)
		{
			DcmWriter dw = this;
			// _ffh is written first as OB and then cleared, so a second pass does not write it
			// again.
			if (cachedAttributes._ffh != null)
			{
				encoder.addAttribute(cachedAttributes._ffh, 0x20075084, dicom.ValueRepresentation.OB);
				cachedAttributes._ffh = null;
			}
			dw.encodeValues(encoder, cachedAttributes.getDataset());
		}
		
        /// <summary>
        /// Lets FrameWriter.identity return the owning writer.
        /// </summary>
        private DcmWriter me()
		{
			return this;
		}
		[VJ.JavaFlags(0x4)]
		public virtual long getData()
		{
            return 0;
		}
		
		public virtual void setDicomContext(dicom.DicomContext ctx)
		{
            context = ctx;
		}
		public virtual dicom.DicomContext getDicomContext()
		{
            return context;
		}
		
		/// <summary>
		/// Wraps the native media-stream handle created for the destination's peer in a new DcmIO.
		/// </summary>
		public static dicom.DcmIO createDicomMediaStream(dicom.DcmIO destination, System.String transferSyntax, System.String sopClassUid, System.String sopInstanceUid)
		{
            long streamHadle = DcmDicomTk.createWriteMediaStream(destination.getPeer(), transferSyntax, sopClassUid, sopInstanceUid);
			return new dicom.DcmIO(streamHadle);
		}
		
		[VJ.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[VJ.JavaFlags(0x408005)]
		public virtual System.Object MemberwiseClone()
		{
			VB.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[VJ.JavaFlags(0x408001)]
		public override System.String ToString()
		{
			return VB.ObjectImpl.jloToString(this);
		}
	}
}
