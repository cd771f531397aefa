/*
 * Loads a MultiStudyData from its report data set in one pass. It reads the patient and session
 * strings and the unit settings, then the reference series as single values and the compare series
 * as arrays. After that it reads the measurement arrays, sized by the number of compare series.
 * The scatter values are cut into one float array per series, and the overlay images are copied
 * from Java lists into .NET lists.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using lornevia.application.mirror.data;
using lornevia.application.mirror.ui.segmentcontrols;
using lornevia.core;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.application.mirror.ui.reportpage
{
	public partial class MultiStudyData
	{
		/// <summary>
		/// Reads the report values that the segmentation controls left in the report data: the
		/// patient, layer and user, the units, the reference and compare series (slot 0 is the
		/// reference), their measurements and tumour change percentages, the scatter plot values
		/// split per series by their offsets, and the overlay images the segmentation controls
		/// attached under their context.
		/// </summary>
		private void loadData()
		{
			lornevia.data.model.DataSet data = m_reportData;
			
			m_reportLabel = getReportTitle(data);
			m_hospitalDemographics = getHospitalDemographics();
			m_patientName = data.getStringAt(Dicom.PatientName, 0, "");
			m_patientID = data.getStringAt(Dicom.PatientID, 0, "");
			m_patientBirthDate = data.getStringAt(Dicom.PatientBirthDate, 0, "");
			m_patientGender = data.getStringAt(Dicom.PatientSex, 0, "");
			m_layerName = data.getStringAt(MirrorDictionary.Attributes.activeLayerName, 0, "");
			m_userName = data.getStringAt(MirrorDictionary.Attributes.activeUserName, 0, "");
			m_unitLabel = data.getStringAt(MirrorDictionary.Attributes.displayUnits, 0, "");
			m_unitDecimals = data.getIntAt(MirrorDictionary.Attributes.unitDecimals, 0, 0);
			m_threshold = data.getDoubleAt(MirrorDictionary.Attributes.pixelChangeThreshold, 0, 0.0);
			
			m_studyDate = data.getStringAt(SegmentControls.Model.referenceStudyDate, 0, "");
			m_accessionNum = data.getStringAt(SegmentControls.Model.referenceAccessionNum, 0, "");
			m_seriesDescription = data.getStringAt(SegmentControls.Model.referenceSeriesDescription, 0, "");
			m_studyDescription = data.getStringAt(SegmentControls.Model.referenceStudyDescription, 0, "");
			m_physician = data.getStringAt(SegmentControls.Model.referencePhysician, 0, "");
			m_institution = data.getStringAt(SegmentControls.Model.referenceInstitution, 0, "");
			
			m_compareStudyDate = getStrings(SegmentControls.Model.compareStudyDate);
			m_compareSeriesDescription = getStrings(SegmentControls.Model.compareSeriesDescription);
			m_compareStudyDescription = getStrings(SegmentControls.Model.compareStudyDescription);
			m_comparePhysician = getStrings(SegmentControls.Model.comparePhysician);
			m_compareInstitution = getStrings(SegmentControls.Model.compareInstitution);
			m_compareAccessionNum = getStrings(SegmentControls.Model.compareAccessionNum);
			// The series count comes from the compare study dates alone; the other compare arrays
			// are not checked against it.
			m_numSeries = m_compareStudyDate.Length;
			
			m_volume = getDoubles(SegmentControls.Model.tumorVolume, m_numSeries);
			m_maxDiameter = getDoubles(SegmentControls.Model.maxDiameter, m_numSeries);
			m_WHOMeasurement = getDoubles(SegmentControls.Model.whoMeasurement, m_numSeries);
			m_min = getDoubles(SegmentControls.Model.min, m_numSeries);
			m_max = getDoubles(SegmentControls.Model.max, m_numSeries);
			m_mean = getDoubles(SegmentControls.Model.mean, m_numSeries);
			m_standardDeviation = getDoubles(SegmentControls.Model.standardDeviation, m_numSeries);
			m_increasingTumorVoxels = getDoubles(SegmentControls.Model.increasingTumorValues, m_numSeries);
			m_decreasingTumorVoxels = getDoubles(SegmentControls.Model.decreasingTumorValues, m_numSeries);
			m_stableTumorVoxels = getDoubles(SegmentControls.Model.stableTumorValues, m_numSeries);
			
			// The scatter values are one flat run; each series' offset says how many of them are
			// its own.
			m_scatterPlotData = null;
			m_scatterPlotOffsets = null;
			if (data.sizeOf(SegmentControls.Model.scatterPlotOffsets, 0) > 0)
			{
				int offsets = data.sizeOf(SegmentControls.Model.scatterPlotOffsets, 0);
				double[] values = getDoubles(SegmentControls.Model.scatterPlotValues, 0);
				m_scatterPlotOffsets = new int[offsets];
				// The array has max(offsets, series) slots, so every series gets an array even
				// without an offset entry, and the extra slots get empty arrays.
				m_scatterPlotData = new float[Math.Max(offsets, m_numSeries)][];
				for (int i = 0, start = 0; i < m_scatterPlotData.Length; i++)
				{
					// Example: with the offsets [3, 4], five values and three series, series 0
					// takes values 0 to 2 and series 1 takes min(4, 5 - 3) = 2 values, 3 and 4.
					// Series 2 gets an empty array, and m_scatterPlotOffsets stores the clamped
					// counts [3, 2].
					int count = i < offsets ? Math.Min(data.getIntAt(SegmentControls.Model.scatterPlotOffsets, i, 0), values.Length - start) : 0;
					if (i < offsets)
						m_scatterPlotOffsets[i] = count;
					m_scatterPlotData[i] = new float[count];
					for (int j = 0; j < count; j++)
						m_scatterPlotData[i][j] = (float) values[start + j];
					start += count;
				}
			}
			
			m_seriesImages = null;
			// Images are read only when the segmentation core context is bound and the aspect
			// under it exists. Otherwise m_seriesImages stays null, which is not the same as an
			// empty list.
			if (ContextBroker.isBound("@Application.SegmentControlsCore"))
			{
				java.util.List images = (java.util.List) data.getAspect((lornevia.data.model.Context) ContextBroker.bindToObject("@Application.SegmentControlsCore"), 0);
				if (images != null)
				{
					m_seriesImages = new List<List<Image>>();
					for (int i = 0; i < images.size(); i++)
					{
						java.util.List series = (java.util.List) images.get(i);
						List<Image> list = new List<Image>();
						// A null inner list becomes an empty image list, so the positions in
						// m_seriesImages still line up with the outer list. Each element is cast
						// to Image, and any other object throws InvalidCastException.
						for (int j = 0; series != null && j < series.size(); j++)
							list.Add((Image) series.get(j));
						m_seriesImages.Add(list);
					}
				}
			}
		}
	}
}
