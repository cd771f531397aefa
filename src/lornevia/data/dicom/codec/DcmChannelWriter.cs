/*
 * Encodes DICOM data sets onto a writable byte channel through a DcmChannelEncoder, writing
 * structural elements at once and deferring bulk pixel data to a queue of jobs. Callers run
 * beginDataset, then element and sequence calls, then endDataset, which closes pending sequences,
 * adds file meta elements unless datasetOnly is set, and flushes when no bulk jobs are queued.
 * Sequence nesting is tracked on sequenceStack, each level carrying a DataContext whose pixel,
 * waveform and audio values drive resolveVr. Bulk values become chains of Jobs that the nested
 * Scheduler runs on the executor through resolve, read and write stages, and the Scheduler is
 * itself the AsyncResult callers wait on. Buffers created while reading bulks are tracked in
 * mappings and disposed after writing or when the queue drains.
 */
using System;
using java.util;
using java.util.concurrent;
using java.nio;
using java.nio.channels;
using lornevia.core;
using lornevia.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data.dicom.codec
{
	public partial class DcmChannelWriter: DcmChannelCodec, DataTransformer
	{
		/// <summary>
		/// Type from the first beginDataset call, cut at its first backslash; later calls must pass
		/// the same value or beginDataset throws.
		/// </summary>
		private string sopClassUID;
		private Infospace infospace;
		private DicomContext context;
		/// <summary>
		/// Context used when no sequence is open; replaced by beginDataset and reset, and null
		/// before the first of them.
		/// </summary>
		private DataContext rootDataContext;
		private readonly lornevia.util.Logger logger;
		/// <summary>
		/// When true, endDataset adds no file meta elements, writeNext drops every group 2 element,
		/// and encodeObject hands the syntax to the encoder instead of adding it as an attribute.
		/// </summary>
		private bool datasetOnly;
		/// <summary>
		/// Runs scheduler jobs; when null, dispatch runs each job on the calling thread.
		/// </summary>
		private Executor executor;
		/// <summary>
		/// Default value added under metaInformationVersionTag by endDataset only when the encoder
		/// reports no version of its own.
		/// </summary>
		private static sbyte[] metaInformationVersion = new sbyte[]{0, 1};
		private const int metaInformationVersionTag = 131073;
		/// <summary>
		/// File meta values, cleared by clearMetainfo at each beginDataset; endDataset fills the
		/// implementation values and AE title from DicomContext when still null.
		/// </summary>
		private string fileSopClassUid;
		private string fileSopInstanceUid;
		private string fileImplementationClassUid;
		private string fileImplementationVersionName;
		private string applicationAeTitle;
		/// <summary>
		/// Stack of SequenceState with the innermost sequence last; getDataContext reads the last
		/// entry.
		/// </summary>
		private LinkedList sequenceStack;
		private DcmChannelEncoder encoder;
		/// <summary>
		/// Only the file name constructor sets this; writers built on a caller's channel keep it
		/// null, so close() leaves that channel open.
		/// </summary>
		private WritableByteChannel channel;
		/// <summary>
		/// Guards close() so the channel is closed and nulled once, even when jobs finish on
		/// executor threads.
		/// </summary>
		private readonly object channelMutex;
		private const int typeCode_US_SS = 6;
		private const int typeCode_OW_OB = 5;
		/// <summary>
		/// ByteBuffers made by getFrameBytes, kept until clean(buffer) after each native frame
		/// write or clean() when the scheduler drains.
		/// </summary>
		private ArrayList mappings;
		/// <summary>
		/// Each Job passes this to notify in its constructor, so it is created before any job can
		/// be built.
		/// </summary>
		private Scheduler jobScheduler;

		/// <summary>
		/// Returned by encodeComposite and encodeObject when no bulk jobs were queued: already
		/// complete, with a null state meaning no exception.
		/// </summary>
		private class CompletedAsyncResult : AbstractAsyncResult
		{
			public override object state()
			{
				return null;
			}

			public override object identity()
			{
				return null;
			}

			public override bool isCompleted()
			{
				return true;
			}
		}

		/// <summary>
		/// Per-level values that decide ambiguous value representations in resolveVr; each sequence
		/// gets a copy of its parent's, so values set inside an item don't leak back out.
		/// </summary>
		private class DataContext
		{
			private ArrayList characterSets;
			private short pixelRepresentation = 0;
			private short waveformBits = 8;
			private short audioSampleFormat = 0;
			private short bitsAllocated = 8;

			public virtual short getWaveformBits()
			{
				return waveformBits;
			}

		    /// <summary>
		    /// Stores the value only for the four tags it tracks. The last test masks the tag with
		    /// -16711681, so tags differing only in the bits that mask clears all update
		    /// audioSampleFormat, matching the same mask in resolveVr.
		    /// </summary>
		    public virtual void updateContext(int tag, object value)
		    {
		        if (tag == 1409290244L)
		            waveformBits = toShort(value, this.waveformBits);
		        else if (tag == 2621696L)
		            this.bitsAllocated = toShort(value, this.bitsAllocated);
		        else if (tag == 2621699L)
		            this.pixelRepresentation = toShort(value, this.pixelRepresentation);
		        else if ((tag & -16711681) == 1342185474L)
		            this.audioSampleFormat = toShort(value, this.audioSampleFormat);
		    }

		    /// <summary>
		    /// Unwraps a DataAttribute to its first value, then takes the first element of a
		    /// short[] or the shortValue of a Number. An empty array, null or any other type
		    /// returns defaultVal, so a bad value keeps the earlier setting: short[]{16} gives 16,
		    /// an empty short[] keeps 8 for bitsAllocated.
		    /// </summary>
		    private short toShort(object value, short defaultVal)
		    {
		        DataAttribute attribute = null;
		        if (value is DataAttribute)
		        {
		            attribute = (DataAttribute)value;
		            value = attribute.getAt(0);
		        }
		        if (value is short[])
		        {
		            short[] arr = (short[])value;
		            if (arr.Length > 0)
		                return arr[0];
		        }
		        else
		        {
		            if (value is java.lang.Short)
		                return ((java.lang.Short)value).shortValue();
		            if (value is java.lang.Number)
		                return ((java.lang.Number)value).shortValue();
		        }
		        return defaultVal;
		    }

			public void setWaveformBits(short waveformBits)
			{
				this.waveformBits = waveformBits;
			}

			public short getAudioSampleFormat()
			{
				return audioSampleFormat;
			}

			public void setAudioSampleFormat(short audioSampleFormat)
			{
				this.audioSampleFormat = audioSampleFormat;
			}

			public short getBitsAllocated()
			{
				return bitsAllocated;
			}

			public void setBitsAllocated(short bitsAllocated)
			{
				this.bitsAllocated = bitsAllocated;
			}

			public short getPixelRepresentation()
			{
				return pixelRepresentation;
			}

			public void setPixelRepresentation(short pixelRepresentation)
			{
				this.pixelRepresentation = pixelRepresentation;
			}

			public ArrayList getCharacterSets()
			{
				return characterSets;
			}

			public void setCharacterSets(ArrayList characterSets)
			{
				this.characterSets = characterSets;
			}

			public DataContext()
			{
				characterSets = new ArrayList();
			}

			/// <summary>
			/// Keeps the caller's list itself, so changes through either reference are shared.
			/// </summary>
			public DataContext(ArrayList characterSets)
			{
				this.characterSets = new ArrayList();
				this.characterSets = characterSets;
			}

			/// <summary>
			/// Hides object.MemberwiseClone with a copy that gets its own character-set list, so
			/// entries added inside a nested sequence stay out of the parent; the list elements
			/// themselves are shared.
			/// </summary>
			public new virtual object MemberwiseClone() 
			{
				DataContext clone;
				ArrayList characterSets;
				clone = new DataContext();
				characterSets = new ArrayList(this.characterSets);
				clone.setCharacterSets(characterSets);
				clone.pixelRepresentation = pixelRepresentation;
				clone.waveformBits = waveformBits;
				clone.audioSampleFormat = audioSampleFormat;
				clone.bitsAllocated = bitsAllocated;
				return clone;
			}
		}

		/// <summary>
		/// One open sequence. endSequence sets completed when an item ends; the closing element is
		/// written later by closeLastSequence or another endSequence, or never when beginSequence
		/// reopens the same tag with a new item.
		/// </summary>
		private class SequenceState
		{
			private int tag;
			private bool completed;
			private DataContext dataContext;

			public SequenceState(int tag)
			{
				dataContext = new DataContext();
				this.tag = tag;
				completed = false;
			}

			/// <summary>
			/// Uses the given context object as is; beginSequence passes a fresh clone.
			/// </summary>
			public SequenceState(DataContext dataContext, int tag)
			{
				this.dataContext = new DataContext();
				this.dataContext = dataContext;
				this.tag = tag;
			}

			public virtual int getTag()
			{
				return tag;
			}

			public virtual bool isCompleted()
			{
				return completed;
			}

			public virtual void setCompleted(bool completed)
			{
				this.completed = completed;
			}

			public virtual DataContext getDataContext()
			{
				return dataContext;
			}

			public virtual void setDataContext(DataContext dataContext)
			{
				this.dataContext = dataContext;
			}
		}

		/// <summary>
		/// Values a Job carries in writeState: each job holds the state of the stage it performs,
		/// and Scheduler.completed uses it to pick the next job.
		/// </summary>
		private class WriteState
		{
			public const int INITIAL = 0;
			public const int RESOLVING_BULKS = 1;
			public const int READING_BULKS = 2;
			public const int WRITING_BULKS = 3;
			public const int FINISHED = 4;
			public const int ERROR = 5;

			private WriteState()
			{
			}
		}

		/// <summary>
		/// Runs bulk jobs one at a time and is the AsyncResult handed to callers: it completes when
		/// the queue drains, and its state is the exception of the job that failed, or null.
		/// </summary>
		private class Scheduler : AbstractAsyncResult, AsyncResult.Listener
		{
			private ArrayList jobQueue;
			private Job lastJob;
			private DcmChannelWriter writer;

			public override object state()
			{
				lock(jobQueue)
				{
					if (lastJob != null)
						return lastJob.state();
				}
				return null;
			}

			public override object identity()
			{
				return null;
			}

			private void clearQueue()
			{
				lock(jobQueue)
				{
					jobQueue.clear();
				}
			}

			private void addJob(Job job)
			{
				lock(jobQueue)
				{
					jobQueue.add(job);
				}
			}

			private Job getJob()
			{
				lock(jobQueue)
				{
					return !jobQueue.isEmpty() ? (Job)jobQueue.remove(0) : null;
				}
			}

			public virtual bool isQueueEmpty()
			{
				lock(jobQueue)
				{
					return jobQueue.isEmpty();
				}
			}

			/// <summary>
			/// True only after a job finished in state 5, which completed() records as lastJob.
			/// </summary>
			private bool isErrorState()
			{
				lock(jobQueue)
				{
					if (lastJob != null)
						return lastJob.writeState == 5;
					return false;
				}
			}

			/// <summary>
			/// Turns one bulk value into queued jobs without running any; dispatch starts them.
			/// </summary>
			public virtual void writeBulk(int tag, ValueRepresentation vr, object value)
			{
				Bulk[] bulks = new Bulk[1];
				int dcmVr = DcmChannelCodec.DicomVr.fromString(vr.ToString());
				// A call while jobs from an earlier call are still queued throws, so only one bulk
				// value can be pending per dispatch.
				if (!isQueueEmpty())
					throw new java.lang.IllegalStateException("Prevous request is not completed");
				lock(jobQueue)
				{
					// Clears the failure of an earlier run so state() and isErrorState() reflect
					// this request only.
					lastJob = null;
				}
				// A BulkAttribute contributes only its first bulk; a Bulk[] gives one job per
				// frame; any other type throws.
				if (value is BulkAttribute)
					bulks[0] = ((BulkAttribute)value).get(0);
				else if (value is Bulk)
					bulks[0] = (Bulk)value;
				else if (value is Bulk[])
					bulks = (Bulk[])value;
				else
				{
					throw new java.lang.IllegalStateException("Unknown bulk type: " + value.ToString());
				}
				// Encapsulated layout: header job, one job per frame, then a trailer job that also
				// closes the channel. Header and trailer carry state 4, so completed() adds no
				// follow-up for them.
				if (writer.encoder.isEncapsulatedPixelData())
				{
					addJob(new PixelHeaderJob(this, 4, null));
					for (int i = 0; i < bulks.Length; i++)
						addJob(new Job(writer, 0, bulks[i]));
					addJob(new PixelTrailerJob(this, 4, null));
				}
				else
				{
					// Add the deffered header write job to the queue
					for (int i = 0; i < bulks.Length; i++)
					{
						// Native layout: only the first frame carries a DeferredPixelHeaderWriter,
						// so the single pixel element header is written just before the first
						// frame's bytes, once their size is known.
						if (i == 0)
							addJob(new Job(writer, 0, bulks[i], new DeferredPixelHeaderWriter(this, dcmVr, bulks.Length)));
						else
							addJob(new Job(writer, 0, bulks[i]));
					}
					addJob(new CloseJob(this, 4, null));
				}
			}

			public virtual void dispatch()
			{
				dispatch(null);
			}

			/// <summary>
			/// Runs the given job, or the next queued one when job is null, on the executor or
			/// inline when there is none; an empty queue does nothing.
			/// </summary>
			private void dispatch(Job job)
			{
				if (job == null)
					job = getJob();
				if (job != null)
				{
					if (writer.executor != null)
						writer.executor.execute(job);
					else
						job.run();
				}
			}

			/// <summary>
			/// Advances a frame's chain when a job finishes. A state 0 job holding a DeferredBulk
			/// gets an AsyncResJob that waits for the bulk; any other bulk goes straight to a
			/// ReadBulkJob, whose buffer then goes to a WriteBulkJob. options ride along each step
			/// so the header writer reaches the write. States 3 and 4 end a chain; state 5 records
			/// the failed job and drops the rest of the queue.
			/// </summary>
			public virtual void completed(AsyncResult result)
			{
				if (result is Job)
				{
					Job completedJob = (Job)result;
					Job job = null;
					switch (completedJob.getWriteState())
					{
						case 0:
						{
							Bulk dataBulk = (Bulk)completedJob.getOutput();
							if (dataBulk is DeferredBulk)
							{
								AsyncResult res = ((DeferredBulk)completedJob.getOutput()).provide();
								job = new AsyncResJob(writer, 1, res, completedJob.options);
							}
							else
							{
								job = new ReadBulkJob(this, 2, completedJob.getOutput(), completedJob.options);
							}
							break;
						}
						case 1:
						{
							job = new ReadBulkJob(this, 2, completedJob.getOutput(), completedJob.options);
							break;
						}
						case 2:
						{						
							job = new WriteBulkJob(this, 3, completedJob.getOutput(), completedJob.options);
							break;
						}
						case 3:
						case 4:
							break;
						case 5:
							lock(jobQueue)
							{
								lastJob = completedJob;
								clearQueue();
							}
							break;
						default:
							throw new java.lang.IllegalStateException();
					}
					// A follow-up job runs before anything else queued, so each frame is fully
					// written before the next starts. When nothing is left, including right after
					// an error, buffers are disposed and the scheduler completes.
					if (job != null)
						dispatch(job);
					else if (!isQueueEmpty())
						dispatch();
					else
					{
						writer.clean();
						complete();
					}
				}
			}

			public Scheduler(DcmChannelWriter writer)
			{
				this.writer = writer;
				jobQueue = new ArrayList();
				lastJob = null;
			}

		    #region Nested type: DeferredPixelHeaderWriter

		    /// <summary>
		    /// Holds a pixel data element whose length is unknown until the first frame has been
		    /// read.
		    /// </summary>
		    private class DeferredPixelHeaderWriter
		    {
		        private DataElement el;
		        private int frames;
		        private Scheduler scheduler;

		        public DeferredPixelHeaderWriter(Scheduler scheduler, int dcmVr, int frames)
		        {
		            this.scheduler = scheduler;
		            el = new DataElement(Dicom.pixelData, dcmVr, 0L, 0L);
		            el.setValue(null);
		            this.frames = frames;
		        }

		        public virtual void write(int frameSize)
		        {
		            // The length assumes every frame is as long as the first: 3 frames whose first
		            // buffer has 524288 bytes give 1572864.
		            el.setLength(frameSize*frames);
		            scheduler.writer.writeNext(el);
		            // Flushed because WriteBulkJob writes raw bytes to the encoder's output
		            // directly, and the header and earlier elements must come ahead of them.
		            scheduler.writer.flushEncoder();
		        }
		    }

		    #endregion

			/// <summary>
			/// Writes the encapsulated pixel header with null offsets, giving an empty first item.
			/// </summary>
			private class PixelHeaderJob : Job
			{
				private Scheduler scheduler;

				public override void doJob()
				{
					scheduler.writer.writeEncPixelHeader(null);
				}

				public PixelHeaderJob(Scheduler scheduler, int newWriteState, object input) : base(scheduler.writer, newWriteState, input)
				{
					this.scheduler = scheduler;
				}
			}

			private class PixelTrailerJob : Job
			{
				private Scheduler scheduler;

				public override void doJob()
				{
					// Marks the end of the frames after the last one, then flushes and closes the
					// channel.
					DataElement trailer = new DataElement(-73507, 0, 0L, 0L);
					trailer.type = DataElement.Type.END_OF_PIXEL_FRAMES;
					scheduler.writer.writeNext(trailer);
					scheduler.writer.flushEncoder();
					scheduler.writer.close();
				}

				public PixelTrailerJob(Scheduler scheduler, int newWriteState, object input) : base(scheduler.writer, newWriteState, input)
				{
					this.scheduler = scheduler;
				}
			}

			private class CloseJob : Job
			{
				private Scheduler scheduler;

				public override void doJob()
				{
					scheduler.writer.close();
				}

				public CloseJob(Scheduler scheduler, int newWriteState, object input) : base(scheduler.writer, newWriteState, input)
				{
					this.scheduler = scheduler;
				}
			}

			private class ReadBulkJob : Job
			{
				private Scheduler scheduler;

				public override void doJob()
				{
					// Produces a ByteBuffer tracked in mappings; a DeferredBulk reaching here must
					// already be resolved or getFrameBytes throws.
					output = scheduler.writer.getFrameBytes((Bulk)input);
				}

				public ReadBulkJob(Scheduler scheduler, int newWriteState, object input, object options) : base(scheduler.writer, newWriteState, input, options)
				{
					this.scheduler = scheduler;
				}
			}

			private class WriteBulkJob : Job
			{
				private Scheduler scheduler;

				public override void doJob()
				{
					ByteBuffer buffer = (ByteBuffer)input;
					// Encapsulated frames go through writeNext as items holding the buffer, which
					// stays in mappings until clean() runs at the end; native frames bypass the
					// element writer and their buffer is disposed right after.
					if (scheduler.writer.encoder.isEncapsulatedPixelData())
					{
						DataElement frame = new DataElement(-73728, 0, buffer.remaining(), 0L);
						frame.setValue(buffer);
						frame.type = DataElement.Type.PIXEL_FRAME;
						scheduler.writer.writeNext(frame);
					}
					else
					{
						if (options is DeferredPixelHeaderWriter)
							((DeferredPixelHeaderWriter)options).write(buffer.remaining());
						scheduler.writer.encoder.getOutput().write(buffer);
						scheduler.writer.encoder.flushOutput();
						scheduler.writer.clean((ByteBuffer)input);
					}
				}

				public WriteBulkJob(Scheduler scheduler, int newWriteState, object input, object options) : base(scheduler.writer, newWriteState, input, options)
				{
					this.scheduler = scheduler;
				}
			}
		}

		/// <summary>
		/// Waits on the async result of a DeferredBulk: it registers itself with res, and on
		/// completion stores res's state as output and completes, so completed() then sees a state
		/// 1 job and queues a ReadBulkJob on that output.
		/// </summary>
		private class AsyncResJob : Job, AsyncResult.Listener
		{
			
			public virtual void completed(AsyncResult result)
			{
				output = result.state();
				complete();
			}

			public AsyncResJob(DcmChannelWriter writer, int newWriteState, AsyncResult res, object options) : base(writer, newWriteState, res, options)
			{
				res.notify(this);
			}

		}

		private partial class Job: AbstractAsyncResult, java.lang.Runnable
		{
			/// <summary>
			/// Returned by state(); null means the job succeeded.
			/// </summary>
			public java.lang.Exception exception;
			public int writeState;
			public object input;
			public object output;
			public object options;

            public virtual int getWriteState()
            {
                return writeState;
            }

            /// <summary>
            /// Passes the writer's scheduler to notify, which is how Scheduler.completed hears that
            /// this job finished.
            /// </summary>
            public Job(DcmChannelWriter writer, int newWriteState, object input)
			{
			    exception = null;
				output = null;
				options = null;
				this.input = input;
				writeState = newWriteState;
				options = null;
				notify(writer.jobScheduler);
			}

            public Job(DcmChannelWriter writer, int newWriteState, object input, object options)
			{
			    exception = null;
				output = null;
				this.options = null;
				this.input = input;
				writeState = newWriteState;
				this.options = options;
				notify(writer.jobScheduler);
			}

			public virtual object getOutput()
			{
				return output;
			}

			/// <summary>
			/// Base behavior passes the input straight through, so a state 0 job hands its bulk to
			/// completed() unchanged.
			/// </summary>
			public virtual void doJob()
			{
				output = input;
			}

			public override object state()
			{
				return exception;
			}

			public override object identity()
			{
				return null;
			}
		}

		/// <summary>
		/// Runs each command on the caller's thread.
		/// </summary>
		public class SyncExecutor: Executor
		{

			public virtual void execute(java.lang.Runnable command)
			{
				command.run();
			}
		}

        /// <summary>
        /// Given to Platform.Nio.wrap along with a mapped buffer; running it releases the mapping's
        /// address.
        /// </summary>
        public class MappingReleaser : java.lang.Runnable
        {
            public readonly BulkMapping mapping;

            public virtual void run()
            {
                mapping.releaseAddress();
            }

            public MappingReleaser(DcmChannelWriter writer, BulkMapping mapping)
            {
                this.mapping = mapping;
            }
        }

		/// <summary>
		/// Builds the writer on a caller's channel; the channel field stays null, so close() never
		/// closes it. Jobs run on the default context's postmaster.
		/// </summary>
		public DcmChannelWriter(WritableByteChannel output): base()
		{
            infospace = ContextBroker.infospace();
            context = DicomContext.getContext("DicomDefault");
            logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DcmChannelReader)));
            datasetOnly = false;
            executor = null;
            sequenceStack = new LinkedList();
            channel = null;
            channelMutex = new object();
            mappings = new ArrayList(1);

            jobScheduler = new Scheduler(this);
			encoder = new DcmChannelEncoder(output);
			executor = (Executor)context.getPostmaster();
		}

        /// <summary>
        /// Opens the file itself, so this writer owns the channel and close() closes it.
        /// </summary>
        public DcmChannelWriter(string outputFileName): base()
        {
            infospace = ContextBroker.infospace();
            context = DicomContext.getContext("DicomDefault");
            logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DcmChannelReader)));
            datasetOnly = false;
            executor = null;
            sequenceStack = new LinkedList();
            channel = null;
            channelMutex = new object();
            mappings = new ArrayList(1);

            jobScheduler = new Scheduler(this);
            java.io.FileOutputStream output = new java.io.FileOutputStream(outputFileName);
            channel = Platform.Nio.Channels.getChannel(output);
            encoder = new DcmChannelEncoder(channel);
            executor = (Executor)context.getPostmaster();
        }

		/// <summary>
		/// Closes an owned, still open channel and nulls it, so later calls do nothing; an
		/// IOException is logged, not thrown.
		/// </summary>
		public virtual void close()
		{
			lock(this.channelMutex)
			{
			    if(this.channel != null && channel.isOpen())
			    {
			        try 
					{
			         	channel.close();
					} 
					catch (java.io.IOException e) 
					{
			            logger.error(e);
					}
			        channel = null;
			    }
			}
		}

		/// <summary>
		/// A null executor falls back to the context's postmaster.
		/// </summary>
		public DcmChannelWriter(WritableByteChannel output, Executor executor): base()
		{
            infospace = ContextBroker.infospace();
            context = DicomContext.getContext("DicomDefault");
            logger = lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(DcmChannelReader)));
            datasetOnly = false;
            this.executor = null;
            sequenceStack = new LinkedList();
            channel = null;
            channelMutex = new object();
            mappings = new ArrayList(1);

            jobScheduler = new Scheduler(this);
            encoder = new DcmChannelEncoder(output);
            if (executor != null)
            {
                this.executor = executor;
            }
            else
            {
                this.executor = (Executor)context.getPostmaster();
            }
        }

		public virtual void setDatasetOnly()
		{
			datasetOnly = true;
		}

		private ArrayList getCharacterSets()
		{
			DcmChannelWriter writer = this;
			return writer.getDataContext().getCharacterSets();
		}

		/// <summary>
		/// Innermost open sequence's context, or the root context when none is open.
		/// </summary>
		private DataContext getDataContext()
		{
		    if (sequenceStack.isEmpty())
			{
				return rootDataContext;
			}
			SequenceState dataContext_2 = (SequenceState)sequenceStack.getLast();
			return dataContext_2.getDataContext();
		}

		/// <summary>
		/// Writes a data set without file meta elements. Bulk jobs, if any, are started, but
		/// nothing is returned to wait on them.
		/// </summary>
		public static void encodeDataset(DataSet data, string syntax, WritableByteChannel output)
		{
			DcmChannelWriter writer = new DcmChannelWriter(output);
			writer.setDatasetOnly();
			writer.beginUpdate();
			writer.beginDataset(null);
			if (syntax != null)
				writer.encoder.setTransferSyntUid(syntax);
			writer.encode(data);
			writer.endDataset();
			writer.endUpdate();
			if (!writer.jobScheduler.isQueueEmpty())
				writer.jobScheduler.dispatch();
		}

        public static AsyncResult encodeImage(DataNode image, WritableByteChannel output)
		{
			return new DcmChannelWriter(output).encodeObject(image, null);
		}

		public static AsyncResult encodeComposite(DataSet data, string syntax, WritableByteChannel output)
		{
			return encodeComposite(data, syntax, output, null);
		}

		/// <summary>
		/// Encodes a whole data set with file meta elements. Returns the already started scheduler
		/// when bulk jobs are queued, or a completed result otherwise; pixel bytes reach the output
		/// only as those jobs run, so callers wait on the result.
		/// </summary>
		public static AsyncResult encodeComposite(DataSet data, string syntax, WritableByteChannel output, Executor executor)
		{	
			DcmChannelWriter writer = new DcmChannelWriter(output, executor);
	        writer.beginUpdate();
	        writer.beginDataset(null);
	        if (syntax != null)
					writer.encoder.setTransferSyntUid(syntax);
	        writer.encode(data);
	        writer.endDataset();
	        writer.endUpdate();
	        AsyncResult result;
	        if (writer.jobScheduler.isQueueEmpty())
	        {
		        result = new CompletedAsyncResult();
	        }
	        else
	        {
		        writer.jobScheduler.dispatch();
		        result = writer.jobScheduler;
	        }
			return result;
		}

		/// <summary>
		/// Encodes a node and all its ancestors, then gathers the per-frame pixel bulks of the
		/// node's children into one pixel data attribute.
		/// </summary>
		public virtual AsyncResult encodeObject(DataNode image, string syntax)
		{
			DcmChannelWriter writer = this;
			beginUpdate();
		    beginDataset(null);
		    if (syntax != null)
		    {
		        if (datasetOnly)
		            encoder.setTransferSyntUid(syntax);
		        else
		            addAttribute(Dicom.transferSyntaxUid, syntax);
		    }
		    // A frame node: its bulk sets the transfer syntax and encoding moves up to its parent.
		    if (image.contains(Dicom.framePixelData))
		    {
		        Bulk bulk1 = image.getBulkAt(Dicom.framePixelData, 0, null);
		        writer.updateTransferSyntax(bulk1);
		        image = image.getParent();
		    }
		    else if (image.contains(Dicom.pixelData))
		    {
		        Bulk bulk1 = image.getBulkAt(Dicom.pixelData, 0, null);
		        writer.updateTransferSyntax(bulk1);
		    }
		    DataNode attribute = image;
		    // Encodes the node first, then each ancestor up to the root.
		    while (attribute != null)
		    {
		        writer.encode(attribute);
		        attribute = attribute.getParent();
		    }
		    int region = image.children().size();
		    if (region > 0)
		    {
		        Bulk[] bulks = new Bulk[region];
		        for (int frame = 0; frame < region; frame++)
		        {
		            attribute = (DataNode)image.children().get(frame);
		            // Each child's frame number, defaulting to its position plus one, places its
		            // bulk: children numbered 2, 1, 3 fill bulks[1], bulks[0], bulks[2]. A number
		            // outside 1..region throws IndexOutOfRangeException, and a duplicate leaves a
		            // null slot.
		            int fr_nr = attribute.getIntAt(Dicom.frameNumber, 0, frame + 1);
		            bulks[fr_nr - 1] = attribute.getBulkAt(Dicom.framePixelData, 0, null);
		        }
		        addAttribute(Dicom.pixelData, bulks);
		    }
		    endDataset();
		    endUpdate();
		    AsyncResult result;
		    if (jobScheduler.isQueueEmpty())
		    {
		        result = new CompletedAsyncResult();
		    }
		    else
		    {
		        jobScheduler.dispatch();
		        result = jobScheduler;
		    }
			return result;
		}

		/// <summary>
		/// A null syntax leaves the encoder's current one in place.
		/// </summary>
		private void updateTransferSyntax(Bulk bulk)
		{
			DcmChannelWriter writer = this;
			string transferSyntax = writer.getTransferSyntax(bulk);
			if (transferSyntax != null)
				encoder.setTransferSyntUid(transferSyntax);
		}

		/// <summary>
		/// Asks the bulk for its syntax; a null bulk gives null, and types other than DeferredBulk,
		/// BulkMapping and BulkStreaming throw.
		/// </summary>
		private string getTransferSyntax(Bulk bulk)
		{
		    if (bulk == null)
			{
				return null;
			}
			if (bulk is DeferredBulk)
			{
				return ((DeferredBulk)bulk).getTransferSyntax();
			}
			if (bulk is BulkMapping)
			{
				return ((BulkMapping)bulk).getTransferSyntax();
			}
            if (!(bulk is BulkStreaming))
                throw new java.lang.IllegalStateException("Unknown bulk type:" + bulk.ToString());
            return ((BulkStreaming)bulk).getTransferSyntax();
		}

		public virtual void beginDataset(string type)
		{
			DcmChannelWriter writer = this;
			if (type != null)
			{
				// Keeps only the part before the first backslash, so A\B becomes A; null counts as
				// the empty string.
				int number = type.IndexOf('\\');
				if (number >= 0)
					type = type.Substring(0, number);
			}
			else
			{
				type = "";
			}
			// After the first call the type is fixed; a different one throws before any state is
			// reset.
			if (sopClassUID != null && String.CompareOrdinal(type, sopClassUID) != 0)
				throw new java.lang.IllegalStateException("Mismatched SOP Class UID");
			sopClassUID = type;
			rootDataContext = new DataContext();
			writer.clearMetainfo();
		}

		public virtual void endDataset()
		{
			DcmChannelWriter writer = this;
			// Closes a sequence whose last item has ended; a sequence still inside an item makes
			// the next check throw.
			writer.closeLastSequence();
			if (!sequenceStack.isEmpty())
				throw new java.lang.IllegalStateException("unexpected endDataset(): sequences are not closed");
			if (!datasetOnly)
			{
				if (fileImplementationClassUid == null)
					fileImplementationClassUid = DicomContext.getMediaImplClassUID();
				if (fileImplementationVersionName == null)
					fileImplementationVersionName = DicomContext.getMediaImplVersion();
				if (applicationAeTitle == null)
					applicationAeTitle = DicomContext.getMediaLocalAETitle();
				addAttribute(Dicom.transferSyntaxUid, encoder.getTransferSyntUid());
				// The two media storage SOP UIDs are added as they stand, while the version name
				// and AE title are added only when non-null.
				addAttribute(Dicom.mediaStorageSopClassUid, fileSopClassUid);
				addAttribute(Dicom.mediaStorageSopInstanceUid, fileSopInstanceUid);
				addAttribute(Dicom.implementationClassUID, fileImplementationClassUid);
				sbyte[] metaInformationVersion = encoder.getFileMetaInfoVersion();
				if (metaInformationVersion == null)
					addAttribute(metaInformationVersionTag, DcmChannelWriter.metaInformationVersion);
				if (fileImplementationVersionName != null)
					addAttribute(Dicom.implementationVersionName, fileImplementationVersionName);
				if (applicationAeTitle != null)
					addAttribute(Dicom.sourceApplicationEntityTitle, applicationAeTitle);
			}
			// Flushes now only when no bulk jobs are queued; otherwise the flushes inside the jobs
			// write out what remains.
			try
			{
			    if (jobScheduler.isQueueEmpty())
			        encoder.writeNext(null, true);
			}
			catch (java.io.IOException ex)
			{
			    logger.error(ex);
			    throw new java.lang.IllegalStateException(ex.ToString());
			}
		}

		/// <summary>
		/// This returns false for tags whose definition is missing or is not a sequence, so the
		/// caller can write them some other way. Tags of a mapped private group are translated
		/// back before writing (as addAttribute does); an unmapped one keeps its tag.
		/// </summary>
		public virtual bool beginSequence(int tag)
		{
			DcmChannelWriter writer = this;
			AttributeDefinition attribDef = infospace.getAttributeDefinition(tag);
			if (attribDef == null || attribDef.getValueRepresentation() != ValueRepresentation.SQ)
				return false;
			if (attribDef.getPrivateGroupDefinition() != null && attribDef.getPrivateGroupDefinition().isTagMappable())
				tag = translatePrivateTag(attribDef.getPrivateGroupDefinition(), tag);
			// Cloned before the stack changes, so a new level starts from its parent's values; the
			// clone goes unused when the same sequence is reopened.
			DataContext dataContext = (DataContext)writer.getDataContext().MemberwiseClone();
			if (!sequenceStack.isEmpty())
			{
				SequenceState seqState = (SequenceState)sequenceStack.getLast();
				// Same tag right after endSequence: continues that sequence with another -73728
				// item instead of closing it.
				if (seqState.isCompleted() && tag == seqState.getTag())
				{
					writer.writeNext(new DataElement(-73728, 0, 0L, 0L));
					seqState.setCompleted(false);
					return true;
				}
			}
			// A different tag first closes the previous sequence if its last item ended, so
			// siblings aren't nested inside it.
			writer.closeLastSequence();
			sequenceStack.addLast(new SequenceState(dataContext, tag));
			// Writes the sequence element with zero length, then opens its first item.
			writer.writeNext(new DataElement(tag, 20819, 0L, 0L));
			writer.writeNext(new DataElement(-73728, 0, 0L, 0L));
			return true;
		}

		/// <summary>
		/// Writes the closing element and pops only when the innermost sequence's item has ended; a
		/// sequence still inside an item stays open.
		/// </summary>
		private void closeLastSequence()
		{
			DcmChannelWriter writer = this;
			if (!sequenceStack.isEmpty())
			{
				SequenceState seqState = (SequenceState)sequenceStack.getLast();
				if (seqState.isCompleted())
				{
					writer.writeNext(new DataElement(-73507, 0, 0L, 0L));
					sequenceStack.removeLast();
				}
			}
		}

		/// <summary>
		/// Ends the current item with -73715 and marks its sequence completed. If the innermost
		/// sequence had already ended its item, it is closed first and the parent's item is ended:
		/// after begin A, begin B, end, end, B is closed and A's item is ended. With only one ended
		/// sequence on the stack it throws.
		/// </summary>
		public virtual void endSequence()
		{
			DcmChannelWriter writer = this;
			if (sequenceStack.isEmpty())
				throw new java.lang.IllegalStateException("unexpected endSequence()");
			SequenceState sequence = (SequenceState)sequenceStack.getLast();
			if (sequence.isCompleted())
			{
				writer.writeNext(new DataElement(-73507, 0, 0L, 0L));
				sequenceStack.removeLast();
				if (sequenceStack.isEmpty())
					throw new java.lang.IllegalStateException("unexpected endSequence()");
				sequence = (SequenceState)sequenceStack.getLast();
			}
			sequence.setCompleted(true);
			writer.writeNext(new DataElement(-73715, 0, 0L, 0L));
		}

        public virtual int translatePrivateTag(PrivateGroupDefinition pgd, int tag)
		{
		    return pgd.translateToOriginalTag(tag);
		}

		/// <summary>
		/// Picks a concrete VR for US_SS, OW_OB and US_SS_OW from the current context; any other VR
		/// is returned unchanged.
		/// </summary>
		private ValueRepresentation resolveVr(ValueRepresentation vr, int tag)
		{
			DcmChannelWriter writer = this;
			if (vr == ValueRepresentation.OW_OB || vr == ValueRepresentation.US_SS || vr == ValueRepresentation.US_SS_OW)
			{
				if (vr == ValueRepresentation.US_SS)
				{
					vr = ValueRepresentation.US;
					// SS only when pixelRepresentation is 1 and the tag is one of those listed;
					// every other case stays US.
					if (writer.getDataContext().getPixelRepresentation() == 1 && (tag == 2621702L || tag == 2621703L || tag == 2621705L || tag == 2621704L || tag == 2621712L || tag == 2621713L || tag == 2621728L || tag == 2625793L || tag == 2625794L || tag == 2625795L || tag == 2633730L || tag == 6303748L || tag == 6303750L))
						vr = ValueRepresentation.SS;
				}
				else if (vr == ValueRepresentation.OW_OB)
				{
					vr = ValueRepresentation.OW;
					if (tag == Dicom.pixelData)
					{
						// Pixel data is OB when bitsAllocated is 8 or less and the syntax isn't
						// "1.2.840.10008.1.2": 8 bits under "1.2.840.10008.1.2.1" gives OB, 16
						// bits stays OW.
						if (writer.getDataContext().getBitsAllocated() <= 8 && String.CompareOrdinal(encoder.getTransferSyntUid(), "1.2.840.10008.1.2") != 0)
							vr = ValueRepresentation.OB;
					}
					else
					{
						switch (tag)
						{
							case Dicom.waveformPaddingValue: case Dicom.waveformData: case Dicom.channelMaximumValue: case Dicom.channelMinimumValue:
							{
								// Waveform tags follow waveformBits: 8 or less gives OB, more
								// gives OW.
								vr = writer.getDataContext().getWaveformBits() <= 8?ValueRepresentation.OB:ValueRepresentation.OW;
								break;
							}
							default:
							{
								// Curve data is OB only under "1.2.840.10008.1.2".
								if (tag == Dicom.curveData)
								{
									if (String.CompareOrdinal(encoder.getTransferSyntUid(), "1.2.840.10008.1.2") == 0)
										vr = ValueRepresentation.OB; 
								}
								else if ((tag & -16711681) == Dicom.audioSampleData && writer.getDataContext().getAudioSampleFormat() == 1)
								{
									// Audio sample data, matched under the same mask as
									// updateContext, is OB when audioSampleFormat is 1.
									vr = ValueRepresentation.OB;
								}
								break;
							}
						}
					}
				}
				else if (vr == ValueRepresentation.US_SS_OW)
				{
					vr = ValueRepresentation.OW;
				}
			}
			return vr;
		}

		/// <summary>
		/// Writes the pixel data element with length -1, then a first item holding the offsets as
		/// little-endian 32-bit values; with null offsets the item is empty.
		/// </summary>
		private void writeEncPixelHeader(int[] offsets)
		{
			DcmChannelWriter writer = this;
			int length = offsets != null?offsets.Length:0;
			DataElement pixelData = new DataElement(Dicom.pixelData, 16975, -1L, 0L);
			writer.writeNext(pixelData);
			DataElement pixelSeqItem = new DataElement(-73728, 0, length, 0L);
			if (length > 0)
			{
				ByteBuffer bytes = ByteBuffer.allocate(length * 4);
                bytes.order(ByteOrder.LITTLE_ENDIAN);
				for (int i = 0; i < length; i++)
					bytes.putInt(offsets[i]);
				pixelSeqItem.setValue(bytes);
			}

			pixelSeqItem.type = DataElement.Type.PIXEL_FRAME;
			writer.writeNext(pixelSeqItem);
		}

        /// <summary>
        /// A BulkAttribute below the top level (encoder level above 1) is written at once as icon
        /// pixel data; everything else is queued on the scheduler.
        /// </summary>
        private void writeBulk(int tag, ValueRepresentation vr, object value)
		{
			DcmChannelWriter writer = this;
            if (value is BulkAttribute)
			{
			    Bulk dataBulk = ((BulkAttribute)value).get(0);
			    if (encoder.getCurrentLevel() > 1)
			    {
			        try
			        {
			            string transferSyntax = writer.getTransferSyntax(dataBulk);
			            // The buffer stays in mappings until clean() runs at the end of a job run.
			            encoder.writeIconPixelData(writer.getFrameBytes(dataBulk), transferSyntax);
			        }
			        catch (java.io.IOException e)
			        {
			            logger.error(e);
                        throw new java.lang.IllegalStateException(e.ToString());
			        }
			        return;
			    }
			}
		    jobScheduler.writeBulk(tag, vr, value);
		}

		/// <summary>
		/// Byte order comes from the bulk's syntax, big-endian only for "1.2.840.10008.1.2.2"; the
		/// buffer is then tracked for disposal.
		/// </summary>
		private ByteBuffer append(ByteBuffer buffer, EncodedBulk bulk)
		{
            buffer.order(!("1.2.840.10008.1.2.2".Equals(bulk.getTransferSyntax()))?ByteOrder.LITTLE_ENDIAN:ByteOrder.BIG_ENDIAN);
            mappings.add(buffer);
			return buffer;
		}

		private ByteBuffer wrap(BulkMapping map)
		{
			DcmChannelWriter writer = this;
            // Passes a MappingReleaser so the mapping's address can be released along with the
            // buffer.
            ByteBuffer buffer = Platform.Nio.wrap(map.obtainAddress(), map.getLength(), new MappingReleaser(this, map));
			return writer.append(buffer, map);
		}

		/// <summary>
		/// Reads the stream into a new direct buffer sized to the stream's reported length.
		/// </summary>
		private ByteBuffer copy(BulkStream stream)
		{
			DcmChannelWriter writer = this;
            int length = stream.getLength();
            ByteBuffer buffer = ByteBuffer.allocateDirect(length);
			length = stream.read(Platform.Nio.address(buffer), length);
			return writer.append(buffer, stream);
		}

		/// <summary>
		/// Disposes one buffer and stops tracking it, so clean() won't dispose it again.
		/// </summary>
		private void clean(ByteBuffer buffer)
		{
            Platform.Nio.dispose(buffer);
			mappings.remove(buffer);
		}

		/// <summary>
		/// Disposes every tracked buffer; the scheduler calls it once its queue has drained.
		/// </summary>
		private void clean()
		{
			for (int i = 0; i < mappings.size(); i++)
                Platform.Nio.dispose((ByteBuffer)mappings.get(i));
			mappings.clear();
		}

        /// <summary>
        /// A DeferredBulk must already be resolved or this throws; the resolved bulk is then mapped
        /// or copied, and the result is registered in mappings.
        /// </summary>
        private ByteBuffer getFrameBytes(Bulk bulk)
		{
			DcmChannelWriter writer = this;
			AsyncResult asyncRes;
			if (bulk is DeferredBulk)
			{
				asyncRes = ((DeferredBulk)bulk).provide();
				if (!asyncRes.isCompleted())
					throw new java.lang.IllegalStateException("unresolved bulk");
				bulk = (Bulk)asyncRes.state();
			}
			ByteBuffer result;
			if (bulk is BulkMapping)
			{
				result = writer.wrap((BulkMapping)bulk);
			}
			else
			{
				if (!(bulk is BulkStreaming))
					throw new java.lang.IllegalStateException("Unknown bulk type:" + bulk.ToString());
				result = writer.copy(((BulkStreaming)bulk).getStream());
			}
			return result;
		}

		/// <summary>
		/// Every element write goes through here: group 2 is dropped in dataset-only mode, and an
		/// IOException is logged and rethrown as IllegalStateException.
		/// </summary>
		private void writeNext(DataElement el)
		{
		    try
		    {
		        if (datasetOnly && el.getGroup() == 2)
		            return;
		        encoder.writeNext(el, false, false);
		    }
		    catch (java.io.IOException ex)
		    {
                logger.error(ex);
                throw new java.lang.IllegalStateException(ex.ToString());
		    }
		}

		private void flushEncoder()
		{
            try
            {
                // writeNext(null, true) is the flush; errors are handled as in writeNext.
                encoder.writeNext(null, true);
            }
            catch (java.io.IOException ex)
            {
                logger.error(ex);
                throw new java.lang.IllegalStateException(ex.ToString());
            }
        }

		/// <summary>
		/// Drops open sequences and the root context; file meta values and sopClassUID are kept.
		/// </summary>
		public virtual void reset()
		{
			sequenceStack.clear();
			rootDataContext = new DataContext();
			encoder.reset();
		}

		private void clearMetainfo()
		{
			fileSopClassUid = null;
			fileSopInstanceUid = null;
			fileImplementationClassUid = null;
			fileImplementationVersionName = null;
			applicationAeTitle = null;
		}

		/// <summary>
		/// Empty hooks called around each encode.
		/// </summary>
		public virtual void beginUpdate()
		{
		}

		public virtual void endUpdate()
		{
		}

		private void encode(DataSet data)
		{
			// Feeds each attribute to addAttribute in data set order.
			for (int idx = 0; idx < data.size(); idx++)
			{
				DataAttribute attrib = data.getAt(idx);
                addAttribute(attrib.tag(), attrib);
			}
		}
	}
}
