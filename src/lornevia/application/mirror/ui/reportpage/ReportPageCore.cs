using System;
using System.Windows.Forms;
using System.Reflection;

using com.ms.vjsharp.lang;
using java.util;
using lornevia.application.core.interfaces;
using lornevia.application.ui.progressbar;
using lornevia.application.mirror.imaging.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using CrystalDecisions.CrystalReports;
using CrystalDecisions.Shared;
using CrystalDecisions;
using lornevia.application.core.utilities;

namespace lornevia.application.mirror.ui.reportpage {
public partial class ReportPageCore : ReportPage
{	
	private readonly PortalImpl portal;
	private readonly ReportPageUI ui;
	private MultiStudyData m_multiStudyData;
	private SingleStudyData m_singleStudyData;
	private VolumeMeasData m_volumeMeasData;
	private LesionStudyData m_lesionStudyData;
	private System.Data.DataSet m_singleReportDataSet;
	private System.Data.DataSet m_multiReportDataSet;
	private System.Data.DataSet m_volumeMeasReportDataSet;
	private System.Data.DataSet m_lesionReportDataSet;
	private System.Data.DataSet m_currentDataSet;
	private DataSet m_set;
	private SingleStudy m_singleReport;
	private MultiStudyReport m_multiReport;
	private VolumeMeasReport m_volumeMeasReport;
	private LesionReport m_lesionReport;
	private CrystalDecisions.CrystalReports.Engine.ReportClass m_currentReport;
	private int m_reportType;
	private bool m_reportAvailable;
	private bool m_showDetailsStatus;
	private DataSet m_progressDataSet;
	private IResponseProduct m_product;
	private lornevia.application.core.interfaces.Logger m_logger;
	private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[] {
		new Port.Definition(ReportPage.MODEL, typeof(DataSet), Port.SINGULAR, 0),
		new Port.Definition("#ProductPort", typeof(IResponseProduct), Port.SINGULAR, 0) };
	private Portal.Listener modelPortSink;
	private readonly DataSentry model;
	private readonly StateChangeListener controlModelSink;
	private Portal.Listener productPortSink;

	/// <summary>
	/// The listeners are built before the portal so they exist when the port listeners are added
	/// below.
	/// </summary>
	public ReportPageCore(ReportPageUI ui)
	{
		modelPortSink = new ModelPortListener(this);
		model = new DataDomainSentry(new ModelQualifier(this));
		controlModelSink = new ReportDataListener(this);
		productPortSink = new ProductPortListener(this);

		this.ui = ui;
		portal  = new PortalImpl((Portal)ui, PORT_DEFINITIONS);

		m_logger 	= Log.getLogger(this);

		portal.port("#ModelPort").addListener(modelPortSink);

		portal.port("#ProductPort").addListener(productPortSink);
		
		// A report type of -1 means no report has been chosen, so detailsAvailable returns false
		// until one is.
		m_currentReport = null;
		m_reportType = -1;

		//	by default, don't show any details
		showDetails(false);
	}

        private void Reconfigure()
        {
           ui.Reconfigure();
         }

        private void ClearReportSource()
        {
           ui.ClearReportSource();
         }
	
	/// <summary>
	/// Implementation of ReportPage.SetAction interface
	/// </summary>  
	/// <param name="userID"> </param>
	/// <param name="password"> </param>
	/// <param name="action"> </param>
	public virtual void SetAction(String  userID, String  password, String  action)
	{    
	}       
	
	public virtual java.util.Iterator ports()
	{    
		java.util.Iterator iterator = portal.ports();
		return iterator;	
	}       
	
	public virtual Port port(String  name)
	{    
		return portal.port(name);	
	}     
	  
	public virtual void addPort(Port.Definition defn)
	{    
		portal.addPort(defn);
	}
	
	public virtual bool containsPort(String  role)
	{    
		return portal.containsPort(role);	
	}     
	
	public virtual void clear()
	{    
		portal.clear();
	}          
	
	public virtual void addListener(Portal.Listener  listener)
	{  
		portal.addListener(listener); 
	}       
	
	public virtual void removeListener(Portal.Listener  listener)
	{    
		portal.removeListener(listener);
	} 
	
	public virtual DataSet getModel()
	{    
		Port port = this.port("#ModelPort");
		// The model port holds at most one wire; the model is whatever pin 0 carries, and an empty
		// port yields null rather than throwing.
		return port.count() <= 0 ? null : (DataSet)port.pin(0).wire();	
	}       

