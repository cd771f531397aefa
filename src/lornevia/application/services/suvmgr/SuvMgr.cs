/*
 * Computes per-series SUV pixel scale factors for PET images and shares them through a
 * process-wide singleton. Data views over one or two data scopes, chosen by the static source
 * mode, list the loaded images. DataViewChangeListener calls refreshInfo, which rebuilds the
 * static seriesInfo map from the first image seen for each series. fillSeriesInfo then merges
 * saved values from a persistence or an XML file with header attributes, and
 * calculatePixelScaleValue turns weight, height, sex and activity into body-weight, lean-body-mass
 * and body-surface-area factors. requestSuvInfo lets a dialog edit these inputs and copy them to
 * other records of the same patient or study, and each stored change is announced to listeners as
 * a SuvChangeEvent.
 */
using System;
using lornevia.application.core.interfaces;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core;
using lornevia.application.data;
using Attributes = lornevia.application.data.DataDictionary.Attributes;
using lornevia.application.data.utilities;
using lornevia.toolkit;
using lornevia.util;

namespace lornevia.application.services.suvmgr
{
	public partial class SuvMgr : SuvManager, Service
	{
		/// <summary>
		/// These three strings are the only SUV type values that setSuvType accepts as given and
		/// that getSuvScaleValue maps to a factor; the same text is also stored as the saved SUV
		/// type.
		/// </summary>
		public static readonly string BodyWeightString = "Body Weight";
		public static readonly string LeanBodyMassString = "Lean Body Mass";
		public static readonly string BodySurfaceAreaString = "Body Surface Area";
		/// <summary>
		/// Values for the static mode: SOURCE_BOTH makes createDataViews build both the backbone
		/// view and the other view.
		/// </summary>
		public const int SOURCE_DATA_BACKBONE = 0;
		public const int SOURCE_OTHER = 1;
		public const int SOURCE_BOTH = 2;

		// DICOM tags (group << 16 | element)
		private const int TAG_MODALITY = 0x00080060;
		private const int TAG_SERIES_TIME = 0x00080031;
		private const int TAG_MANUFACTURER = 0x00080070;
		private const int TAG_MANUFACTURER_MODEL_NAME = 0x00081090;
		private const int TAG_PATIENT_NAME = 0x00100010;
		private const int TAG_PATIENT_ID = 0x00100020;
		private const int TAG_PATIENT_SEX = 0x00100040;
		private const int TAG_PATIENT_SIZE = 0x00101020;
		private const int TAG_PATIENT_WEIGHT = 0x00101030;
		private const int TAG_RADIOPHARMACEUTICAL_START_TIME = 0x00181072;
		private const int TAG_RADIONUCLIDE_TOTAL_DOSE = 0x00181074;
		private const int TAG_RADIONUCLIDE_HALF_LIFE = 0x00181075;
		private const int TAG_STUDY_INSTANCE_UID = 0x0020000D;
		private const int TAG_SERIES_INSTANCE_UID = 0x0020000E;
		private const int TAG_RADIOPHARMACEUTICAL_INFO_SEQUENCE = 0x00540016;
		private const int TAG_DECAY_CORRECTION = 0x00541102;

		/// <summary>
		/// Name of the port on the other data view where extra data sources are wired in by
		/// addOtherSource.
		/// </summary>
		private const string DATA_SOURCE_PORT = "#DataSourcePort";

		/// <summary>
		/// Stays null until setSuvType runs; while it is null, getSuvScaleValue matches no type and
		/// returns -1.
		/// </summary>
		private string currentSuvMode;
		private bool correctGEDose;

		private lornevia.application.core.interfaces.Logger logger = lornevia.application.core.utilities.Log.getLogger(java.lang.Class.FromType(typeof(SuvMgr)));
		private EventMulticaster multicaster = null;
		private string savePath = null;
		private string[] identifier = null;
		private DataScope.Matcher petmatcher = null;
		private ContextDataView petDataView = null;
		private ContextDataView otherDataView = null;
		/// <summary>
		/// The backbone scope feeds petDataView and the other scope feeds otherDataView; both are
		/// connected when the instance is built, before any view exists.
		/// </summary>
		private DataScope scope = DataScope.connect(SuvManager.defaultDataSourceDescriptors, true);
		private DataScope otherScope = DataScope.connect(SuvManager.otherDataSourceDescriptors);
		/// <summary>
		/// Static, so pin names keep counting across every connection made in the process.
		/// </summary>
		private static int pinCounter = 0;
		private static int mode = SOURCE_DATA_BACKBONE;
		private java.util.List persistenceList = null;
		private static bool saveDirInitialized = false;
		private static SuvMgr singleton = null;
		/// <summary>
		/// Static map from series instance UID to SeriesSuvData, shared by every instance and
		/// cleared on each refreshInfo.
		/// </summary>
		private static java.util.Map seriesInfo = new java.util.HashMap();
		private DataSource.ChangeListener petDataViewSink;
		private static readonly bool useChannelReader = true;

