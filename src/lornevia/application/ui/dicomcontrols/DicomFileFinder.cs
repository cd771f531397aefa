namespace lornevia.application.ui.dicomcontrols
{
	/// <summary>
	/// Search the specified folder for DICOM files.
	/// </summary>
	public class DicomFileFinder
	{

		/// <summary>
		/// Create a file finder.
		///
		/// @param folder Directory to search.
		/// @param recursive If true, search recursively in subfolders.
		/// @param acceptDatasetOnlyFiles If true, files holding only a dataset are accepted too.
		/// </summary>
		public DicomFileFinder(string folder, bool recursive, bool acceptDatasetOnlyFiles)
		{
			// Stored for getStringResource, which passes it with fileBase to resolve keys.
			klass = com.ms.vjsharp.lang.ObjectImpl.getClass(this);
			this.acceptDatasetOnlyFiles = acceptDatasetOnlyFiles;
			this.recursive = recursive;
			this.folder = folder;
			finder = new Finder(this);
		}

		/// <summary>
		/// Searches the selected directory for all the valid DICOM files.
		/// Synchronous i.e this call would block until the search is
		/// cancelled by the user or the search is complete.
		///
		/// @return An ArrayList of strings containing the absolute paths of the
		/// located files, or null if the search was cancelled.
		/// </summary>
		public virtual java.util.ArrayList find()
		{
			// A finder is single-use: statusDlg is set on the first call and never cleared, so any
			// second call throws even after the first search completed.
			if (statusDlg != null)
			{
				throw new java.lang.IllegalStateException(getStringResource("DicomFileFinderWarning"));
			}

			statusDlg = new lornevia.application.ui.utilities.ProcessingDialog(finder, getStringResource("SearchingDICOMFiles"), true);
			statusDlg.setStatusText(getStringResource("NoFilesFound"));
			statusDlg.start();
			// Blocks in start() until the job ends; a cancelled search yields null rather than the
			// partial list collected so far.
			return !cancelled?results:null;
		}

		/// <summary>
		/// Get the LocaleResourceManager singleton.
		/// Once one object obtains the reference, it is cached.
		/// </summary>
		private static lornevia.util.LocaleResourceManager getLrmInstance()
		{
			// Double-checked lookup: the unlocked test skips the lock once cached, and the re-test
			// inside the lock stops two threads from both binding.
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return lrm[0];
		}

		/// <summary>
		/// Get a string resource from the current LocaleResource manager, fully qualifying
		/// the name of the string.  The base filename used for the resource is
		/// "lornevia.application.ui.dicomcontrols.DicomControlsResource".
		///
		/// @param key The subkey of the string to return.
		/// @return the value of the specified string resource
		/// See Also: LocaleResourceManager
		/// </summary>
		private string getStringResource(string key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}

		private class Finder : lornevia.application.ui.utilities.ProcessingDialog.ProcessingJob, lornevia.data.dicom.DcmFileInfo.DicomFindFileListener
		{
			public Finder(DicomFileFinder enclosingInstance)
			{
				InitBlock(enclosingInstance);
			}
			private void InitBlock(DicomFileFinder enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private DicomFileFinder enclosingInstance;
			public DicomFileFinder Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}

			}

			public virtual void run()
			{
				lornevia.data.dicom.DcmFileInfo.findDicomFiles(Enclosing_Instance.folder, Enclosing_Instance.recursive, this);
			}

			public virtual void cancel()
			{
				Enclosing_Instance.cancelled = true;
			}

			public virtual bool found(string fileName, lornevia.data.dicom.DcmFileInfo fileInfo)
			{
				// Returning false tells the search to stop, so cancellation from the dialog ends
				// the walk at the next file found.
				if (Enclosing_Instance.cancelled)
				{
					return false;
				}
				else if (fileInfo.isDICOMDIR())
				{
					return !Enclosing_Instance.cancelled;
				}
				else if (!Enclosing_Instance.acceptDatasetOnlyFiles && fileInfo.isDataSet())
				{
					return !Enclosing_Instance.cancelled;
				}
				Enclosing_Instance.results.add(fileName);

				// might take a while on slow machines.
				if ((Enclosing_Instance.results.size() % 5) == 0)
				{
                    Enclosing_Instance.statusDlg.setStatusText(Enclosing_Instance.results.size() + " " + Enclosing_Instance.getStringResource("FilesFound"));
				}
				return !Enclosing_Instance.cancelled;
			}
		}
		private bool recursive = false;
		private string folder = null;
		private bool acceptDatasetOnlyFiles = false;

		private bool cancelled = false;
		private java.util.ArrayList results = new java.util.ArrayList();
		private Finder finder;
		private lornevia.application.ui.utilities.ProcessingDialog statusDlg;
		/// <summary>
		/// A one-element array serves as both the cached holder and the lock object, shared by all
		/// instances.
		/// </summary>
		private static lornevia.util.LocaleResourceManager[] lrm = new lornevia.util.LocaleResourceManager[1];
		private java.lang.Class klass;
		// used to get resource names
		private string fileBase = "lornevia.application.ui.dicomcontrols.DicomControlsResource";
	}
}
