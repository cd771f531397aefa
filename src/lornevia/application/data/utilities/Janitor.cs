using System;
using System.IO;

using com.ms.vjsharp;

using lornevia.application.core;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.util;

using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.data.utilities
{
	public sealed class Janitor
	{
		public const string SUV_PATH_PREFERENCE = "SuvDirectory";

		public const string HOTSPOT_PATH_PREFERENCE = "HotSpotsDirectory";

		public const string REGISTRATION_PATH_PREFERENCE = "RegistrationDirectory";

		public const string SAVE_EXTENSION = ".xml";

		public const string SUV_PATH_DEFAULT = "data/suvdata";

		public const string HOTSPOT_PATH_DEFAULT = "data/hotspots";

		public const string REGISTRATION_PATH_DEFAULT = "data/registration";

		public const string SUV_ID_PREFERENCE = "SuvIdentifier";

		public const string HOTSPOT_ID_PREFERENCE = "HotSpotsIdentifier";

		public const string REGISTRATION_ID_PREFERENCE = "RegistrationIdentifier";

		public const string REGISTRATION_POINTS_ID_PREFERENCE = "RegistrationPointsIdentifier";

		public const string SUV_ID_DEFAULT = "data/suvdata";

		public const string HOTSPOT_ID_DEFAULT = "data/hotspots";

		public const string REGISTRATION_ID_DEFAULT = "data/registration";

		public const string REGISTRATION_POINTS_ID_DEFAULT = "data/registration/points";

		/// <summary> Removes any files tied to this study. The study is uniquely identified by
		/// the uid generated for the study.
		/// 
		/// </summary>
		/// <param name="String">: studyInstanceUid - The unique lornevia id of the study.
		/// 
		/// </param>
		public static void cleanUpStudy(string studyInstanceUid)
		{
			//remove any suv data
			string suvPath = Locator.getAbsolutePath(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.SUV_PATH_PREFERENCE,Janitor.SUV_PATH_DEFAULT));
			// The study-level file is named uid + ".xml" inside the configured SUV directory.
			string fullFileName = new StringBuffer().append(suvPath).append(java.io.File.separator).append(studyInstanceUid).append(".xml").ToString();
			if (FileSystemUtil.isFile(fullFileName))
			{
				FileSystemUtil.deleteFile(fullFileName);
			}

			//remove any suv datasets
			suvPath = Locator.getAbsolutePath(new StringBuffer().append(Locator.getApplicationDataPath()).append(java.io.File.separator).append(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.SUV_ID_PREFERENCE,Janitor.SUV_ID_DEFAULT)).ToString());
			string dirName = new StringBuffer().append(suvPath).append(java.io.File.separator).append(studyInstanceUid).ToString();
			if (FileSystemUtil.isDir(dirName))
			{
				FileSystemUtil.deleteDir(dirName);
			}
		}


		/// <summary> Removes any files tied to this series. The series is uniquely identified by
		/// the uid generated for the series.
		/// 
		/// </summary>
		/// <param name="String">: seriesInstanceUid - The unique lornevia id of the Series.
		/// 
		/// </param>
		public static void cleanUpSeries(string seriesInstanceUid)
		{
			//remove any hotspot data
			string hspPath = Locator.getAbsolutePath(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.HOTSPOT_PATH_PREFERENCE,Janitor.HOTSPOT_PATH_DEFAULT));
			string fullFileName = new StringBuffer().append(hspPath).append(java.io.File.separator).append(seriesInstanceUid).append(".xml").ToString();
			if (FileSystemUtil.isFile(fullFileName))
			{
				FileSystemUtil.deleteFile(fullFileName);
			}

			//remove any hotspot data sets
			hspPath = Locator.getAbsolutePath(new StringBuffer().append(Locator.getApplicationDataPath()).append(java.io.File.separator).append(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.HOTSPOT_ID_PREFERENCE,Janitor.HOTSPOT_ID_DEFAULT)).ToString());
			string dirName = new StringBuffer().append(hspPath).append(java.io.File.separator).append(seriesInstanceUid).ToString();
			if (FileSystemUtil.isDir(dirName))
			{
				FileSystemUtil.deleteDir(dirName);
			}

			//remove any Registration DataViews
			hspPath = Locator.getAbsolutePath(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.REGISTRATION_PATH_PREFERENCE,Janitor.REGISTRATION_PATH_DEFAULT));
			fullFileName = new StringBuffer().append(hspPath).append(java.io.File.separator).append(seriesInstanceUid).append(".xml").ToString();
			if (FileSystemUtil.isFile(fullFileName))
			{
				FileSystemUtil.deleteFile(fullFileName);
			}

			//remove any registration datasets
			hspPath = Locator.getAbsolutePath(new StringBuffer().append(Locator.getApplicationDataPath()).append(java.io.File.separator).append(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.REGISTRATION_ID_PREFERENCE,Janitor.REGISTRATION_ID_DEFAULT)).ToString());
			dirName = new StringBuffer().append(hspPath).append(java.io.File.separator).append(seriesInstanceUid).ToString();
			if (FileSystemUtil.isDir(dirName))
			{
				FileSystemUtil.deleteDir(dirName);
			}

			// The default for the points folder lies inside the registration folder. If that
			// parent folder was deleted by the step above, this folder no longer exists and the
			// step does nothing.
			hspPath = Locator.getAbsolutePath(new StringBuffer().append(Locator.getApplicationDataPath()).append(java.io.File.separator).append(Preference.getString(java.lang.Class.FromType(typeof(Janitor)),Janitor.REGISTRATION_POINTS_ID_PREFERENCE,Janitor.REGISTRATION_POINTS_ID_DEFAULT)).ToString());
			dirName = new StringBuffer().append(hspPath).append(java.io.File.separator).append(seriesInstanceUid).ToString();
			if (FileSystemUtil.isDir(dirName))
			{
				FileSystemUtil.deleteDir(dirName);
			}
		}


		/// <summary> Deletes the specified file
		/// 
		/// </summary>
		/// <param name="String">: String - The name of the file to delete.
		/// 
		/// </param>
		public static void deleteFile(string fileName)
		{
			// A missing file is ignored, and the return value of delete is not checked.
			java.io.File oFile = new java.io.File(fileName);

			if (oFile.exists())
			{
				oFile.delete();
			}
		}
	}
}