		/// <summary>
		/// The mode is static and can be set before any instance exists; when the singleton is
		/// already built, its views are torn down and rebuilt at once so the new mode takes effect.
		/// </summary>
		public static void setDataSourceMode(int mode)
		{
			SuvMgr.mode = mode;
			if (singleton != null)
			{
				singleton.createDataViews();
			}
		}


		/// <summary>
		/// Creates the single instance on first use and returns that same object on every later
		/// call.
		/// </summary>
		public static SuvManager getInstance()
		{
			if (singleton == null)
			{
				singleton = new SuvMgr();
			}
			return singleton;
		}//method


		/// <summary>
		/// Old views are destroyed first, so a mode switch never leaves a stale view listening;
		/// only the views that the current mode names are rebuilt.
		/// </summary>
		private void createDataViews()
		{
			destroyDataViews();
			if (mode == SOURCE_DATA_BACKBONE || mode == SOURCE_BOTH)
			{
				petDataView = createDataView(scope, true);
			}
			if (mode == SOURCE_OTHER || mode == SOURCE_BOTH)
			{
				otherDataView = createDataView(otherScope, false);
			}
		}


		private void destroyDataViews()
		{
			destroyDataView(petDataView);
			destroyDataView(otherDataView);
			petDataView = null;
			otherDataView = null;
		}


		/// <summary>
		/// A destroyed view is detached from the change sink and its model's enabled attribute is
		/// set to 0, so it no longer triggers refreshInfo.
		/// </summary>
		private void destroyDataView(ContextDataView dv)
		{
			if (dv != null)
			{
				dv.removeListener(petDataViewSink);
				DataSet dvConfiguratorContext = dv.getModel();
				dvConfiguratorContext.setAt(Attributes.enabled, 0, 0);
			}
		}


		/// <summary>
		/// Does nothing when the current mode built no other view. The view's model is enabled when
		/// the first source is wired and disabled again when the last one is removed, so an empty
		/// port never leaves the view enabled.
		/// </summary>
		public virtual void addOtherSource(DataSource otherSource, bool add)
		{
			if (otherDataView == null || otherSource == null)
			{
				return;
			}
			if (add)
			{
				// A source that is already wired is skipped, so adding it twice does not consume a
				// second pin.
				if (!otherDataView.port(DATA_SOURCE_PORT).containsWire(otherSource))
				{
					string pin = getSourceConnectionPin();
					otherDataView.port(DATA_SOURCE_PORT).connect(pin, otherSource);
					if (otherDataView.port(DATA_SOURCE_PORT).count() == 1)
					{
						otherDataView.getModel().setAt(Attributes.enabled, 0, 1);
					}
				}
			}
			else
			{
				otherDataView.port(DATA_SOURCE_PORT).disconnect(otherSource);
				if (otherDataView.port(DATA_SOURCE_PORT).count() == 0)
				{
					otherDataView.getModel().setAt(Attributes.enabled, 0, 0);
				}
			}
		}


		/// <summary>
		/// Returns the next counter value as text, so the first pin is "1"; at int.MaxValue the
		/// counter wraps to 0 instead of overflowing.
		/// </summary>
		private string getSourceConnectionPin()
		{
			if (pinCounter == int.MaxValue)
			{
				pinCounter = 0;
			}
			else
			{
				pinCounter++;
			}
			return pinCounter.ToString();
		}


		/// <summary>
		/// Throws away all records and rebuilds them, so edits made in requestSuvInfo that were not
		/// saved last only until the next change event.
		/// </summary>
		private void refreshInfo()
		{
			seriesInfo.clear();
			if (petDataView == null && otherDataView == null)
			{
				return;
			}
			// Index 0 is the backbone view and index 1 the other view; a series found in both
			// keeps the record built from the backbone view.
			for (int viewIndex = 0; viewIndex < 2; viewIndex++)
			{
				ContextDataView view = viewIndex == 0 ? petDataView : otherDataView;
				if (view == null || view.content().size() <= 0)
				{
					continue;
				}
				java.util.Iterator iterator = view.content().iterator();
				while (iterator.hasNext())
				{
					DataNode image = (DataNode)iterator.next();
					DataNode series = DataModelUtil.getSeriesFromImage(image);
					string seriesUid = null;
					if (series != null)
					{
						seriesUid = series.getStringAt(TAG_SERIES_INSTANCE_UID, 0, "");
					}
					// Images with no series or an empty UID are skipped, and only the first image
					// of each series fills its record.
					if (seriesUid != null && seriesUid.Length != 0 && !seriesInfo.containsKey(seriesUid))
					{
						SeriesSuvData seriesRecord = new SeriesSuvData();
						seriesRecord.series = series;
						seriesInfo.put(seriesUid, seriesRecord);
						fillSeriesInfo(image, seriesRecord);
					}
				}
			}
		}


