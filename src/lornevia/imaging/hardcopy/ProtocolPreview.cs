using System;
using System.Drawing;
using lornevia.data.model;
using lornevia.imaging.viewer;
using System.Windows.Forms;
using com.ms.vjsharp.util;

namespace lornevia.imaging.hardcopy
{

	/// <summary>
	/// a preview panel that shows one sheet of a print job at a time
	/// </summary>
	public class ProtocolPreview : UserControl, PrintPreview, PrintJobEditor, ProtocolPreviewController.WindowingWrapper
	{
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// a reference to the controller
		/// </summary>
		private ProtocolPreviewController controller = null;

		/// <summary>
		/// ratio between the height and width of sheets
		/// </summary>
		private double sheetDimensionRatio = 1.0;

		/// <summary>
		/// ratio between the height and width of this panel
		/// </summary>
		private double widgetDimensionRatio = 1.0;

		/// <summary>
		/// the size of a view window
		/// </summary>
		private Rectangle siteBounds = new Rectangle(0, 0, 0, 0);

		/// <summary>
		/// the currently visible view window
		/// </summary>
		private Control currentSite = null;

		///
		public ProtocolPreview()
		{

			InitializeComponent();                // required for Windows.Forms Designer support
			// The controller is built after the designer setup and is given this panel as its
			// WindowingWrapper, so it can create, switch and remove sites through the methods
			// below.
			controller = new ProtocolPreviewController(this);
		}

		/// <summary>
		/// Required method for Windows Forms Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			//
			// ProtocolPreview
			//
			BackColor = System.Drawing.Color.Silver;
			Name = "ProtocolPreview";
			Resize += new EventHandler(ProtocolPreview_Resize);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The controller reference is dropped on every Dispose call, including finalizer
			// calls, so any later delegating call fails with a null reference.
			controller = null;

