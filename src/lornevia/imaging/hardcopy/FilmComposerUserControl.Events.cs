/*
 * Event handlers of the film composer control pass each UI change on to the `controller`, and
 * capture, delete and navigation requests on to the `editor`, `preview` and capturers. Handlers
 * that forward control values check `updatingUI`, so that filling the controls from code does not
 * echo those values back to the controller. Every action that can change the sheets ends by
 * calling `updateSheetLabel`. `GUIInfoModel` fills the localized labels that the delete handler
 * compares against, and `PreviewStateHandler` refreshes the sheet label on preview state changes.
 */
using System;
using System.Windows.Forms;
using lornevia.core;
using lornevia.data.model;
using lornevia.imaging.protocol;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.imaging.hardcopy
{
	public partial class FilmComposerUserControl
	{
		public partial class GUIInfoModel
		{
			/// <summary>
			/// Holds a label for every GUI label key: its localized text from the hardcopy resource bundle.
			/// </summary>
			private void loadModel()
			{
				// The data set is created anew on each call, so earlier labels are dropped. Each
				// public field of `GUILabels` supplies one key.
				this.guiLabelsModel = ContextBroker.infospace().createDataSet(lornevia.data.Config.Element);
				foreach (System.Reflection.FieldInfo field in typeof(GUILabels).GetFields())
				{
					// `GetValue(null)` reads a static field, so every public field of `GUILabels`
					// must be a static string; the field's value, not its name, becomes the key.
					string key = (string) field.GetValue(null);
					ConfigHelper.setProperty(this.guiLabelsModel, 1074221089, key, FilmComposerUserControl.getLrmInstance().getStringResource(java.lang.Class.FromType(typeof(FilmComposerUserControl)), resourceFileBaseName, key));
				}
			}
		}

		public partial class PreviewStateHandler
		{
			public virtual void occurred(object source, StateChangeEvent e)
			{
				// A preview state change can alter the viewed sheet or the sheet count, which is
				// why the label is refreshed here.
				owner.updateSheetLabel();
			}
		}

		/// <summary>The viewers whose cells and protocol can be captured.</summary>
		public virtual void setSourceViewers(Viewer[] viewers)
		{
			this.controller.setSourceViewers(viewers);
			// The controller and the cell capturer receive the same array, so combo index i in
			// `cmbSource_SelectedIndexChanged` names `viewers[i]` for both.
			this.cellCapturer.setSourceViewers(viewers);
			this.cmbSource.Items.Clear();
			// The combo lists the viewers by 1-based number ("1", "2", ...); a null array leaves
			// it empty.
			for (int i = 0; viewers != null && i < viewers.Length; i++)
				this.cmbSource.Items.Add((i + 1).ToString());
			// The list was just cleared, so its index is -1; setting it to 0 raises
			// `SelectedIndexChanged`, and that handler selects the first viewer.
			if (this.cmbSource.Items.Count > 0)
				this.cmbSource.SelectedIndex = 0;
		}

		public virtual void setSourceViewer(Viewer viewer)
		{
			this.controller.setSourceViewer(viewer);
		}

		/// <summary>Selects the printer and offers its media.</summary>
		private void setPrinter(string printer)
		{
			// The controller switches printer first, so that `getMediumSizes` and `getMediumSize`
			// below describe the new printer.
			this.controller.setPrinter(printer);
			// The flag stops the film size text set below from reaching `setMediumSize` through
			// `cmbFilmSize_SelectedIndexChanged`. The `finally` clears it even if filling the list
			// throws.
			this.updatingUI = true;
			try
			{
				this.cmbFilmSize.Items.Clear();
				this.cmbFilmSize.Items.AddRange(this.controller.getMediumSizes());
				this.cmbFilmSize.Text = this.controller.getMediumSize();
			}
			finally
			{
				this.updatingUI = false;
			}
		}

		/// <summary>Reads a saved sheet protocol.</summary>
		private DataSet readSheet(string file)
		{
			// The file is decoded as UTF-8, and the reader is closed in `finally` even when
			// `DataReader.read` throws.
			java.io.Reader reader = new java.io.InputStreamReader(new java.io.FileInputStream(file), "UTF-8");
			try
			{
				return (DataSet) DataReader.read(reader, ContextBroker.infospace());
			}
			finally
			{
				reader.close();
			}
		}

		/// <summary>Saves a picture of the source viewer as an image file, at the chosen depth.</summary>
		private void debugCaptureMainViewer()
		{
			Control viewer = this.controller.getSourceViewer() as Control;
			// Nothing is saved when the source viewer is not a WinForms `Control` or when the file
			// name is blank.
			if (viewer == null || this.txtDebugFilename.Text.Trim().Length == 0)
				return;
			// The formats are indexed by the bit depth combo, so their order must follow its
			// items. `Math.Max` maps "no selection" (-1) to the first format.
			Picture.Format[] formats = new Picture.Format[] { Picture.Format.TrueColor32, Picture.Format.TrueColor24, Picture.Format.TrueColor16, Picture.Format.TrueColor15, Picture.Format.Grayscale16, Picture.Format.PseudoColor8 };
			try
			{
				using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(viewer.Width, viewer.Height))
				{
					viewer.DrawToBitmap(bitmap, new System.Drawing.Rectangle(0, 0, viewer.Width, viewer.Height));
					using (System.Drawing.Bitmap depth = bitmap.Clone(new System.Drawing.Rectangle(0, 0, viewer.Width, viewer.Height), translate(formats[System.Math.Max(this.cmbBitDepth.SelectedIndex, 0)])))
					{
						depth.Save(this.txtDebugFilename.Text.Trim());
					}
				}
			}
			catch (System.Exception e)
			{
				// Failures go to `uiSync` when one is set and are otherwise dropped.
				if (uiSync != null)
					uiSync.error(e.Message);
			}
		}

		private void cmdCancel_Click(Object sender, EventArgs e)
		{
			this.fireCancelled();
		}

		private void tabControl1_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.refreshStatusTable();
		}

		private void cmdAddPage_Click(Object sender, EventArgs e)
		{
			// An empty argument array is passed to append a sheet.
			this.editor.appendSheet(new Object[0]);
			this.updateSheetLabel();
		}

		/// <summary>Deletes what the delete choice names: the current cell, the current sheet, or all sheets.</summary>
		private void cmdDelete_Click(Object sender, EventArgs e)
		{
			// The button's text is copied from `cmbDelete` and compared with the localized labels
			// from `guiModel`. Any text that matches neither label deletes all sheets.
			string choice = this.cmdDelete.Text;
			if (choice == (string) this.guiModel().getProperty(GUIInfoModel.GUILabels.DELETECELL))
				this.editor.delete(new Object[] { "current", "current", new java.lang.Boolean(true) });
			else if (choice == (string) this.guiModel().getProperty(GUIInfoModel.GUILabels.DELETEPAGE))
				this.editor.deleteSheet(new Object[] { "current" });
			else
				this.editor.deleteSheet(new Object[] { "all" });
			this.updateSheetLabel();
		}

		private void cmbDelete_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.cmdDelete.Text = this.cmbDelete.Text;
		}

		/// <summary>
		/// Captures from the source viewer what the capture choice names (its current cell, the
		/// cells of a sheet, all its cells, or its protocol) into the print job.
		/// </summary>
		private void cmdCapture_Click(Object sender, EventArgs e)
		{
			Viewer viewer = this.controller.getSourceViewer();
			string choice = this.cmdCapture.Text;
			try
			{
				setCurrentCursor(true);
				// Capturing the protocol does not need the source viewer; every other choice needs
				// one and does nothing without it, although `postCapture` still runs.
				if (choice == this.getConfigString("#Capture_Protocol"))
				{
					Object engine = this.protocolCapturer.capture(new Object[] { this.sourceProtocol, this.sourceComposite, new java.lang.Boolean(true) });
					if (engine != null)
						this.editor.append(new Object[] { engine });
				}
				else if (viewer != null)
				{
					// A cell choice passes a span of 1, a page choice passes the cell count of the
					// layout (4 for a 2×2 layout), and any other choice passes 0.
					int span = choice == this.getConfigString("#Capture_Cell") ? 1 : choice == this.getConfigString("#Capture_Page") ? this.controller.getNumCellsInLayout() : 0;
					Object states = this.cellCapturer.capture(new Object[] { viewer, new java.lang.Integer(span) });
					// The capturer may return a single state or an array of them, so both shapes
					// are treated as a list and appended one state at a time.
					Object[] all = states is Object[] ? (Object[]) states : new Object[] { states };
					for (int i = 0; i < all.Length; i++)
						this.editor.append(new Object[] { all[i] });
				}
				// An exception skips `postCapture`; the error is then shown through `uiSync` when
				// it is set.
				this.controller.postCapture();
			}
			catch (System.Exception ex)
			{
				if (uiSync != null)
					uiSync.error(com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(ex).getMessage());
			}
			finally
			{
				// The wait cursor and the sheet label are restored whether or not the capture
				// succeeded.
				setCurrentCursor(false);
				this.updateSheetLabel();
			}
		}

		private void cmbCapture_SelectedIndexChanged(Object sender, EventArgs e)
		{
			this.cmdCapture.Text = this.cmbCapture.Text;
		}

		private void cmbLayout_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// Changes made from code while `updatingUI` is set are ignored, and the same guard is
			// used by the handlers below.
			if (!this.updatingUI)
				this.controller.setLayoutName(this.cmbLayout.Text);
		}

		private void cmdGoFirst_Click(Object sender, EventArgs e)
		{
			goToSheet(0);
		}

		private void cmdGoPrev_Click(Object sender, EventArgs e)
		{
			// Stepping before the first sheet gives -1, which `goToSheet` rejects, so the view
			// stays where it is.
			goToSheet(this.preview.getViewedSheet() - 1);
		}

		private void cmdGoNext_Click(Object sender, EventArgs e)
		{
			goToSheet(this.preview.getViewedSheet() + 1);
		}

		private void cmdGoLast_Click(Object sender, EventArgs e)
		{
			// With no sheets this gives -1, and the view does not move.
			goToSheet(this.preview.getSheetCount() - 1);
		}

		private void goToSheet(int sheet)
		{
			// Out-of-range targets change nothing, but the label is refreshed in either case.
			if (sheet >= 0 && sheet < this.preview.getSheetCount())
				this.controller.setCurPage(sheet);
			this.updateSheetLabel();
		}

		private void cmbFileFormat_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setFileFormat(this.cmbFileFormat.Text);
		}

		private void chkTrueSize_CheckedChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setTrueSize(this.chkTrueSize.Checked);
		}

		private void txtCopies_TextChanged(Object sender, EventArgs e)
		{
			int copies;
			// Text that does not parse as an integer, such as a half-typed or empty entry, is
			// ignored, and the controller keeps the last valid count.
			if (!this.updatingUI && int.TryParse(this.txtCopies.Text.Trim(), out copies))
				this.controller.setCopies(copies);
		}

		private void txtFileName_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setPrintToFilePrefix(this.txtFileName.Text);
		}

		private void chkPrintToFile_CheckedChanged(Object sender, EventArgs e)
		{
			if (this.updatingUI)
				return;
			this.controller.setPrintToFile(this.chkPrintToFile.Checked);
			// The print options are refreshed only after the controller has taken the new
			// print-to-file setting.
			this.updatePrintOptions();
		}

		private void txtScreenSize_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setSoftcopyQuality(this.txtScreenSize.Text);
		}

		private void cmbFilmSize_SelectedIndexChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setMediumSize(this.cmbFilmSize.Text);
		}

		private void cmbQuality_SelectedIndexChanged(Object sender, EventArgs e)
		{
			// Both a selection from the list and typed text reach `setHardcopyQuality`, through
			// this handler and the `TextChanged` one below.
			if (!this.updatingUI)
				this.controller.setHardcopyQuality(this.cmbQuality.Text);
		}

		private void cmbQuality_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setHardcopyQuality(this.cmbQuality.Text);
		}

		private void cmbSource_SelectedIndexChanged(Object sender, EventArgs e)
		{
			Viewer[] viewers = this.controller.getSourceViewers();
			int i = this.cmbSource.SelectedIndex;
			// The index is -1 while the list is empty or cleared; such indexes, and any beyond the
			// controller's viewers, change nothing.
			if (i >= 0 && i < viewers.Length)
				this.controller.setSourceViewer(viewers[i]);
		}

		private void chkGammaCorrection_CheckedChanged(Object sender, EventArgs e)
		{
			if (this.updatingUI)
				return;
			// The controller is updated before `updateGammaCorrection` runs.
			this.controller.setUseGammaCorrection(this.chkGammaCorrection.Checked);
			this.updateGammaCorrection(this.chkGammaCorrection.Checked);
		}

		private void rbOrientLandscape_CheckedChanged(Object sender, EventArgs e)
		{
			// Switching orientation raises `CheckedChanged` on both radio buttons, so only the one
			// that became checked calls the controller.
			if (!this.updatingUI && this.rbOrientLandscape.Checked)
				this.controller.setMediumOrientation("LANDSCAPE");
		}

		private void rbOrientPortrait_CheckedChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI && this.rbOrientPortrait.Checked)
				this.controller.setMediumOrientation("PORTRAIT");
		}

		private void chkPrintFooter_CheckedChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setApplyFooter(this.chkPrintFooter.Checked);
		}

		private void chkPrintHeader_CheckedChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setApplyHeader(this.chkPrintHeader.Checked);
		}

		private void chkFontScaleToCell_CheckedChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setApplyFontScaleToCell(this.chkFontScaleToCell.Checked);
		}

		private void txtCrossover_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setCrossOver(this.txtCrossover.Text);
		}

		private void txtGamma_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setGamma(this.txtGamma.Text);
		}

		private void lvStatus_Enter(Object sender, EventArgs e)
		{
			this.refreshStatusTable();
		}

		/// <summary>The last column takes the width left.</summary>
		private void lvStatus_Layout(Object sender, LayoutEventArgs e)
		{
			if (this.lvStatus.Columns.Count > 0)
				this.lvStatus.Columns[this.lvStatus.Columns.Count - 1].Width = -2;
		}

		private void txtSeriesDesc_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setSeriesDesc(this.txtSeriesDesc.Text);
		}

		private void txtCapturePath_TextChanged(Object sender, EventArgs e)
		{
			if (!this.updatingUI)
				this.controller.setCapturePath(this.txtCapturePath.Text);
		}

		private void timer1_Tick(Object sender, EventArgs e)
		{
			// The timer keeps the status table current while the control is shown.
			this.refreshStatusTable();
		}
	}
}