		/// <summary>
		/// Every field is reset first, with the scales at -1 for unavailable, and an event is
		/// raised so listeners drop old values before loading starts. Saved values take priority
		/// over header values: sex from patient data, weight and height from study data, and dose
		/// from series data.
		/// </summary>
		private void fillSeriesInfo(DataNode image, SeriesSuvData seriesRecord)
		{
			DataNode study = null;
			seriesRecord.manufacturer = "";
			seriesRecord.model = "";
			seriesRecord.patientSex = "";
			seriesRecord.patientWeight = 0d;
			seriesRecord.patientHeight = 0d;
			seriesRecord.dose = 0d;
			seriesRecord.radionuclideHalfLife = 0d;
			seriesRecord.radionuclideStartTime = "";
			seriesRecord.decayCorrection = "";
			seriesRecord.seriesTime = "";
			seriesRecord.userEnteredDose = false;
			seriesRecord.actualActivity = 0d;
			seriesRecord.enoughDecayCorrectionInfo = false;
			seriesRecord.SUVbwScaleValue = -1d;
			seriesRecord.SUVlbmScaleValue = -1d;
			seriesRecord.SUVbsaScaleValue = -1d;
			seriesRecord.philipsScaleFactor = -1d;
			seriesRecord.sourceImage = image;
			newSuvInfoAvailable();

			if (seriesRecord.series != null)
			{
				study = seriesRecord.series.getParent();
			}
			if (study == null)
			{
				return;
			}

			string seriesUid = seriesRecord.series.getStringAt(TAG_SERIES_INSTANCE_UID, 0, "");
			// The UID is read back from the series, so the saved data is looked up by the same key
			// that seriesInfo uses.
			SUVLoadData loadedData = loadSuvInfo(seriesUid);

			if (loadedData != null && loadedData.patientInfoLoaded)
			{
				seriesRecord.patientSex = loadedData.patientSex;
			}
			else
			{
				DataAttribute sexAttribute = DataModelUtil.getAttributeFromImageOrP10(image, TAG_PATIENT_SEX);
				if (sexAttribute != null && sexAttribute.size() > 0)
				{
					seriesRecord.patientSex = ((StringAttribute)sexAttribute).get(0);
				}
			}

			if (loadedData != null && loadedData.studyInfoLoaded)
			{
				seriesRecord.patientWeight = loadedData.patientWeight;
				seriesRecord.patientHeight = loadedData.patientHeight;
			}
			else
			{
				// header height is in metres, the record keeps centimetres
				DataAttribute heightAttribute = DataModelUtil.getAttributeFromImageOrP10(image, TAG_PATIENT_SIZE);
				if (heightAttribute != null && heightAttribute.size() > 0)
				{
					// Example: a header size of 1.75 is stored as 175 cm.
					seriesRecord.patientHeight = ((DoubleAttribute)heightAttribute).get(0) * 100d;
				}
				DataAttribute weightAttribute = DataModelUtil.getAttributeFromImageOrP10(image, TAG_PATIENT_WEIGHT);
				if (weightAttribute != null && weightAttribute.size() > 0)
				{
					seriesRecord.patientWeight = ((DoubleAttribute)weightAttribute).get(0);
				}
			}

			if (loadedData != null && loadedData.seriesInfoLoaded)
			{
				seriesRecord.dose = loadedData.dose;
				// A dose from saved data is marked user-entered, so getDoseFromSeries keeps it and
				// does not overwrite it with the header dose.
				seriesRecord.userEnteredDose = true;
			}

			seriesRecord.doseReceived = false;
			// The series-level sequence is tried first; the P10 path runs only when no sequence
			// item satisfied every requirement.
			getDoseFromSeries(seriesRecord);
			if (!seriesRecord.doseReceived)
			{
				getDoseFromP10Series(image, seriesRecord);
			}
			calculatePixelScaleValue(seriesRecord);
			newSuvInfoAvailable();
		}


