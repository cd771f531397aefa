namespace lornevia.application.mirror.ui.segmentcontrols
{
	using System;
	using ArrayList = java.util.ArrayList;
	using List = java.util.List;
	using DataNode = lornevia.data.model.DataNode;
	using DataPoint = lornevia.data.DataPoint;
	using DataView = lornevia.data.DataView;
	using Dicom = lornevia.data.dicom.Dicom;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using UiUtils = lornevia.application.mirror.imaging.utilities.UiUtils;

	public partial class SegmentControlsCore
	{
		/// <summary>
		/// Starts segmenting the tumour that the active user contoured on the reference series:
		/// the reference alone (single-study report with its histogram), or the reference and the
		/// selected series of its modality (with functional data the fDM change compare, otherwise
		/// the volumes of each). Series that can't be compared are named in a warning. Nothing
		/// starts without two contours inside the reference (hasContours warns), or when a
		/// segmentation is running.
		/// </summary>
		public virtual void startSegment(bool multiple)
		{
			if (m_inProgress || m_inputDataView1 == null || m_inputDataView1.length(0) == 0)
				return;
			if (!hasContours(m_inputDataView1))
				return;
			cleanReport();
			clearCompareLists();
			m_reportType = !multiple ? SINGLE_REPORT : (m_showFunctionalData ? DIFFUSION_REPORT : DEFAULT_REPORT);
			if (multiple)
			{
				initMultiDataViews();
				warnSkipped(m_otherModalitySeriesList, "OtherModalitySeriesMsg");
				warnSkipped(m_insufficientInfoForSUVList, "InsufficientInfoForSUVMsg");
				warnSkipped(m_uncorrectedPETList, "UncorrectedPETMsg");
				warnSkipped(m_noPixelSpacingList, "NoPixelSpacingMsg");
				warnSkipped(m_diffImageSizeList, "DiffImageSizeMsg");
				warnSkipped(m_contoursOutsideSeriesList, "ContoursOutsideMsg");
				warnSkipped(m_noContoursSeriesList, "NoContoursSeriesMsg");
				warnSkipped(m_nonRegisteredSeriesList, "NonRegisteredSeriesMsg");
				if (m_compareDataViewList.size() == 0)
				{
					UiUtils.displayWarning(getMessage(m_compareSeriesFound ? "NoValidCompareSeriesMsg" : "NoCompareSeriesMsg"));
					return;
				}
			}
			// Slot 0 of each per-series array is the reference, the compare series follow.
			int count = m_compareDataViewList.size() + 1;
			m_physicianArray = new String[count];
			m_institutionArray = new String[count];
			m_studyDateArray = new String[count];
			m_accessionNumArray = new String[count];
			m_seriesDescriptionArray = new String[count];
			m_studyDescriptionArray = new String[count];
			m_volumeArray = new double[count];
			m_maxDiameterArray = new double[count];
			m_whoMeasurementArray = new double[count];
			m_minArray = new double[count];
			m_maxArray = new double[count];
			m_meanArray = new double[count];
			m_stdArray = new double[count];
			if (diffusionReport())
			{
				m_increasingTumorValuesArray = new double[count];
				m_decreasingTumorValuesArray = new double[count];
				m_stableTumorValuesArray = new double[count];
				m_scatterOffsets = new int[count];
				m_scatterPlotList = new ArrayList();
				m_pixelValueReferenceArray = new float[count - 1][];
				m_pixelValueCompareArray = new float[count - 1][];
				m_overlayDataViewMap = new java.util.HashMap();
			}
			else if (singleReport())
			{
				m_pixelValueReferenceArray = new float[1][];
			}
			// The calculator (its licence check) is made before the panel goes in progress, so a
			// refusal leaves the panel as it was.
			m_calculator = new lornevia.application.fdm.fDMCalculator();
			m_inProgress = true;
			if (m_progressDataSet == null)
				m_progressDataSet = lornevia.application.mirror.ui.progress.ProgressHub.createProgressDataSet("SegmentControls");
			setProgressMessage("SegmentationMsg");
			if (ui != null)
				ui.Reset();
			initSegmentation();
		}

		/// <summary>
		/// Shows (true) or hides the fDM change overlay on the compare viewer; only once a
		/// comparison has made the overlays.
		/// </summary>
		public virtual void toggleOverlays(bool display)
		{
			if (!m_overlaysEnabled || m_compareViewer == null)
				return;
			m_displayOverlays = display;
			if (display)
				connectOverlayDataView();
			else
				disconnectOverlayDataView();
		}

		/// <summary>
		/// The report's images: for each compared series, a picture of the compare viewer with
		/// the change overlay at the first contoured image, for the series the viewer shows (the
		/// other series' lists stay empty).
		/// </summary>
		private List generateImages()
		{
			List images = new ArrayList();
			DataNode shown = (m_inputDataView2 != null && m_inputDataView2.length(0) > 0)
				? DataModelUtil.getSeriesFromImage(m_inputDataView2.image(new DataPoint(0))) : null;
			for (int i = 0; i < m_compareDataViewList.size(); i++)
			{
				List seriesImages = new ArrayList();
				DataView dataView = (DataView) m_compareDataViewList.get(i);
				if (m_compareViewer != null && shown != null && DataModelUtil.getSeriesFromImage(dataView.image(new DataPoint(0))) == shown
					&& m_compareViewer.Width > 0 && m_compareViewer.Height > 0)
				{
					scrollToContour();
					System.Drawing.Bitmap picture = new System.Drawing.Bitmap(m_compareViewer.Width, m_compareViewer.Height);
					m_compareViewer.DrawToBitmap(picture, new System.Drawing.Rectangle(0, 0, picture.Width, picture.Height));
					seriesImages.add(picture);
				}
				images.add(seriesImages);
			}
			return images;
		}

		/// <summary>
		/// Writes the tumour's pixel values into text files of the pixel data directory, one value
		/// a line: those of the reference, and for each compared series the reference's and the
		/// series' values over the same voxels. The files are named after the reference series.
		/// </summary>
		private void writePixelDataToFile()
		{
			new java.io.File(m_pixelDataDirectory).mkdirs();
			String name = System.IO.Path.Combine(m_pixelDataDirectory, m_referenceSeries.getStringAt(Dicom.SeriesInstanceUID, 0, "series"));
			for (int i = 0; m_pixelValueReferenceArray != null && i < m_pixelValueReferenceArray.Length; i++)
				writeValues(name + "_reference_" + i + ".txt", m_pixelValueReferenceArray[i]);
			for (int i = 0; m_pixelValueCompareArray != null && i < m_pixelValueCompareArray.Length; i++)
				writeValues(name + "_compare_" + i + ".txt", m_pixelValueCompareArray[i]);
		}

		private static void writeValues(String file, float[] values)
		{
			if (values == null)
				return;
			String[] lines = new String[values.Length];
			for (int i = 0; i < values.Length; i++)
				lines[i] = values[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
			System.IO.File.WriteAllLines(file, lines);
		}

		private String getMessage(String key)
		{
			return lrm.getStringResource(System.Reflection.Assembly.GetExecutingAssembly(), "lornevia.application.mirror.ui.segmentcontrols.resources.UIsegmentcontrolsRes", key);
		}

		/// <summary>A warning naming the series of a list, when it has any.</summary>
		private void warnSkipped(ArrayList seriesList, String key)
		{
			if (seriesList.size() == 0)
				return;
			System.Text.StringBuilder message = new System.Text.StringBuilder(getMessage(key));
			for (int i = 0; i < seriesList.size(); i++)
				message.Append(Environment.NewLine).Append((String) seriesList.get(i));
			UiUtils.displayWarning(message.ToString());
		}
	}
}