	public virtual void setModel(DataSet  model)
	{   
		DataSet modelOld = getModel();
		
		// Reconnecting the same model is a no-op, so listeners are not added twice to its
		// ReportData element.
		if(modelOld == model)
		{
			return;
		}
		// disconnect old model first if there is one.
		if(modelOld != null)
		{
			port("#ModelPort").disconnect(modelOld);
		}

		if(model != null)
		{
			port("#ModelPort").connect(model);
			// The template is applied before the listener lookup so the ReportData element exists
			// to be selected when the model lacks it.
			model.complete(ReportPage.Model.template() );
			// The listener is attached only when a model is connected; setting null leaves the
			// page with no data notifications.
			addReportDataListener();
		}
	}

	/// <summary>
	/// Get a reference to the single report DataSet.
	/// </summary>
	
	public virtual System.Data.DataSet getSingleReportDataSet()
	{
		System.Data.DataSet dataSet = m_singleReportDataSet;
		return dataSet;
	}
	
	/// <summary>
	/// Get a reference to the multi-report DataSet.
	/// </summary>
	
	public virtual System.Data.DataSet getMultiReportDataSet()
	{
		System.Data.DataSet dataSet = m_multiReportDataSet;
		return dataSet;
	}

	/// <summary>
	/// Get a reference to the Lesion Study DataSet,
	/// </summary>
	public virtual System.Data.DataSet getLesionDataSet()
	{
		System.Data.DataSet dataSet = m_lesionReportDataSet;
		return dataSet;
	}

	/// <summary>
	/// Get a reference to the Anatomic Study DataSet,
	/// </summary>
	public virtual System.Data.DataSet getAnatomicDataSet()
	{
		System.Data.DataSet dataSet = m_volumeMeasReportDataSet;
		return dataSet;
	}
	
	/// <summary>
	/// Get a reference to the current DataSet (may be null).
	/// </summary>
	
	public virtual System.Data.DataSet getCurrentDataSet()
	{
		System.Data.DataSet dataSet = m_currentDataSet;
		return dataSet;
	}
	
	/// <summary>
	/// Get a reference to the current (active) report definition.
	/// </summary>
	
	public virtual CrystalDecisions.CrystalReports.Engine.ReportClass getCurrentReport()
	{
		CrystalDecisions.CrystalReports.Engine.ReportClass report = m_currentReport;
		return report;
	}
	
	/// <summary>
	/// Get a flag indicating whether or not detailed reporting is selected.
	/// </summary>
	
	public virtual bool getShowDetailsStatus()
	{
		bool status = m_showDetailsStatus;
		return status;
	}
	
	/// <summary>
	/// Export this report to Microsoft Word or Adobe PDF format.
	/// </summary>

	public virtual void exportReport()
	{   
		String dirName;
        String fileName;
		DiskFileDestinationOptions diskOpts;
		ExportOptions			   expOpts;

		try
		{ 
			System.Windows.Forms.SaveFileDialog saveFileDlg = new System.Windows.Forms.SaveFileDialog();

			// Falls back to the "data" directory when no ReportDirectory preference is stored,
			// then resolves it to an absolute path.
			dirName = Preference.getString(ObjectImpl.getClass(this), "ReportDirectory", "data");
			dirName = Locator.getAbsolutePath(dirName);
			saveFileDlg.InitialDirectory = dirName;

			saveFileDlg.Filter = "Doc files|*.doc|PDF file|*.pdf";

			LocaleResourceManager manager = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
			String title = manager.getStringResource(Assembly.GetExecutingAssembly(),
				"lornevia.application.mirror.ui.reportpage.resources.UIreportPageRes","SaveFileDialogString");
			saveFileDlg.Title = title;                
		
			// RestoreDirectory puts the working directory back after the dialog, so relative paths
			// elsewhere are unaffected.
			saveFileDlg.RestoreDirectory = true;
			saveFileDlg.AddExtension = true;

			DialogResult result = saveFileDlg.ShowDialog();
			if(!result.Equals(DialogResult.OK))
			{
				m_logger.info("Report export has been cancelled");
				return;
			}

			//	save the filename
			fileName = saveFileDlg.FileName;

			//	save the pathname to the exported file
			diskOpts = new DiskFileDestinationOptions();	
			diskOpts.DiskFileName = fileName;

			//	save the file format to be used
			expOpts = new ExportOptions();

			// FilterIndex is one-based and follows the order of the Filter string: 1 is .doc, 2 is
			// .pdf.
			switch(saveFileDlg.FilterIndex)
			{
				case 1:		//	Microsoft Word Documents
					expOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.WordForWindows;
					break;

				case 2:
					expOpts.ExportFormatType = CrystalDecisions.Shared.ExportFormatType.PortableDocFormat;
					break; 

				// Any other index ends the export without writing a file and without telling the
				// user.
				default:
					m_logger.error("Unsupported report type");
					return;
			} //	end switch

			expOpts.ExportDestinationType = CrystalDecisions.Shared.ExportDestinationType.DiskFile;
			expOpts.FormatOptions = null;
			expOpts.DestinationOptions = diskOpts;

			//	export the report	
			getCurrentReport().Export(expOpts);
		}
		catch(System.Exception e)
		{
			UiUtils.displayError(e.Message );

			m_logger.error("Unable to export report "+ e.Message );
		} //	end 'try-catch'
	} 

