using lornevia.data.dicom;
using lornevia.data.model;
namespace lornevia.data.imagemanager
{
	public partial class InstanceIndexer
	{
		/// <summary>
		/// Inserts the instance-level record; the caller holds the insert mutex and has made sure
		/// the series and study records exist.
		/// </summary>
		private void addInstanceRecord(InstanceComposite comp)
		{
			db.insertRecord(schema.wrap(comp, 3, db));
		}

		/// <summary>
		/// Removes the file a "file://" data reference names.
		/// </summary>
		private void deleteFile(System.String fileUri)
		{
			java.io.File file = new java.io.File(fileUri.Substring("file://".Length));
			if (!file.delete())
			{
				lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(InstanceIndexer))).warn("cannot delete " + fileUri);
			}
		}

		private partial class FileDicomSink
		{
			/// <summary>
			/// Completes the file, then indexes it from its own header together with its data
			/// reference. A file that cannot be indexed is removed again.
			/// </summary>
			public virtual void close()
			{
				mediaSink.close();
				CompositeTransformer ctr = new CompositeTransformer(false);
				DcmReader reader = new DcmReader();
				reader.setMaxTag(2145386511);
				ctr.beginUpdate();
				reader.read(ctr, dataUri);
				ctr.endUpdate();
				DataSet data = ctr.getData();
				data.set(Dicom.referencedDataUri, dataUri);
				try
				{
					owner.addInstance(data);
				}
				catch (java.lang.Exception e)
				{
					owner.deleteFile(dataUri);
					throw e;
				}
			}
		}
	}
}
