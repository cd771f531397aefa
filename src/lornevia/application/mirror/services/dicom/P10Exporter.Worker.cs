using System;
using System.Runtime.CompilerServices;
using java.util;
using lornevia.application.c4.services.util;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.application.mirror.services.dicom
{
	public partial class P10Exporter
	{
		/// <summary>
		/// The postmaster the requests run on: the one given to setPostmaster, else one of the
		/// exporter's own, made when first needed.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public virtual ServiceMaster getPostmaster()
		{
			if (this.master == null)
			{
				this.master = new ServiceMaster();
			}
			return this.master;
		}

		private partial class Worker
		{
			/// <summary>
			/// Writes every instance of the C4 XML into the export folder as a Part-10 file named
			/// after its SOP instance UID (".dcm"), all in the folder itself: an instance read from
			/// a DICOM file is copied, any other is encoded. An instance whose file is already in
			/// the folder is not written again. Progress is told every progress interval of
			/// instances; the status ends succeeded, failed or cancelled.
			/// </summary>
			public virtual void run()
			{
				Status outcome = Status.succeeded;
				this.setStatus(Status.inprocess);
				try
				{
					String folder = this.owner.getExportDestination();
					int interval = this.owner.getProgressInterval();
					DataCluster cluster = new DataCluster();
					new C4XmlReader().read(cluster, new java.io.StringReader(this.output));
					List instances = new ArrayList();
					collect(cluster.getRoot(), instances);
					for (int i = 0; i < instances.size(); i++)
					{
						if (this.cancelled)
						{
							outcome = Status.cancelled;
							break;
						}
						DataSet instance = (DataSet) instances.get(i);
						// The DICOM file the instance was read from, when it has one.
						String source = instance.getStringAt(Dicom.referencedDataUri, 0, null);
						source = (source != null) ? DataReference.parse(source).getFilePath() : null;
						String sopInstanceUid = instance.getStringAt(Dicom.sopInstanceUid, 0, null);
						if (sopInstanceUid == null && source != null)
						{
							sopInstanceUid = new DcmFileInfo(source).getMediaSOPInstanceUID();
						}
						String destination = folder + sopInstanceUid + ".dcm";
						if (new java.io.File(destination).exists())
						{
							this.owner.getLogger().warning(SOP_EXISTS + ": " + destination);
						}
						else if (source != null)
						{
							this.copyFile(source, destination);
						}
						else
						{
							new DcmWriter(destination).encodeObject((DataNode) instance, null);
						}
						if (interval > 0 && (i + 1) % interval == 0)
						{
							this.setProgress(i + 1, instances.size());
						}
					}
				}
				catch (System.Exception e)
				{
					this.owner.getLogger().error("The 'Export' operation failed: " + e.Message);
					outcome = Status.failed;
				}
				this.setStatus(outcome);
				this.completeRequest();
			}

			/// <summary>
			/// The instances under the node: the images, documents, presentation states and the
			/// like, which sit below their series.
			/// </summary>
			private static void collect(DataNode node, List instances)
			{
				List children = node.children();
				for (int i = 0; i < children.size(); i++)
				{
					DataNode child = (DataNode) children.get(i);
					String name = child.name();
					if (name.Equals(Dicom.Patient) || name.Equals(Dicom.Study) || name.Equals(Dicom.Series))
					{
						collect(child, instances);
					}
					else
					{
						instances.add(child);
					}
				}
			}
		}
	}
}
