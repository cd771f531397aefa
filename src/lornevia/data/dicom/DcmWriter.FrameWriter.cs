namespace lornevia.data.dicom
{
	using System;

	using data = lornevia.data;
	using dicom = lornevia.data.dicom;
	using model = lornevia.data.model;

	public partial class DcmWriter
	{
		/// <summary>Told when every frame of a write can be read.</summary>
		public interface FramesReadyListener
		{
			void framesReady(DcmWriter.DcmWriterStatus status);
		}

		private const int tagPrivateCreatorUID = 0x00020100;
		private const int tagPrivateInfo = 0x00020102;

		private dicom.DicomContext context;
		private dicom.DcmIO destination;
		private bool ownSink;
		private bool datasetOnly;
		private model.Infoset dicomset;
		private DcmWriter.FrameWriter frameWriter;
		private dicom.DcmEncoder encoder;
		private DcmWriter.CacheTransformer _cache;
		private System.String fileName;

		/// <summary>The cached attribute of the tag, or null.</summary>
		public virtual model.DataAttribute getValue(int tag)
		{
			return _cache.getDataset().get(tag);
		}

		/// <summary>A value of the cached attribute as text, or the default when there is none.</summary>
		public virtual System.String getString(int tag, int index, System.String defaultValue)
		{
			model.DataAttribute attribute = getValue(tag);
			if (attribute == null || attribute.size() <= index || attribute.getAt(index) == null)
				return defaultValue;
			return attribute.getAt(index).ToString();
		}

		/// <summary>
		/// Transcodes the cached data set from the syntax of its frames to the one asked for, with
		/// the transcoder the context provides.
		/// </summary>
		private Transcoder performTranscoding(System.String bulkSyntax, System.String inputSyntax)
		{
			TranscoderProvider provider = context.TranscoderProvider;
			Transcoder transcoder = provider == null ? null : provider[bulkSyntax, inputSyntax];
			if (transcoder == null)
				throw new java.lang.IllegalStateException("No transcoder from " + bulkSyntax + " to " + inputSyntax);
			transcode(transcoder);
			return transcoder;
		}

		public partial class FrameWriter
		{
			private java.util.ArrayList frames;
			private System.String tsyntax;
			private dicom.DcmEncoder encoder;
			private java.lang.RuntimeException writeException;
			private DcmWriter.FramesReadyListener bulkListener;
			// the number of frames written so far
			private int written;

			/// <summary>Forgets the frames of the last write.</summary>
			public virtual void clear()
			{
				lock (this)
				{
					frames.clear();
					tsyntax = null;
					writeException = null;
					bulkListener = null;
					written = 0;
				}
			}

			/// <summary>
			/// Writes the frames in order through the encoder, as far as they can be read and the
			/// encoder takes them; a later call, when a frame arrives or the output can take more,
			/// goes on where this one stopped. A listener waiting for the frames is told first.
			/// The write completes after the last frame, or at the first failure.
			/// </summary>
			public virtual void encode()
			{
				DcmWriter.FramesReadyListener listener = null;
				lock (this)
				{
					if (bulkListener != null && !bulksPending())
					{
						listener = bulkListener;
						bulkListener = null;
					}
				}
				if (listener != null)
					listener.framesReady(this);
				lock (this)
				{
					if (encoder == null)
						return;
					try
					{
						for (; written < frames.size(); written++)
						{
							BulkWriter bw = (BulkWriter) frames.get(written);
							if (bw == null)
								continue;
							if (!bw.isAvailable() || !bw.write())
								return;
						}
					}
					catch (java.lang.RuntimeException e)
					{
						writeException = e;
					}
					// A failure is kept as the state of the completed write.
					complete();
				}
			}

			/// <summary>Goes on with the frames as far as they can be read and the encoder takes them.</summary>
			public override bool write()
			{
				encode();
				return isCompleted();
			}

			private abstract partial class BulkWriter
			{
				public abstract int getLength();

				public abstract System.String getTS();

				public abstract bool isWriting();

				/// <summary>Writes what the encoder takes; true once the frame is written.</summary>
				public abstract bool write();
			}

			private partial class MapBulkWriter
			{
				protected internal data.BulkMapping source;
				protected internal long len;
				protected internal long offset;
				protected internal long address;
			}

			private partial class AsyncMapBulkWriter
			{
				private data.BulkMappingAsync async;
			}

			private partial class StreamBulkWriter
			{
				private const int MaxBufferLen = 0x100000;
				private data.BulkStream source;
				private int len;
				private int offset;
				private long address;
				private dicom.DcmIO buffer;
				private int bufferLen;
				private int bufferOffset;
				private int bufferDataLen;
			}
		}
	}
}
