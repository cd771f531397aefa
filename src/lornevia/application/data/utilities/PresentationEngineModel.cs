/*
 * Holds a lazily bound LocaleResourceManager and builds the list of configuration file paths to
 * read for a named file. It adds per-configuration variants when an application configuration is
 * bound.
 */
using System;

using com.ms.vjsharp;

using lornevia;
using lornevia.application.core;
using lornevia.application.core.utilities;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.toolkit;
using lornevia.util;

using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.data.utilities
{

	public sealed class PresentationEngineModel
	{

		public PresentationEngineModel()
		{
		}

		/// <summary>
		/// A one-element array that serves as both the holder and the lock for the check-lock-check
		/// binding in getLrmInstance.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

		private static LocaleResourceManager getLrmInstance()
		{
			if (PresentationEngineModel.lrm[0] == null)
			{
				lock (PresentationEngineModel.lrm)
				{
					if (PresentationEngineModel.lrm[0] == null)
					{
						PresentationEngineModel.lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			return PresentationEngineModel.lrm[0];
		}


		private static string[] expandFiles(string directory, string file)
		{
			string[] fileToRead = null;
			// Drops the last four characters. Directory cfg, file main.xml and configuration site
			// give cfg/main.xml, cfg/main.layouts.xml, cfg/main.site.xml and
			// cfg/main.layouts.site.xml; without a configuration only the first two are returned.
			string baseFile = file.Substring(0, (0) + (file.Length - 4));
			string configurationPath = !ContextBroker.isBound("@Application.Configuration") ? null : (string)ContextBroker.bindToObject("@Application.Configuration");
			if (configurationPath != null && !String.Equals(configurationPath, ""))
			{
				fileToRead = new string[4];
			}
			else
			{
				fileToRead = new string[2];
			}
			fileToRead[0] = !ResourceHandler.isResource(file) ? new StringBuffer(directory).append('/').append(file).ToString() : file;
			fileToRead[1] = new StringBuffer().append(directory).append("/").append(baseFile).append(".layouts.xml").ToString();
			if (fileToRead.Length == 4)
			{
				fileToRead[2] = new StringBuffer().append(directory).append("/").append(baseFile).append(".").append(configurationPath).append(".xml").ToString();
				fileToRead[3] = new StringBuffer().append(directory).append("/").append(baseFile).append(".layouts.").append(configurationPath).append(".xml").ToString();
			}
			return fileToRead;
		}
	}
}
