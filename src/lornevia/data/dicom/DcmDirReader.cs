using System;
using lornevia.data;
using lornevia.core;
using lornevia.data.model;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.io;
using java.util;
using java.lang;
namespace lornevia.data.dicom
{

	/// <summary>
	/// Tree reader over a directory media handle; currentRecord starts at a root record with handle
	/// 0 and parent null, and navigation never moves above it.
	/// </summary>
	public class DcmDirReader : DirectoryReader
	{
		/// <summary>Base class for records. </summary>
		/// <seealso cref="DcmDirReader.ReadRecord">
		/// </seealso>
		/// <seealso cref="DcmDirWriter.WriteRecord">
		/// </seealso>
		public abstract class RecordBase
		{
			private DcmDirReader enclosingInstance;
			
			/// <summary>
			/// Native record handle; 0 marks the root (file-set level) record, which has no dataset
			/// of its own.
			/// </summary>
			public long handle;
			
			public const int tagMediaSOPInstanceUID = 0x00020003;
			
			public const int tagFilesetID = 0x00041130;
			public const int tagFilesetConsistency = 0x00041212;
			public const int tagFilesetDescriptorID = 0x00041141;
			public const int tagFilesetDescCharset = 0x00041142;
			
			public const int tagRefTransferSyntax = 0x00041512;
			public const int tagRefSOPClassUIDFile = 0x00041510;
			public const int tagRefSOPInstanceUIDFile = 0x00041511;
			
			
			
			/// <summary>
			/// Element selectors passed to the native toolkit to pick which record field to read,
			/// set or link; the values are the toolkit's own numbering, not tags.
			/// </summary>
			public const int DFILELEM_SOP_CLASS = 0;
			public const int DFILELEM_SOP_INSTANCE = 1;
			public const int DFILELEM_TRANSFER_SYNTAX = 2;
			
