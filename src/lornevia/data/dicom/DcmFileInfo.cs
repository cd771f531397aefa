using System;
using lornevia.data.dicom.channels;
using java.io;
using java.nio;
using java.nio.channels;
using java.util;
using lornevia.data.dicom.codec;
using lornevia.data.model;

namespace lornevia.data.dicom
{
		
	/// <summary> DicomFileInfo provides access into a DICOM file stream to check whether
	/// the stream is a proper DICOM file, whether it is a data set, and to
	/// provide access to some typical fields of interest.
	/// <p>
	/// Unlike most DICOM classes, this is not an extension of the java
	/// class DICOMStreamPeer.
	/// <p>
	/// <b>This maintains a reference to the input stream, and must be processed.
	/// Once this has been done, the stream should be retained here unless it is
	/// closed using close().</b>
	/// 
	/// </summary>
	public partial class DcmFileInfo
	{
		/// <summary>
		/// Return false from found to stop the search early.
		/// </summary>
		public interface DicomFindFileListener
		{
			bool found(System.String fileName, DcmFileInfo fileInfo);
		}
		
		/// <summary>
		/// Replays the 132 bytes already read into the preamble before the source's own bytes, so a
		/// decoder can start from the beginning of the stream.
		/// </summary>
		private class LocalByteChannel:ReadableByteChannel
		{
			public LocalByteChannel(DcmFileInfo enclosingInstance)
			{
				dc = enclosingInstance;
				closed = false;
				position = 0;
			}
			
			public virtual int read(java.nio.ByteBuffer dst)
			{
				// The whole capacity of dst is used as the read size, not what remains, so callers
				// are expected to pass a cleared buffer.
				int read = dst.capacity();
				int ret = 0;
				
				if (read > 0 && position < dc.preamble.Length)
				{
					int toRead = dc.preamble.Length - (int)position;
					if (read < toRead)
						toRead = read;
					
					dst.put(dc.preamble, (int) position, toRead);
					read -= toRead;
					position += toRead;
					
					ret = toRead;
				}
				
				if (read == 0)
					return ret;
				
				return ret + dc.source.read(dst);
			}
			
			public virtual bool isOpen()
			{
				return !closed;
			}
			
			public virtual void  close()
			{
				closed = true;
			}
			
			public virtual void  Dispose()
			{
				if (isOpen())
				{
					close();
				}
			}
			
			private bool closed;
			private long position;
			private DcmFileInfo dc;
		}
		
		/// <summary> Just creates a new DICOMFileInfo
		/// </summary>
		/// <param name="path">  the path to use
		/// </param>
		public DcmFileInfo(System.String path)
		{
			values = new java.util.HashMap();
			tags = null;
			preamble = new sbyte[132];
			ownSource = false;
			try
			{
				String lowerCasePath = path.ToLower();
				
				// Paths starting with http: or https: are opened as URL streams and reported as
				// not mappable; every other path is opened as a file.
				cz = !(lowerCasePath.StartsWith("http:") 
					|| lowerCasePath.StartsWith("https:"));
				if (cz)
				{
					source = new DcmInputFileChannel(path);
				}
				else
				{
					source = new DcmInputStreamChannel(new java.net.URL(path).openStream());
				}
				ownSource = true;
				checkSource();
			}
			catch (System.Exception)
			{
			}
		}
		
		/// <summary> Constructs a new DicomFileInfo
		/// </summary>
		/// <param name="source">  the readable source of a file
		/// </param>
		public DcmFileInfo(DcmIO source)
			: base()
		{
			values = new java.util.HashMap();
			tags = null;
			preamble = new sbyte[132];
			ownSource = false;
			try
			{
				// A mappable source is cloned and owned, so it can be closed; a source that is not
				// mappable is read in place.
				cz = source.canMap();
				if (cz)
				{
					this.source = new DcmInputIOChannel(source.getClone());
					ownSource = true;
				}
				else
				{
					this.source = new DcmInputIOChannel(source);
				}
				
				checkSource();
			}
			catch (System.Exception)
			{
			}
		}
		
