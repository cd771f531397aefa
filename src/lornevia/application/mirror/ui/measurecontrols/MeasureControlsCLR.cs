/*
 * A Windows Forms control that shows a table of measurement results held by MeasureControlsCore,
 * exports it and prints it. Port, listener and model calls pass straight to the core. The grid is
 * either rebuilt from the core's cell texts by updateDataView, or patched row by row and cell by
 * cell. DisplayCustomTable instead fills it from caller arrays, and in that mode a double click is
 * turned into a core navigation call. Printing copies the core's rows into printLesionValues, and
 * then onPrintPage is called once per page, sharing the print fields until onEndPrint resets them.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

namespace lornevia.application.mirror.ui.measurecontrols {
	/// <summary>
	/// The control acts as both the table view and its UI contract; apart from the custom-table and
	/// print fields, the table's state lives in the grid and the core.
	/// </summary>
	[com.ms.vjsharp.cor.JavaInterfaces("2;lornevia/application/mirror/ui/measurecontrols/MeasureControls;lornevia/application/mirror/ui/measurecontrols/MeasureControlsUI;")]
	public class MeasureControlsCLR : System.Windows.Forms.UserControl, MeasureControls, MeasureControlsUI 
	{
		private lornevia.application.core.interfaces.Logger m_logger;
		/// <summary>
		/// Built in the constructor through initializeMeasureControlsCore and handed this control;
		/// almost every member forwards to it or reads cell text from it.
		/// </summary>
		private MeasureControlsCore core;
		private lornevia.imaging.viewer.FormsViewer m_viewer ;
		/// <summary>
		/// Row 0 of this grid holds the column labels as an ordinary data row, so data rows start
		/// at index 1.
		/// </summary>
		private System.Windows.Forms.DataGridView m_measureResultsDataGridView;

		/// <summary>
		/// Copy of DisplayCustomTable's extraInfo; entry i belongs to grid row i + 1, because row 0
		/// holds the labels.
		/// </summary>
		private String[] customTableExtraInfo;
		/// <summary>
		/// Set by DisplayCustomTable and cleared by a non-empty updateDataView; cellDoubleClick
		/// acts only while it is true.
		/// </summary>
		private bool customTable = false;

		private System.Windows.Forms.Button exportReportButton;
		private System.Windows.Forms.Button printButton;

		/// <summary>
		/// One String[] per core row, taken by printExportReport; onPrintPage reads it across all
		/// pages and onEndPrint drops it.
		/// </summary>
		private java.util.ArrayList printLesionValues = null;
		/// <summary>
		/// Index of the next snapshot row to draw; it goes back to 0 when a new column slice
		/// starts.
		/// </summary>
		private int printRow = -1;
		/// <summary>
		/// Pages already produced; 0 tells onPrintPage to lay out the column positions.
		/// </summary>
		private int printPage = -1;
		private int printNumLines = -1;
		/// <summary>
		/// Entry c is the left x of column c and the last entry is the right edge of the final
		/// column, so its length is the column count plus one.
		/// </summary>
		private int[] printColumnLeft = null;
		/// <summary>
		/// True when the next page must draw the patient header block and choose which data columns
		/// fit.
		/// </summary>
		private bool titlePage;
		/// <summary>
		/// x where the printed data columns begin on every page, which is the right edge of the two
		/// fixed columns.
		/// </summary>
		private int dataAreaBaseOffset;
		/// <summary>
		/// First data column of the current slice; newPageBaseColumn is one past its last.
		/// </summary>
		private int currentPageBaseColumn;
		private int newPageBaseColumn;
		
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Its line height sets both the row spacing and how many lines fit on a printed page.
		/// </summary>
		private System.Drawing.Font printFont = new System.Drawing.Font("Arial", 10);
		private java.util.ArrayList m_viewerList = new java.util.ArrayList();

		public MeasureControlsCLR()
		{
			// The grid and buttons exist before the core is built and given this control.
			InitializeComponent();
			this.core = initializeMeasureControlsCore();
			m_logger = global::lornevia.application.core.utilities.Log.getLogger( this );
		}

		/// <summary>
		/// A virtual hook called from the base constructor, so an override runs before the derived
		/// constructor's body.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual MeasureControlsCore initializeMeasureControlsCore() 
		{
			MeasureControlsCore core = new MeasureControlsCore(this);
			return core;
		}
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		protected override void Dispose(bool disposing) 
		{
			if(disposing && (components != null)) 
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Iterate over the available named ports
		/// </summary>
		/// <produce>
		///  @return an iterator 
		/// </produce>
		public virtual java.util.Iterator ports()
		{
			return this.core.ports();
		}

		/// <summary>
		/// Returns a port with the corresponding name.
		/// </summary>
		public virtual global::lornevia.core.Port port(String name)
		{
			return this.core.port(name);
		}

		/// <summary>
		/// Adds a port to this portal using the supplied definition.
		/// </summary>
		public virtual void addPort(global::lornevia.core.Port.Definition defn)
		{
			this.core.addPort(defn);
		}

		/// <summary> Returns true if this context contains a port with name role.
		/// </summary>
		public virtual bool containsPort(String role)
		{
			return this.core.containsPort(role);
		}

		/// <summary>
		/// Clears the named object list by removing all named object references.
		/// </summary>
		public virtual void clear()
		{
			this.core.clear();
		}

		/// <summary>
		/// Adds a listener that is to be notified when the contents
		/// of the portal change.
		/// </summary>
		public virtual void addListener(global::lornevia.core.Portal.Listener listener)
		{
			this.core.addListener(listener);
		}

		/// <summary>
		/// Removes a listener that is to be notified when the contents
		/// of the portal change.
		/// </summary>
		public virtual void removeListener(global::lornevia.core.Portal.Listener listener)
		{
			this.core.removeListener(listener);
		}

		public virtual global::lornevia.data.model.DataSet getModel()
		{
			return this.core.getModel();
		}
		
		public virtual void setModel(global::lornevia.data.model.DataSet model)
		{
			this.core.setModel(model);
		}

		public virtual void UpdateTable()
		{
			// Nothing is redrawn unless both a core and a model exist; the grid keeps whatever it
			// showed before.
			if(this.core == null)
				return;
			if((this.core.getModel() == null))
			{
				return;
			}
			updateDataView();
		}

		public virtual void ClearTable()
		{
			// Also hides the buttons and the grid's own column headers through showButtons.
			m_measureResultsDataGridView.Rows.Clear();
			this.showButtons(false);
		}

		public virtual void RemoveTableRow(int row)
		{
			// An index past the grid skips the removal but still runs the header-only check below.
			if(row < m_measureResultsDataGridView.RowCount)
			{
				m_measureResultsDataGridView.Rows.RemoveAt(row);
				System.Windows.Forms.DataGridViewRow selectedRow = m_measureResultsDataGridView.CurrentRow;
				// Scrolls so the current row is the first one shown, unless that is the label row.
				if(selectedRow.Index != 0)
					m_measureResultsDataGridView.FirstDisplayedScrollingRowIndex = selectedRow.Index;
			}
			// When only header rows remain they are cleared too. Example: with one header row and
			// one data row, removing row 1 leaves a count of 1, so the grid is emptied.
			if(m_measureResultsDataGridView.Rows.Count == this.core.getNumberOfHeaderRows())
			{
				m_measureResultsDataGridView.Rows.Clear();
				this.showButtons(false);
			}
		}

		/// <summary>
		/// Refreshes columns from 1 up to the smaller of the model and grid column counts; column 0
		/// is left as it is. Example: 5 model columns and 4 grid columns refresh columns 1 to 3.
		/// </summary>
		public virtual void UpdateTableRow(int row)
		{
			if(row < m_measureResultsDataGridView.RowCount)
			{
				int nCols = this.core.getNumberOfColumns();
				int nGridCols = m_measureResultsDataGridView.ColumnCount;
				for(int col = 1;col < nCols;col++)
				{
					if(col >= nGridCols)
						break;
					this.updateCell(row, col);
				}
			}
		}
		
		public virtual void UpdateTableCell(int row, int col)
		{
			// Columns the grid lacks are ignored.
			if(col >= m_measureResultsDataGridView.ColumnCount)
			{
				return;
			}
			int rowCount = m_measureResultsDataGridView.RowCount;
			if(row >= rowCount)
			{
				// Missing rows are appended up to and including row, each filled from the model by
				// addRow, which also sets the requested cell. Example: 3 grid rows and row 5
				// appends rows 3, 4 and 5.
				for(int rw = rowCount;rw <= row;rw++)
				{
					addRow(rw);
				}
			}
			else
			{
				this.updateCell(row, col);
			}
		}

		public virtual void InsertTableRow(int row)
		{
			// With no laid-out table (one column or one row at most) a full rebuild is done
			// instead of an insert.
			if((m_measureResultsDataGridView.ColumnCount <= 1) || (m_measureResultsDataGridView.RowCount <= 1))
				updateDataView();
			else
			{  
				System.Windows.Forms.DataGridViewRow r = new System.Windows.Forms.DataGridViewRow();
				// The model must already hold the new row at this index, because every grid column
				// of it is read back from the core.
				m_measureResultsDataGridView.Rows.Insert(row, r);

				int nGridCols = m_measureResultsDataGridView.ColumnCount;
				for(int col = 0;col < nGridCols;col++)
				{
					this.updateCell(row, col);
				}
				System.Windows.Forms.DataGridViewRow selectedRow = m_measureResultsDataGridView.CurrentRow;
				if(selectedRow.Index != 0)
					m_measureResultsDataGridView.FirstDisplayedScrollingRowIndex = selectedRow.Index;
			}
		}

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureControlsCLR));
            this.m_measureResultsDataGridView = new System.Windows.Forms.DataGridView();
            this.exportReportButton = new System.Windows.Forms.Button();
            this.printButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.m_measureResultsDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // m_measureResultsDataGridView
            // 
            this.m_measureResultsDataGridView.AllowUserToAddRows = false;
            this.m_measureResultsDataGridView.AllowUserToDeleteRows = false;
            resources.ApplyResources(this.m_measureResultsDataGridView, "m_measureResultsDataGridView");
            this.m_measureResultsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.m_measureResultsDataGridView.BackgroundColor = System.Drawing.Color.Black;
            this.m_measureResultsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.m_measureResultsDataGridView.Name = "m_measureResultsDataGridView";
            this.m_measureResultsDataGridView.ReadOnly = true;
            this.m_measureResultsDataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.cellDoubleClick);
            this.m_measureResultsDataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.columnHeaderClick);
            this.m_measureResultsDataGridView.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.rowHeaderClick);
            // 
            // exportReportButton
            // 
            this.exportReportButton.BackColor = System.Drawing.Color.Transparent;
            this.exportReportButton.BackgroundImage = global::Properties.Resources.blackButton;
            resources.ApplyResources(this.exportReportButton, "exportReportButton");
            this.exportReportButton.ForeColor = System.Drawing.Color.White;
            this.exportReportButton.Name = "exportReportButton";
            this.exportReportButton.UseVisualStyleBackColor = false;
            this.exportReportButton.Click += new System.EventHandler(this.exportReportButton_Click);
            // 
            // printButton
            // 
            this.printButton.BackColor = System.Drawing.Color.Transparent;
            this.printButton.BackgroundImage = global::Properties.Resources.blackButton;
            resources.ApplyResources(this.printButton, "printButton");
            this.printButton.ForeColor = System.Drawing.Color.White;
            this.printButton.Name = "printButton";
            this.printButton.UseVisualStyleBackColor = false;
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            // 
            // MeasureControlsCLR
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.printButton);
            this.Controls.Add(this.exportReportButton);
            this.Controls.Add(this.m_measureResultsDataGridView);
            this.Name = "MeasureControlsCLR";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.m_measureResultsDataGridView)).EndInit();
            this.ResumeLayout(false);
        }

		public virtual void updateDataView()
		{
			// Full rebuild. An empty model hides the buttons and column headers and returns,
			// leaving customTable as it was.
			m_measureResultsDataGridView.Rows.Clear();

			int nCols = this.core.getNumberOfColumns();
			int nRows = this.core.getNumberOfRows();

			if((nCols == 0) || (nRows == 0))
			{
				this.showButtons(false);
				return;
			}
			customTable = false;
			this.showButtons(true);
			m_measureResultsDataGridView.ColumnCount = nCols;
			for(int row = 0;row < nRows;row++)
			{
				String[] rowStrings;
				rowStrings = new String[nCols];
				for(int c = 0;c < nCols;c++)
				{
					rowStrings[c] = this.core.getCellValue(row, c);
				}
				m_measureResultsDataGridView.Rows.Add(rowStrings);
			}
			DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
			headerStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			headerStyle.BackColor = m_measureResultsDataGridView.ColumnHeadersDefaultCellStyle.BackColor;
			m_measureResultsDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
			// Row 0 is the label row: it is drawn bold and frozen so it stays visible while
			// scrolling.
			m_measureResultsDataGridView.Rows[0].DefaultCellStyle = headerStyle;
			m_measureResultsDataGridView.Rows[0].Frozen = true;

			// Example: 3 header columns in a 2-column model freeze only 2.
			int nHeaderCols = global::java.lang.Math.min(this.core.getNumberOfHeaderColumns(), nCols);

			for(int col = 0;col < nHeaderCols;col++)
				m_measureResultsDataGridView.Columns[col].Frozen = true;

			if((nRows > 1) && (nCols > 1))
			{
				// Puts the selection on the first data cell, below the labels and right of the
				// first column.
				m_measureResultsDataGridView.Rows[1].Selected = true;
				m_measureResultsDataGridView.CurrentCell = m_measureResultsDataGridView.Rows[1].Cells[1];
			}

			for(int row = 0;row < m_measureResultsDataGridView.ColumnCount;row++)
			{
				// Grid sorting is turned off; a header click goes to core.sortByColumn instead.
				m_measureResultsDataGridView.Columns[row].SortMode = DataGridViewColumnSortMode.NotSortable;
			}

			m_measureResultsDataGridView.ScrollBars = ScrollBars.Both;
		}

		private void updateCell(int row, int col)
		{
			// Both indexes must already exist in the grid; the text comes from the core, not from
			// the caller.
			System.Windows.Forms.DataGridViewRow r = m_measureResultsDataGridView.Rows[row];
			System.Windows.Forms.DataGridViewCell c = r.Cells[col];
			System.String s = this.core.getCellValue(row, col);
			c.Value = s;
		}
		
		public virtual String getDisplayedCellValue(int row, int col)
		{
			System.Windows.Forms.DataGridViewRow r = m_measureResultsDataGridView.Rows[row];
			System.Windows.Forms.DataGridViewCell c = r.Cells[col];
			System.Object o = c.Value;
			// A cell whose value was never set gives null.
			System.String s = ((System.String)(o));
			return s;
		}

		public virtual int getNumberDisplayedRows()
		{
			int nRows = m_measureResultsDataGridView.RowCount;
			return nRows;
		}

		public virtual int getNumberDisplayedColumns()
		{
			int nCols = m_measureResultsDataGridView.ColumnCount;
			return nCols;
		}

		/// <summary>
		/// The row array is sized from the grid; model columns beyond the grid's are left out.
		/// </summary>
		private void addRow(int row)
		{
			// The row is added at the end whatever row is, so it only picks the model row to read;
			// callers pass the current row count.
			int nCols = m_measureResultsDataGridView.ColumnCount;
			String[] rowStrings;
			rowStrings = new String[nCols];
			int colsInModel = this.core.getNumberOfColumns();			
			for(int c = 0;c < colsInModel && c < nCols;c++)
			{
				rowStrings[c] = this.core.getCellValue(row, c);
			}
			m_measureResultsDataGridView.Rows.Add(rowStrings);
		}
		
		private void removeExtraRows()
		{
			int rowsInModel = this.core.getNumberOfRows();
			int rowsInGrid = m_measureResultsDataGridView.RowCount;
			if(rowsInModel < rowsInGrid)
			{
				// Removes rows from the end until the grid matches the model. Example: 4 model
				// rows and 6 grid rows remove the last 2.
				for(int row = rowsInModel;row < rowsInGrid;row++)
				{
					m_measureResultsDataGridView.Rows.RemoveAt(m_measureResultsDataGridView.RowCount - 1);
				}
			}
		}

		/// <summary>
		/// Builds a table with title and row labels in column 0 and column labels in row 0, which
		/// needs columns.Length + 1 grid columns. extraInfo is read per data row by
		/// cellDoubleClick, so it should hold one entry per row.
		/// </summary>
		/// <summary>
		/// Asks for the file the results table is exported to; null when the user cancels.
		/// </summary>
		public virtual String SelectOutputFile()
		{
			using (SaveFileDialog dialog = new SaveFileDialog())
			{
				// The text filter comes first, so it is the default, and AddExtension adds its
				// extension when the typed name has none.
				dialog.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
				dialog.AddExtension = true;
				dialog.RestoreDirectory = true;
				// A file name comes back only on OK; any other result gives null.
				return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
			}
		}

		public virtual void DisplayCustomTable(String contentTitle, String[] rows, String[] columns, String[][] values, String[] extraInfo)
		{
			m_measureResultsDataGridView.Rows.Clear();
			// If any array is empty, the grid is just cleared; customTable, the extra info and the
			// buttons keep their previous state.
			if((rows.Length == 0) || (columns.Length == 0) || (values.Length == 0))
				return;
			customTable = true;
			customTableExtraInfo = new String[extraInfo.Length];
			for(int cnt = 0; cnt < extraInfo.Length; cnt++)
				customTableExtraInfo[cnt] = extraInfo[cnt];
			int nColumns = columns.Length;
			int nRows = rows.Length;
			// Example: 2 column labels and 3 row labels give a 3 by 4 grid, with contentTitle in
			// the top-left cell.
			m_measureResultsDataGridView.ColumnCount = nColumns + 1;
			String[] colStrings;
			colStrings = new String[nColumns + 1];
			colStrings[0] = contentTitle;
			for(int col = 0;col < nColumns;col++)
			{
				colStrings[col + 1] = columns[col];
			}
			m_measureResultsDataGridView.Rows.Add(colStrings);
			for(int row = 0;row < nRows;row++)
			{
				colStrings = new String[nColumns + 1];
				colStrings[0] = rows[row];
				for(int col = 0;col < nColumns;col++)
				{
					// Each values[row] must hold at least columns.Length entries.
					colStrings[col + 1] = values[row][col];
				}
				m_measureResultsDataGridView.Rows.Add(colStrings);
			}

			DataGridViewCellStyle headerStyle = new DataGridViewCellStyle();
			headerStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
			m_measureResultsDataGridView.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Raised;
			m_measureResultsDataGridView.Rows[0].DefaultCellStyle = headerStyle;
			m_measureResultsDataGridView.Rows[0].Frozen = true;
			// Only the row-label column is frozen here, unlike updateDataView, which freezes the
			// core's header columns.
			m_measureResultsDataGridView.Columns[0].Frozen = true;
			for(int count = 0; count < m_measureResultsDataGridView.ColumnCount; count++)
			{
				m_measureResultsDataGridView.Columns[count].SortMode = DataGridViewColumnSortMode.NotSortable;
			}
			m_measureResultsDataGridView.ScrollBars = ScrollBars.Both;
			m_measureResultsDataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.DisplayedCells;
		}

		private void rowHeaderClick(System.Object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			// The grid index, label row included, is passed to the core as is.
			int rowIndex = e.RowIndex;
			if(m_measureResultsDataGridView.Rows.Count <= rowIndex)
				return;
			System.Windows.Forms.DataGridViewRow row = m_measureResultsDataGridView.Rows[e.RowIndex];
			// A row with one cell or less is ignored.
			if(row.Cells.Count <= 1)
				return;
			this.core.scrollToLesion(rowIndex);
		}

		private void columnHeaderClick(System.Object sender, System.Windows.Forms.DataGridViewCellMouseEventArgs e)
		{
			int col = e.ColumnIndex;
			if(m_measureResultsDataGridView.Columns.Count <= col)
				return;
			// The column index goes to the core, which does the sorting, since the grid's own
			// sorting is off.
			this.core.sortByColumn(col);
		}

		private void cellDoubleClick(System.Object sender, System.Windows.Forms.DataGridViewCellEventArgs e)
		{
			if(!customTable) return;
			int col = e.ColumnIndex;
			int row = e.RowIndex;
			// The label row, the label column and empty cells are ignored.
			if((row <= 0) || (col <= 0) || ("".Equals(m_measureResultsDataGridView.Rows[row].Cells[col].FormattedValue)))
			   return;
			// The column label from row 0 and the extra info of this data row are passed on.
			// Example: a double click on row 2, column 3 sends the text of cell (0,3) and
			// customTableExtraInfo[1].
			String ctr = (String)m_measureResultsDataGridView.Rows[0].Cells[col].FormattedValue;
			String seriesUid_ = customTableExtraInfo[row - 1];
			this.core.scrollToFirstTargetLesion(ctr, seriesUid_);
		}

		private void exportReportButton_Click(System.Object sender, System.EventArgs e)
		{
			this.core.exportResultsTable();
		}

		private void printButton_Click(System.Object sender, System.EventArgs e)
		{
			this.printExportReport();
		}

		public virtual void printExportReport() 
		{
			// The snapshot comes from the core, not the grid, so it holds the model's table even
			// while a custom table is shown.
			printLesionValues = new java.util.ArrayList();

			for (int row = 0; row < this.core.getNumberOfRows(); row++)
			{
				int nCols = this.core.getNumberOfColumns();
				String[] lineStrings;
				lineStrings = new String[nCols];
				for(int pos = 0;pos < lineStrings.Length; pos++)
				{
					lineStrings[pos] = this.core.getCellValue(row, pos);
				}
				printLesionValues.add(lineStrings);
			}

			// Nothing to print means no dialog is shown.
			if(printLesionValues.size() == 0)
				return;
			PrintDialog printDia = new PrintDialog();

			if(!printDia.ShowDialog().Equals(DialogResult.OK))
				return;
			
			try
			{
				// Resets the shared print state before Print raises PrintPage once per page until
				// HasMorePages is false, and then EndPrint.
				printRow = 0;
				printPage = 0;
				printNumLines = printLesionValues.size();
				System.Drawing.Printing.PrintDocument pdoc = new System.Drawing.Printing.PrintDocument();
				pdoc.PrinterSettings = printDia.PrinterSettings;
                pdoc.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(onPrintPage);
                pdoc.EndPrint += new System.Drawing.Printing.PrintEventHandler(onEndPrint);
				pdoc.Print();
			}
			catch (System.Exception e)
			{
				// Clears the print state itself, since EndPrint may not be raised when printing
				// fails.
				onEndPrint(null,null);
				System.Windows.Forms.MessageBox.Show(e.Message);
			}
		}

		private void onEndPrint(object sender, System.Drawing.Printing.PrintEventArgs ev)
		{
			// Puts every print field back to its unset value so the next print lays out from
			// scratch.
			printLesionValues = null;
			printRow = -1;
			printPage = -1;
			printNumLines = -1;
			printColumnLeft = null;
        }
        
		/// <summary>
		/// Layout: the first two columns print at their own places on every page. The other columns
		/// are cut into slices that fit the width, and each slice prints all rows down as many
		/// pages as needed. The next slice then starts again from row 0 with the header block.
		/// </summary>
		private void onPrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs ev)
		{
			int colBufferSpace = 50;    // padding for columns 
			int topColumns = 2;

			System.Drawing.Rectangle marginBounds = ev.MarginBounds;
			float ylinesPerPage = 0;
			float yPos = 0;
			int count = 0;
			float leftMargin = marginBounds.Left;
			float rightMargin = marginBounds.Right;
			float topMargin = marginBounds.Top;
	
			// What is the fixed number of lines we can draw in the page?
			//	- Assume title has same height as a row
			ylinesPerPage = marginBounds.Height/printFont.GetHeight(ev.Graphics);

			// Perform new page initializations.  On the first page, figure out how many
			//	pages we will use for the data area
			if(printPage == 0)
			{
				// Runs once per job, on the first page. Each column is as wide as its widest text
				// plus 50. Example: widest text 120 gives width 170, so left[c] = left[c - 1] +
				// 170.
				printColumnLeft = new int[((String[])printLesionValues.get(0)).Length + 1];
				printColumnLeft[0] = marginBounds.Left;
				for(int col = 1;col < printColumnLeft.Length;col++)
				{
					int colWidth = -1;
					for(int index = 0; index < printNumLines; index++)
					{
						String cv = ((String[])printLesionValues.get(index))[col - 1];
						System.Drawing.SizeF sz = new System.Drawing.SizeF();
						sz = ev.Graphics.MeasureString(cv, printFont);
						if((sz.Width + colBufferSpace) > colWidth)
							colWidth = (int)sz.Width + colBufferSpace;
					}
					printColumnLeft[col] = printColumnLeft[col - 1] + colWidth;
				}
				titlePage = true;
				currentPageBaseColumn = topColumns;
				// Data columns start on each page right after the fixed columns.
				dataAreaBaseOffset = printColumnLeft[topColumns];
			}

			if(titlePage)
			{
				// The patient node is found three parents above the first image of the first
				// viewer's data view.
				m_viewerList = (java.util.ArrayList)(this.core.getViewers());
				lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer)m_viewerList.get(0);
				lornevia.data.DataView dv = (lornevia.data.DataView)(v.port("#DataPort").pin(0).wire());
				lornevia.data.model.DataNode n = dv.image(new lornevia.data.DataPoint(0));
				lornevia.data.model.DataNode patientNode = n.getParent().getParent().getParent();
				global::lornevia.util.LocaleResourceManager lresms = (lornevia.util.LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
				System.String nameLabel = lresms.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
					"lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes",
					"PatientNameText");
				System.String idLabel = lresms.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
					"lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes",
					"PatientIdText");
				System.Drawing.SizeF patientNameLabelSize = ev.Graphics.MeasureString(nameLabel + " ", printFont);
				System.Drawing.SizeF patientIdLabelSize = ev.Graphics.MeasureString(idLabel + " ", printFont);										   
				// Values are drawn after the widest label so they line up.
				float labelWidth = patientNameLabelSize.Width > patientIdLabelSize.Width ? patientNameLabelSize.Width : patientIdLabelSize.Width;
				// When compareAll is false, a user line goes above the patient lines.
				if(!this.core.compareAll())
				{
					System.String userIdLabel = lresms.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(),
						"lornevia.application.mirror.ui.measurecontrols.resources.UImeasurecontrolsRes",
						"UserIdText");
					System.Drawing.SizeF userIdLabelSize = ev.Graphics.MeasureString(userIdLabel + " ", printFont);	
					labelWidth = labelWidth > userIdLabelSize.Width ? labelWidth : userIdLabelSize.Width;
					yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));

					ev.Graphics.DrawString(userIdLabel, printFont, System.Drawing.Brushes.Black, 
						System.Convert.ToSingle(leftMargin), yPos, new System.Drawing.StringFormat()); 

					ev.Graphics.DrawString(this.core.getActiveUserName(), printFont, System.Drawing.Brushes.Black, 
						leftMargin + labelWidth, yPos, new System.Drawing.StringFormat());

					count++;
				}
				yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));

				ev.Graphics.DrawString(nameLabel, printFont, System.Drawing.Brushes.Black, 
					System.Convert.ToSingle(leftMargin), yPos, new System.Drawing.StringFormat()); 

				ev.Graphics.DrawString(patientNode.getStringAt(0x00100010,0,""), printFont, System.Drawing.Brushes.Black, 
					leftMargin + labelWidth, yPos, new System.Drawing.StringFormat());

				count++;
				yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));

				ev.Graphics.DrawString(idLabel, printFont, System.Drawing.Brushes.Black, 
					System.Convert.ToSingle(leftMargin), yPos, new System.Drawing.StringFormat()); 

				ev.Graphics.DrawString(patientNode.getStringAt(0x00100020,0,""), printFont, System.Drawing.Brushes.Black, 
					leftMargin + labelWidth, yPos, new System.Drawing.StringFormat());

				// Leaves a blank line between the header block and the table.
				count = count + 2;

				newPageBaseColumn = printColumnLeft.Length - 1;
				// Finds the first column whose right edge, moved to start at dataAreaBaseOffset,
				// passes the right margin. Example: at base column 2 and offset 300, with a margin
				// at 800 and moved right edges of 500, 700 and 850, columns 2 and 3 fit and the
				// next slice starts at 4.
				for (int sections = currentPageBaseColumn; sections < printColumnLeft.Length - 1; sections++) 
				{
					// Does more columns exist to be printed on the next page?
					if((printColumnLeft[sections + 1] - printColumnLeft[currentPageBaseColumn] + dataAreaBaseOffset) > rightMargin)
					{
						// A single column wider than the page still prints alone, so each slice
						// moves forward by at least one column.
						newPageBaseColumn = (sections > currentPageBaseColumn) ? sections : sections + 1;
						break;
					}
				}
				titlePage = false;
			}

			// Draw the cell text.
			while ((printRow < printNumLines) && (count < ylinesPerPage)) 
			{
				String[] line = (String[])printLesionValues.get(printRow);
				yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));
				for (int s = 0; s < topColumns; s++)
				{
					ev.Graphics.DrawString (line[s], printFont, System.Drawing.Brushes.Black, 
						printColumnLeft[s], yPos, new System.Drawing.StringFormat()); 
				}
				for (int s = currentPageBaseColumn; s < newPageBaseColumn; s++)
				{
					ev.Graphics.DrawString (line[s], printFont, System.Drawing.Brushes.Black, 
						printColumnLeft[s] - printColumnLeft[currentPageBaseColumn] + dataAreaBaseOffset, 
						yPos, new System.Drawing.StringFormat()); 
				}
				// Below the label row an extra line is taken and a rule is drawn across the
				// margins.
				if(printRow == 0)
				{
					count++;
					yPos = topMargin + (count * printFont.GetHeight(ev.Graphics));
					System.Drawing.Color lineColor = System.Drawing.Color.FromArgb(0, 0, 0);
					System.Drawing.Pen linePen = new System.Drawing.Pen(lineColor);
					ev.Graphics.DrawLine(linePen, new System.Drawing.Point(marginBounds.Left, 
						(int)yPos + 2), new System.Drawing.Point(marginBounds.Right, 
						(int)yPos  + 2));
				}
				count++;
				printRow++;
			}
				 
			printPage++;
			// Remaining rows continue the same slice. Otherwise, if columns remain, the next slice
			// restarts at row 0 with a new header; if not, the job ends.
			if (printRow < printNumLines) 
			{
				ev.HasMorePages = true;
			}
			else  
			{
				// Does more columns exist to be printed on the next page?
				if(newPageBaseColumn < (printColumnLeft.Length - 1))
				{
					printRow = 0;
					titlePage = true;
					currentPageBaseColumn = newPageBaseColumn;
					ev.HasMorePages = true;
				}
				else
				{
					ev.HasMorePages = false;
				}
			}
		}

		private void showButtons(bool show)
		{
			// Also shows or hides the grid's own column headers, so an empty table shows no header
			// bar.
			exportReportButton.Visible = show;
			printButton.Visible = show;
			m_measureResultsDataGridView.ColumnHeadersVisible = show;
		}
	}
}