		/// <summary>
		/// Uses the first item of the radiopharmaceutical sequence that has a half-life and a start
		/// time, from a series that also has decay correction, series time and manufacturer. An
		/// item without a total dose is still acceptable when the dose was entered by the user. The
		/// loop stops after the first usable item.
		/// </summary>
		private void getDoseFromSeries(SeriesSuvData seriesRecord)
		{
			DataSet seriesData = seriesRecord.series;
			if (!seriesData.contains(TAG_RADIOPHARMACEUTICAL_INFO_SEQUENCE) || seriesData.sizeOf(TAG_RADIOPHARMACEUTICAL_INFO_SEQUENCE) <= 0)
			{
				return;
			}
			foreach (DataSet radiopharmaceutical in (object[])seriesData.get(TAG_RADIOPHARMACEUTICAL_INFO_SEQUENCE).toArray())
			{
				if (!radiopharmaceutical.contains(TAG_RADIONUCLIDE_TOTAL_DOSE) && !seriesRecord.userEnteredDose)
				{
					continue;
				}
				if (!radiopharmaceutical.contains(TAG_RADIONUCLIDE_HALF_LIFE)
					|| !radiopharmaceutical.contains(TAG_RADIOPHARMACEUTICAL_START_TIME)
					|| !seriesData.contains(TAG_DECAY_CORRECTION)
					|| !seriesData.contains(TAG_SERIES_TIME)
					|| !seriesData.contains(TAG_MANUFACTURER))
				{
					continue;
				}

				if (!seriesRecord.userEnteredDose)
				{
					seriesRecord.dose = radiopharmaceutical.getDoubleAt(TAG_RADIONUCLIDE_TOTAL_DOSE, 0, 0d);
				}
				seriesRecord.manufacturer = seriesData.getStringAt(TAG_MANUFACTURER, 0, "");
				// some GE scanners store the dose in MBq instead of Bq
				if (correctGEDose && seriesRecord.manufacturer.IndexOf("GE", StringComparison.Ordinal) >= 0 && seriesRecord.dose < 1000d)
				{
					seriesRecord.dose *= 1000000d;
				}
				seriesRecord.model = seriesData.getStringAt(TAG_MANUFACTURER_MODEL_NAME, 0, "");
				// Only Philips Allegro or Gemini models read the private scale factor that
				// calculatePixelScaleValue prefers over its own formula.
				if (seriesRecord.manufacturer.IndexOf("Philips", StringComparison.Ordinal) >= 0
					&& (seriesRecord.model.IndexOf("Allegro", StringComparison.Ordinal) >= 0 || seriesRecord.model.IndexOf("Gemini", StringComparison.Ordinal) >= 0))
				{
					readPrivatePhilipsAttributesFromP10(seriesRecord);
				}
				seriesRecord.radionuclideHalfLife = radiopharmaceutical.getDoubleAt(TAG_RADIONUCLIDE_HALF_LIFE, 0, 0d);
				seriesRecord.radionuclideStartTime = radiopharmaceutical.getStringAt(TAG_RADIOPHARMACEUTICAL_START_TIME, 0, "");
				seriesRecord.decayCorrection = seriesData.getStringAt(TAG_DECAY_CORRECTION, 0, "");
				seriesRecord.seriesTime = seriesData.getStringAt(TAG_SERIES_TIME, 0, "");
				seriesRecord.doseReceived = true;
				// Set only after half-life, start time, decay correction and series time are
				// filled in, because decayCorrectedDose reads them from the record.
				seriesRecord.actualActivity = decayCorrectedDose(seriesRecord);
				break;
			}
		}


		private void newSuvInfoAvailable()
		{
			raiseEvent(new SuvChangeEvent(this, currentSuvMode));
		}