		private void  checkSource()
		{
			try
			{
				this.preambleBuffer = java.nio.ByteBuffer.wrap(this.preamble);
				long pos = source.position();
				// Anything shorter than 132 bytes is not examined at all and is treated as neither
				// kind.
				if (source.read(this.preambleBuffer) == 132)
				{
					readP10Header();
					
					if (!isP10 && !db)
					{
						checkDataSet();
					}
				}
				
				// A borrowed source is rewound to its starting position so the caller can still
				// read it from the start.
				if (ownSource)
				{
					source.close();
				}
				else
				{
					source.position(pos);
				}
			}
			catch (System.Exception ex)
			{
				System.Console.Error.WriteLine(ex.ToString());
				
				try
				{
					if (ownSource)
					{
						source.close();
					}
				}
				catch (System.Exception)
				{
					//ignore
				}
				
				// On any error all detection flags are reset, so partial results are never
				// reported.
				isP10 = false;
				isDatasetOnly = false;
				db = false;
			}
		}
		
		/// <summary> Find matching DICOM files within a path
		/// </summary>
		/// <param name="path">  the path to search within
		/// </param>
		/// <param name="recurseSubfolders">  whether or not to search subdirectories
		/// </param>
		/// <param name="listener">  the object to inform of results
		/// </param>
		public static void  findDicomFiles(System.String path, bool recurseSubfolders, DicomFindFileListener listener)
		{
			findFiles(path, recurseSubfolders, listener);
		}
		
		
		/// <summary> Method to find all the DICOM files are a path, searching subdirectories
		/// possibly as well
		/// </summary>
		/// <param name="path">  the starting directory to search in
		/// </param>
		/// <param name="deep">  when true, subdirectories are search, else not.
		/// </param>
		/// <returns> whether the find operation was aborted or not, true - complete,
		/// false - incomplete
		/// 
		/// </returns>
		/// <exception cref="java.lang.IllegalArgumentException"> if the path does not exist
		/// </exception>
		private static bool findFiles(System.String path, bool deep, DicomFindFileListener listener)
		{
			File dir = new File(path);
			
			if (!dir.exists())
			{
				throw new java.lang.IllegalArgumentException("Invalid Path:" + path);
			}
			
			// File.list returns null when the path is not a directory or cannot be read, so in
			// that case there is nothing to search.
			System.String[] list = dir.list();
			if (list == null)
				return true;
			for (int i = 0; i < list.Length; i++)
			{
				File f = new File(dir, list[i]);
				// handle subdirectory search
				if (f.isDirectory())
				{
					if (deep)
					{
						// When a nested search is aborted, the abort is passed all the way up and
						// the remaining siblings are skipped.
						if (!findFiles(f.getAbsolutePath(), deep, listener))
							return false;
					}
				}
				else
				{
					// Get file object and check if it is a DICOM file
					System.String fileName = f.getAbsolutePath();
					// Each file is opened and closed by its constructor, so the DcmFileInfo passed
					// to the listener holds only the values it already read.
					DcmFileInfo dicomFileObj = new DcmFileInfo(fileName);
					if (dicomFileObj.isDicom() || dicomFileObj.isDataSet())
					{
						if (!listener.found(fileName, dicomFileObj))
							return false;
					}
				}
			}
			return true;
		}
		
		/// <summary> Information about whether the file supports mapping for
		/// faster access.
		/// </summary>
		public virtual bool canMap()
		{
			return cz;
		}
		
		/// <summary> Test whether this object is a full DICOM stream
		/// </summary>
		/// <returns>  true if so, false if not
		/// </returns>
		public virtual bool isDicom()
		{
			return isP10;
		}
		
		/// <summary> Test whether this object is a DICOM dataset, which is a DICOM
		/// object stream but not the full standard file.
		/// </summary>
		public virtual bool isDataSet()
		{
			return isDatasetOnly;
		}
		
		/// <summary> Get media SOP class UID from stream (type 1 in P10 stream only)
		/// </summary>
		/// <returns> UID (or null if not a P10 file)
		/// </returns>
		public virtual System.String getMediaSOPClassUID()
		{
			if (!isP10)
				return null;
			
			return getStringAttribute(DicomConstants.MediaStorageSOPClassUID);
		}
		