	public virtual void showDetails(bool bShowDetails)
	{
   		// The multi-study report may not be built yet; the flag is still stored so the choice can
   		// be applied once it exists.
   		if (m_multiReport != null)
   		{
  			// EnableSuppress is the inverse of the request: showing details means not suppressing
  			// these four sections.
  			m_multiReport.GroupFooterSectionTimepointScatterplot.SectionFormat.EnableSuppress 	= !bShowDetails;
			m_multiReport.GroupFooterSectionTimepointImages.SectionFormat.EnableSuppress 		= !bShowDetails;
			m_multiReport.ReportFooterSectionFunctionalMeas.SectionFormat.EnableSuppress 	    = !bShowDetails;
			m_multiReport.ReportFooterSectionVolumeMeas.SectionFormat.EnableSuppress    		= !bShowDetails;			
   		}
			
		//	remember the status for future reference		
		m_showDetailsStatus = bShowDetails;
	}

	/// <summary>
	/// Add a data listener to receive notification that report data has been updated.
	/// </summary>
	
	private void addReportDataListener()
	{
		DataSet model, setDataStatus;
		String  sElement;
		DataEntity[] deData;
		
		model 		= getModel();
		sElement  	= "//config:element/config:Element[config:name='ReportData']";
		deData 		= model.select(sElement);
		// If the model has no ReportData element, no listener is attached and reportDataUpdated
		// never fires for this model.
		if(deData.Length > 0)
		{
			setDataStatus = (DataSet)deData[0];
			setDataStatus.addListener(controlModelSink);
		} //	end if
	}

	/// <summary>
	/// Return a flag to indicated whether or not report data is available to display.
	/// </summary>
	
	public virtual bool getReportAvailable()
	{
		bool available = m_reportAvailable;
		return available;
	}	
	
	/// <summary>
	/// Set the "Doctor's Notes" field of the current report
	/// (this field is editable, all others are calculated).
	/// </summary>
	
	public virtual void setDoctorsNotes(String notes)
	{
		System.Data.DataTable tableReportInfo;
		System.Data.DataRow rowReportInfo;
		
		// Notes are kept only in the first ReportInfo row; with no data set, table or row the call
		// does nothing.
		if (m_currentDataSet != null)
		{
			tableReportInfo = m_currentDataSet.Tables["ReportInfo"];
			if (tableReportInfo != null)
			{
				if (tableReportInfo.Rows.Count != 0)
				{
					rowReportInfo = tableReportInfo.Rows[0];
					rowReportInfo["DoctorsNotes"] = notes;
				} //	end if
			} //	end if				
		} //	end if
	}
	
	/// <summary>
	/// Get the current value of the "Doctor's Notes" field of the report.
	/// </summary>
	
	public virtual String getDoctorsNotes()
	{
		System.Data.DataTable	tableReportInfo;
		System.Data.DataRow		rowReportInfo;
		
		if (m_currentDataSet != null)
		{
			tableReportInfo = m_currentDataSet.Tables["ReportInfo"];
			if (tableReportInfo != null)
			{
				if (tableReportInfo.Rows.Count != 0)
				{
					rowReportInfo = tableReportInfo.Rows[0];
					try
					{
						String notes = rowReportInfo.IsNull("DoctorsNotes") ? "" : (String)rowReportInfo["DoctorsNotes"];
						return notes;
					} //	end try
					catch(System.Data.StrongTypingException)
					{
						String emptyNotes = "";
						return emptyNotes;
					} //	end catch
				} //	end if
			} //	end if				
		} //	end if

		String noNotes = "";
		return noNotes;
	}

	/// <summary>
	/// Returns a flag indicating whether or not report images are available.
	/// </summary>
	
	public virtual bool detailsAvailable()
	{
		bool available;
		
		//	only the multi-study report contains images
		if (m_reportType == 1)
		{
			available = m_multiStudyData.imagesAvailable();
		} //	end if		
		else
		{
			available = false;
		} //	end if-else
	
		return available;
	}
	
