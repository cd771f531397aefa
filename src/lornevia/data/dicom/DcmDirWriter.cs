using System;
using com.ms.vjsharp.lang;
using java.util;
using java.io;
using java.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using com.ms.vjsharp.cor;
namespace lornevia.data.dicom
{

	/// <seealso cref="DcmDirReader.DcmDirReader()">
	/// </seealso>
	public partial class DcmDirWriter:DcmDirReader, DataTransformer
	{
		/// <summary>
		/// sorted integer array with tag orders from index model </summary>
		private int[] indexTags;
		/// <summary>
		/// sorted integer array with transfer syntax tags </summary>
		private int[] indexTagsFFH;
		/// <summary>
		/// contains tags we will need from the file-set header - the first time we are called we'll load these. </summary>
		private static readonly int[] requiredTags = new int[]{0};
		
		/// <summary>
		/// Callback used when an added image's SOP instance UID matches an existing record.
		/// </summary>
		public interface ConflictListener
		{
			/// <summary> On a conflict, onConflict is called, which returns true if the applying record should be updated by the new file, false otherwise. To store all conflicts in the dicomdir, a
			/// listener should always return true. The new fileID of the record will be a concatenation of old and new filename, separated by ; </summary>
			/// <param name="sopInstanceUID">
			/// </param>
			/// <param name="existingFileID">
			/// </param>
			/// <param name="newFileID">
			/// </param>
			bool onConflict(System.String sopInstanceUID, System.String existingFileID, System.String newFileID);
		}
		private ConflictListener conflictListener;
		
		/// <summary>
		/// Nesting depth of beginUpdate calls; only the outermost call resets and starts the
		/// writer.
		/// </summary>
		private int deferCount;
		private System.String fileID;
		
		int instanceCnt;
		
		/// <summary>For fileheader-writing only </summary>
		bool writeFile;
		
		/// <summary>Create an empty DirectoryReader. </summary>
		public DcmDirWriter():base()
		{
			conflictListener = null;
			deferCount = 0;
			instanceCnt = 0;
			writeFile = true;
			@readonly = false;
		}
		
		/// <summary>Create an DicomDirReader from a stream. </summary>
		/// <param name="dirFile">DICOMDIR file.
		/// </param>
		public DcmDirWriter(System.String dirFile):this()
		{
			open(dirFile);
		}
		
		/// <summary> Inspect the index-model and add all tags for reference in a list </summary>
		/// <param name="def">
		/// </param>
		/// <param name="tagList">The vector containing the attributes of the index model
		/// </param>
		private void  getIndexTags(IndexRecordDef def, ArrayList tagList)
		{
			int[] tags = def.getTags();
			for (int i = 0; i < tags.Length; i++)
				tagList.add(tags[i]);
			
			ArrayList list = def.getChildRecords();
			if (list != null)
			{
				for (int i = 0; i < list.size(); i++)
				{
					getIndexTags((IndexRecordDef) list.get(i), tagList);
				}
			}
		}
		
		/// <summary>
		/// set up Listener for DICOM-DIR conflicts </summary>
		public virtual void  setConflictListener(ConflictListener listener)
		{
			conflictListener = listener;
		}

		/// <summary> </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		public  virtual void  addImage(System.String file)
		{
			// Tag lists are built once from the index model. The second list also holds
			// requiredTags and is used when the image file header is written too.
			if (indexTags == null)
			{
				ArrayList tagList = new ArrayList();
				getIndexTags(context.getIndexModelRoot(), tagList);
				indexTags = new int[tagList.size()];
				indexTagsFFH = new int[indexTags.Length + requiredTags.Length];
				for (int i = 0; i < indexTags.Length; i++)
				{
					indexTags[i] = (int) tagList.get(i);
					indexTagsFFH[i] = indexTags[i];
				}
				for (int i = 0; i < requiredTags.Length; i++)
				{
					indexTagsFFH[i + indexTags.Length] = requiredTags[i];
				}
			}
			DcmReader reader = new DcmReader();
			if (!writeFile)
				reader.setTags(indexTags);
			else
				reader.setTags(indexTagsFFH);
			beginUpdate();
			// The reader streams the image attributes back into this transformer, so addAttribute
			// collects the key values and the file ID.
			reader.read(this, file);
			
			if (!writeFile)
			{
				// Without file writing, the file ID is the path relative to the set root, compared
				// without case. A file outside the root keeps its full path.
				if (file.ToLower().StartsWith(path.ToLower(), StringComparison.Ordinal))
				{
					// The +1 skips the separator after the root, e.g. root "/m" and file "/m/IMG1"
					// give "IMG1".
					fileID = file.Substring(path.Length + 1);
				}
				else
				{
					fileID = file;
				}
			}
			endUpdate();
		}
		