		/// <summary>
		/// All three scales are reset to -1 first, so a failed precondition always leaves every
		/// scale unavailable. Body weight needs weight only, while surface area and lean mass need
		/// both weight and height.
		/// </summary>
		private void calculatePixelScaleValue(SeriesSuvData seriesRecord)
		{
			seriesRecord.SUVbwScaleValue = -1d;
			seriesRecord.SUVlbmScaleValue = -1d;
			seriesRecord.SUVbsaScaleValue = -1d;

			// Requires a positive dose and enoughDecayCorrectionInfo set to true; fillSeriesInfo
			// starts that flag as false.
			if (seriesRecord.dose <= 0d || !seriesRecord.enoughDecayCorrectionInfo)
			{
				return;
			}

			bool hasBodyWeight = false;
			bool hasLeanBodyMass = false;
			bool hasBodySurfaceArea = false;
			double bodyWeight = 0d;
			double leanBodyMass = 0d;
			double bodySurfaceArea = 0d;
			double weight = seriesRecord.patientWeight;
			double height = seriesRecord.patientHeight;

			if (weight > 0d)
			{
				bodyWeight = weight;
				hasBodyWeight = true;
			}
			if (weight > 0d && height > 0d)
			{
				// Weight is in kg and height in cm. Example: 80 kg and 180 cm give 6.44 * 43.17 *
				// 0.007184 ≈ 2.0, then times 10 ≈ 20.0.
				bodySurfaceArea = Math.Pow(weight, 0.425) * Math.Pow(height, 0.725) * 0.007184 * 10d;
				hasBodySurfaceArea = true;

				if ("M".Equals(seriesRecord.patientSex))
				{
					// Lean body mass for males (James), with height in cm. Example: 80 kg and 180 cm
					// give 88 - 128 * (0.444)² ≈ 62.7 kg. Any sex value other than "M" or "F" leaves
					// lean body mass unset, so the LBM scale stays -1.
					leanBodyMass = 1.1 * weight - 128d * Math.Pow(weight / height, 2d);
					hasLeanBodyMass = true;
				}
				else if ("F".Equals(seriesRecord.patientSex))
				{
					// Female formula, for example 60 kg and 165 cm give 64.2 - 148 * (0.364)² ≈
					// 44.6 kg.
					leanBodyMass = 1.07 * weight - 148d * Math.Pow(weight / height, 2d);
					hasLeanBodyMass = true;
				}
			}

			// A positive Philips factor is used directly as the body-weight scale, even without a
			// weight. The other scales rescale it by lean mass or surface area over body weight,
			// and that weight is positive whenever those values exist, so the division is never by
			// zero.
			if (seriesRecord.philipsScaleFactor > 0d)
			{
				seriesRecord.SUVbwScaleValue = seriesRecord.philipsScaleFactor;
				if (hasLeanBodyMass)
				{
					seriesRecord.SUVlbmScaleValue = seriesRecord.philipsScaleFactor / bodyWeight * leanBodyMass;
				}
				if (hasBodySurfaceArea)
				{
					seriesRecord.SUVbsaScaleValue = seriesRecord.philipsScaleFactor / bodyWeight * bodySurfaceArea;
				}
			}
			else
			{
				if (hasBodyWeight)
				{
					// Kilograms times 1000 give grams per unit of activity. Example: 70 kg and
					// 370,000,000 give 70 / 3.7e8 * 1000 ≈ 1.89e-4.
					seriesRecord.SUVbwScaleValue = bodyWeight / seriesRecord.actualActivity * 1000d;
				}
				if (hasLeanBodyMass)
				{
					seriesRecord.SUVlbmScaleValue = leanBodyMass / seriesRecord.actualActivity * 1000d;
				}
				if (hasBodySurfaceArea)
				{
					seriesRecord.SUVbsaScaleValue = bodySurfaceArea / seriesRecord.actualActivity * 1000d;
				}
			}
		}


		/// <summary>
		/// The first registered persistence that supports loading is the only one asked, even when
		/// it returns null; the series XML file under savePath is read only when no persistence
		/// supports loading.
		/// </summary>
		public virtual SUVLoadData loadSuvInfo(string seriesInstanceUid)
		{
			DataSet savedInfo = null;
			bool loadFromFile = true;

			if (persistenceList != null && persistenceList.size() > 0)
			{
				java.util.ListIterator iterator = persistenceList.listIterator();
				while (iterator.hasNext())
				{
					Persistence persistence = (Persistence)iterator.next();
					if (persistence != null && persistence.isLoadSupported())
					{
						logger.info("Attempting to load suv data from persistence.");
						savedInfo = persistence.load(getSeriesIdentifier(), seriesInstanceUid);
						loadFromFile = false;
						break;
					}
				}
			}

			if (loadFromFile)
			{
				// Path layout: savePath/series/<seriesInstanceUid>.xml, matching the series folder
				// created by initializeSaveDirectory.
				string fileName = savePath + java.io.File.separator + "series" + java.io.File.separator + seriesInstanceUid + ".xml";
				savedInfo = loadInfoFromFile(fileName);
			}

			SUVLoadData loadData = new SUVLoadData();
			loadData.patientSex = "";
			loadData.mode = BodyWeightString;
			loadData.patientWeight = 0d;
			loadData.patientHeight = 0d;
			loadData.dose = 0d;
			loadData.patientInfoLoaded = false;
			loadData.studyInfoLoaded = false;
			loadData.seriesInfoLoaded = false;

			if (savedInfo != null)
			{
				if (savedInfo.contains(Attributes.patSexSUV))
				{
					loadData.patientSex = savedInfo.getStringAt(Attributes.patSexSUV, 0, "");
					loadData.patientInfoLoaded = true;
				}
				if (savedInfo.contains(Attributes.patWeightSUV))
				{
					loadData.patientWeight = savedInfo.getDoubleAt(Attributes.patWeightSUV, 0, 0d);
					// Either weight or height alone marks the study data as loaded, and the
					// missing one then stays 0.
					loadData.studyInfoLoaded = true;
				}
				if (savedInfo.contains(Attributes.patHeightSUV))
				{
					loadData.patientHeight = savedInfo.getDoubleAt(Attributes.patHeightSUV, 0, 0d);
					loadData.studyInfoLoaded = true;
				}
				if (savedInfo.contains(Attributes.SUVtype))
				{
					loadData.mode = savedInfo.getStringAt(Attributes.SUVtype, 0, "");
					loadData.seriesInfoLoaded = true;
				}
				if (savedInfo.contains(Attributes.radionuclideDoseSUV))
				{
					loadData.dose = savedInfo.getDoubleAt(Attributes.radionuclideDoseSUV, 0, 0d);
					loadData.seriesInfoLoaded = true;
				}
			}
			return loadData;
		}