			public const int DRECELEM_FILE_ID = 12;
			public const int DRECELEM_FIRST_RECORD = 6;
			public const int DRECELEM_NEXT_RECORD = 8;
			public const int DRECELEM_LOWER_RECORD = 9;
			/// <summary>Create a RecordBase. </summary>
			public RecordBase(DcmDirReader enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void  InitBlock(DcmDirReader enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				if (enclosingInstance == null)
					throw new System.NullReferenceException();
			}
			
			public virtual System.Object MemberwiseClone()
			{
				
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>File system record used for reading operations. </summary>
		public class ReadRecord : RecordBase
		{
			/// <summary>
			/// Records are equal when they wrap the same native handle, so two wrappers built
			/// separately for one record compare equal.
			/// </summary>
			override public bool Equals(System.Object o)
			{
				if (o is ReadRecord)
					return handle == ((ReadRecord) o).handle;
				return false;
			}
			
			private DcmDecoder dataset;
			private ArrayList children;
			private ReadRecord parent;
			private DcmDirReader enclosingInstance;
			
			/// <summary> </summary>
			public ReadRecord(DcmDirReader enclosingInstance, long peer, ReadRecord parent):base(enclosingInstance)
			{
				InitBlock(enclosingInstance);
				this.handle = peer;
				this.parent = parent;
			}
			private void  InitBlock(DcmDirReader enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				if (enclosingInstance == null)
					throw new System.NullReferenceException();
			}

			/// <summary> </summary>
			public virtual DcmDecoder getDataset()
			{
				// Decoded lazily on first use and cached; the root (handle 0) never gets a dataset
				// and returns null.
				if (dataset == null && handle != 0)
					dataset = new DcmDecoder(handle, enclosingInstance.context);
				return dataset;
			}
			

			/// <summary> </summary>
			public virtual void  clear()
			{
				// Children are cleared first so every cached decoder in the subtree is disposed,
				// then the handle is zeroed so this record acts as root afterwards.
				if (children != null)
				{
					for (int i = 0; i < children.size(); i++)
						((ReadRecord) children.get(i)).clear();
					children = null;
				}
				if (dataset != null)
				{
					dataset.dispose();
					dataset = null;
				}
				handle = 0;
			}
			
			/// <summary> </summary>
			public virtual System.String getName()
			{
				if (handle == 0)
					return "ROOT";
				// getDataset() fills the dataset field, which is why the next line can read the
				// field directly.
				if (!getDataset().moveToTag(Dicom.DRECORD_TYPE))
					throw new IllegalStateException("Record Type attribute is missing");
				return dataset.getValue().ToString();
			}
			
			/// <summary> </summary>
			public virtual ReadRecord getParent()
			{
				return parent;
			}
			
			/// <summary> </summary>
			public virtual ArrayList getChildren()
			{
				// Child list is built once from the native sibling chain: the root starts at
				// FIRST_RECORD, other records at LOWER_RECORD, then NEXT_RECORD is followed until
				// it returns 0.
				if (children == null)
				{
					children = new ArrayList();
					long child = 0;
					if (handle == 0)
						child = DcmDicomTk.dcmDirGetRecord(enclosingInstance.peer, 0, DRECELEM_FIRST_RECORD);
					else
						child = DcmDicomTk.dcmDirGetRecord(enclosingInstance.peer, handle, DRECELEM_LOWER_RECORD);
					while (child != 0)
					{
						children.add(new ReadRecord(enclosingInstance, child, this));
						child = DcmDicomTk.dcmDirGetRecord(enclosingInstance.peer, child, DRECELEM_NEXT_RECORD);
					}
				}
				return children;
			}
			
			/// <summary> </summary>
			public virtual void  addChild()
			{
				// Keeps an already loaded child list in step after a native link; an unloaded list
				// is left for getChildren, and an empty one is dropped so it is reloaded from the
				// first-record link.
				if (children == null)
					return ;
				else if (children.size() == 0)
					children = null;
				else
				{
					// The newly linked record is assumed to be the NEXT_RECORD of the last cached
					// child.
					ReadRecord child = (ReadRecord) children.get(children.size() - 1);
					long nextChild = DcmDicomTk.dcmDirGetRecord(enclosingInstance.peer, child.handle, DRECELEM_NEXT_RECORD);
					children.add(new ReadRecord(enclosingInstance, nextChild, this));
				}
			}
			
			/// <summary> </summary>
			public virtual System.String getValue(int tag)
			{
				object value;
				
				// The root has no dataset, so its values come from the file-set attributes.
				if (handle == 0)
					return DcmDicomTk.dcmDirGetFilesetAttrib(enclosingInstance.peer, tag);
				if (!getDataset().moveToTag(tag))
					return null;
				value = dataset.getValue();
				if (value == null)
					return null;
				// Multi-valued attributes are joined into one string. File ID parts are joined
				// with the platform separator to form a relative path, e.g. {"DIR1","IMG1"}
				// becomes "DIR1/IMG1" on Unix; others use a backslash, e.g. {1,2} becomes "1\2".
				if (value is int[] || value is short[] || value is double[] || value is float[] || value is sbyte[] || value is System.String[])
				{
					System.Text.StringBuilder buf = new System.Text.StringBuilder();
					for (int i = java.lang.reflect.Array.getLength(value), j = 0; j < i; j++)
					{
						buf.Append(java.lang.reflect.Array.get(value, j).ToString());
						if (j + 1 < i)
						{
							if (tag == Dicom.IMAGE_FILE_ID)
								buf.Append(File.separator);
							else
								buf.Append("\\");
						}
					}
					value = buf;
				}
				return value.ToString();
			}
			
			/// <summary> </summary>
			public virtual int[] getTags()
			{
				// The root reports a fixed set of file-set tags because it has no dataset to
				// enumerate.
				if (handle == 0)
				{
					return new int[]{tagMediaSOPInstanceUID, tagFilesetID, tagFilesetConsistency, tagFilesetDescriptorID, tagFilesetDescCharset};
				}
				else
				{
					ArrayList list = new ArrayList();
					getDataset().restart();
					while (getDataset().moveNext())
					{
						int tag = getDataset().getTag();
						// Group 0004 directory-structure tags are hidden, except the file ID and
						// the referenced-file tags.
						if (((tag & 0xFFFF0000) != 0x00040000) || tag == Dicom.IMAGE_FILE_ID || tag == tagRefSOPClassUIDFile || tag == tagRefSOPInstanceUIDFile || tag == tagRefTransferSyntax)
						{
							list.add(getDataset().getTag());
						}
					}
					int[] tags = new int[list.size()];
					for (int i = 0; i < list.size(); i++)
						tags[i] = (int) list.get(i);
					return tags;
				}
			}
			
			/// <summary> </summary>
			private void  getReferencedFileIDs(ArrayList ids)
			{
				// Collects the file IDs of this record and its whole subtree before the native
				// records are deleted.
				if (getDataset().moveToTag(Dicom.IMAGE_FILE_ID))
					ids.add(getValue(Dicom.IMAGE_FILE_ID));
				for (int i = 0; i < getChildren().size(); i++)
					((ReadRecord) getChildren().get(i)).getReferencedFileIDs(ids);
			}
			
			/// <summary> </summary>
			public virtual void  delete()
			{
				if (handle == 0)
					return ;
				ArrayList refedFileIDs = new ArrayList();
				getReferencedFileIDs(refedFileIDs);
				// The native record is deleted before the cached child list is updated; parent may
				// be the root, whose children list must already be loaded.
				DcmDicomTk.dcmDirDeleteRecord(enclosingInstance.peer, handle);
				if (parent != null)
					parent.children.remove(this);
				// Each referenced file is resolved against the file-set root and deleted only if
				// it lies inside the root.
				for (int i = 0; i < refedFileIDs.size(); i++)
				{
					File ref_file = new File(enclosingInstance.path + File.separator + refedFileIDs.get(i));
					if (isInFileSet(ref_file))
						ref_file.delete();
				}
			}
			
			/// <summary>Returns true if the file lies below the root of the file set. </summary>
			private bool isInFileSet(File refFile)
			{
				try
				{
					// Both paths are canonicalised so ".." segments and links cannot place a file
					// outside the root. A trailing separator on the base stops "/a/set2" from
					// matching the base "/a/set".
					System.String basePath = new File(enclosingInstance.path + File.separator).getCanonicalPath();
					if (!basePath.EndsWith(File.separator, StringComparison.Ordinal))
						basePath = basePath + File.separator;
					System.String filePath = refFile.getCanonicalPath();
					// The comparison ignores case; if canonicalisation fails the file is treated
					// as outside the set and kept.
					return filePath.Length > basePath.Length && filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
				}
				catch (IOException)
				{
					return false;
				}
			}
		}
		
		/// <summary> </summary>
		public  bool @readonly;
		
		/// <summary> </summary>
		public  long peer;
		
		/// <summary>Current record. </summary>
		/// <seealso cref="ReadRecord">
		/// </seealso>
		public  ReadRecord currentRecord;
		
		/// <summary>File path, contains the path of the file set root. </summary>
		public  System.String path;
		
		/// <summary>dicom file context to use for processing </summary>
		public  DicomContext context;
		
		/// <summary>Create an empty DirectorReader to be reused by sucessive calls to open(). </summary>
		public DcmDirReader() : base()
		{
			// The plain reader is read-only; DcmDirWriter clears this flag in its constructor.
			@readonly = true;
			peer = 0;
			currentRecord = new ReadRecord(this, 0, null);
			context = DicomContext.getContext("DicomDefault");
			// ensure libraries are loaded.
			DcmReader.init();
		}
		
		/// <summary>Create a DicomDirReader using a DICOMDIR file. </summary>
		/// <param name="dirFile">DICOMDIR file.
		/// </param>
		public DcmDirReader(System.String dirFile):this()
		{
			open(dirFile);
		}
		
		/// <summary>Open a DICOMDIR file in reading mode. </summary>
		/// <param name="dirFile">DICOMDIR file.
		/// </param>
		public virtual void  open(System.String dirFile)
		{
			// Any earlier directory is released first, so open() can be called again on one
			// instance.
			close();
			int idx = dirFile.LastIndexOf(File.separatorChar);
			// path gets everything before the last separator, e.g. "/media/DICOMDIR" gives
			// "/media". A bare file name gives "".
			if (idx > 0)
				path = dirFile.Substring(0, (idx) - (0));
			else
				path = "";
			
			// try the media security filter first.
			DcmIO filter = context.getMediaSecurityFilter();
			if (filter != null)
			{
				// In write mode an existing file is first read through a clone of the filter on
				// input port 0 and given to the filter on port 2; if no file exists, null is
				// passed.
				if (!@readonly)
				{
					File file = new File(dirFile);
					DcmIO strippedFile = null;
					DcmIO diskFile = null;
					if (file.exists())
					{
						strippedFile = filter.getClone();
						diskFile = new DcmIO(dirFile, true, false);
						strippedFile.connect(DcmIO.PORT_IN, diskFile, 0);
					}
					
					filter.connect(DcmIO.PORT_IN, strippedFile, 2);
					if (strippedFile != null)
						strippedFile.dispose();
					if (diskFile != null)
						diskFile.dispose();
				}
			}
			// connect to the media security filter
			DcmIO file2 = new DcmIO(dirFile, @readonly, false);
			if (filter != null)
			{
				// The filter takes the disk file on port 0 for reading or port 1 for writing and
				// then stands in for it as the stream the toolkit opens.
				filter.connect(DcmIO.PORT_IN, file2, @readonly?0:1);
				file2.dispose();
				file2 = filter;
			}
			
			peer = DcmDicomTk.createDirMedia(file2.getPeer(), @readonly);
			file2.dispose();
		}
		
		/// <summary>Close the directory. </summary>
		public virtual void  close()
		{
			// Moving to the root first means clear() frees the cached records of the whole tree.
			moveToRoot();
			currentRecord.clear();
			if (peer != 0)
			{
				// peer is cleared before the native destroy, so a second close() does not destroy
				// the handle twice.
				long p = peer;
				peer = 0;
				DcmDicomTk.destroyDirMedia(p);
			}
		}
		
		/// <summary>Get the name of the current record. </summary>
		/// <returns> The name of the current record or null.
		/// </returns>
		/// <seealso cref="currentRecord">
		/// </seealso>
		public virtual System.String name()
		{
			if (currentRecord == null)
				return "ROOT";
			return currentRecord.getName();
		}
		
		/// <summary>Get current dir record. </summary>
		/// <returns> The current dir record.
		/// </returns>
		/// <seealso cref="currentRecord">
		/// </seealso>
		public virtual System.Object record()
		{
			return currentRecord;
		}
		
		/// <summary>Move to the root record.
		///
		/// </summary>
		/// <seealso cref="moveToChild">
		/// </seealso>
		/// <seealso cref="moveToParent">
		/// </seealso>
		public virtual void  moveToRoot()
		{
			while (currentRecord.getParent() != null)
				moveToParent();
		}
		
		/// <summary>Move to the parent of the current level record. <br />
		///
		/// </summary>
		/// <seealso cref="moveToRoot">
		/// </seealso>
		/// <seealso cref="moveToChild">
		/// </seealso>
		public virtual void  moveToParent()
		{
			if (currentRecord.getParent() != null)
				currentRecord = currentRecord.getParent();
		}
		
		/// <summary>Move to a given child record </summary>
		/// <param name="o"> the child record.
		/// </param>
		/// <seealso cref="moveToRoot">
		/// </seealso>
		/// <seealso cref="moveToParent">
		/// </seealso>
		public virtual void  moveToChild(System.Object o)
		{
			currentRecord = (ReadRecord) o;
		}
		
		/// <summary>Get an attributes for the current record. </summary>
		/// <param name="tag">the attribute tag.
		/// </param>
		/// <returns> the attribute value.
		/// </returns>
		public virtual System.Object getAttribute(int tag)
		{
			return currentRecord.getValue(tag);
		}
		
		/// <summary> </summary>
		private void  decodeDataset(DcmDecoder decoder, DataTransformer destination)
		{
			if (decoder == null)
				return ;
			// Walks the decoder recursively; each sequence item is wrapped in
			// beginSequence/endSequence, and a false return from beginSequence skips the rest of
			// that sequence.
			decoder.restart();
			while (decoder.moveNext())
			{
				int tag = decoder.getTag();
				if (ValueRepresentation.SQ == decoder.getVR())
				{
					for (DcmDecoder item = decoder.getNextItem(); item != null; item = decoder.getNextItem())
					{
						if (!destination.beginSequence(tag))
							break;
						decodeDataset(item, destination);
						destination.endSequence();
					}
				}
				else
				{
					destination.addAttribute(tag, decoder.getValue());
				}
			}
		}
		
		/// <summary> </summary>
		public virtual DataSet readRecord(DataSet destination)
		{
			// A record type with no index definition is read into the Image dataset.
			IndexRecordDef def = context.getIndexModelRoot().getDefinition(currentRecord.getName());
			System.String setName = def == null?Dicom.Image:def.getDatasetName();
			if (destination == null)
			{
				destination = new DataNode(ContextBroker.infospace().getDataSetDefinition(setName));
			}
			
			DatasetTransformer transformer = new DatasetTransformer(destination);
			// Dataset contents are only valid between beginUpdate/beginDataset and
			// endDataset/endUpdate; this order must be kept.
			transformer.beginUpdate();
			transformer.beginDataset(setName);
			decodeDataset(currentRecord.getDataset(), transformer);
			transformer.endDataset();
			transformer.endUpdate();
			return transformer.getDataset();
		}
		
		/// <summary> </summary>
		public virtual int[] tags()
		{
			return currentRecord.getTags();
		}
		
		/// <summary> </summary>
		public virtual System.Object[] childRecords()
		{
			return currentRecord.getChildren().toArray();
		}
		
		/// <summary> </summary>
		public virtual bool isSameRecord(System.Object o)
		{
			return currentRecord.Equals(o); // compare handles
		}
		
		/// <summary> </summary>
		public virtual void  addRecord(long data)
		{
			// not needed
		}
		
		/// <summary> </summary>
		public virtual void  deleteCurrent()
		{
			// not needed
		}
		
		/// <summary>sets the DicomContext </summary>
		/// <param name="ctx">new DicomContext value
		/// </param>
		public virtual void  setDicomContext(DicomContext ctx)
		{
			context = ctx;
		}
		
		/// <summary>gets the current DicomContext </summary>
		/// <returns> dicom context
		/// </returns>
		public virtual DicomContext getDicomContext()
		{
			return context;
		}
		
		/// <summary>Sets the index model for DICOMDIR files.  Do not use unless necessary - DICOMDIR files should be based on the standard model; if the DICOMDIR file to be used is known to based also on other private ones, than this method might be useful. It affects the global DICOM configuration.
		/// </summary>
		public static void  setDirectoryModel(java.io.Reader input)
		{
			DicomContext cx = DicomContext.getContext("DicomDefault");
			cx.setIndexModel(input);
		}
		
		public virtual System.Object MemberwiseClone()
		{
			
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