		/// <summary> </summary>
		private void  transferDataset(DataSet set)
		{
			for (int i = 0; i < set.size(); i++)
			{
				DataAttribute attr = set.getAt(i);
				addAttribute(attr.tag(), attr);
			}
		}
		
		

		/// <summary> </summary>
		public virtual void  beginDataset(System.String type)
		{
			if (writer == null)
				beginUpdate();
			writer.beginDataset(type);
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual void  endDataset()
		{
			writer.endDataset();
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual bool beginSequence(int tag)
		{
			return writer.beginSequence(tag);
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual void  endSequence()
		{
			writer.endSequence();
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual void  addAttribute(int tag, System.Object value)
		{
			// The file ID is not passed to the writer; it is kept for the record's file reference.
			if (tag == Dicom.IMAGE_FILE_ID)
			{
				if (value is DataAttribute)
					fileID = ((DataAttribute) value).getAt(0).ToString();
				else
					fileID = value.ToString();
			}
			else
				writer.addAttribute(tag, value);
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual void  reset()
		{
			deferCount = 0;
			fileID = null;
			writer.reset();
		}
		
		/// <summary>DataTransformer interface implementation. </summary>
		public virtual void  beginUpdate()
		{
			deferCount++;
			// Nested calls only count the depth, so reset and writer.beginUpdate run once per
			// outermost update.
			if (deferCount > 1)
				return ;
			
			if (writer == null)
			{
				writer = new DcmWriter((DcmIO) null);
				writer.setDicomContext(context);
			}
			reset();
			// reset() clears the depth; this update is still open.
			deferCount = 1;
			writer.beginUpdate();
		}

		/// <summary>tells the writer if the file should be copied to a new directory.  By default this is true.</summary>
		public virtual void  setWriteFile(bool write)
		{
			writeFile = write;
		}
		
		/// <summary>
		/// Returns the first child with the same record type whose key attributes match the pending
		/// values. Keys absent from the record are skipped.
		/// </summary>
		private ReadRecord getMatchingChild(ReadRecord parent, IndexRecordDef def)
		{
			ReadRecord res = null;
			ArrayList children = parent.getChildren();
			for (int i = 0; i < children.size(); i++)
			{
				res = (ReadRecord) children.get(i);
				if (string.CompareOrdinal(res.getName(), def.recordName) != 0)
					continue;
				DcmDecoder es = res.getDataset();
				System.Object charset = null;
				// The record's specific character set is read but not used in the comparison
				// below.
				if (es.moveToTag(0x00080005))
					charset = es.getValue();
				
				bool b = true;
				for (int j = 0; j < def.getKeys().Length; j++)
				{
					int key = def.getKeys()[j];
					if (!es.moveToTag(key))
						continue;
					// A referenced SOP instance UID key is compared against the image's own SOP
					// instance UID.
					if (key == 0x00081155)
						key = 0x00080018;
					DataAttribute header = writer.getValue(key);
					if (header == null)
						throw new IllegalStateException("A Key Attribute is missing (0x" + Integer.toHexString(key) + ")");
					DataAttribute rec = DataCluster.createAttribute(header.definition(), es.getValue());
					if (header.compareTo(rec) != 0)
					{
						b = false;
						break;
					}
				}
				if (b)
					return res;
			}
			return null;
		}
		

		/// <summary>
		/// Delete the current record.  If the current record is the dataset (or root), this is an error.  File-od-set information like media type and file-id are also removed from the file.
		/// </summary>
		public virtual void  deleteCurrentRecord()
		{
			// The cursor moves to the parent before deletion and then to its first remaining
			// child, if there is one, so it never points at the deleted record.
			ReadRecord parent = currentRecord.getParent();
			if (parent == null)
				throw new IllegalStateException("Can not delete the root record.");
			
			ReadRecord toDelete = currentRecord;
			currentRecord = parent;
			toDelete.delete();
			if (currentRecord.getChildren().size() > 0)
				currentRecord = (ReadRecord) currentRecord.getChildren().get(0);
		}
		
		/// <summary>sets the DicomContext </summary>
		/// <param name="ctx">new DicomContext value
		/// </param>
		public override void  setDicomContext(DicomContext ctx)
		{
			context = ctx;
			if (writer != null)
			{
				writer.setDicomContext(context);
			}
		}
		
		/// <summary> File system record used for writing operations. </summary>
		private class WriteRecord:RecordBase
		{
			private DcmDirWriter enclosingInstance;
			/// <summary>Data set with the attributes of this record. </summary>
			private DcmEncoder dataset;
			
			/// <summary>Create a new File System record. </summary>
			/// <param name="enclosingInstance">the owning directory writer
			/// </param>
			/// <param name="def">the index record definition
			/// </param>
			/// <param name="sourceAttributes">the attributes
			/// </param>
			public WriteRecord(DcmDirWriter enclosingInstance, IndexRecordDef def, DataSet sourceAttributes):base(enclosingInstance)
			{
				InitBlock(enclosingInstance);
				// Creates a native record of the definition's type and copies each defined tag.
				// Type 3 (optional) tags that are absent are skipped; other absent tags are
				// encoded as null.
				handle = DcmDicomTk.dcmDirCreateRecord(enclosingInstance.peer, def.recordName);
				
				dataset = new DcmEncoder(handle, enclosingInstance.context);
				for (int i = 0; i < def.getTags().Length; i++)
				{
					int tag = def.getTags()[i];
					int type = def.getTagTypes()[i];
					
					object value = sourceAttributes.contains(tag)?sourceAttributes.get(tag):null;
					if (type == 3 && value == null)
						continue;
					encodeValue(dataset, value, tag);
					
					// SOP instance UID and SOP class UID are also written into the record's
					// file-reference elements, with the writer's transfer syntax. These casts
					// require a DataAttribute value.
					if (tag == 0x00080018)
					{
						DcmDicomTk.dcmDirSetRecordElement(enclosingInstance.peer, handle, DFILELEM_SOP_INSTANCE, ((DataAttribute) value).toDcmString());
						DcmDicomTk.dcmDirSetRecordElement(enclosingInstance.peer, handle, DFILELEM_TRANSFER_SYNTAX, enclosingInstance.writer.getTransferSyntax());
					}
					else if (tag == 0x00080016)
						DcmDicomTk.dcmDirSetRecordElement(enclosingInstance.peer, handle, DFILELEM_SOP_CLASS, ((DataAttribute) value).toDcmString());
				}
			}
			private void  InitBlock(DcmDirWriter enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
				if (enclosingInstance == null)
					throw new System.NullReferenceException();
			}
			
			/// <summary> </summary>
			private void  encodeValue(DcmEncoder sink, System.Object value, int tag)
			{
				// Values other than null or DataAttribute are silently dropped.
				if (value == null || value is DataAttribute)
				{
					sink.addAttribute((DataAttribute) value, tag);
				}
			}
			
			/// <summary> </summary>
			public virtual void  setFileID(System.String id)
			{
				
				DcmDicomTk.dcmDirSetRecordElement(enclosingInstance.peer, handle, DRECELEM_FILE_ID, id);
			}
			
			/// <summary> </summary>
			public virtual void  setParent(WriteRecord higher)
			{
				
				DcmDicomTk.dcmDirLinkRecords(enclosingInstance.peer, higher.handle, handle, DRECELEM_LOWER_RECORD);
			}
			
			/// <summary> </summary>
			public virtual void  attach(ReadRecord parent)
			{
				
				ArrayList children = parent.getChildren();
				// The first child is linked from the parent (FIRST_RECORD for the root,
				// LOWER_RECORD otherwise); later children are chained after the last sibling with
				// NEXT_RECORD.
				if (children.size() == 0)
					DcmDicomTk.dcmDirLinkRecords(enclosingInstance.peer, parent.handle, handle, (parent.handle == 0)?DRECELEM_FIRST_RECORD:DRECELEM_LOWER_RECORD);
				else
				{
					ReadRecord lastChild = (ReadRecord) children.get(children.size() - 1);
					DcmDicomTk.dcmDirLinkRecords(enclosingInstance.peer, lastChild.handle, handle, DRECELEM_NEXT_RECORD);
				}
				// Updates the parent's cached list after the native link so the two stay
				// consistent.
				parent.addChild();
			}
		}
	}
}
