/*
 * Builds secondary-capture output for hard-copy jobs and fills in the metadata tree for the
 * generated images. The print overloads pair each protocol with an options set and complete that
 * set against the job defaults. They apply the resolution read from it to the protocol, then hand
 * everything to SCImageGenerator. The populateCluster overloads rebuild a patient, study and
 * series chain under the cluster root. They copy it from the series of the first referenced image,
 * stamp a new series UID, date and time, and create a new study when asked to or when the sources
 * span several studies. Attributes carried in the options are then spread over those nodes by the
 * nested AttributeDistributor.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.util;
using dicom = lornevia.data.dicom.Dicom;
using config = lornevia.data.Config;

namespace lornevia.imaging.hardcopy
{
	public class SecondaryCaptureJob
	{

		private ImagingContext imagingContext;
		private DataSet defaultOptions;
		private static Logger  logger;
		/// <summary>
		/// The single-slot array is both the lazily filled holder and the lock object for
		/// getLrmInstance, so the binding is looked up at most once across threads.
		/// </summary>
		private static LocaleResourceManager[] lrm = {null};
		
		static private LocaleResourceManager getLrmInstance()
		{
			lock(lrm)
			{
				if (lrm[0] == null)
					lrm[0] = (LocaleResourceManager) ContextBroker.bindToObject("#LocaleResourceManager");
			}
			
			return lrm[0];
		}

		public SecondaryCaptureJob()
		{
			imagingContext = (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
			// Model.template returns a copy of the shared static template, so each job can edit
			// its own defaults without touching the template or other jobs.
			this.defaultOptions = Model.template();
		}

		public virtual void  setDefaultPrintOptions(DataSet options)
		{
			this.defaultOptions = options;
		}

		public virtual DataSet getDefaultPrintOptions()
		{
			return this.defaultOptions;
		}

		/// <summary>
		/// Each protocols[i] is printed with options[i]. Each options set is completed in place
		/// against the job defaults, so callers see those options changed after the call.
		/// </summary>
		public virtual AsyncResult print(DataNode parent, DataCluster cluster, DataSet[] protocols, DataSet[] options)
		{
			if (protocols == null || options == null)
			{
				throw new IllegalArgumentException("protocols and options must not be null.");
			}
			
			if (protocols.Length != options.Length)
			{
				throw new IllegalArgumentException("protocols and options must be of equal length.");
			}
			
			const int RXO = 2621456;
			const int CXO = 2621457;
			int[] size = new int[]{0, 0};
			
			// Set the resolution.
			for (int i = 0; i < protocols.Length; i++)
			{
				// Completion runs before the reads below, so a resolution set only in the defaults
				// still takes effect; if neither has it, each read falls back to 512.
				options[i].complete(this.defaultOptions);
				size[0] = options[i].getIntAt(RXO, 0, 512);
				size[1] = options[i].getIntAt(CXO, 0, 512);
				ProtocolWrapper protocolWrapper = new ProtocolWrapper(protocols[i],null);
				// The wrapper is built around the caller's protocol and used only to apply the
				// resolution, so the change is made on the protocol that is then submitted.
				protocolWrapper.setResolution(size[0], size[1]);
			}
			return SCImageGenerator.submit(this.imagingContext, parent, cluster, protocols, options);
		}

		/// <summary>
		/// The same options instance is placed in every slot, so the per-protocol overload
		/// completes that one object repeatedly. Unlike the array overload, an empty protocols
		/// array is rejected here.
		/// </summary>
		public virtual AsyncResult print(DataNode parent, DataCluster cluster, DataSet[] protocols, DataSet options)
		{
			if (protocols == null || options == null || protocols.Length == 0)
			{
				throw new IllegalArgumentException("protocols and options must not be null");
			}
			
			DataSet[] sameOptionsForEachProtocol = new DataSet[protocols.Length];
			for (int i = 0; i < protocols.Length; i++)
			{
				sameOptionsForEachProtocol[i] = options;
			}
			return print(parent, cluster, protocols, sameOptionsForEachProtocol);
		}

		/// <summary>
		/// Copies the series, its study and that study's patient, then builds the chain root to
		/// patient to study to series in target. The returned cluster is target itself. The first
		/// referenced image supplies the infoset for attribute lookup, so refImageNodesList must
		/// not be empty.
		/// </summary>
		public static DataCluster populateCluster(DataCluster target, java.util.List refImageNodesList, DataNode sampleSeries, DataSet options)
		{
			DataNode srcS = sampleSeries.getParent();
			DataNode origStudy = srcS.getParent();
			DataNode node = target.getRoot(); //metadata root
			DataNode series = (DataNode) sampleSeries.copy();
			DataNode study = (DataNode) srcS.copy();
			DataNode patient = (DataNode) origStudy.copy();
			java.util.List srcSeriesList = getSourceSeriesList(refImageNodesList);

			DataEntity[] ns = options.select(".//config:Property[config:name='NewStudy']");
			// NewStudy counts as true only when the property exists and its integer value is
			// non-zero; a missing property or a value of 0 keeps the source study.
			bool newStudy = (ns.Length == 0) ? false : ((((DataSet)ns[0]).getIntAt(config.value, 0, 0) == 0) ? false : true);
			// A new study is forced when the source series do not share one study UID, patient ID
			// and patient name, even if NewStudy is off.
			bool createStudy = (newStudy) ? true : !IsOneStudy(srcSeriesList);
			
			// Prepare for insert new elements or change current elements into metadata
			DicomUIDGenerator uidGenerator = new DicomUIDGenerator();
			series.set(dicom.seriesInstanceUID, uidGenerator.getNextUID());
			series.set(dicom.seriesDate, getCurrentDate());
			
			System.String seriesTime = getCurrentTime();
			series.set(dicom.seriesTime, seriesTime);
			
			// (0020,0011) series number
			series.set(2097169, new java.lang.Integer(java.lang.Integer.parseInt(seriesTime)));
			// The description comes from the first node in the options that carries a series
			// description; without one the series gets an empty description.
			DataEntity[] seriesDescriptor = options.select(".//*[dicom:seriesDescription]");
			if (seriesDescriptor.Length == 0)
				series.set(dicom.seriesDescription, "");
			else
				series.set(dicom.seriesDescription, ((DataSet)seriesDescriptor[0]).getStringAt(dicom.seriesDescription, 0, ""));
			
			// When joining the existing study, the copied study keeps the source study UID, date
			// and time unchanged.
			if (createStudy)
			{
				study.set(dicom.studyInstanceUID, uidGenerator.getNextUID());
				study.set(dicom.studyDate, getCurrentDate());
				study.set(dicom.studyTime, getCurrentTime());
			}
			
			// Combine pieces containing element information together
			target.add(patient , node);
			target.add(study   , patient);
			target.add(series  , study);
			
			DataNode sourceImage = (DataNode) refImageNodesList.get(0);
			lornevia.data.model.Infoset infoset = sourceImage.infoset();
			ModalityDefinition modality = target.getSchema().getModalityDefintion("1.2.840.10008.5.1.4.1.1.7");
			DataEntity de = options;

			// The distributor gets createStudy as its replaceStudy flag, so study-level attributes
			// from the options overwrite the copied study only when a new study is being made.
			de.traverse(new AttributeDistributor(series, createStudy, study, patient, infoset, modality), null);
			
			// If neither the copy nor the options gave the series a modality, it takes the sample
			// series' modality, or "OT" when that is missing too.
			if (!series.contains(dicom.modality))
				series.setAt(dicom.modality, 0, sampleSeries.getStringAt(dicom.modality, 0, "OT"));
			
			return target;
		}

		public static DataCluster populateCluster(DataCluster target, java.util.List refImageNodesList, DataSet options)
		{
			DataNode sampleSeries = getSampleSeries(refImageNodesList);
			return populateCluster(target, refImageNodesList, sampleSeries, options);
		}
		
		public static DataCluster populateCluster(DataCluster target, java.util.List refImageNodesList, DataSet[] protocols, DataSet options)
		{
			DataNode sampleSeries = getSampleSeries(protocols, refImageNodesList);
			return populateCluster(target, refImageNodesList, sampleSeries, options);
		}
		
		/// <summary>
		/// The protocols argument is not read; the result is the same as the list-only overload.
		/// </summary>
		public static DataNode getSampleSeries(DataSet[] protocols, java.util.List sourceImagesList)
		{
			return getSampleSeries(sourceImagesList);
		}
		
		public static DataNode getSampleSeries(java.util.List sourceImagesList)
		{
			// The sample is the first distinct source series in list order; an empty image list
			// yields an empty series list, and its get(0) then fails.
			java.util.List sourceSeriesList = getSourceSeriesList(sourceImagesList);
			
			return (DataNode) sourceSeriesList.get(0);
		}
		
		/// <summary>
		/// Finds the first series whose study UID, patient ID and patient name are all non-empty
		/// and compares every other complete series against it. Series with any blank field are
		/// ignored. If no series is complete, the result is true. For example, complete series with
		/// study UIDs A and B give false, while A and a series with no patient name give true.
		/// </summary>
		static private bool IsOneStudy(java.util.List seriesList)
		{ 
			bool ret = true;
			
			// Search for the first valid element.
			System.String firstStudyInstanceUID = null;
			System.String firstPatientID = null;
			System.String firstPatientName = null;
			
			java.util.Iterator it = seriesList.iterator();
			while (it.hasNext())
			{
				DataNode series = (DataNode)it.next();
				DataNode srcStudyNode = series.getParent();
				DataNode patient = srcStudyNode.getParent();
				
				System.String studyInstanceUID = srcStudyNode.getStringAt(dicom.studyInstanceUID, 0, null);
				System.String patientID = patient.getStringAt(dicom.patientID, 0, null);
				System.String patientName = patient.getStringAt(dicom.patientName, 0, null);
				
				if (IsValidString(studyInstanceUID) && IsValidString(patientID) && IsValidString(patientName))
				{
					firstStudyInstanceUID = studyInstanceUID;
					firstPatientID = patientID;
					firstPatientName = patientName;
					break;
				}
			}
			
			// valid element is nothing
			if (firstStudyInstanceUID == null && firstPatientID == null && firstPatientName == null)
			{
				// success, ret = true;
			}
			else
			{
				// Search for the another element which is different from first valid element
				
				java.util.Iterator it2 = seriesList.iterator();
				while (it2.hasNext())
				{
					DataNode series = (DataNode) it2.next();
					DataNode srcStudyNode = series.getParent();
					DataNode patient = srcStudyNode.getParent();
					
					System.String studyInstanceUID = srcStudyNode.getStringAt(dicom.studyInstanceUID, 0, null);
					System.String patientID = patient.getStringAt(dicom.patientID, 0, null);
					System.String patientName = patient.getStringAt(dicom.patientName, 0, null);
					
					if (!IsValidString(studyInstanceUID) || !IsValidString(patientID) || !IsValidString(patientName))
					{
						continue;
					}
					else if (!studyInstanceUID.Equals(firstStudyInstanceUID) || !patientID.Equals(firstPatientID) || !patientName.Equals(firstPatientName))
					{
						ret = false;
						break;
					}
				}
			}
			
			return ret;
		}

		static private bool IsValidString(System.String str)
		{
			bool ret;
			
			if (str != null && !str.Equals(""))
				ret = true;
			else 
				ret = false;
			
			return ret;
		}
		
		public static java.util.List getSourceSeriesList(java.util.List sourceImagesList)
		{
			java.util.List ret = new java.util.ArrayList();
			
			// For rendered 3D images the series is taken from the image behind the volume
			// rendering, not from the rendered image itself; duplicates are dropped, so the order
			// is that of first appearance.
			for (int i = 0; i < sourceImagesList.size(); i++)
			{
				DataNode image = (DataNode) sourceImagesList.get(i);
				DataNode imageFromImage3D = getRender3DSourceImage(image);
				
				if (imageFromImage3D == null)
				{
					imageFromImage3D = image;
				}
				
				DataNode srcSeries = getSeriesFromImage(imageFromImage3D);
				if (srcSeries != null && !ret.contains(srcSeries))
				{
					ret.add(srcSeries);
				}
			}
			
			return ret;
		}
		
		static private DataNode getRender3DSourceImage(DataNode image)
		{
			DataView source3DDataView = getRender3DSourceDataView(image);
			
			if (source3DDataView != null)
			{
				java.util.Iterator it = source3DDataView.content().iterator();
				while(it.hasNext())
				{
					DataNode model = (DataNode) it.next();
					// Returns inside the loop, so only the first model in the view is used.
					return getImageFromImage(model);
				}
			}
			
			return null;
		}
		
		static private DataView getRender3DSourceDataView(DataNode image)
		{
			AttributeDefinition ad1 = image.infospace().getAttributeDefinition("volume:render3D");
			AttributeDefinition ad2 = image.infospace().getAttributeDefinition("volume:series");
			// Images whose infospace lacks either volume attribute definition are treated as
			// ordinary images.
			if (ad1 == null || ad2 == null)
			{
				return null;
			}
			else
			{
				Context volumeContext = (Context) ContextBroker.bindToObject("#VolumeContext");
				DataSet render3D = image.getDataSetAt(ad1.getTag(), 0, null);
				DataSet volumeSeries  = (render3D != null) ? render3D.getDataSetAt(ad2.getTag(), 0, null) : null;
				// The data view is fetched as an aspect of the volume series under the volume
				// context, using the Renderer3D series data view key.
				return (volumeSeries != null) ? (DataView) volumeSeries.aspects(volumeContext).get(Renderer3D_RenderContext_Series_dataView) : null;
			}
		}
		
		static private System.String getCurrentDate()
		{
			// Produces the date as a four-digit year followed by a zero-padded month and day, so
			// month 3 and day 5 become "03" and "05". Calendar months count from zero, hence the
			// +1.
			java.util.Calendar c = java.util.Calendar.getInstance(java.util.TimeZone.getDefault());
			int day = c.get(java.util.Calendar.DATE);
			int month = c.get(java.util.Calendar.MONTH) + 1;
			int year = c.get(java.util.Calendar.YEAR);
			
			System.String monthText = null;
			System.String dayText = null;
			System.String date;
			if (month < 10)
				monthText = new java.lang.StringBuffer().append("0").append(java.lang.Integer.toString(month)).ToString();
			else
				monthText = java.lang.Integer.toString(month);
			
			if (day < 10)
				dayText = new java.lang.StringBuffer().append("0").append(java.lang.Integer.toString(day)).ToString();
			else
				dayText = java.lang.Integer.toString(day);
			
			date = new java.lang.StringBuffer().append(java.lang.Integer.toString(year)).append(monthText).append(dayText).ToString();
			return date;
		}
		
		/// <summary>
		/// Produces HHmmss in the default time zone, each field zero-padded to two digits, so
		/// 9:30:15 gives "093015".
		/// </summary>
		static private System.String getCurrentTime()
		{
			System.String seriesTime;
			
			java.util.Calendar c = java.util.Calendar.getInstance(java.util.TimeZone.getDefault());
			int hour = c.get(java.util.Calendar.HOUR_OF_DAY);
			int minute = c.get(java.util.Calendar.MINUTE);
			int second = c.get(java.util.Calendar.SECOND);
			
			System.String secondText = null;
			System.String minuteText = null;
			System.String hourText = null;
			
			if (hour < 10)
				hourText = new java.lang.StringBuffer().append("0").append(java.lang.Integer.toString(hour)).ToString();
			else
				hourText = java.lang.Integer.toString(hour);
			
			if (minute < 10)
				minuteText = new java.lang.StringBuffer().append("0").append(java.lang.Integer.toString(minute)).ToString();
			else
				minuteText = java.lang.Integer.toString(minute);
			
			if (second < 10)
				secondText = new java.lang.StringBuffer().append("0").append(java.lang.Integer.toString(second)).ToString();
			else
				secondText = java.lang.Integer.toString(second);

			seriesTime = new java.lang.StringBuffer().append(hourText).append(minuteText).append(secondText).ToString();
			return seriesTime;
		}
		
		static private DataNode getSeriesFromImage(DataNode image)
		{
			DataNode srcImage = getImageFromImage(image);
			DataNode srcSeries = (srcImage != null) ? srcImage.getParent() : null;
			
			return srcSeries;
		}
		
		static private DataNode getImageFromImage(DataNode image)
		{
			// When the node includes that attribute, its parent is taken as the image, so the
			// series returned by getSeriesFromImage is one level higher; otherwise the node is
			// used as is.
			return (image.includes(536940669)) ? image.getParent() : image;
		}
		
		/// <returns> Memberwise shallow copy of the object. </returns>
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>Creates a string that represents the current object.
		/// @returns A string that represents the current object.
		/// </summary>
		public override System.String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
		private class AttributeDistributor : DataEntity.TraverseHandler
		{
			public DataNode foreign;
			public readonly bool replaceStudy;
			public readonly lornevia.data.model.Infoset infoset;
			public readonly ModalityDefinition modality;
			public readonly DataNode patient;
			public readonly DataNode series;
			public readonly DataNode study;
			/// <summary>
			/// Each attribute met while traversing the options goes to the first of series, study
			/// (only when replaceStudy is set) and patient whose definition gives it affinity 1.
			/// Other entities are ignored.
			/// </summary>
			public virtual System.Object handle(DataEntity entity, System.Object relay, java.util.List path)
			{
				if (entity is DataAttribute)
				{
					//  Distribute original element information into ser info module, study info module, etc
					DataAttribute da = (DataAttribute)entity;
					if (this.belongs(da, this.series))
						this.series.set(da);
					else if (this.replaceStudy && this.belongs(da, this.study))
						this.study.set(da);
					else if (this.belongs(da, this.patient))
						this.patient.set(da);
					else if (this.foreign != null)
						this.foreign.set(da);
				}
				return null;
			}

			private bool belongs(DataAttribute da, DataNode n)
			{
				AttributeDefinition attributeDefinition = this.infoset.getAttributeDefinition(da.definition().getName());
				
				bool ret;
				// Attributes unknown to the source image's infoset belong nowhere and leave
				// foreign unchanged.
				if (attributeDefinition == null)
					ret = false;
				else if (attributeDefinition.getAffinity(this.modality, n.definition()) == 1)
					ret = true;
				else
				{
					if (attributeDefinition.getAffinity(this.modality, n.definition()) == - 1)
						this.foreign = n;
					ret = false;
				}

				return ret;
			}

			public AttributeDistributor(DataNode series, bool replaceStudy, DataNode study, DataNode patient, lornevia.data.model.Infoset infoset, ModalityDefinition modality)
			{
				this.series = series;
				this.replaceStudy = replaceStudy;
				this.study = study;
				this.patient = patient;
				this.infoset = infoset;
				this.modality = modality;
				foreign = null;
			}
			
			/// <returns> Memberwise shallow copy of the object. </returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Creates a string that represents the current object.
			/// @returns A string that represents the current object.
			/// </summary>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}
		[com.ms.vjsharp.cor.JavaFlags(41)]
		public class Model
		{
			[com.ms.vjsharp.cor.JavaFlags(25)]
			static public DataSet template()
			{
				return (DataSet) _template.copy();
			}

			public Model()
			{
			}
			/// <returns> Memberwise shallow copy of the object. </returns>
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>Creates a string that represents the current object.
			/// @returns A string that represents the current object.
			/// </summary>
			public override System.String ToString()
			{
				return ObjectImpl.jloToString(this);
			}

		}
		/// <summary>
		/// Built once when the class is initialised; template() hands out copies so this instance
		/// is never edited.
		/// </summary>
		private static readonly DataSet _template = newTemplate();

		/// <summary>
		/// The default job: job options in which captures join the source study, and empty sheet
		/// options.
		/// </summary>
		private static DataSet newTemplate()
		{
			Infospace infospace = ContextBroker.infospace();
			DataSet template = infospace.createDataSet(Config.Element);
			DataSet jobOptions = infospace.createDataSet(Job.Model.JobOptions);
			ConfigHelper.setProperty(jobOptions, Config._int, "NewStudy", new int[] { 0 });
			template.set(Job.Model.jobOptions, jobOptions);
			template.set(Job.Model.sheetOptions, infospace.createDataSet(Job.Model.SheetOptions));
			return template;
		}
		/// <summary>
		/// Aspect key that getRender3DSourceDataView uses to look up the data view of a volume
		/// series.
		/// </summary>
		private static readonly int Renderer3D_RenderContext_Series_dataView = lornevia.imaging.volume.Renderer3D.RenderContext.Series.dataView;
	}
}