		/// <summary> Helper method to get an basic string attribute value
		/// </summary>
		private System.String getStringAttribute(int tag)
		{
			System.Object o = getAttributeValue(tag);
			
			if (o is System.String)
			{
				return ((System.String) o);
			}
			else
			{
				return null;
			}
		}
		
		/// <summary> Is the media image file an image?
		/// </summary>
		public virtual bool isImage()
		{
			if (!isP10)
				return (false);
			
			// This is taken mainly from the PS3.3-2006 - Section A 1.2-1
			// @see http://medical.nema.org/dicom/2006/06_03pu3.pdf
			
			System.String uid = getMediaSOPClassUID();
			if (uid == null)
				return false;
			
			lornevia.data.model.ModalityDefinition mod = DicomContext.getDicomSchema().getModalityDefintion(uid);
			if (mod == null)
				return false;
			
			// secondary capture modalities only count when the UID is secondary capture itself
			if (System.String.CompareOrdinal(mod.getSOPClass(), "1.2.840.10008.5.1.4.1.1.7") == 0)
				return System.String.CompareOrdinal(uid, "1.2.840.10008.5.1.4.1.1.7") == 0;
			
			// else compare a dataset class derived from to the Image & Frame defn's 
			DataSetDefinition term = mod.getTerminal();
			if (term == null)
				return (false);
			
			if (term.isDerivedFrom(term.getInfoset().getDataSetDefinition("Image")))
				return true;
			if (term.isDerivedFrom(term.getInfoset().getDataSetDefinition("Frame")))
				return true;
			
			// otherwise
			return false;
		}
		
		/// <summary> Get media SOP instance UID from stream (type 1 in P10 stream only)
		/// </summary>
		/// <returns> UID (or null if not a P10 file)
		/// </returns>
		public virtual System.String getMediaSOPInstanceUID()
		{
			if (!isP10)
				return null;
			
			return getStringAttribute(DicomConstants.MediaStorageSOPInstanceUID);
		}
		
		/// <summary> Get transfer syntax UID from stream (type 1 in P10 stream only)
		/// </summary>
		/// <returns> UID (or null if not a P10 file)
		/// </returns>
		public virtual System.String getTransferSyntaxUID()
		{
			if (!isP10)
				return null;
			
			return getStringAttribute(DicomConstants.TransferSyntaxUID);
		}
		
		/// <summary> Test whether this is a DICOMDIR
		/// </summary>
		public virtual bool isDICOMDIR()
		{
			System.String SOPClass = getMediaSOPClassUID();
			if (SOPClass == null)
				return false;
			return System.String.CompareOrdinal(SOPClass, "1.2.840.10008.1.3.10") == 0;
		}
		
		/// <summary> Get the value of an attribute read from the stream
		/// </summary>
		/// <returns> the value (null if not DICOM file at all)
		/// </returns>
		public virtual System.Object getAttributeValue(int tag)
		{
			// Values are only exposed once the stream is recognised as P10 or a bare dataset.
			return isP10 || isDatasetOnly ? values.get(new java.lang.Integer(tag)) : null;
		}
		
		/// <summary> Get file offset for beginning of data (pixels data, frames, etc) in
		/// the DICOM stream.
		/// </summary>
		/// <returns> offset (or -1 if not a DICOM stream)
		/// </returns>
		public virtual int getDatasetOffset()
		{
			return isP10 ? datasetOffset : - 1;
		}
		
		/// <summary> Get the 128 byte startup preamble
		/// </summary>
		/// <returns> preamble bytes (or null if not a DICOM stream)
		/// </returns>
		public virtual sbyte[] getPreamble()
		{
			return isP10 ? preamble : null;
		}
		
		/// <summary> Get the list of tags in the DICOM stream, ordered by their occurrance
		/// in the stream.
		/// </summary>
		/// <returns> tags (or null if not a DICOM Stream)
		/// </returns>
		public virtual int[] getTags()
		{
			return isP10 ? tags : null;
		}
		
