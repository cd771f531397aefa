/*
 * Builds the absolute path of a configuration file: a folder setting is looked up, made absolute,
 * and the given file name is appended.
 */
using System;
using System.Windows.Forms;

using lornevia.core;
using lornevia.util;

using lornevia.application.core.utilities;

namespace lornevia.application.ui.studylistbrowser
{
	/// <summary>
	/// Utilitiy class bundling methods needed for EUM1 config and others.
	/// </summary>
	public class ConfigUtil
	{
		public ConfigUtil()
		{

		}

		public static String SPECIFIC_LOCATION_DEFAULT = "data/config";
		public static String STUDYLISTBROWSER_PREFERENCE = "data/config";

		public static String GetFile(String strFileName)
		{
			// The lookup is passed this class, the STUDYLISTBROWSER_PREFERENCE key and
			// SPECIFIC_LOCATION_DEFAULT as the fallback folder.
			String strValue = Preference.getString(java.lang.Class.FromType(typeof(ConfigUtil)), STUDYLISTBROWSER_PREFERENCE, SPECIFIC_LOCATION_DEFAULT);
			return lornevia.application.core.utilities.Locator.getAbsolutePath(strValue) + "/" + strFileName;
		}

	}
}
