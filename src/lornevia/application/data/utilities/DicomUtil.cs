/*
 * Turns DICOM person names into display strings. parsePersonName spreads a name into a fixed
 * 15-slot array, and personNameToDisplay joins the non-empty slots chosen by an index list with
 * single spaces. parseNameFormat builds such an index list from a text setting and returns an
 * empty array for bad input, which personNameToDisplay then replaces with the default order.
 * Warnings about malformed names go through a logger created on first use.
 */
using System;

using lornevia.util;

using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.data.utilities
{
	public sealed class DicomUtil
	{
		private static readonly Char[] componentDelimeters = new Char[]{'='};

		private static readonly Char[] nameDelimeters = new Char[]{'^'};

		private const int MAX_NUM_COMPONENTS = 3;

		private const int NUM_NAME_PARTS = 5;

		/// <summary>
		/// Equals MAX_NUM_COMPONENTS times NUM_NAME_PARTS, the size of the parsed array, and bounds
		/// the valid format indexes.
		/// </summary>
		private const int MAX_NUM_PARTS = 15;

		/// <summary>
		/// The default order picks slots 4, 3, 0, 1, 2 of the first component, so Doe^John^Q^Dr^Jr
		/// displays as Jr Dr Doe John Q.
		/// </summary>
		private static readonly int[] defaultNameFormat = new int[]{4,3,0,1,2};

		private static lornevia.application.core.interfaces.Logger logger = null;

		public DicomUtil() {
		}

		public static string personNameToDisplay(string personName)
		{
			string name = DicomUtil.personNameToDisplay(personName,DicomUtil.defaultNameFormat);
			return name;
		}


		/// <summary>
		/// Each index in nameFormat selects one of the 15 parsed parts, and empty parts are
		/// skipped. "Doe^John" parses to part 0 "Doe" and part 1 "John", so the default format
		/// yields "Doe John".
		/// </summary>
		public static string personNameToDisplay(string personName, int[] nameFormat)
		{
			string name = "";
			var components = DicomUtil.parsePersonName(personName);
			if (nameFormat == null || nameFormat.Length == 0)
			{
				nameFormat = DicomUtil.defaultNameFormat;
			}
			for (int i = 0; i < nameFormat.Length; i += 1)
			{
				// The length test skips indexes past the last slot, and empty slots are skipped so
				// no doubled spaces appear.
				if (components.Length >= nameFormat[i] + 1 && components[nameFormat[i]].Length > 0)
				{
					if (name != "")
					{
						name = new StringBuffer().append(name).append(" ").ToString();
					}
					name = new StringBuffer().append(name).append(components[nameFormat[i]]).ToString();
				}
			}
			return name;
		}


		public static int[] parseNameFormat(string nameFormat)
		{
			int[] formatArray = new int[0];
			// A null string means the default order; a string that fails either check gives an
			// empty array rather than a partial list.
			if (nameFormat != null)
			{
				if (DicomUtil.isValidNameFormatString(nameFormat))
				{
					String[] arrayItmes = Platform.split(nameFormat,null,true);
					if (arrayItmes.Length > 0)
					{
						int[] myFormatArray = new int[arrayItmes.Length];
						for (int i = 0; i < myFormatArray.Length; i++)
						{
							myFormatArray[i] = java.lang.Integer.parseInt( arrayItmes[i] );
						}
						// Every parsed value must lie in 0 to 14, or the whole list is rejected.
						if (DicomUtil.isValidNameFormat(myFormatArray))
						{
							formatArray = myFormatArray;
						}
					}
				}
			}
			else
			{
				formatArray = DicomUtil.defaultNameFormat;
			}
			 
			return formatArray;
		}


		/// <summary>
		/// The result always has 15 slots: 3 components split on '=', each holding up to 5 parts
		/// split on '^'. Part k of component j is stored at j*5+k. Anything beyond those limits is
		/// logged and dropped.
		/// </summary>
		private static string[] parsePersonName(string personName)
		{
			string[] nameParts = new string[]{"","","","","","","","","","","","","","",""};
			if (personName == null)
			{
				DicomUtil.getLogger().warning("Attempting to Parse Empty person Name");
				return nameParts;
			}
			string[] comps = Platform.split(personName,DicomUtil.componentDelimeters,false);
			if (comps.Length > MAX_NUM_COMPONENTS)
			{
				DicomUtil.getLogger().warning(new StringBuffer().append("Illegal DICOM person Name (").append(personName).append(") exceeds the Maximum Number of components (Max:").append(MAX_NUM_COMPONENTS).append(")").ToString());
			}
			// Extra components or parts are ignored after the warning, so a four-component name
			// keeps only its first three.
			for (int j = 0; j < comps.Length && j < MAX_NUM_COMPONENTS; j++)
			{
				string[] subComps = Platform.split(comps[j],DicomUtil.nameDelimeters,false);
				if (subComps.Length > NUM_NAME_PARTS)
				{
					DicomUtil.getLogger().warning(new StringBuffer().append("Illegal DICOM person Name (").append(personName).append(") conatins a component that contains ").append(subComps.Length).append(" parts (Max allowed parts:").append(NUM_NAME_PARTS).append(")").ToString());
				}
				for (int k = 0; k < subComps.Length && k < NUM_NAME_PARTS; k++)
				{
					int nameIndex = j * NUM_NAME_PARTS + k;
					nameParts[nameIndex] = subComps[k].Trim();
				}
			}
			return nameParts;
		}


		private static bool isValidNameFormatString(string formatString)
		{
			// True only when every character is a digit or whitespace; an empty string passes
			// because the loop never runs.
			bool retVal = formatString != null ? true : false;
			for (int i = 0; retVal && i < formatString.Length; i++)
			{
				char ch = formatString[i];
				retVal = java.lang.Character.isDigit(ch) || java.lang.Character.isWhitespace(ch) ? true : false;
			}
			return retVal;
		}


		private static bool isValidNameFormat(int[] nameFormat)
		{
			bool retVal = nameFormat != null && nameFormat.Length > 0 ? true : false;
			for (int i = 0; retVal && i < nameFormat.Length; i++)
			{
				retVal = nameFormat[i] >= 0 && nameFormat[i] < DicomUtil.MAX_NUM_PARTS ? true : false;
			}
			return retVal;
		}


		private static lornevia.application.core.interfaces.Logger getLogger()
		{
			// Created on first use and reused afterwards.
			if (DicomUtil.logger == null)
			{
				DicomUtil.logger = lornevia.application.core.utilities.Log.getLogger(java.lang.Class.FromType(typeof(DicomUtil)).getName());
			}
			return DicomUtil.logger;
		}


		[Obsolete]
		public static string patientNameToDisplay(string patientName)
		{
			// Gives the same result as personNameToDisplay with the default order.
			string name = DicomUtil.personNameToDisplay(patientName);
			return name;
		}
	}
}
