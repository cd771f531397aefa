namespace lornevia.imaging.hardcopy
{
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.util;
	using lornevia.toolkit.hardcopy;

	public partial class FilmComposerController
	{
		public sealed partial class Model
		{
			static Model()
			{
				model = newModel();
			}

			/// <returns>a copy of the dialog model's defaults</returns>
			public static DataSet template()
			{
				return (DataSet) model.copy();
			}

			/// <summary>
			/// The dialog defaults: printing to a printer, the capture choices' labels (from the
			/// hardcopy resource bundle), and the sheet layouts offered, named by their columns and rows.
			/// </summary>
			private static DataSet newModel()
			{
				DataSet defaults = lornevia.core.ContextBroker.infospace().createDataSet(Config.Element);
				ConfigHelper.setProperty(defaults, Config._int, Property.IS_PRINT_TO_FILE, new int[] { 0 });
				ConfigHelper.setProperty(defaults, Config._int, Property.IS_SECONDARY_CAPTURE, new int[] { 0 });
				string[] captures = new string[] { Property.CAPTURE_CELL, Property.CAPTURE_PAGE, Property.CAPTURE_ALL, Property.CAPTURE_QUICK, Property.CAPTURE_PROTOCOL };
				for (int i = 0; i < captures.Length; i++)
					ConfigHelper.setProperty(defaults, Config.textValue, captures[i], getLrmInstance().getStringResource(klass, "lornevia.imaging.hardcopy.resources.HardCopyResource", captures[i]));
				DataSet layouts = ConfigHelper.create(Property.LAYOUTS);
				string[] names = new string[] { "1x1", "1x2", "2x2", "2x3", "3x3", "3x4", "4x5" };
				for (int i = 0; i < names.Length; i++)
				{
					DataSet layout = ConfigHelper.create(names[i]);
					layout.set(1074221089, names[i] + "/0");
					layouts.add(1074221063, layout);
				}
				defaults.add(1074221063, layouts);
				return defaults;
			}
		}

		private void fireJobGenerationBegun()
		{
			for (int i = 0; i < uiSyncs.size(); i++)
				((ControllerUISync) uiSyncs.@get(i)).jobGenerationBegun();
		}

		private void fireJobGenerationProgress(int percent)
		{
			for (int i = 0; i < uiSyncs.size(); i++)
				((ControllerUISync) uiSyncs.@get(i)).jobGenerationProgress(percent);
		}

		private void fireJobGenerationComplete()
		{
			for (int i = 0; i < uiSyncs.size(); i++)
				((ControllerUISync) uiSyncs.@get(i)).jobGenerationComplete();
		}

		private void fireError(System.String message)
		{
			for (int i = 0; i < uiSyncs.size(); i++)
				((ControllerUISync) uiSyncs.@get(i)).error(message);
		}

		private void fireInfo(System.String message)
		{
			for (int i = 0; i < uiSyncs.size(); i++)
				((ControllerUISync) uiSyncs.@get(i)).info(message);
		}

		private void fireParamChanged(System.String paramID)
		{
			for (int i = 0; i < paramChangedListeners.size(); i++)
				((ParamChangedNotification) paramChangedListeners.@get(i)).paramChanged(paramID);
		}

		private void fireSecCaptureSaved(SecCaptureSavedEvent e)
		{
			for (int i = 0; i < savedListeners.size(); i++)
				((SecCaptureSavedListener) savedListeners.@get(i)).saved(e);
		}

		private void beginOutputGeneration(int type, int expected)
		{
			OutputEvent e = new OutputEvent(this, this, new System.Object[] { new java.lang.Integer(OutputStatus.STARTED), new java.lang.Integer(expected), null, null }, type);
			for (int i = 0; i < filmcomposerOutputListeners.size(); i++)
				((OutputListener) filmcomposerOutputListeners.@get(i)).beginOutputCreation(e);
		}

		/// <summary>
		/// Tells the output listeners how the output ended: its status, and for each sheet the
		/// images it shows (with the secondary capture cluster, for a capture).
		/// </summary>
		private void endOutputGeneration(int type, int expected, int status, java.util.List sheets, DataCluster cluster)
		{
			java.util.List[] images = new java.util.List[sheets.size()];
			for (int i = 0; i < images.Length; i++)
			{
				java.util.List shown = (java.util.List) ((DataSet) sheets.@get(i)).getAspect(FilmComposer.secondaryCaptureContext, 0);
				images[i] = shown != null ? shown : new java.util.ArrayList();
			}
			OutputEvent e = new OutputEvent(this, this, new System.Object[] { new java.lang.Integer(status), new java.lang.Integer(expected), images, cluster }, type);
			for (int i = 0; i < filmcomposerOutputListeners.size(); i++)
				((OutputListener) filmcomposerOutputListeners.@get(i)).endOutputCreation(e);
		}

		/// <summary>
		/// Gives the source viewers the pixel spacing of the printer's frame when printing in
		/// true size, and their own otherwise. False when true size cannot be printed.
		/// </summary>
		private bool resetViewerPixelSpacing()
		{
			java.awt.geom.Point2D spacing = null;
			if (trueSize && !getPrintToFile() && !getSecondaryCapture())
			{
				Printer.FrameReply.FrameInfo frame = getFrameInfo();
				if (frame == null || frame.mmpixel[0] <= 0.0 || frame.mmpixel[1] <= 0.0)
				{
					fireError(TRUE_SIZE_PRINTER_ERROR_MSG);
					return false;
				}
				spacing = new java.awt.geom.Point2D.Double(frame.mmpixel[0], frame.mmpixel[1]);
			}
			for (int i = 0; i < sourceViewers.Length; i++)
			{
				if (spacing != null)
				{
					setViewerPixelSpacing(sourceViewers[i], spacing, true);
				}
				else
				{
					ConfigHelper.removeProperty(sourceViewers[i].getModel(), "#pixelSpacing");
				}
			}
			return true;
		}

		public virtual bool getPrintToFile()
		{
			return ConfigHelper.getInt(dialogModel, Config._int, Model.Property.IS_PRINT_TO_FILE, 0) != 0;
		}

		public virtual bool getSecondaryCapture()
		{
			return ConfigHelper.getInt(dialogModel, Config._int, Model.Property.IS_SECONDARY_CAPTURE, 0) != 0;
		}

		/// <summary>
		/// Shows the sheets again in the shape of the selected output, at the viewed sheet (the
		/// first when none is viewed yet), through the preview options the sheet label reads.
		/// </summary>
		private void updatePreview()
		{
			updateSheetDimensionRatio();
			if (preview != null && preview.getSheetCount() > 0)
				setCurPage(System.Math.Max(preview.getViewedSheet(), 0));
		}

		/// <summary>
		/// Shapes the preview's sheets as the output: the files' size, a square capture, or the
		/// printer's medium.
		/// </summary>
		private void updateSheetDimensionRatio()
		{
			double ratio = getPrintToFile() ? fpjModel.getDimensionRatio() : getSecondaryCapture() ? 1.0 : getDimensionRatio();
			if (preview != null && ratio > 0.0)
				preview.setSheetDimensionRatio(ratio);
		}

		/// <summary>The medium sizes the printer offers for the medium type.</summary>
		private void updateMediumSizeList()
		{
			System.String printer = getPrinter();
			mediumSizeList = printer == null || printer.Length == 0 ? new System.String[0] : new PrinterSync(hardcopy, printer).getMediumSizes(getMediumType());
			if (mediumSizeList == null)
				mediumSizeList = new System.String[0];
			fireParamChanged(ParamIdentity.MEDIUM_SIZE_LIST);
		}

		/// <summary>
		/// Selects the printer (none with null), with its first medium type and size, and tells
		/// the listeners.
		/// </summary>
		public virtual void setPrinter(System.String printer)
		{
			hpjModel.setPrinter(printer);
			mediumTypeList = printer == null ? new System.String[0] : new PrinterSync(hardcopy, printer).getMediumTypes();
			if (mediumTypeList == null)
				mediumTypeList = new System.String[0];
			fireParamChanged(ParamIdentity.PRINTER);
			fireParamChanged(ParamIdentity.MEDIUM_TYPE_LIST);
			updateMediumType(mediumTypeList.Length > 0 ? mediumTypeList[0] : "");
			updateMediumSizeList();
			updateMediumSize(mediumSizeList.Length > 0 ? mediumSizeList[0] : "");
			fireParamChanged(ParamIdentity.PRINTING_STATE);
			updatePreview();
		}

		/// <summary>The printer's description of the selected medium, in its first format.</summary>
		private Printer.MediumInfoReply.MediumInfo getMediumInfo()
		{
			System.String printer = getPrinter();
			if (printer == null || printer.Length == 0)
				return null;
			PrinterSync sync = new PrinterSync(hardcopy, printer);
			Printer.FormatReply.Format[] formats = sync.getMediumFormats();
			return formats == null || formats.Length == 0 ? null : sync.getMediumInfo(getMediumType(), getMediumSize(), formats[0].id);
		}

		/// <summary>
		/// How the printer lays out a frame the size of the preview's sheet on the selected
		/// medium.
		/// </summary>
		private Printer.FrameReply.FrameInfo getFrameInfo()
		{
			System.String printer = getPrinter();
			if (printer == null || printer.Length == 0 || preview == null)
				return null;
			PrinterSync sync = new PrinterSync(hardcopy, printer);
			Printer.FormatReply.Format[] formats = sync.getMediumFormats();
			double[] size = preview.getPreviewSize();
			if (formats == null || formats.Length == 0 || size == null || size.Length < 2)
				return null;
			return sync.getFrameInfo(getMediumType(), getMediumSize(), formats[0].id, new int[] { (int) size[0], (int) size[1] });
		}

		/// <summary>The folder secondary captures are saved in, ending in a separator.</summary>
		public virtual System.String getCapturePath()
		{
			System.String path = ConfigHelper.getString(dialogModel, Config.textValue, Model.Property.SECONDARY_CAPTURE_PATH, DEFAULT_CAPTURE_PATH);
			if (!path.EndsWith("/") && !path.EndsWith("\\"))
				path = path + System.IO.Path.DirectorySeparatorChar;
			return path;
		}

		/// <summary>Makes the folder a capture is saved in; false when it cannot be made.</summary>
		private bool initializeSaveDirectory(System.String path)
		{
			try
			{
				System.IO.Directory.CreateDirectory(path);
				return true;
			}
			catch (System.Exception e)
			{
				logger.error(com.ms.vjsharp.lang.ThrowableWrapper.wrapThrowable(e));
				return false;
			}
		}

		/// <summary>Cancels the print jobs named (by the cookies of the status table).</summary>
		public virtual void cancelJobs(System.String[] jobs)
		{
			for (int i = 0; i < jobs.Length; i++)
				hardcopyPrintJob.queue().cancel(jobs[i]);
		}
	}
}
