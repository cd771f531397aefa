/*
 * Reads a DICOM file or stream into a DataTransformer. It optionally routes the input through the
 * context's media security filter. It detects file meta information and positions the stream at
 * the data set, then hands a DcmDecoder to the nested Reader. The Reader starts decoding from its
 * constructor and filters tags against a requested-tag list copied from the owner. Any exception
 * it records is rethrown by read once the status reports completion. The readDataSet and
 * readSequence entry points skip file detection, so no file meta attributes are emitted.
 * DcmDictionary exposes the toolkit's tag dictionary through the Dictionary interface.
 */
using ArrayList = java.util.ArrayList;
using Boolean = java.lang.Boolean;
using BufferedReader = java.io.BufferedReader;
using ByteArrayInputStream = java.io.ByteArrayInputStream;
using DataInputStream = java.io.DataInputStream;
using File = java.io.File;
using FileInputStream = java.io.FileInputStream;
using FileOutputStream = java.io.FileOutputStream;
using HashMap = java.util.HashMap;
using IllegalStateException = java.lang.IllegalStateException;
using InputStream = java.io.InputStream;
using Integer = java.lang.Integer;
using IOException = java.io.IOException;
using Iterator = java.util.Iterator;
using List = java.util.List;
using Logger = lornevia.util.Logger;
using Long = java.lang.Long;
using Map = java.util.Map;
using NotSupportedException = java.lang.UnsupportedOperationException;
using OutputStream = java.io.OutputStream;
using ParseException = java.text.ParseException;
using Reader = java.io.Reader;
using String = System.String;
using StringBuffer = java.lang.StringBuffer;
using StringReader = java.io.StringReader;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom
{
	public partial class DcmReader
	{

		public DcmReader()
		{
			// The default list {0} is a wildcard: tagRequested accepts every tag outside group
			// 0x0002, except three Dicom fields.
			tags = new int[]{
				0
			};
			context = DicomContext.getContext("DicomDefault");
			maxTag = 0;
			dicomset = ContextBroker.infospace().getInfosetByPrefix("dicom");
		}


		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus read(DataTransformer cluster, String file)
		{
			// The DcmIO opened here is disposed in the finally block, even when read throws.
			DcmIO dcmio = new DcmIO(file, true, false);
			DcmReader.DcmReaderStatus reader;
			try
			{
				reader = read(cluster, dcmio);
			}
			finally
			{
				dcmio.dispose();
			}
			return reader;
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus read(DataTransformer cluster, InputStream @is)
		{
			DcmIO dcmio = new DcmIO(@is, 0);
			DcmReader.DcmReaderStatus reader = read(cluster, dcmio);
			dcmio.dispose();
			return reader;
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus read(DataTransformer cluster, DcmIO source)
		{
			DcmIO io = source;
			DcmIO io_sa;
			// With a media security filter, the source feeds the filter's IN port, and everything
			// below reads the filtered output instead.
			if ((io_sa = context.getMediaSecurityFilter()) != null)
			{
				io_sa.connect(DcmIO.Port.IN, source, 0);
				io = io_sa;
			}
			if (io == null || io.getPeer() == 0L)
				throw new IllegalStateException("Dicom read failed - null reference source");
			long peer = io.getPeer();
			// Remember where the stream stood before DcmFileInfo probes it, so a non-DICOM input
			// can be rewound and decoded from that point.
			long position = io.getPosition();
			DcmFileInfo finfo = new DcmFileInfo(io);
			DcmDecoder decoder;
			DcmReader.DcmReaderStatus status;
			if (finfo.isDicom())
			{
				String uid = finfo.getMediaSOPClassUID();
				// Skip the file meta information; the decoder starts at the data set, using the
				// transfer syntax found in the meta header.
				io.setPosition(finfo.getDatasetOffset());
				decoder = new DcmDecoder(peer, finfo.getTransferSyntaxUID(), context, io);
				status = new DcmReader.Reader(this, cluster, decoder, uid == null ? "" : uid, finfo);
			}
			else
			{
				// Raw data set without file meta: rewind, use a null transfer syntax and an empty
				// SOP class, and pass no file info, so readFileElements adds nothing.
				io.setPosition(position);
				decoder = new DcmDecoder(peer, null, context, io);
				status = new DcmReader.Reader(this, cluster, decoder, "", null);
			}
			// The Reader runs from its constructor. A completed status carrying an exception
			// becomes a throw: an IllegalStateException is rethrown unchanged, and anything else
			// is wrapped. An unfinished status is returned for the caller to follow.
			if (status.isCompleted() && status.state() != null)
			{
				object rootCause = status.state();
				if (rootCause is IllegalStateException)
					throw (IllegalStateException) rootCause;
				else
					throw new IllegalStateException("Dicom read failed", (java.lang.Throwable) rootCause);
			}
			else
			{
				return status;
			}
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus readDataSet(DataSet destination, DcmIO source, String transferSyntax)
		{
			return readDataSet(new DatasetTransformer(destination), source, transferSyntax);
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus readDataSet(DataTransformer destination, DcmIO source, String transferSyntax)
		{
			// No file info is passed here, so file meta attributes are never added; the caller
			// must supply the transfer syntax.
			return new DcmReader.Reader(this, destination, new DcmDecoder(source, transferSyntax, context, source));
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus readDataSet(DataTransformer destination, DcmIO source, String transferSyntax, String sopClassUID)
		{
			return new DcmReader.Reader(this, destination, new DcmDecoder(source, transferSyntax, context, source), sopClassUID, null);
		}

		public virtual lornevia.data.dicom.DcmReader.DcmReaderStatus readSequence(DataSet destination, DcmIO source, int tag)
		{
			// Decodes the sequence under the given tag, with a null transfer syntax.
			return new DcmReader.Reader(this, new DatasetTransformer(destination), new DcmDecoder(source, null, context, tag));
		}

		public virtual void setTags(int[] tags)
		{
			// Each Reader clones this array when it is built, so a later call does not change
			// readers already created.
			this.tags = tags;
		}

		public virtual void setDicomContext(DicomContext ctx)
		{
			context = ctx;
		}

		public virtual DicomContext getDicomContext()
		{
			return context;
		}

		public virtual void setBulkProvider(DicomContext.BulkProvider provider)
		{
			bulkProvider = provider;
		}

		public virtual void setMaxTag(int max)
		{
			// Copied into each new Reader's decoderMaxTag at construction.
			maxTag = max;
		}

		private DcmReader me()
		{
			// Lets the nested Reader report its owning DcmReader as identity().
			return this;
		}

		public static void init()
		{
		}

		private int[] tags;

		private DicomContext context;

		private DicomContext.BulkProvider bulkProvider;

		private int maxTag;

		private Infoset dicomset;

		private const int PrivateInfoTag = 131330;

		/// <summary>
		/// Candidate tags that readFileElements takes from DcmFileInfo instead of the decoder. They
		/// are emitted only if tagRequested accepts them.
		/// </summary>
		private static readonly int[] FileAttributeTags = new int[]{0x00020001, 0x00020002, 0x00020003, 0x00020010, 0x00020012, 0x00020013, 0x00020016, 0x00020100, PrivateInfoTag};

		private partial class Reader : AbstractAsyncResult, DcmReader.DcmReaderStatus
		{

			public Reader(DcmReader owner, DataTransformer dest, DcmDecoder source) : this(owner, dest, source, "", null)
			{
			}

			public Reader(DcmReader owner, DataTransformer dest, DcmDecoder source, String sopClassUID, DcmFileInfo fileInfo)
			{
				// Every field must be set before transferDataset, because it starts decoding right
				// away. int.MaxValue in pixelRepresentation marks "not yet seen".
				this.DcmReader_me = owner;
				this.waitingForPixelData = false;
				this.decoderMaxTag = 0;
				this.palDescriptorArray = new ArrayList();
				this.pixelRepresentation = 2147483647;
				this.delayedAttributes = new HashMap();
				this.destination = dest;
				this.fileInfo = fileInfo;
				this.requestedTags = (int[]) owner.tags.Clone();
				this.decoderMaxTag = owner.maxTag;
				transferDataset(source, sopClassUID);
			}

			private void transferDataset(DcmDecoder source, String sopClassUID)
			{
				this.sopClass = sopClassUID;
				this.decoder = source;
				read();
			}

			public override void complete()
			{
				// The decoder is released before base completion marks the result finished.
				if (this.decoder != null)
					this.decoder.dispose();
				base.complete();
			}

			private bool tagRequested(int tag)
			{
				// Three rules per entry: an exact match, a 0 wildcard, or a group wildcard whose
				// low 16 bits are zero. With the default {0}, tag 0x00020010 fails the wildcard
				// (group 0x0002) and the group rule (that needs group 0000). Requesting 0x00020000
				// makes it match through the group rule, and 0x00280000 likewise accepts
				// 0x00280010.
				for (int i = 0; i < this.requestedTags.Length; i++)
				{
					int requested = this.requestedTags[i];
					if (requested == tag)
						return true;
					if (requested == 0 && (tag & 0xFFFF0000) != 131072 && (tag != Dicom.fullFidelityHeader && tag != Dicom.referencedFilePath && tag != Dicom.referencedDataUri))
						return true;
					if ((requested & 0xFFFF) == 0 && (tag & 0xFFFF0000) == (requested & 0xFFFF0000))
						return true;
				}
				return false;
			}

			private void readFileElements()
			{
				if (this.fileInfo != null)
				{
					for (int i = 0; i < DcmReader.FileAttributeTags.Length; i++)
					{
						int tag = DcmReader.FileAttributeTags[i];
						if (tagRequested(tag))
							addAttrib(tag, this.fileInfo.getAttributeValue(tag));
					}
				}
			}

			private void addDelayedAttributes()
			{
				// If no pixel representation was recorded, it falls back to 0 before the delayed
				// attributes are flushed.
				if (this.pixelRepresentation == 2147483647)
					this.pixelRepresentation = 0;
				Iterator iterator = this.delayedAttributes.entrySet().iterator();
				while (iterator.hasNext())
				{
					Map.Entry entry = (Map.Entry) iterator.next();
					addAttrib(((Integer) entry.getKey()).intValue(), entry.getValue());
				}
				// Clearing the map means a second call does not add the same attributes again;
				// HashMap iteration order is unspecified.
				this.delayedAttributes.clear();
			}

			public override object state()
			{
				// Null unless decoding failed; DcmReader.read inspects this to decide whether to
				// throw.
				return this.readException;
			}

			public override object identity()
			{
				return this.DcmReader_me.me();
			}

			private java.lang.Exception readException;

			private DataTransformer destination;

			private DcmFileInfo fileInfo;

			private String sopClass;

			private DcmDecoder decoder;

			private bool waitingForPixelData;

			private int[] requestedTags;

			private int decoderMaxTag;

			private ArrayList palDescriptorArray;

			private const int LUT_LENGTH_INDEX = 0;

			private const int LUT_FIRST_PIXEL_INDEX = 1;

			private const int LUT_BITS_ALLOCATED_INDEX = 2;

			private int pixelRepresentation;

			private HashMap delayedAttributes;

			private DcmReader DcmReader_me;

		}

		public class DcmDictionary : Dictionary, Infoset.Listener
		{

			public DcmDictionary()
			{
				contains(Dicom.studyId);
			}

			public virtual bool contains(int tag)
			{
				bool flag;
				// A negative value multiplicity from the toolkit means the tag is not in the
				// dictionary.
				if (DcmDicomTk.dcmDictEntryVM(tag) < 0)
					flag = false;
				else
					flag = true;
				return flag;
			}

			public virtual String getName(int tag)
			{
				return DcmDicomTk.dcmDictEntryName(tag);
			}

			public virtual ValueRepresentation getVR(int tag)
			{
				ValueRepresentation valuerepresentation = ValueRepresentation.None;
				try
				{
					// A VR string that does not parse yields ValueRepresentation.None, not an
					// exception.
					valuerepresentation = ValueRepresentation.parse(DcmDicomTk.dcmDictEntryVR(tag));
				}
				catch (ParseException)
				{
				}
				return valuerepresentation;
			}

			public virtual int getMaxOccurs(int tag)
			{
				return DcmDicomTk.dcmDictEntryVM(tag);
			}

			public virtual void beginUpdate()
			{
				DcmDicomTk.dcmDictBeginUpdate();
			}

			public virtual void endUpdate()
			{
				DcmDicomTk.dcmDictEndUpdate();
			}

			public virtual void addEntry(int tag, String name, ValueRepresentation vr, int minOccurs, int maxOccurs)
			{
				// Only name, VR text and maxOccurs reach the toolkit; minOccurs is not passed on.
				DcmDicomTk.dcmDictAddEntry(tag, name, vr.ToString(), maxOccurs);
			}

			public virtual void reconfigured(Infoset infoset)
			{
				// On an infoset change, this dictionary is handed to the infoset's reconcile.
				infoset.reconcile(this);
			}
		}

		public interface DcmReaderStatus : AsyncResult
		{

			bool read();
		}

	}
}