			// Clean up any resources being used.
			if (disposing)
			{
				if (components != null)
				{
					// Only managed components are disposed, and only when called from Dispose
					// rather than from the finalizer.
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// adjust the width and height of viewing windows
		/// </summary>
		///
		/// <param name="sender">the event source</param>
		/// <param name="e">the event arguments</param>
		private void ProtocolPreview_Resize(System.Object sender, System.EventArgs e)
		{
			// A zero width would make the ratio divide by zero, so 1.0 stands in; a zero height
			// with nonzero width gives 0, which always takes the height-limited branch below.
			if (Width == 0)
				widgetDimensionRatio = 1.0;
			else
				widgetDimensionRatio = (double)Height / Width;
			// Letterboxing: if the panel is relatively taller than a sheet, width is the limit and
			// the sheet is centred vertically; otherwise height is the limit and it is centred
			// horizontally. Example: panel 400x800 (ratio 2.0), sheet ratio 1.414 gives width 400,
			// height 566, Y = (800-566)/2 = 117.
			if (widgetDimensionRatio >= sheetDimensionRatio)
			{
				siteBounds.X = 0;
				siteBounds.Width = Width;
				// Height follows from width times height-over-width, so the sheet keeps its
				// proportions.
				siteBounds.Height = Utilities.doubleToInt(siteBounds.Width * sheetDimensionRatio);
				// Integer division puts any odd leftover pixel below the sheet rather than above.
				siteBounds.Y = (Height - siteBounds.Height) / 2;
			}
			else
			{
				siteBounds.Y = 0;
				siteBounds.Height = Height;
				// Dividing by the ratio assumes sheetDimensionRatio is not zero; a zero ratio
				// never reaches this branch from a nonzero-width panel, because any widget ratio
				// is at least 0.
				siteBounds.Width = Utilities.doubleToInt(siteBounds.Height / sheetDimensionRatio);
				siteBounds.X = (Width - siteBounds.Width) / 2;
			}
			// Only the visible site is resized here; hidden sites pick up siteBounds when
			// setActiveSite makes them visible.
			if (currentSite != null)
				currentSite.SetBounds(siteBounds.X, siteBounds.Y, siteBounds.Width, siteBounds.Height);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getViewer(int, int)
		/// </summary>
		public virtual Viewer getViewer(int sheetIndex, int cellIndex)
		{
			return controller.getViewer(sheetIndex, cellIndex);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getViewer(int, java.lang.String)
		/// </summary>
		public virtual Viewer getViewer(int sheetIndex, String cellName)
		{
			return controller.getViewer(sheetIndex, cellName);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getLayoutCellNames(int)
		/// </summary>
		public virtual String[] getLayoutCellNames(int sheetIndex)
		{
			return controller.getLayoutCellNames(sheetIndex);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getCellCount(int)
		/// </summary>
		public virtual int getCellCount(int sheetIndex)
		{
			return controller.getCellCount(sheetIndex);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#setViewedSheet(int)
		/// </summary>
		public virtual void setViewedSheet(int sheet)
		{
			controller.setViewedSheet(sheet);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#clear(int, java.lang.String)
		/// </summary>
		public virtual void clear(int sheetIndex, String cellName)
		{
			controller.clear(sheetIndex, cellName);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#setCellContents(lornevia.imaging.viewer.ViewerState, java.lang.String)
		/// </summary>
		public virtual void setCellContents(ViewerState state, String cellName)
		{
			controller.setCellContents(state, cellName);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getViewedSheet()
		/// </summary>
		public virtual int getViewedSheet()
		{
			return controller.getViewedSheet();
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#setPreviewOptions(lornevia.data.model.DataSet)
		/// </summary>
		public virtual void setPreviewOptions(DataSet options)
		{
			controller.setPreviewOptions(options);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getPreviewOptions()
		/// </summary>
		public virtual DataSet getPreviewOptions()
		{
			return controller.getPreviewOptions();
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintPreview#getSheetCount()
		/// </summary>
		public virtual int getSheetCount()
		{
			return controller.getSheetCount();
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#setEditorOptions(lornevia.data.model.DataSet)
		/// </summary>
		public virtual void setEditorOptions(DataSet options)
		{
			controller.setEditorOptions(options);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#getProtocol(int)
		/// </summary>
		public virtual DataSet getProtocol(int index)
		{
			return controller.getProtocol(index);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#getEditorOptions()
		/// </summary>
		public virtual DataSet getEditorOptions()
		{
			return controller.getEditorOptions();
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#getProtocols(ProtocolPreviewController.StatusSync)
		/// </summary>
		public virtual DataSet[] getProtocols(ProtocolPreviewController.StatusSync statusSync)
		{
			return controller.getProtocols(statusSync);
		}

		/// <summary>
		/// Delegates hit-testing of a point to the controller; the point is a J# java.awt.Point,
		/// not a System.Drawing one.
		/// </summary>
		public virtual Object getChild(java.awt.Point point)
		{
			return controller.getChild(point);
		}

		/// <summary>
		/// Delegates to the controller to find the index of a child within the given sheet.
		/// </summary>
		public virtual int indexOfChild(int sheetIndex, Object child)
		{
			return controller.indexOfChild(sheetIndex, child);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#append(java.lang.Object[])
		/// </summary>
		public virtual bool append(Object[] @params)
		{
			return controller.append(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#insert(java.lang.Object[])
		/// </summary>
		public virtual bool insert(Object[] @params)
		{
			return controller.insert(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#delete(java.lang.Object[])
		/// </summary>
		public virtual bool delete(Object[] @params)
		{
			return controller.delete(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#clear(java.lang.Object[])
		/// </summary>
		public virtual bool clear(Object[] @params)
		{
			return controller.clear(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#replace(java.lang.Object[])
		/// </summary>
		public virtual bool replace(Object[] @params)
		{
			return controller.replace(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#appendSheet(java.lang.Object[])
		/// </summary>
		public virtual bool appendSheet(Object[] @params)
		{
			return controller.appendSheet(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#insertSheet(java.lang.Object[])
		/// </summary>
		public virtual bool insertSheet(Object[] @params)
		{
			return controller.insertSheet(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#deleteSheet(java.lang.Object[])
		/// </summary>
		public virtual bool deleteSheet(Object[] @params)
		{
			return controller.deleteSheet(@params);
		}

		/// <summary>
		/// (non-Javadoc) [Currently undocumented]
		/// @see lornevia.imaging.hardcopy.PrintJobEditor#clearSheet(java.lang.Object[])
		/// </summary>
		public virtual bool clearSheet(Object[] @params)
		{
			return controller.clearSheet(@params);
		}

		/// <summary>
		/// make a new viewing window invisible
		/// </summary>
		///
		/// <returns> the newly created viewing window</returns>
		public virtual Object getNewSite()
		{
			// Sites start hidden and are added to this panel's Controls so that setActiveSite can
			// hide them by walking Controls.
			Panel site = new Panel();
			site.Visible = false;
			Controls.Add(site);
			return site;
		}

		/// <summary>
		/// make the current viewing window invisible, and make the given window visible
		/// </summary>
		///
		/// <param name="site">the window that will become active</param>
		public virtual void setActiveSite(Object site)
		{
			// With a site given, every other child control is hidden, not just the previous
			// currentSite, so exactly one site is visible afterwards.
			if (site != null)
			{
                Control window = (Control)site;
                foreach(var control in Controls)
				{
					// The cast assumes every entry in Controls is a Control, which holds for a
					// Windows Forms ControlCollection.
					if ((control as Control) != window)
						((Control)control).Visible = false;
				}

                // The new site gets the latest letterboxed bounds before it is shown, since
                // resizes while it was hidden did not touch it.
                window.SetBounds(siteBounds.X, siteBounds.Y, siteBounds.Width, siteBounds.Height);
				window.Visible = true;
			}
			else if (currentSite != null)
				currentSite.Visible = false;
			// A null site leaves no current site, so later resizes move nothing until another site
			// is activated.
			currentSite = (Control)site;
		}

		/// <summary>
		/// remove a viewing window
		/// </summary>
		///
		/// <param name="site">the window to be removed</param>
		public virtual void removeSite(Object site)
		{
			// The cast requires a Panel, as made by getNewSite; removing it does not dispose it
			// and does not clear currentSite if it was the active one.
			Controls.Remove((Panel)site);
		}

		/// <summary>
		/// set the ratio between the height and width of sheets
		/// </summary>
		///
		/// <param name="heightOverWidth">the ratio</param>
		public virtual void setSheetDimensionRatio(double heightOverWidth)
		{
			sheetDimensionRatio = heightOverWidth;
			// Recomputes siteBounds and resizes the visible site at once, so a ratio change does
			// not wait for the next panel resize; null sender and args are fine as the handler
			// ignores them.
			ProtocolPreview_Resize(null, null);
		}

		/// <summary>
		/// get the ratio between the height and width of sheets
		/// </summary>
		///
		/// <returns> the ratio between height and width</returns>
		public virtual double getSheetDimensionRatio()
		{
			return sheetDimensionRatio;
		}

		/// <summary>
		/// get the current dimensions of a viewing window of preview
		/// </summary>
		///
		/// <returns> an array of size 2, containing the width and height</returns>
		public virtual double[] getPreviewSize()
		{
			// Width then height of the letterboxed area in pixels, as last computed by the resize
			// handler; both are 0 before the first layout.
			double[] dimens = new double[2];
			dimens[0] = siteBounds.Width;
			dimens[1] = siteBounds.Height;
			return dimens;
		}
	}
}
