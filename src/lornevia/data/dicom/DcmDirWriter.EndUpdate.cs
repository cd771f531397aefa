using System;
using java.io;
using java.lang;
using java.util;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class DcmDirWriter
	{
		/// <summary>Collects the attributes of the image being added, and writes its file.</summary>
		private DcmWriter writer;

		/// <summary>
		/// Ends the outermost update: the image file is written into the file set when asked for,
		/// and its records are added under the records whose keys match, from the patient down
		/// to the record of the image's SOP class. An image already in the directory keeps its
		/// record; when the conflict listener agrees, the record references both files.
		/// </summary>
		public virtual void  endUpdate()
		{
			if (deferCount == 0)
				throw new IllegalStateException("endUpdate() without beginUpdate()");
			if (--deferCount > 0)
				return ;
			if (writeFile)
			{
				do
				{
					instanceCnt++;
					fileID = "IM" + instanceCnt.ToString("D6");
				}
				while (new File(path + File.separator + fileID).exists());
				writer.setFile(path + File.separator + fileID);
			}
			writer.endUpdate();
			DataSet values = writer.get_CachedAttributes();
			System.String sopInstanceUID = values.getStringAt(0x00080018, 0, null);
			IndexRecordDef leaf = context.getIndexModelRoot().getDefinition(values.getStringAt(0x00080016, 0, null), values.getStringAt(0x00080060, 0, null));
			if (leaf == null)
				throw new IllegalStateException("No directory record for the SOP class of " + sopInstanceUID);
			ArrayList chain = new ArrayList();
			for (IndexRecordDef def = leaf; def.getParent() != null; def = def.getParent())
				chain.add(0, def);
			moveToRoot();
			ReadRecord parent = currentRecord;
			for (int i = 0; i < chain.size(); i++)
			{
				IndexRecordDef def = (IndexRecordDef) chain.get(i);
				bool last = i == chain.size() - 1;
				ReadRecord match = getMatchingChild(parent, def);
				if (match == null)
				{
					WriteRecord record = new WriteRecord(this, def, values);
					if (last)
						record.setFileID(fileID);
					record.attach(parent);
					match = (ReadRecord) parent.getChildren().get(parent.getChildren().size() - 1);
				}
				else if (last)
				{
					System.String existing = match.getValue(Dicom.IMAGE_FILE_ID);
					if (conflictListener != null && conflictListener.onConflict(sopInstanceUID, existing, fileID))
						DcmDicomTk.dcmDirSetRecordElement(peer, match.handle, RecordBase.DRECELEM_FILE_ID, existing + ";" + fileID);
				}
				parent = match;
			}
			currentRecord = parent;
		}
	}
}
