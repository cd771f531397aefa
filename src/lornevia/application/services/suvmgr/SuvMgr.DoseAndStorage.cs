using System;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.services.suvmgr
{
	public partial class SuvMgr
	{
		public const string SAVE_PATH_PREFERENCE = "SuvInfoPath";
		public const string SAVE_PATH_DEFAULT = "data/suv";
		public const string CORRECT_GE_DOSE_PREFERENCE = "correctGEDose";

		// Philips private SUV scale factor (7053,1000): pixel value to SUV by body weight.
		private const int TAG_PHILIPS_SUV_SCALE_FACTOR = 0x70531000;

		private const double SECONDS_PER_DAY = 86400d;

		/// <summary>
		/// The save path preference names the folder of saved SUV inputs, relative to the application
		/// folder; its parts, split on "/", are also the identifier given to a persistence.
		/// </summary>
		public SuvMgr()
		{
			java.lang.Class klass = java.lang.Class.FromType(typeof(SuvMgr));
			string path = Preference.getString(klass, SAVE_PATH_PREFERENCE, SAVE_PATH_DEFAULT);
			java.util.StringTokenizer tokens = new java.util.StringTokenizer(path, "/");
			identifier = new string[tokens.countTokens()];
			for (int index = 0; index < identifier.Length; index++)
			{
				identifier[index] = tokens.nextToken();
			}
			savePath = Locator.getAbsolutePath(path);
			if (!saveDirInitialized)
			{
				initializeSaveDirectory();
				saveDirInitialized = true;
			}
			correctGEDose = Preference.getBoolean(klass, CORRECT_GE_DOSE_PREFERENCE, true);
			currentSuvMode = Preference.getString(java.lang.Class.FromType(typeof(Root)), "defaultSUVtype", BodyWeightString);
			petmatcher = new PetMatcher();
			petDataViewSink = new DataViewChangeListener(this);
			createDataViews();
		}

		/// <summary>
		/// A view over the scope's PET images, with a model of its own that enables it. The scope's
		/// own source moves to the view's data source port, where the scope chain reads it; a view
		/// over the backbone is enabled at once, one over other sources when its first source is added.
		/// </summary>
		private ContextDataView createDataView(DataScope dataScope, bool enabled)
		{
			ContextDataView dataView = new ContextDataView();
			dataView.setModel(ContextBroker.infospace().createDataSet(DataDictionary.Element));
			DataSource source = null;
			if (dataScope.port(DataScope.SOURCE).count() > 0)
			{
				source = (DataSource)dataScope.port(DataScope.SOURCE).pin(0).wire();
				dataScope.port(DataScope.SOURCE).clear();
			}
			if (!dataScope.port(DataScope.MATCHER).containsWire(petmatcher))
			{
				dataScope.port(DataScope.MATCHER).connect(petmatcher);
			}
			dataView.port(ContextDataView.DATASCOPE).connect(dataScope);
			if (source != null)
			{
				dataView.port(DATA_SOURCE_PORT).connect(getSourceConnectionPin(), source);
			}
			dataView.getModel().setAt(DataDictionary.Attributes.enabled, 0, enabled ? 1 : 0);
			dataView.addListener(petDataViewSink);
			return dataView;
		}

		/// <summary>
		/// The activity at the start of the series, from the injected dose, its start time and the
		/// half-life: A = D * 2^(-t / T). Images decay corrected to the administration time ("ADMIN")
		/// take the dose as it is. The record is marked as having enough decay data only when the
		/// activity could be worked out this way.
		/// </summary>
		private double decayCorrectedDose(SeriesSuvData seriesRecord)
		{
			seriesRecord.enoughDecayCorrectionInfo = false;
			if ("ADMIN".Equals(seriesRecord.decayCorrection.Trim()))
			{
				seriesRecord.enoughDecayCorrectionInfo = true;
				return seriesRecord.dose;
			}
			double start = dicomTimeInSeconds(seriesRecord.radionuclideStartTime);
			double scan = dicomTimeInSeconds(seriesRecord.seriesTime);
			if (seriesRecord.radionuclideHalfLife <= 0d || start < 0d || scan < 0d)
			{
				return seriesRecord.dose;
			}
			double elapsed = scan - start;
			// A scan after midnight of an injection before it.
			if (elapsed < 0d)
			{
				elapsed += SECONDS_PER_DAY;
			}
			seriesRecord.enoughDecayCorrectionInfo = true;
			return seriesRecord.dose * Math.Pow(2d, -elapsed / seriesRecord.radionuclideHalfLife);
		}

		/// <summary>
		/// Seconds since midnight of a DICOM time (HHMMSS.FFFFFF, or the older HH:MM:SS); -1 when
		/// there is none.
		/// </summary>
		private static double dicomTimeInSeconds(string time)
		{
			string value = time == null ? "" : time.Trim().Replace(":", "");
			if (value.Length < 2)
			{
				return -1d;
			}
			try
			{
				double hours = Double.Parse(value.Substring(0, 2), System.Globalization.CultureInfo.InvariantCulture);
				double minutes = value.Length >= 4 ? Double.Parse(value.Substring(2, 2), System.Globalization.CultureInfo.InvariantCulture) : 0d;
				double seconds = value.Length > 4 ? Double.Parse(value.Substring(4), System.Globalization.CultureInfo.InvariantCulture) : 0d;
				return hours * 3600d + minutes * 60d + seconds;
			}
			catch (FormatException)
			{
				return -1d;
			}
		}

		/// <summary>
		/// As getDoseFromSeries, for a series whose headers were not all loaded: the radiopharmaceutical
		/// data are read from the image, or from its P10 file.
		/// </summary>
		private void getDoseFromP10Series(DataNode image, SeriesSuvData seriesRecord)
		{
			DataAttribute[] values = DataModelUtil.getAttributeFromImageOrP10(image, new int[]{
				TAG_RADIOPHARMACEUTICAL_INFO_SEQUENCE, TAG_DECAY_CORRECTION, TAG_SERIES_TIME, TAG_MANUFACTURER, TAG_MANUFACTURER_MODEL_NAME});
			if (values == null || values[0] == null || values[0].size() <= 0
				|| values[1] == null || values[2] == null || values[3] == null)
			{
				return;
			}
			SequenceAttribute sequence = (SequenceAttribute)values[0];
			for (int index = 0; index < sequence.size(); index++)
			{
				DataSet radiopharmaceutical = sequence.get(index);
				if (!radiopharmaceutical.contains(TAG_RADIONUCLIDE_TOTAL_DOSE) && !seriesRecord.userEnteredDose)
				{
					continue;
				}
				if (!radiopharmaceutical.contains(TAG_RADIONUCLIDE_HALF_LIFE)
					|| !radiopharmaceutical.contains(TAG_RADIOPHARMACEUTICAL_START_TIME))
				{
					continue;
				}

				if (!seriesRecord.userEnteredDose)
				{
					seriesRecord.dose = radiopharmaceutical.getDoubleAt(TAG_RADIONUCLIDE_TOTAL_DOSE, 0, 0d);
				}
				seriesRecord.manufacturer = attributeText(values[3]);
				if (correctGEDose && seriesRecord.manufacturer.IndexOf("GE", StringComparison.Ordinal) >= 0 && seriesRecord.dose < 1000d)
				{
					seriesRecord.dose *= 1000000d;
				}
				seriesRecord.model = attributeText(values[4]);
				if (seriesRecord.manufacturer.IndexOf("Philips", StringComparison.Ordinal) >= 0
					&& (seriesRecord.model.IndexOf("Allegro", StringComparison.Ordinal) >= 0 || seriesRecord.model.IndexOf("Gemini", StringComparison.Ordinal) >= 0))
				{
					readPrivatePhilipsAttributesFromP10(seriesRecord);
				}
				seriesRecord.radionuclideHalfLife = radiopharmaceutical.getDoubleAt(TAG_RADIONUCLIDE_HALF_LIFE, 0, 0d);
				seriesRecord.radionuclideStartTime = radiopharmaceutical.getStringAt(TAG_RADIOPHARMACEUTICAL_START_TIME, 0, "");
				seriesRecord.decayCorrection = attributeText(values[1]);
				seriesRecord.seriesTime = attributeText(values[2]);
				seriesRecord.doseReceived = true;
				seriesRecord.actualActivity = decayCorrectedDose(seriesRecord);
				break;
			}
		}

		/// <summary>
		/// The Philips SUV scale factor of the series' first image, from its headers or its P10 file;
		/// it stays unset (-1) when the image has none.
		/// </summary>
		private void readPrivatePhilipsAttributesFromP10(SeriesSuvData seriesRecord)
		{
			if (seriesRecord.sourceImage == null)
			{
				return;
			}
			DataAttribute factor = DataModelUtil.getAttributeFromImageOrP10(seriesRecord.sourceImage, TAG_PHILIPS_SUV_SCALE_FACTOR);
			string text = factor == null ? "" : attributeText(factor).Trim();
			double value;
			if (text.Length > 0 && Double.TryParse(text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) && value > 0d)
			{
				seriesRecord.philipsScaleFactor = value;
			}
		}

		private static string attributeText(DataAttribute attribute)
		{
			object value = attribute == null || attribute.size() <= 0 ? null : attribute.getAt(0);
			return value == null ? "" : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// The SUV inputs saved for a series, or null when there is no such file or it can't be read.
		/// </summary>
		private DataSet loadInfoFromFile(string fileName)
		{
			java.io.File file = new java.io.File(fileName);
			if (!file.isFile())
			{
				return null;
			}
			java.io.Reader reader = null;
			try
			{
				reader = new java.io.FileReader(file);
				return (DataSet)DataReader.read(reader, ContextBroker.infospace());
			}
			catch (Exception e)
			{
				logger.error("Could not read the SUV data of [" + fileName + "] (" + e + ").");
				return null;
			}
			finally
			{
				if (reader != null)
				{
					reader.close();
				}
			}
		}

		/// <summary>
		/// Saves the entered inputs of a series: through the first persistence that can save, else to
		/// the series file that loadSuvInfo reads.
		/// </summary>
		private void saveSuvInfo(SuvUI.SUVdata data, string seriesUid)
		{
			SeriesSuvData seriesRecord = (SeriesSuvData)seriesInfo.get(seriesUid);
			DataSet savedInfo = new DataSet(seriesRecord.series.definition());
			savedInfo.setAt(DataDictionary.Attributes.patSexSUV, 0, data.patientSex);
			savedInfo.setAt(DataDictionary.Attributes.patWeightSUV, 0, data.patientWeight);
			savedInfo.setAt(DataDictionary.Attributes.patHeightSUV, 0, data.patientHeight);
			savedInfo.setAt(DataDictionary.Attributes.SUVtype, 0, data.mode);
			savedInfo.setAt(DataDictionary.Attributes.radionuclideDoseSUV, 0, data.dose);

			if (persistenceList != null)
			{
				java.util.Iterator iterator = persistenceList.iterator();
				while (iterator.hasNext())
				{
					Persistence persistence = (Persistence)iterator.next();
					if (persistence != null && persistence.isSaveSupported())
					{
						logger.info("Attempting to save suv data to persistence.");
						persistence.save(getSeriesIdentifier(), seriesUid, savedInfo);
						return;
					}
				}
			}

			string fileName = savePath + java.io.File.separator + "series" + java.io.File.separator + seriesUid + ".xml";
			try
			{
				System.IO.File.WriteAllText(fileName, savedInfo.toXmlString());
			}
			catch (Exception e)
			{
				logger.error("Could not save the SUV data to [" + fileName + "] (" + e + ").");
			}
		}

		/// <summary>
		/// Keeps the PET ("PT") images of a scope.
		/// </summary>
		public class PetMatcher : DataScope.Matcher
		{
			public virtual bool isMatch(DataNode node)
			{
				DataNode series = DataModelUtil.getSeriesFromImage(node);
				return series != null && "PT".Equals(series.getStringAt(TAG_MODALITY, 0, ""));
			}
		}
	}
}
