using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.dbs;
using lornevia.data.dicom;
using lornevia.data.model;
using lornevia.toolkit.database;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// The connection of the study list to its data source (the local DbS database or a folder of
	/// part 10 files) and the edits of the database: deleting studies and series, editing and
	/// merging patients and marking the review state of studies. Each edit is audited.
	/// </summary>
	public abstract partial class StudyListBrowserCore
	{
		// DbS keys: the study's and the patient's record ids as the Study table holds them, the
		// patient's id in the Patient table and the series id in the Series and Image tables.
		private const int STUDY_SID = 0x00210010;
		private const int STUDY_PID = 0x00210020;
		private const int PATIENT_PID = 0x00110010;
		private const int SERIES_ID = 0x00310010;
		private const int IMAGE_SERIES_ID = 0x0028FF02;
		private const int REVIEW_STATUS = 0x00652093;

		private DbsUpdateWorker updateWorker;

		/// <summary>Opens the local database (DbS on DbPort, root DbRoot) and browses it.</summary>
		private void connectDataSource()
		{
			try
			{
				connection = new DatabaseConnection("localhost:" + dbsport, postmaster, dbroot, (java.io.Reader)null);
				connection.setAutoshutdown(dbsAutoShutdown, 0);
				DbsNavigator navigator = new DbsNavigator(new DataCluster(ContextBroker.infospace()), errorHandler, connection);
				navigator.setResolver(new CdmNodeResolver(this));
				dsNavigator = navigator;
				observeDbs();
			}
			catch (System.Exception e)
			{
				logger.error("Could not connect to the study database at localhost:" + dbsport + " (" + e.Message + ").");
				connection = null;
				dsNavigator = null;
			}
		}

		/// <summary>Browses the part 10 files found in a folder (and its sub-folders when so set).</summary>
		public virtual void connectDataSource(string path)
		{
			java.util.List files = new java.util.ArrayList();
			collectFiles(new java.io.File(path), files);
			if (files.size() == 0)
				return;
			new FileDataSourceLoader(this, files);
			refresh(Change.DataSource, "LOCAL");
		}

		private void collectFiles(java.io.File folder, java.util.List files)
		{
			java.io.File[] entries = folder.listFiles();
			for (int i = 0; entries != null && i < entries.Length; i++)
			{
				if (entries[i].isDirectory())
				{
					if (recurseFolders)
						collectFiles(entries[i], files);
				}
				else
				{
					files.add(entries[i].getAbsolutePath());
				}
			}
		}

		/// <summary>
		/// Loads the images of a study XML (PATIENTS/PATIENT/STUDY/SERIES/IMAGE, the file of each
		/// image in T00041500), or hands the XML on the output port when the output is not loaded
		/// here.
		/// </summary>
		public virtual void LoadImages(string xml, bool append)
		{
			if (getOutputMode().Equals("none", System.StringComparison.OrdinalIgnoreCase))
			{
				System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(xml);
				System.Xml.XmlNodeList images = doc.SelectNodes("//IMAGE[@T00041500]");
				string[] p10s = new string[images.Count];
				for (int i = 0; i < images.Count; i++)
					p10s[i] = images.Item(i).Attributes.GetNamedItem("T00041500").Value;
				LoadImages(p10s, append);
				return;
			}
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 0);
			if (!append)
				outputPortKey.clear();
			outputPortKey.connect(System.Convert.ToString(id++), xml);
			getModel().setAt(StudyListBrowser.Model.loadComplete, 0, 1);
		}

		private string getSeriesUidFromImage(Record imageRecord)
		{
			RetrieveCommand.Result values = new RetrieveCommand(imageRecord.table()).add(Dicom.SeriesUid).retrieve(imageRecord);
			sync(values);
			DataAttribute uid = values.get(ContextBroker.infospace().getAttributeDefinition(Dicom.SeriesUid));
			return uid == null ? null : uid.toDcmString();
		}

		private RecordInfo retrieveRecordInfo(string seriesUid)
		{
			Record series = findRecord("Series", Dicom.SeriesUid, seriesUid);
			if (series == null)
				return null;
			RetrieveCommand.Result values = new RetrieveCommand(series.table()).add(Dicom.StudyUid).retrieve(series);
			sync(values);
			DataAttribute studyUid = values.get(ContextBroker.infospace().getAttributeDefinition(Dicom.StudyUid));
			return new RecordInfo(this, studyUid == null ? null : studyUid.toDcmString(), seriesUid);
		}

		/// <summary>The first record of a table whose attribute has the value, or null.</summary>
		private Record findRecord(string tableName, int tag, string value)
		{
			Schema.Table table = connection.schema.table(tableName);
			StringAttribute key = new StringAttribute(ContextBroker.infospace().getAttributeDefinition(tag));
			key.set(0, value);
			SelectCommand.Result result = new SelectCommand(table).select(key);
			sync(result);
			java.util.Iterator records = (java.util.Iterator)result.state();
			return records.hasNext() ? (Record)records.next() : null;
		}

		private DataAttribute retrieve(Record record, int tag)
		{
			RetrieveCommand.Result values = new RetrieveCommand(record.table()).add(tag).retrieve(record);
			sync(values);
			return values.get(ContextBroker.infospace().getAttributeDefinition(tag));
		}

		/// <summary>Deletes the image records of a series (id of the Series table) from every image table.</summary>
		private void deleteSeriesImages(DataAttribute seriesId)
		{
			if (seriesId == null || seriesId.size() == 0)
				return;
			IntAttribute imageSeriesId = (IntAttribute)ContextBroker.infospace().createDataAttribute(IMAGE_SERIES_ID);
			imageSeriesId.add(((IntAttribute)seriesId).get(0));
			string[] tables = { "Image", "Gspss", "StructReport", "Waveform" };
			for (int t = 0; t < tables.Length; t++)
			{
				Schema.Table table = connection.schema.table(tables[t]);
				if (table == null)
					continue;
				SelectCommand.Result images = new SelectCommand(table).select(imageSeriesId);
				sync(images);
				for (java.util.Iterator i = (java.util.Iterator)images.state(); i.hasNext(); )
					((Record)i.next()).delete();
			}
		}

		public virtual void DeleteStudy(string studyUID)
		{
			if (connection == null)
				return;
			Record study = findRecord("Study", Dicom.StudyUid, studyUID);
			if (study == null)
			{
				logger.error("No study found with uid " + studyUID);
				return;
			}
			DataAttribute sid = retrieve(study, STUDY_SID);
			IntAttribute pid = (IntAttribute)retrieve(study, STUDY_PID);
			string patientName = "";
			Transaction transaction = connection.beginTransaction(Transaction.Type.UPDATE);
			try
			{
				SelectCommand.Result series = new SelectCommand(study.table()).selectChildren(sid, connection.schema.table("Series"));
				sync(series);
				for (java.util.Iterator s = (java.util.Iterator)series.state(); s.hasNext(); )
				{
					Record seriesRecord = (Record)s.next();
					deleteSeriesImages(retrieve(seriesRecord, SERIES_ID));
					seriesRecord.delete();
				}
				study.delete();
				if (pid != null && pid.size() > 0)
					deletePatientIfNoStudies(pid, study.table());
				transaction.commit();
			}
			catch (System.Exception e)
			{
				transaction.abort();
				logger.error("Could not delete study " + studyUID + " (" + e.Message + ").");
				return;
			}
			cleanUpStudy(studyUID);
			Log(2, 1, new string[] { patientName, studyUID });
		}

		public virtual void DeleteSeries(string seriesUID)
		{
			if (connection == null)
				return;
			Record series = findRecord("Series", Dicom.SeriesUid, seriesUID);
			if (series == null)
			{
				logger.error("No series found with uid " + seriesUID);
				return;
			}
			RecordInfo info = retrieveRecordInfo(seriesUID);
			Transaction transaction = connection.beginTransaction(Transaction.Type.UPDATE);
			try
			{
				deleteSeriesImages(retrieve(series, SERIES_ID));
				series.delete();
				transaction.commit();
			}
			catch (System.Exception e)
			{
				transaction.abort();
				logger.error("Could not delete series " + seriesUID + " (" + e.Message + ").");
				return;
			}
			clearImages(seriesUID);
			cleanUpSeries(seriesUID);
			Log(2, 1, new string[] { "", info == null ? "" : info.studyUid, seriesUID });
		}

		/// <summary>
		/// Gives a study a new patient identity and description. With bCreateNewPatient the patient
		/// record itself is rewritten; otherwise the study keeps its patient and only its copy of
		/// the identity changes.
		/// </summary>
		public virtual void editPatient(string studyUID, string patientID, string patientName, string studyDescription, bool bCreateNewPatient)
		{
			if (connection == null)
				return;
			Record study = findRecord("Study", Dicom.StudyUid, studyUID);
			if (study == null)
				return;
			StoreCommand studyStore = new StoreCommand(study.table());
			studyStore.set(stringAttribute(Dicom.StudyDescription, studyDescription));
			sync(studyStore.store(study));
			if (bCreateNewPatient)
			{
				IntAttribute pid = (IntAttribute)retrieve(study, STUDY_PID);
				IntAttribute patPid = (IntAttribute)ContextBroker.infospace().createDataAttribute(PATIENT_PID);
				patPid.add(pid.get(0));
				SelectCommand.Result patients = new SelectCommand(connection.schema.table("Patient")).select(patPid);
				sync(patients);
				for (java.util.Iterator p = (java.util.Iterator)patients.state(); p.hasNext(); )
				{
					StoreCommand store = new StoreCommand(connection.schema.table("Patient"));
					store.set(stringAttribute(Dicom.PatMrn, patientID));
					store.set(stringAttribute(Dicom.PatName, patientName));
					sync(store.store((Record)p.next()));
				}
			}
			Log(2, 5, new string[] { patientName, studyUID });
		}

		/// <summary>Moves a study to the patient with the given identity; false when there is no such patient.</summary>
		public virtual bool mergePatients(string sourceStudyUID, string destPatientID, string destPatientName, string charset)
		{
			if (connection == null)
				return false;
			Record study = findRecord("Study", Dicom.StudyUid, sourceStudyUID);
			Schema.Table patientTable = connection.schema.table("Patient");
			SelectCommand.Result patients = new SelectCommand(patientTable).select(stringAttribute(Dicom.PatMrn, destPatientID));
			sync(patients);
			Record dest = null;
			for (java.util.Iterator p = (java.util.Iterator)patients.state(); dest == null && p.hasNext(); )
			{
				Record candidate = (Record)p.next();
				DataAttribute name = retrieve(candidate, Dicom.PatName);
				if (name != null && name.toDcmString().Equals(destPatientName))
					dest = candidate;
			}
			if (study == null || dest == null)
				return false;
			IntAttribute oldPid = (IntAttribute)retrieve(study, STUDY_PID);
			IntAttribute destPid = (IntAttribute)retrieve(dest, PATIENT_PID);
			IntAttribute newPid = (IntAttribute)ContextBroker.infospace().createDataAttribute(STUDY_PID);
			newPid.add(destPid.get(0));
			StoreCommand store = new StoreCommand(study.table());
			store.set(newPid);
			sync(store.store(study));
			deletePatientIfNoStudies(oldPid, study.table());
			Log(2, 5, new string[] { destPatientName, sourceStudyUID });
			return true;
		}

		public virtual void markStudy(string studyUID, StudyListBrowser.MarkType type)
		{
			if (connection == null || type == null)
				return;
			Record study = findRecord("Study", Dicom.StudyUid, studyUID);
			if (study == null)
				return;
			DataAttribute old = retrieve(study, REVIEW_STATUS);
			StoreCommand store = new StoreCommand(study.table());
			store.set(stringAttribute(REVIEW_STATUS, type.ToString()));
			sync(store.store(study));
			Log(2, 3, new string[] { "", studyUID, "", old == null ? "" : old.toDcmString(), type.ToString() });
		}

		private StringAttribute stringAttribute(int tag, string value)
		{
			StringAttribute attr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition(tag));
			attr.set(0, value);
			return attr;
		}
	}
}
