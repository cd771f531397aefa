/*
 * Keeps the film composer dialog in step with the protocol page shown on a view page, using only
 * static state. setViewPage attaches the page's model to a data sentry. The sentry's
 * ModelChangeListener, registered in the static constructor, calls updateProtocol when a protocol
 * or composite attribute changes. setProtocol stores the composer and pushes the current state at
 * once. updateProtocol does nothing until both a live composer and a ViewPageUI page are set, so
 * the two setters may be called in either order.
 */
namespace lornevia.application.imaging.hardcopy
{
	using System;
	using System.Windows.Forms;
	using com.ms.vjsharp;
	using java.io;
	using java.util;
	using lornevia.application.core.interfaces;
	using lornevia.application.core.utilities;
	using lornevia.application.imaging;
	using lornevia.application.imaging.viewpage;
	using lornevia.c4;
	using lornevia.c4.services;
	using lornevia.core;
	using lornevia.data.model;
	using lornevia.imaging;
	using lornevia.imaging.hardcopy;
	using lornevia.imaging.protocol;
	using lornevia.imaging.viewer;
	using lornevia.util;
	public partial class OEPrintManager
	{
		public OEPrintManager()
		{
		}
		new public virtual object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		/// <summary>
		/// Preference names, each followed by its default value, and two property names.
		/// </summary>
		public const System.String FCMODEL_FILE_PREFERENCE = "FilmComposerModelFile";
		public const System.String FCMODEL_FILE_DEFAULT = "urn:lornevia.imaging.hardcopy.FilmComposer/resources/FilmComposer.xml";
		public const System.String CONFERENCE_PATH_PREFERENCE = "ConferenceDirectory";
		public const System.String CONFERENCE_PATH_DEFAULT = "data/conference";
		public const System.String SECONDARYCAPTURE_DIR_PREFERENCE = "SecondaryCaptureDirectory";
		public const System.String CAPTURE_PATH_DEFAULT = "data/blueprint/capture/";
		public const System.String FILEPRINT_DIR_PREFERENCE = "FilePrintDirectory";
		public const System.String FILEPRINT_PATH_DEFAULT = "data/blueprint/print";
		public const System.String SECONDARY_CAPTURE_PATH_PROP = "#SecondaryCapturePath";
		public const System.String FILE_PRINT_PATH_PROP = "#PrintToFileName";
		public static void  setViewPage(System.Object viewPageObj)
		{
			// Anything that is not a ViewPage, null included, is ignored and leaves the current
			// page attached.
			if (!(viewPageObj is ViewPage))
				return;
			
			ViewPage newModel = (ViewPage) viewPageObj;
			
			// The sentry is emptied before the new page's model is attached, so the listener stops
			// seeing changes to the old page's model.
			if (newModel != null)
				viewPageModel.setDataSet(null);
			
			viewPage = newModel;
			viewPageModel.setDataSet(viewPage.getModel());
		}
		public static void  setProtocol(FilmComposerDlg composerIn)
		{
			// A null or disposed composer is ignored, and the previously stored one stays in use.
			if (composerIn == null || composerIn.isDisposed())
				return ;
			composer = composerIn;
			// Pushes the current page at once instead of waiting for the next model change.
			updateProtocol();
		}

		private static FilmComposerDlg composer;
		private static lornevia.application.core.interfaces.Logger logger = Log.getLogger(typeof(OEPrintManager));
		private static ViewPage viewPage = null;
		
		/// <summary>
		/// Accepts every data set through AcceptAllQualifier, and its listener is modelSink.
		/// </summary>
		private static readonly DataSentry viewPageModel = new DataDomainSentry(new AcceptAllQualifier());
		
		private static readonly StateChangeListener modelSink = new ModelChangeListener();

		/// <summary>
		/// Registers the listener once, before any setViewPage call can attach a model.
		/// </summary>
		static OEPrintManager()
		{
			viewPageModel.addListener(modelSink);
		}

		/// <summary>
		/// Hands the film composer the presentation engine and composite of the view page's
		/// current protocol page, and the viewers placed in that composite (those of a
		/// multi-viewer too).
		/// </summary>
		private static void  updateProtocol()
		{
			// A null view page also fails the ViewPageUI test, so nothing is sent until both
			// setters have run.
			if (composer == null || composer.isDisposed() || !(viewPage is ViewPageUI))
				return ;
			ProtocolPage page = ((ViewPageUI) viewPage).getCurrentPage();
			if (page == null)
				return ;
			currentEngine = page.getPresentationEngine();
			currentComposite = page.getCurrentComposite();
			java.util.List list = new java.util.ArrayList();
			java.util.Iterator it = page.getViewables().values().iterator();
			while (it.hasNext())
			{
				System.Object viewable = it.next();
				if (viewable is Viewer)
					list.add(viewable);
				else if (viewable is lornevia.application.imaging.viewer.MultiViewer)
				{
					// A multi-viewer adds the object wired to each pin of its viewer-list port,
					// not itself.
					java.util.Iterator pins = ((Portal) viewable).port(lornevia.application.imaging.viewer.MultiViewer.Ports.VIEWERLIST).pins().iterator();
					while (pins.hasNext())
						list.add(((Pin) pins.next()).wire());
				}
			}
			// With no viewables this is an empty array, not null, and the debug line reports 0
			// viewers.
			viewers = (Viewer[]) list.toArray(new Viewer[list.size()]);
			logger.debug("Film composer follows composite [" + currentComposite + "] with [" + viewers.Length + "] viewers.");
			composer.setSourceProtocol(currentEngine, currentComposite);
			composer.setSourceViewers(viewers);
		}
		/// <summary>
		/// Results of the last updateProtocol run. They are only replaced when a current page
		/// exists.
		/// </summary>
		private static PresentationEngine currentEngine = null;
		private static System.String currentComposite = null;
		private static Viewer[] viewers;
		/// <summary>
		/// Admits every candidate whatever its parent, so the sentry places no limit on which data
		/// sets it tracks.
		/// </summary>
		public class  AcceptAllQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool  belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
			public AcceptAllQualifier()
			{
			}
			new public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		/// <summary>An inner class that responds to changes in the data model </summary>
		public class  ModelChangeListener : StateChangeListener
		{
			public virtual void  occurred(System.Object source, StateChangeEvent e)
			{
				// Stops at the first attribute change tagged protocol or composite. One event
				// therefore triggers updateProtocol at most once, however many such changes it
				// holds, and other changes are ignored.
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get(i) is AttributeStateChange)
					{
						int tagID = ((int) ((AttributeStateChange) e.get(i)).tag());
						if (tagID == ViewPage.Model.protocol || tagID == ViewPage.Model.composite)
						{
							OEPrintManager.updateProtocol();
							break;
						}
					}
				}
			}
			public ModelChangeListener()
			{
			}
			new public virtual object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
