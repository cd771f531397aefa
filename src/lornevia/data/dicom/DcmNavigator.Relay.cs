using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class DcmNavigator
	{
		public partial class Relay
		{
			// the data sources: DICOM files, folders of them, DICOMDIR files or URLs
			private readonly System.String[] sources;

			public Relay(DataCluster cluster, DataSourceNavigator.ErrorHandler errhan, System.String[] dsn) : base(cluster.getRoot(), null)
			{
				expander = new NodeExpander(this);
				this.cluster = cluster;
				this.errhan = errhan;
				sources = dsn == null ? new System.String[0] : dsn;
				source = sources.Length > 0 ? sources[0] : null;
				dsdSeries = lornevia.core.ContextBroker.infospace().getDataSetDefinition(Dicom.Series);
				context = new RelayContext();
				dicomContext = DicomContext.getContext(DicomContext.DEFAULT);
				reader = useChannelReader ? new DicomReaderChannel() : new DicomReaderDcm();
				if (fileReferenceTag != null)
					reader.setFileReferenceTag(System.Convert.ToInt32(fileReferenceTag, 16));
			}

			/// <summary>
			/// Reads the data sources into the cluster: the top records of a DICOMDIR (their
			/// children are read when their nodes are expanded), every DICOM file of a folder and
			/// its subfolders, or a single file or URL. A failure goes to the error handler.
			/// </summary>
			public virtual void readTo(DcmNavigator navy, DataCluster destination)
			{
				for (int i = 0; i < sources.Length; i++)
				{
					System.String path = sources[i];
					try
					{
						if (!IsUrl(path) && System.IO.Directory.Exists(path))
						{
							DcmFileInfo.findDicomFiles(path, true, new FileReader(this, destination));
						}
						else if (!IsUrl(path) && System.IO.Path.GetFileName(path).ToUpperInvariant() == "DICOMDIR")
						{
							releaseSource();
							dcmdir = new DcmDirReader();
							dcmdir.setDicomContext(dicomContext);
							dcmdir.open(path);
							System.Object[] records = dcmdir.childRecords();
							for (int r = 0; r < records.Length; r++)
								loadChildRecord(records[r], destination.getRoot());
							if (readFirstImage)
								expandNode(destination.getRoot());
						}
						else
						{
							reader.read(destination, path);
						}
					}
					catch (java.lang.Exception e)
					{
						error(e);
					}
				}
			}

			/// <summary>
			/// Reads the child records of a node loaded from a DICOMDIR into the cluster, once.
			/// </summary>
			public virtual void expandNode(DataNode node)
			{
				if (dcmdir == null || !node.contains(context))
					return;
				DataSet.ContextAspects aspects = node.aspects(context);
				System.Object record = aspects.get(1);
				if (record == null || aspects.get(2) != null)
					return;
				aspects.set(2, java.lang.Boolean.TRUE);
				dcmdir.moveToChild(record);
				System.Object[] records = dcmdir.childRecords();
				for (int r = 0; r < records.Length; r++)
					loadChildRecord(records[r], node);
				dcmdir.moveToRoot();
			}

			/// <summary>Reads each DICOM file found into the cluster.</summary>
			private class FileReader : DcmFileInfo.DicomFindFileListener
			{
				private readonly Relay relay;
				private readonly DataCluster destination;

				public FileReader(Relay relay, DataCluster destination)
				{
					this.relay = relay;
					this.destination = destination;
				}

				public virtual bool found(System.String fileName, DcmFileInfo fileInfo)
				{
					relay.reader.read(destination, fileName);
					return true;
				}
			}
		}
	}
}