	/// <summary>
	/// Repond to notification that report data has changed.
	/// </summary>
	
	private void reportDataUpdated()
	{
		// The flag is set before the report source is cleared and rebuilt, so Reconfigure sees
		// data as available.
		m_reportAvailable = true;

        // The old source is cleared before updateReport replaces the data sets, so the viewer
        // never binds to a stale set.
        ClearReportSource();

		/// Update the DataSet (and reports)
		updateReport();
		
		/// Reconfigure the display
        Reconfigure();
	}
	/// <summary>
	/// Takes this panel's progress data set from the progress hub (see ProgressHub).
	/// </summary>
	public virtual void createProgressDataSet()
	{
		m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("ReportPage");
	}


	/// <summary>
	/// Update the progress bar.
	/// </summary>
	/// <param name="total">Total number of steps.</param>
	/// <param name="count">Current step (zero-based).</param>
	/// <param name="message">A message to display.</param>
	
	public virtual void updateProgress(int total, int count, String  message)
	{
		// Progress is dropped silently when no progress data set is held.
		if (m_progressDataSet != null)
		{
			//	begin update of progress status indicators
			m_progressDataSet.beginUpdate();

			// endUpdate runs even if a setAt throws, so the progress set is never left mid-update.
			try
			{
				//	update the total, current step and associated step label
				m_progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.total, 0, total);
				m_progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.count, 0, count);
				m_progressDataSet.setAt(lornevia.application.ui.progressbar.ProgressBar.Model.Progress.message, 0, message);
			} //	end try
			finally
			{
				//	tell the progress data set we're done updating
				m_progressDataSet.endUpdate();
			} //	end finally
		} //	end if		
	}

	/// <summary>
	/// Get the Application Busy status from the imaging product.
	/// </summary>
	
	public virtual ApplicationBusy getApplicationBusy()
	{
		// Returns null when no imaging product is connected to the product port.
		if (m_product != null)
		{
			ApplicationBusy busy = m_product.getApplicationBusy();
			return busy;
		} //	end if
		else
		{
			ApplicationBusy noBusy = null;
			return noBusy;
		} //	end if-else
	}

	/// <summary>
	/// Tracks the model connected to the model port.
	/// </summary>
	public class ModelPortListener : Portal.Listener
	{
		private ReportPageCore owner;

		public ModelPortListener(ReportPageCore owner)
		{
			this.owner = owner;
		}

		public virtual void connected(Pin pin)
		{
			DataSet set = (DataSet)pin.wire();
			// An empty wire is ignored, leaving the previous model in place.
			if (set == null)
			{
				return;
			}
			// The set is completed with the template before it enters the domain sentry, so
			// required elements exist for readers.
			set.complete(ReportPage.Model.template());
			owner.model.setDataSet(set);
			owner.m_set = set;
			owner.Reconfigure();
		}

		public virtual void disconnected(Pin pin)
		{
			// Clearing the sentry's data set leaves m_set still pointing to the old set.
			owner.model.setDataSet(null);
			owner.Reconfigure();
		}
	}

	/// <summary>
	/// Accepts every data set into the model domain.
	/// </summary>
	public class ModelQualifier : DataDomainSentry.Qualifier
	{
		private ReportPageCore owner;

		public ModelQualifier(ReportPageCore owner)
		{
			this.owner = owner;
		}

		public virtual bool belongs(DataSet candidate, DataSet parent)
		{
			// Every candidate is accepted whatever its parent, so the sentry filters nothing.
			return true;
		}
	}

	/// <summary>
	/// Receives notification that report data has been updated.
	/// </summary>
	public class ReportDataListener : StateChangeListener
	{
		private ReportPageCore owner;

		public ReportDataListener(ReportPageCore owner)
		{
			this.owner = owner;
		}

		public virtual void occurred(object source, StateChangeEvent e)
		{
			owner.reportDataUpdated();
		}
	}

	/// <summary>
	/// Tracks the imaging product connected to the product port.
	/// </summary>
	public class ProductPortListener : Portal.Listener
	{
		private ReportPageCore owner;

		public ProductPortListener(ReportPageCore owner)
		{
			this.owner = owner;
		}

		public virtual void connected(Pin pin)
		{
			// The cast throws if the wire is not an IResponseProduct.
			owner.m_product = (IResponseProduct)pin.wire();
		}

		public virtual void disconnected(Pin pin)
		{
			owner.m_product = null;
		}
	}

}//end class
} //end namespace