		private void initializeSaveDirectory()
		{
			logger.info("Save directory is [" + savePath + "].");
			initializeDirectory(new java.io.File(savePath));
			initializeDirectory(new java.io.File(savePath + java.io.File.separator + "patient"));
			initializeDirectory(new java.io.File(savePath + java.io.File.separator + "study"));
			initializeDirectory(new java.io.File(savePath + java.io.File.separator + "series"));
		}


		/// <summary>
		/// A path that exists but is a plain file stops start-up with an exception; a path that
		/// does not exist is created together with its parents.
		/// </summary>
		private void initializeDirectory(java.io.File dir)
		{
			if (dir.exists())
			{
				if (!dir.isDirectory())
				{
					throw new java.lang.IllegalStateException("Save directory specification is not a directory: " + dir.getPath());
				}
			}
			else
			{
				dir.mkdirs();
			}
		}


		/// <summary>
		/// Listeners are called one after another on the caller's thread; with no listener
		/// registered the multicaster is null and nothing happens.
		/// </summary>
		private void raiseEvent(SuvChangeEvent e)
		{
			if (multicaster == null)
			{
				return;
			}
			foreach (java.util.EventListener listener in multicaster.invocations())
			{
				((SuvManager.Listener)listener).occurred(e);
			}
		}


		/// <summary>
		/// Returns -1 for an empty or unknown UID and for any type other than the three known
		/// strings, including a null type.
		/// </summary>
		private double getSuvScaleValue(string suvType, string seriesUid)
		{
			double scaleValue = -1d;
			if (seriesUid != null && seriesUid.Length != 0 && seriesInfo.containsKey(seriesUid))
			{
				SeriesSuvData seriesRecord = (SeriesSuvData)seriesInfo.get(seriesUid);
				if (BodyWeightString.Equals(suvType))
				{
					scaleValue = seriesRecord.SUVbwScaleValue;
				}
				else if (LeanBodyMassString.Equals(suvType))
				{
					scaleValue = seriesRecord.SUVlbmScaleValue;
				}
				else if (BodySurfaceAreaString.Equals(suvType))
				{
					scaleValue = seriesRecord.SUVbsaScaleValue;
				}
			}
			return scaleValue;
		}