		private bool cz;
		private bool db;
		private bool isDatasetOnly;
		private int datasetOffset;
		private bool isP10;
		private java.util.HashMap values;
		private int[] tags;
		private DcmInputChannel source;
		private sbyte[] preamble;
		private java.nio.ByteBuffer preambleBuffer;
		private bool ownSource;
		static private readonly sbyte[] cmsContentTypeID = { 0x06, 0x09, 0x2a, unchecked((sbyte) 0x86), 0x48, unchecked((sbyte) 0x86), unchecked((sbyte) 0xf7), 0x0D, 0x01, 0x07, 0x02 };
		
		/// <summary> Has the connected stream been encrypted?
		/// </summary>
		public virtual bool isEncrypted()
		{
			return db;
		}
		
		/// <summary> Check if there is an dataset element.  If so, found is true,
		/// else found is false.
		/// This dataset is NOT a complete DICOM file.  However, it will normally
		/// indiciate success for datasets that are true DICOM datasets.
		/// </summary>
		private void  checkDataSet()
		{
			// Rewinds the preamble so the joint channel replays it from the first byte.
			preambleBuffer.position(0);
			
			LocalByteChannel jointChannel = new LocalByteChannel(this);
			DcmChannelDecoder decoder = new DcmChannelDecoder(null, jointChannel, 4096);
			
			isDatasetOnly = false;
			int state = 0;
			int tag = 1;
			int numElements = 0;
			
			// Scans elements until a tag reaches (0008,0018); at least two valid elements must be
			// found to count as a dataset.
			while (tag > 0 && tag < 0x00080018)
			{
				state = decoder.readNext().getState();
				// State 5 ends the scan early, except on the very first read.
				if (state == 5 && tag != 1)
				{
					break;
				}
				if (state != 2)
				{
					return ;
				}
				
				tag = decoder.getElement().getTag();
				if (tag < 1)
				{
					return ;
				}
				numElements++;
			}
			
			if (numElements < 2)
				return ;
			
			isDatasetOnly = true;
			db = false;
			isP10 = false;
			datasetOffset = 0;
		}
		
		/// <summary> Read the P10 stream header and extract the information.
		/// </summary>
		private void  readP10Header()
		{
			// At or below 144 bytes (132 preamble bytes plus 12) there is no room for a meta
			// element, so the header is not read.
			if (source.size() <= 132 + 12)
				return ;
			
			// Bytes 128 to 131 must be the ASCII "DICM" prefix; without it the stream is only
			// checked for encryption.
			if (this.preamble[128] != 68 || this.preamble[129] != 73 || this.preamble[130] != 67 || this.preamble[131] != 77)
			{
				db = checkEncrypted();
				return ;
			}
			
			DcmChannelDecoder decoder = new DcmChannelDecoder(null, source, 4096);
			
			int state = 0;
			ArrayList tagList = new ArrayList();
			
			while (true)
			{
				state = decoder.readNext().getState();
				
				if (state == 1 || state == 2)
				{
					DcmChannelCodec.DataElement element = decoder.getElement();
					
					int tag = element.getTag();
					// The first tag outside groups 0000 to 0002 ends the meta header; its offset
					// becomes the dataset offset after adding 124.
					if (tag < 0 || tag >= 0x00030000)
					{
						datasetOffset = (int) (124 + element.getFileOffset());
						break;
					}
					// Group length elements are skipped and their values never stored.
					if (element.getType() == DcmChannelCodec.DataElement.Type.GROUP_LENGTH)
						continue;
					
					decoder.readElementValue();
					
					java.lang.Integer t = new java.lang.Integer(tag);
					values.put(t, extractValue(element));
					tagList.add(t);
				}
				else
				{
					// A decoder state other than 1 or 2 discards the values read so far and falls
					// back to the encryption check.
					values.clear();
					db = checkEncrypted();
					return ;
				}
			}
			
			isP10 = true;
			
			tags = new int[tagList.size()];
			for (int i = 0; i < tags.Length; i++)
			{
				tags[i] = ((java.lang.Integer) tagList.get(i)).intValue();
			}
		}
	}
}
