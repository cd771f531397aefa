/*
 * Stores the secondary-capture options chosen in SecCaptureExtras and acts on them once a capture
 * has been saved. postSaveAction records the capture path and sends it through a DICOM output
 * service. That service is resolved on first use and cached in static fields shared by every
 * instance. postSaveAction may also open the presentation file with its associated application.
 * Cleanup runs later and asynchronously: OutputResultListener deletes the capture files after a
 * successful send, and exitSendAll deletes the capture folder when the launched application exits.
 */
namespace lornevia.application.imaging.hardcopy
{
	using System;
	using com.ms.vjsharp;
    using lornevia.application.core.interfaces;
    using lornevia.application.core.utilities;
    using lornevia.c4;
    using lornevia.core;
    using lornevia.data.model;
    using lornevia.imaging.hardcopy;
    using lornevia.util;
    using java.io;
    using lornevia.c4.services;

	public partial class SecCaptureExtrasController
	{
		/// <summary>
		/// Defaults are DICOM transfer on, launch and save off, and an empty filename and path. An
		/// empty filename keeps postSaveAction from launching anything.
		/// </summary>
		public SecCaptureExtrasController()
		{
			DICOMTransfer = true;
			launchPres = false;
			presFilename = "";
			savePres = false;
			saveSCPath = "";
			logger = Log.getLogger(this);
		}
		public virtual void  setDICOMTransfer(bool val)
		{
			DICOMTransfer = val;
		}
		public virtual bool  getDICOMTransfer()
		{
			return DICOMTransfer;
		}
		public virtual void  setLaunchPres(bool val)
		{
			launchPres = val;
		}
		public virtual void  setPresFilename(System.String name)
		{
			presFilename = name;
		}
		public virtual void  setSavePres(bool val)
		{
			savePres = val;
		}
		/// <summary> Obsolete method. Please use version with path parameter</summary>
		[Obsolete]
		public virtual void  postSaveAction(FilmComposerController.SecCaptureSavedEvent e)
		{
			// A null path makes postSaveAction take the path from the event.
			postSaveAction(e, null);
		}
		public new virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		private bool DICOMTransfer = true;
		private bool launchPres = false;
		private System.String presFilename = "";
        private bool savePres = false;
        private System.String saveSCPath = "";
        
        private lornevia.application.core.interfaces.Logger logger;
        
		/// <summary> This is a callback which is called when a PresState is saved to disk as a SecondaryCapture image.
		/// On success the files in the given path are deleted.
		/// </summary>
		public class  OutputResultListener : lornevia.c4.AsyncResult.Listener
		{
			new public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
			private System.String path;
			private SecCaptureExtrasController owner;
			public OutputResultListener(SecCaptureExtrasController owner, System.String path)
			{
				this.owner = owner;
				if (owner == null)
					com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
				this.path = path;
			}
			public virtual void  complete(lornevia.c4.AsyncResult result)
			{
			    object resultingState = result.getState();
			    // Any state other than an OutputStatus is logged and leaves the files in place.
			    if (!(resultingState is OutputService.OutputStatus))
			    {
			        owner.logger.error("Invalid asynchronous result");
			        return;
			    }
			
			    System.String rs = lornevia.c4.utilities.Result.resolveAsString(((OutputService.OutputStatus) resultingState).getStatus());
                // Only a status that resolves to "Succeeded", compared case-insensitively,
                // triggers deletion. Every other status keeps the files.
                if (System.String.Equals(rs, "Succeeded", System.StringComparison.OrdinalIgnoreCase))
                {
                    File dicomPath = new File(this.path);
                    if ((dicomPath != null) && (dicomPath.exists()))
                    {
                        System.String[] dcmFiles = dicomPath.list();
                        
                        // java.io.File.list returns null when the path is not a directory or
                        // cannot be read.
                        if (dcmFiles == null)
                            return ;
                                        
                        for (int i = 0;i < dcmFiles.Length;i++)
                        {
                            System.String tmpString;
                            File deleteMe;
                            
                            // Names are appended without a separator, so path must end in one:
                            // "data/blueprint/capture/" with "a.dcm" gives
                            // "data/blueprint/capture/a.dcm". Only the entries are deleted, not
                            // the folder, and failed deletes are ignored.
                            tmpString = new System.Text.StringBuilder().Append(this.path).Append(dcmFiles[i]).ToString();
                            deleteMe = new File(tmpString);
                            deleteMe.delete();
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Resolved together on the first DICOM transfer and reused by every later one in any
		/// instance.
		/// </summary>
		private static lornevia.c4.Host host;
		private static lornevia.c4.Product product;

		private static DICOMOutService dicomService;

	
		/// <summary>
		/// After a capture is saved: with DICOM transfer on, the captures in the path go to the
		/// hub's DICOM output service of the running product, and OutputResultListener deletes them
		/// once the send succeeds; with the presentation launch on, the presentation file is opened
		/// and the capture folder goes when it is closed.
		/// </summary>
		public virtual void  postSaveAction(FilmComposerController.SecCaptureSavedEvent e, System.String path)
		{
			// Kept in the instance because exitSendAll reads it later. A later call replaces it,
			// so a pending exit deletes the most recent path.
			saveSCPath = path != null ? path : e.getPath();
			if (DICOMTransfer)
			{
				if (dicomService == null)
				{
					// Bound from the context broker to the running product, then its host, then
					// the host's DICOM output service.
					product = (lornevia.c4.Product) ContextBroker.bindToObject("@Application.Application");
					host = (lornevia.c4.Host) lornevia.c4.utilities.Result.resolve(product.getHost());
					dicomService = (DICOMOutService) lornevia.c4.utilities.Result.resolve(host.getService(DICOMOutService.SERVICE_NAME, (lornevia.c4.Context) null));
				}
				// The send is asynchronous, and the listener captures the path now, so a later
				// call does not change which files it deletes.
				lornevia.c4.AsyncResult result = dicomService.output(saveSCPath, null);
				result.notify(new OutputResultListener(this, saveSCPath));
			}
			if (launchPres && presFilename.Length > 0)
			{
				System.Diagnostics.Process process = new System.Diagnostics.Process();
				process.StartInfo.FileName = presFilename;
				// Shell execute opens the file with whatever application is associated with its
				// type.
				process.StartInfo.UseShellExecute = true;
				// Without EnableRaisingEvents the Exited handler would never run and the folder
				// would not be removed.
				process.EnableRaisingEvents = true;
				process.Exited += new System.EventHandler(exitSendAll);
				process.Start();
			}
		}

		private void  exitSendAll(System.Object sender, System.EventArgs arg)
		{
			System.Diagnostics.Process curProcess = ((System.Diagnostics.Process) sender);
			System.Diagnostics.ProcessStartInfo info = curProcess.StartInfo;

			// cleanup by deleting the contents of the capture directory
            info.WorkingDirectory = "";
			curProcess.Close();
			try
			{
				// Recursive delete removes the folder and everything in it.
				// DirectoryNotFoundException is an IOException, so a missing folder also falls
				// through to the custodian.
				System.IO.Directory.Delete(this.saveSCPath, true);
			}
			catch (System.IO.IOException)
			{
                // Hands the path to the custodian bound as "#File.Custodian".
                Custodian c = (Custodian) ContextBroker.bindToObject("#File.Custodian");
                c.delete(this.saveSCPath);
			}
		}        
	}
}