		/// <summary>
		/// Sex is copied to records whose patient has the same name and ID, while weight and height
		/// are copied to records of the same study UID. The values are also written back to the
		/// data nodes, with height converted from cm to metres. The edited record's own study and
		/// patient are written last.
		/// </summary>
		private void updateAllSeriesRecords(SeriesSuvData seriesRecord)
		{
			DataNode study = seriesRecord.series.getParent();
			if (study == null)
			{
				return;
			}
			DataNode patient = study.getParent();
			string studyUid = study.getStringAt(TAG_STUDY_INSTANCE_UID, 0, "");
			string patientName = patient.getStringAt(TAG_PATIENT_NAME, 0, "");
			string patientId = patient.getStringAt(TAG_PATIENT_ID, 0, "");

			java.util.Iterator iterator = seriesInfo.values().iterator();
			while (iterator.hasNext())
			{
				SeriesSuvData otherRecord = (SeriesSuvData)iterator.next();
				if (otherRecord == seriesRecord)
				{
					continue;
				}
				DataNode otherStudy = otherRecord.series.getParent();
				DataNode otherPatient = otherStudy.getParent();
				string otherPatientName = otherPatient.getStringAt(TAG_PATIENT_NAME, 0, "");
				string otherPatientId = otherPatient.getStringAt(TAG_PATIENT_ID, 0, "");
				string otherStudyUid = otherStudy.getStringAt(TAG_STUDY_INSTANCE_UID, 0, "");

				if (patientName.Equals(otherPatientName) && patientId.Equals(otherPatientId))
				{
					otherRecord.patientSex = seriesRecord.patientSex;
					otherPatient.setAt(TAG_PATIENT_SEX, 0, otherRecord.patientSex);
				}
				if (studyUid.Equals(otherStudyUid))
				{
					otherRecord.patientWeight = seriesRecord.patientWeight;
					otherRecord.patientHeight = seriesRecord.patientHeight;
					DataSet otherStudyData = otherStudy;
					otherStudyData.beginUpdate();
					otherStudyData.setAt(TAG_PATIENT_WEIGHT, 0, otherRecord.patientWeight);
					otherStudyData.setAt(TAG_PATIENT_SIZE, 0, otherRecord.patientHeight / 100d);
					otherStudyData.endUpdate();
				}
			}

			DataSet studyData = study;
			studyData.beginUpdate();
			studyData.setAt(TAG_PATIENT_SIZE, 0, seriesRecord.patientHeight / 100d);
			studyData.setAt(TAG_PATIENT_WEIGHT, 0, seriesRecord.patientWeight);
			studyData.endUpdate();
			patient.setAt(TAG_PATIENT_SEX, 0, seriesRecord.patientSex);
		}


		/// <summary>
		/// Only images whose source series has modality "PT" get a factor; any other image, a null
		/// image or a missing series yields -1.
		/// </summary>
		public virtual double getSuvScaleValue(DataSet image)
		{
			double scaleValue = -1d;
			if (image != null)
			{
				DataNode series = DataModelUtil.getSourceSeriesFromImage((DataNode)image);
				if (series != null)
				{
					string modality = series.getStringAt(TAG_MODALITY, 0, "");
					if (modality.Equals("PT"))
					{
						string seriesUid = series.getStringAt(TAG_SERIES_INSTANCE_UID, 0, "");
						scaleValue = getSuvScaleValue(currentSuvMode, seriesUid);
					}
				}
			}
			return scaleValue;
		}


		public virtual string getSuvType()
		{
			return currentSuvMode;
		}


		/// <summary>
		/// An unknown or null type falls back to the stored defaultSUVtype preference, or to body
		/// weight when that preference is not set; listeners are notified in both cases.
		/// </summary>
		public virtual void setSuvType(string newType)
		{
			if (BodyWeightString.Equals(newType) || LeanBodyMassString.Equals(newType) || BodySurfaceAreaString.Equals(newType))
			{
				currentSuvMode = newType;
			}
			else
			{
				currentSuvMode = Preference.getString(java.lang.Class.FromType(typeof(Root)), "defaultSUVtype", BodyWeightString);
			}
			newSuvInfoAvailable();
		}


		/// <summary>
		/// Does nothing for a null UI, a null or empty UID, or a series without a record. Dialog
		/// results 1 and 2 apply the entered values, 2 also saves them, and any other result leaves
		/// the record untouched.
		/// </summary>
		public virtual void requestSuvInfo(SuvUI ui, string seriesUid, DataNode currentImage)
		{
			if (ui == null || seriesUid == null)
			{
				return;
			}
			SeriesSuvData seriesRecord = null;
			if (seriesUid.Length != 0 && seriesInfo.containsKey(seriesUid))
			{
				seriesRecord = (SeriesSuvData)seriesInfo.get(seriesUid);
			}
			if (seriesRecord == null)
			{
				return;
			}

			SuvUI.SUVdata shownData = new SuvUI.SUVdata();
			shownData.mode = currentSuvMode;
			shownData.patientSex = seriesRecord.patientSex;
			shownData.patientWeight = seriesRecord.patientWeight;
			shownData.patientHeight = seriesRecord.patientHeight;
			// The dialog shows the dose divided by a million, so 370,000,000 appears as 370.
			shownData.dose = seriesRecord.dose / 1000000d;
			shownData.philips = seriesRecord.philipsScaleFactor > 0d;
			ui.setInfo(shownData);

			int result = ui.showUI();
			if (result != 1 && result != 2)
			{
				return;
			}

			SuvUI.SUVdata enteredData = ui.getInfo();
			seriesRecord.patientSex = enteredData.patientSex;
			seriesRecord.patientWeight = enteredData.patientWeight;
			seriesRecord.patientHeight = enteredData.patientHeight;
			// Scaled back in place, so saveSuvInfo receives the dose in the same units as the
			// record.
			enteredData.dose = enteredData.dose * 1000000d;
			seriesRecord.dose = enteredData.dose;
			updateAllSeriesRecords(seriesRecord);

			// A changed dose is marked user-entered. The decay-corrected activity is recomputed
			// from it when header timing was found before; otherwise the header and then the P10
			// path are tried again, and they keep the user's dose.
			if (seriesRecord.dose != shownData.dose * 1000000d)
			{
				seriesRecord.userEnteredDose = true;
				if (seriesRecord.doseReceived)
				{
					seriesRecord.actualActivity = decayCorrectedDose(seriesRecord);
				}
				else
				{
					getDoseFromSeries(seriesRecord);
					if (!seriesRecord.doseReceived && currentImage != null)
					{
						getDoseFromP10Series(currentImage, seriesRecord);
					}
				}
			}
			calculatePixelScaleValue(seriesRecord);
			newSuvInfoAvailable();

			if (result == 2)
			{
				saveSuvInfo(enteredData, seriesUid);
			}
		}


