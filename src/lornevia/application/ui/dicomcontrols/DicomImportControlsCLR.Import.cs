using System;
using System.Windows.Forms;

using java.util;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.xml.xpath;

namespace lornevia.application.ui.dicomcontrols {
	public partial class DicomImportControlsCLR {
		/// <summary>
		/// Imports the selected studies: from a DICOM node they are moved here (C-MOVE to the local
		/// AE); from a disc or a folder their files are queued for the importer, and each row then
		/// counts its imported files.
		/// </summary>
		private void importBtn_Click(object sender, System.EventArgs e)
			{
			if(m_StudyListView.SelectedItems.Count == 0)
				return;
			if(getCurrentSourceType() == SourceType.DICOM_PACS)
				{
				DataNavigator[] navArray = new DataNavigator[m_StudyListView.SelectedItems.Count];
				for(int i = 0; i < navArray.Length; i++)
					navArray[i] = getStudyNavigator(m_StudyListView.SelectedItems[i]);
				importingPACS = true;
				importBtn.Enabled = false;
				stopImportBtn.Enabled = true;
				queryBtn.Enabled = false;
				m_statusBar.Text = getStringResource("Importing");
				try
					{
					core.transfer(navArray, m_sourceComboBox.SelectedItem.ToString());
					m_statusBar.Text = getStringResource("Ready");
					}
				catch(System.Exception ex)
					{
					m_statusBar.Text = ex.Message;
					absorber.post(getStringResource("Warning"), ex.Message);
					}
				importingPACS = false;
				stopImportBtn.Enabled = false;
				queryBtn.Enabled = true;
				importBtn.Enabled = m_StudyListView.SelectedItems.Count > 0;
				return;
				}

			if(importer is DcsP10importer)
				((DcsP10importer) importer).setDestination(core.getDicomContext(), core.getLocalAETitle());
			string basePath = m_sourceComboBox.SelectedItem.ToString();
			foreach(ListViewItem listItem in m_StudyListView.SelectedItems)
				{
				SourceStudyListData listData = listItem.Tag as SourceStudyListData;
				if(listData == null || listData.fileList != null)
					continue;
				ArrayList files = DicomImportControlsCore.getFileList(listData.getStudyNav(), basePath);
				if(files.size() == 0)
					continue;
				listData.fileList = files;
				listData.importDone = false;
				listData.importedCount = 0;
				ArrayList navigators = new ArrayList();
				navigators.add(listData.getStudyNav());
				core.asyncImportFiles(files, listData.getStudyUid(), navigators);
				}
			updateControls(true);
			}

		/// <summary>
		/// Reads the DICOMDIR of a disc or folder into the cluster, its records down to the
		/// series; the rows follow as the nodes arrive.
		/// </summary>
		private bool readLocalDicomDir(String path)
			{
			m_statusBar.Text = getStringResource("ReadingFiles");
			fileListWorker.abortUpdating();
			DcmNavigator dirNavigator = new DcmNavigator(cluster, new NavigatorErrorHandler(this), new String[] { new java.io.File(path, "DICOMDIR").getPath() });
			dirNavigator.read();
			try
				{
                dirNavigator.select("descendant::dicom:Series");
				}
			catch(XPathException ex)
				{
				logger.error("DICOMDIR of " + path + " not read: " + ex.getMessage());
				return false;
				}
			return true;
			}

		private partial class FileListWorker
			{
			/// <summary>Number of files read into the cluster in one run on the postmaster.</summary>
			private const int FILES_PER_RUN = 20;

			/// <summary>
			/// First phase: lists the DICOM files of the folder (and its subfolders when so set)
			/// and starts loading them.
			/// </summary>
			private void traverseFolders()
				{
				startUpdating();
				fileList = DicomImportControlsCore.deepFindFiles(path, owner.deepFindFiles);
				iterator = fileList.iterator();
				totalCount = current = fileList.size();
				postmaster.post(this);
				}

			/// <summary>
			/// Later phases: reads the next files into the cluster, each instance keeping its
			/// file's path (0x65092002) for the import, until the list is done.
			/// </summary>
			private void loadCluster()
				{
				Iterator files = iterator;
				if(files == null)
					return;
				for(int n = 0; n < FILES_PER_RUN && files.hasNext(); n++)
					{
					string file = (string) files.next();
					current--;
					try
						{
						reader.read(new FileReference(owner.cluster, file), file);
						}
					catch(System.Exception e)
						{
						owner.logger.error("DICOM file " + file + " not read: " + e.Message);
						}
					}
				updateProgressBar();
				if(files.hasNext())
					postmaster.post(this);
				else if(iterator == files)
					{
					// The files' data sets are merged into the cluster, not added to it: their patients go to the
					// list as the nodes added from a DICOMDIR or a query do.
					for(Iterator patients = owner.cluster.getRoot().children().iterator(); patients.hasNext(); )
						owner.nodeAdded((DataNode) patients.next());
					endUpdating();
					}
				}
			}

		/// <summary>Passes a file's data set on to the cluster with the file's path.</summary>
		private class FileReference : DataTransformer
			{
			private readonly DataTransformer destination;
			private readonly string file;
			private int depth;

			public FileReference(DataTransformer destination, string file)
				{
				this.destination = destination;
				this.file = file;
				}

			public virtual void beginDataset(string type)
				{
				depth++;
				destination.beginDataset(type);
				}

			public virtual void endDataset()
				{
				if(--depth == 0)
					destination.addAttribute(0x65092002, file);
				destination.endDataset();
				}

			public virtual bool beginSequence(int tag)
				{
				return destination.beginSequence(tag);
				}

			public virtual void endSequence()
				{
				destination.endSequence();
				}

			public virtual void addAttribute(int tag, object value)
				{
				destination.addAttribute(tag, value);
				}

			public virtual void reset()
				{
				destination.reset();
				}

			public virtual void beginUpdate()
				{
				destination.beginUpdate();
				}

			public virtual void endUpdate()
				{
				destination.endUpdate();
				}
			}
	}
}