		public virtual void addListener(SuvManager.Listener listener)
		{
			if (listener == null)
			{
				return;
			}
			if (multicaster == null)
			{
				multicaster = new EventMulticaster();
			}
			multicaster.add(listener);
		}


		/// <summary>
		/// The multicaster is dropped once empty, so raiseEvent can return early when no listener
		/// is left.
		/// </summary>
		public virtual void removeListener(SuvManager.Listener listener)
		{
			if (listener != null && multicaster != null)
			{
				multicaster.remove(listener);
				if (multicaster.isEmpty())
				{
					multicaster = null;
				}
			}
		}


		public virtual void start()
		{
		}


		public virtual void stop()
		{
		}


		/// <summary>
		/// Persistences are consulted in the order added; loadSuvInfo stops at the first one that
		/// supports loading.
		/// </summary>
		public virtual void addPersistence(Persistence persistence)
		{
			if (persistenceList == null)
			{
				persistenceList = new java.util.ArrayList();
			}
			persistenceList.add(persistence);
		}


		public virtual void removePersistence(Persistence persistence)
		{
			if (persistenceList != null)
			{
				persistenceList.remove(persistence);
			}
		}


		public virtual void setPersistenceList(java.util.List persistenceList)
		{
			this.persistenceList = persistenceList;
		}


		public virtual java.util.List getPersistenceList()
		{
			return persistenceList;
		}


		private string[] getPatientIdentifier()
		{
			return getIdentifier("patient");
		}


		private string[] getStudyIdentifier()
		{
			return getIdentifier("study");
		}


		private string[] getSeriesIdentifier()
		{
			return getIdentifier("series");
		}


		/// <summary>
		/// Appends the level name to the base identifier; for example {"a","b"} with "series" gives
		/// {"a","b","series"}.
		/// </summary>
		private string[] getIdentifier(string id)
		{
			string[] result = new string[identifier.Length + 1];
			Array.Copy(identifier, result, identifier.Length);
			result[identifier.Length] = id;
			return result;
		}


		/// <summary>
		/// Working record for one series; a scale value of -1 means that SUV type cannot be
		/// computed for it.
		/// </summary>
		private class SeriesSuvData
		{
			public DataNode sourceImage;
			public DataNode series;
			public string manufacturer;
			public string model;
			public string patientSex;
			public double patientWeight;
			public double patientHeight;
			public double dose;
			public bool doseReceived;
			public bool userEnteredDose;
			public string decayCorrection;
			public double radionuclideHalfLife;
			public string radionuclideStartTime;
			public string seriesTime;
			public double actualActivity;
			public double philipsScaleFactor;
			public double SUVbwScaleValue;
			public double SUVlbmScaleValue;
			public double SUVbsaScaleValue;
			public bool enoughDecayCorrectionInfo;
		}


		/// <summary>
		/// The three flags tell fillSeriesInfo which groups of saved values to prefer over header
		/// values: patient sex, study weight and height, or series type and dose.
		/// </summary>
		public class SUVLoadData : SuvUI.SUVdata
		{
			public bool patientInfoLoaded;
			public bool studyInfoLoaded;
			public bool seriesInfoLoaded;
		}


		public class DataViewChangeListener : DataSource.ChangeListener
		{
			private SuvMgr owner;

			public DataViewChangeListener(SuvMgr owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Any change in a watched source rebuilds every record, not only the affected series.
			/// </summary>
			public virtual void occurred(DataSource dataSource, DataSource.ChangeEvent changeEvent)
			{
				owner.refreshInfo();
			}
		}
	}
}
