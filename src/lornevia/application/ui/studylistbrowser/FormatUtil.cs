/*
 * Converts DICOM attribute values for display in the study list and converts character sets in
 * both directions. TagSpecificFormat is the entry point: it picks a rule from the tag identifier
 * string ("T" plus eight hex digits, or a few named keys). For text tags it decodes or encodes
 * through the charset helpers, which use the s_DICOMCharsets table and the shared context's text
 * encoder. For date, time, flag, orientation and review-status tags it uses the formatting helpers
 * or the review-status alias maps, which are read lazily from an XML list. Values that cannot be
 * parsed fall back to the input, usually unchanged.
 */
using System;
using System.Globalization;
using System.IO;
using System.Management;
using System.Resources;
using System.Text;
using System.Xml;
using java.util;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data;
using lornevia.data.dicom;
using lornevia.data.model;
namespace lornevia.application.ui.studylistbrowser
{
	public partial class FormatUtil : Object
	{
		/// <summary>
		/// Holds the escape sequences for one charset. A null EscapeSeq tells decode to decode the
		/// whole value with that charset in one step.
		/// </summary>
		public class CharsetEncoding : Object
		{
			public ArrayList EscapeSeq;
			public CharsetEncoding(String[] es, int nes)
			{
				// Only the first nes entries of es are copied, so es must hold at least nes items;
				// nes of zero or less leaves EscapeSeq null even if es has items.
				EscapeSeq = null;
				if (nes > 0)
				{
					EscapeSeq = new ArrayList(nes);
					for (int i = 0; i < nes; i++)
					{
						EscapeSeq.add(es[i]);
					}
				}
			}
		}

		/// <summary>
		/// Maps each stored review-status value to its display alias; s_AliasReviewStatusMap is the
		/// reverse. GenerateReviewStatusAliasMaps fills both together, and null means they have not
		/// been loaded yet.
		/// </summary>
		public static HashMap s_ReviewStatusAliasMap;
		public static HashMap s_AliasReviewStatusMap;
		/// <summary>
		/// Keyed by the exact charset term string; decode skips any term that is not a key here.
		/// </summary>
		private static HashMap s_DICOMCharsets;
		private static DicomContext context;
		private static String[] formats;
		/// <summary>
		/// Entries built with an empty list have no escape sequences and are decoded whole. The
		/// others list the sequences that decode searches for in each ESC-delimited segment.
		/// </summary>
		private static void LoadDICOMCharsets()
		{
			s_DICOMCharsets = new HashMap(30);
			s_DICOMCharsets.put("ISO_IR 6", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 192", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("GB18030", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 100", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 101", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 109", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 110", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 144", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 127", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 126", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 138", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 148", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 13", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO_IR 166", new CharsetEncoding(null, 0));
			s_DICOMCharsets.put("ISO 2022 IR 6", new CharsetEncoding(new String[] { "\u001b(B" }, 1));
			s_DICOMCharsets.put("ISO 2022 IR 100", new CharsetEncoding(new String[] { "\u001b-A", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 101", new CharsetEncoding(new String[] { "\u001b-B", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 109", new CharsetEncoding(new String[] { "\u001b-C", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 110", new CharsetEncoding(new String[] { "\u001b-D", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 144", new CharsetEncoding(new String[] { "\u001b-L", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 127", new CharsetEncoding(new String[] { "\u001b-G", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 126", new CharsetEncoding(new String[] { "\u001b-F", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 138", new CharsetEncoding(new String[] { "\u001b-H", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 148", new CharsetEncoding(new String[] { "\u001b-M", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 13", new CharsetEncoding(new String[] { "\u001b)I", "\u001b(J" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 166", new CharsetEncoding(new String[] { "\u001b-T", "\u001b(B" }, 2));
			s_DICOMCharsets.put("ISO 2022 IR 87", new CharsetEncoding(new String[] { "\u001b$B" }, 1));
			s_DICOMCharsets.put("ISO 2022 IR 159", new CharsetEncoding(new String[] { "\u001b$(D" }, 1));
			s_DICOMCharsets.put("ISO 2022 IR 149", new CharsetEncoding(new String[] { "\u001b$)C" }, 1));
		}

		/// <summary>
		/// Wraps the text in a StringAttribute built from the tag's definition, so the encoder can
		/// see the attribute's definition when it turns the text into bytes for the listed
		/// charsets.
		/// </summary>
		public static sbyte[] GetEncodedByteArray(int attrTag, String decodedString, String
			 charsets)
		{
			StringAttribute tStrAttr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition
                (attrTag));
			tStrAttr.set(decodedString);
			return encodeToBytes(tStrAttr, charsets);
		}

		/// <summary>
		/// Chooses a rule by exact match on strIdent. An identifier that matches no branch returns
		/// strValue unchanged.
		/// </summary>
		public static String TagSpecificFormat(String strIdent, String strValue, String 
			charsets, bool decode, bool format)
		{
			String result = strValue;
			if (StringImpl.equals(strIdent, "T00100010") || StringImpl.equals(strIdent
				, "T00080090") || StringImpl.equals(strIdent, "T00081060"))
			{
				// With null charsets, no charset conversion runs. Tags in this group still go
				// through name formatting when format is true.
				if (charsets != null)
				{
					if (decode)
					{
						result = FormatUtil.decode(strValue, getListOfCharsets(charsets));
					}
					else
					{
						// The identifier has to be turned back into a numeric tag so the attribute
						// definition can be looked up before encoding.
						int tTag = HexStringToInt(strIdent);
						StringAttribute tStrAttr = new StringAttribute(ContextBroker.infospace().getAttributeDefinition
                            (tTag));
						tStrAttr.set(strValue);
						result = encode(tStrAttr, charsets);
					}
				}
				if (format)
				{
					result = PNameFormat(result);
				}
			}
			else if (StringImpl.equals(strIdent, "T00080050") || StringImpl.equals(strIdent
				, "T00080070") || StringImpl.equals(strIdent, "T00080080") || StringImpl
				.equals(strIdent, "T00080081") || StringImpl.equals(strIdent, "T00080092"
				) || StringImpl.equals(strIdent, "T00081010") || StringImpl.equals(strIdent
				, "T00081030") || StringImpl.equals(strIdent, "T0008103E") || StringImpl
				.equals(strIdent, "T00081048") || StringImpl.equals(strIdent, "T00081050"
				) || StringImpl.equals(strIdent, "T00081070") || StringImpl.equals(strIdent
				, "T00081090") || StringImpl.equals(strIdent, "T00100020") || StringImpl
				.equals(strIdent, "T00200010") || StringImpl.equals(strIdent, "T00181030"
				) || StringImpl.equals(strIdent, "T00081040") || StringImpl.equals(strIdent
				, "T00081080") || StringImpl.equals(strIdent, "T00324000"))
			{
				if (charsets != null)
				{
					if (decode)
					{
						result = FormatUtil.decode(strValue, getListOfCharsets(charsets));
					}
					else
					{
						int tTag1 = HexStringToInt(strIdent);
						StringAttribute tStrAttr1 = new StringAttribute(ContextBroker.infospace().getAttributeDefinition
                            (tTag1));
						tStrAttr1.set(strValue);
						result = encode(tStrAttr1, charsets);
					}
				}
			}
			else if (StringImpl.equals(strIdent, "T00652091"))
			{
				// Flag tags: only the exact string "1" produces the marker, and any other value,
				// including empty, gives "".
				if (StringImpl.equals(strValue, "1"))
				{
					result = "Ï";
				}
				else
				{
					result = "";
				}
			}
			else if (StringImpl.equals(strIdent, "T00652103"))
			{
				if (StringImpl.equals(strValue, "1"))
				{
					result = "Yes";
				}
				else
				{
					result = "";
				}
			}
			else if (StringImpl.equals(strIdent, "T00652104"))
			{
				if (StringImpl.equals(strValue, "1"))
				{
					result = "Yes";
				}
				else
				{
					result = "";
				}
			}
			else if (StringImpl.equals(strIdent, "T00652102"))
			{
				if (StringImpl.equals(strValue, "1"))
				{
					result = "Yes";
				}
				else
				{
					result = "";
				}
			}
			else if (StringImpl.equals(strIdent, "Tagged"))
			{
				// Values other than "N", "Y" and "Only" are returned as they are.
				if (StringImpl.equals(strValue, "N"))
				{
					result = "";
				}
				else if (StringImpl.equals(strValue, "Y"))
				{
					result = "P4";
				}
				else if (StringImpl.equals(strValue, "Only"))
				{
					result = " P";
				}
			}
			else if (StringImpl.equals(strIdent, "T00080020"))
			{
				result = DateFormat(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00080021"))
			{
				result = DateFormat(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00080030"))
			{
				result = TimeFormat(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00080031"))
			{
				result = TimeFormat(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00080020+T00080030"))
			{
				// The combined date-time value uses "?" to mark a missing date or time part, and
				// DateTimeFormat relies on that marker.
				result = DateTimeFormat(strValue, "?");
			}
			else if (StringImpl.equals(strIdent, "T00100030"))
			{
				result = DateFormat(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00653000"))
			{
				// Empty means 0. A non-numeric value makes Convert.ToInt32 throw a
				// FormatException, and this method does not catch it.
				int v = (StringImpl.length(strValue) != 0 ? System.Convert.ToInt32(strValue) : 0);
				if (v == 3)
				{
					result = "Yes";
				}
				else
				{
					result = "";
				}
			}
			else if (StringImpl.equals(strIdent, "T00652093"))
			{
				result = GetReviewStatusAlias(strValue);
			}
			else if (StringImpl.equals(strIdent, "T00200020"))
			{
				String ts = strValue;
				if (StringImpl.length(ts) > 0)
				{
					char ch1 = ts[0];
					char ch2 = '\0';
					// ch2 is the first character after the first backslash. It stays '\0' when the
					// backslash is at position 0 or ends the string.
					int p1 = StringImpl.indexOf(ts, "\\");
					if (p1 > 0 && StringImpl.length(ts) > p1 + 1)
					{
						ch2 = ts[p1 + 1];
					}
					// The first axis letter absent from both characters names the plane. For
					// example, "L\P" has L and P but neither H nor F, so it yields "Axial".
					if (ch1 != 'L' && ch1 != 'R' && ch2 != 'L' && ch2 != 'R')
					{
						result = "Sagittal";
					}
					else if (ch1 != 'A' && ch1 != 'P' && ch2 != 'A' && ch2 != 'P')
					{
						result = "Coronal";
					}
					else if (ch1 != 'H' && ch1 != 'F' && ch2 != 'H' && ch2 != 'F')
					{
						result = "Axial";
					}
					else
					{
						result = "";
					}
				}
				else
				{
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// For example, "A^B^C" becomes "A B C" and then "A,B C", and "A^B=C^D" becomes "A,B=C D"
		/// and then "A,B C D". A '^' at position 0 is left in place.
		/// </summary>
		public static String PNameFormat(String strValue)
		{
			String result = strValue;
			int index = StringImpl.indexOf(result, "^");
			if (index > 0)
			{
				result = StringImpl.trim(StringImpl.replace(result, '^', ' '));
				// The character at index is the space that replaced the first '^', so it is
				// skipped and a comma goes in its place. No comma is added if trimming left the
				// string no longer than index.
				if (StringImpl.length(result) > index)
				{
					result = new java.lang.StringBuffer().append(result.Substring(0, index)).append(",").append
						(StringImpl.substring(result, index + 1, StringImpl.length(result))).ToString();
				}
			}
			index = StringImpl.indexOf(result, "=");
			if (index > 0)
			{
				result = StringImpl.trim(StringImpl.replace(result, '=', ' '));
				// This removes one level of doubled spaces; a run of three spaces becomes two.
				result = result.Replace("  ", " ");
			}
			return result;
		}

		/// <summary>
		/// strEmpty marks a missing part. Its position picks the display pattern: absent means date
		/// plus time, at the start means time only, and anywhere else means date only. On a parse
		/// failure the input is returned with "?" removed.
		/// </summary>
		public static String DateTimeFormat(String strValue, String strEmpty)
		{
			String result = strValue;
			if (StringImpl.length(result) == 0)
			{
				return strValue;
			}
			String[] formats = new String[] { "yyyyMMddHHmmss", "yyyy.MM.ddHH:mm:ss", "yyyyMMdd",
				"yyyy.MM.dd", "HHmmss", "HH:mm:ss" };
			String format = null;
			// Every character other than a digit, '.', ':' or '?' is removed. The replace call
			// swaps all copies of that character at once.
			for (int i = 0; i < StringImpl.length(result); i++)
			{
				if (!System.Char.IsDigit(result, i) && result[i] != '.' && result[i] != ':' && result
					[i] != '?')
				{
					result = StringImpl.replace(result, result[i], '*');
				}
			}
			result = result.Replace("*", "");
			int p = StringImpl.indexOf(result, strEmpty);
			if (p == -1)
			{
				int nd = 0;
				String temp = result;
				// Counts dots after position 0. "yyyy.MM.ddHH:mm:ss" has 2, while a trailing
				// ".ffffff" fraction makes 3, and an odd count drops the text from the last dot
				// on.
				while ((p = StringImpl.lastIndexOf(temp, ".")) > 0)
				{
					nd++;
					temp = temp.Substring(0, p);
				}
				if (nd % 2 == 1)
				{
					result = result.Substring(0, StringImpl.lastIndexOf(result, "."));
				}
				// Eight plain digits get six zeros added to fill "yyyyMMddHHmmss", so a date with
				// no time shows midnight.
				while (StringImpl.length(result) < 14)
				{
					result = new java.lang.StringBuffer().append(result).append("0").ToString();
				}
				format = new java.lang.StringBuffer().append(System.Globalization.DateTimeFormatInfo.CurrentInfo
					.ShortDatePattern).append(" ").append(System.Globalization.DateTimeFormatInfo.CurrentInfo
					.LongTimePattern).ToString();
			}
			else if (p == 0)
			{
				// Drops the leading marker. A second marker right after it means both parts are
				// missing, and the result is "".
				result = result.Substring(1, StringImpl.length(result) - 1);
				if (StringImpl.indexOf(result, strEmpty) == 0)
				{
					return "";
				}
				int nd = 0;
				String temp = result;
				while ((p = StringImpl.lastIndexOf(temp, ".")) > 0)
				{
					nd++;
					temp = temp.Substring(0, p);
				}
				if (nd % 2 == 1)
				{
					result = result.Substring(0, StringImpl.lastIndexOf(result, "."));
				}
				format = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
			}
			else
			{
				format = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
				// Drops only the final character, so this branch assumes the marker is at the end.
				result = result.Substring(0, StringImpl.length(result) - 1);
			}
			try
			{
				System.DateTime date = System.DateTime.ParseExact(result, formats, null
					, System.Globalization.DateTimeStyles.None);
				strValue = date.ToString(format);
			}
			catch (System.Exception)
			{
				strValue = strValue.Replace("?", "");
			}
			return strValue;
		}

		/// <summary>
		/// Examples: "12:30" becomes "123000", "12" becomes "120000", and "123456.789" becomes
		/// "123456". Lengths other than 2, 4 or at least 6 stay as they are.
		/// </summary>
		public static String TimeFormatStandard(String strValue)
		{
			String result = strValue.Replace(":", "").Trim();
			int p = result.IndexOf('.');
			if (p >= 0)
			{
				result = result.Substring(0, p);
			}
			if (StringImpl.length(result) == 2)
			{
				result = new java.lang.StringBuffer().append(result).append("0000").ToString();
			}
			else
			{
				if (StringImpl.length(result) == 4)
				{
					result = new java.lang.StringBuffer().append(result).append("00").ToString();
				}
			}
			if (StringImpl.length(result) > 6)
			{
				result = StringImpl.substring(result, 0, 6);
			}
			return result;
		}

		public static String TimeFormat(String strValue)
		{
			String p = TimeFormatStandard(strValue);
			// Only a six-character result is parsed. Shorter results and parse failures return the
			// original strValue.
			if (StringImpl.length(p) >= 6)
			{
				String[] formats = new String[] { "HHmmss" };
				String format = System.Globalization.DateTimeFormatInfo.CurrentInfo.LongTimePattern;
				try
				{
					System.DateTime date = System.DateTime.ParseExact(p, formats, null, System.Globalization.DateTimeStyles
						.None);
					strValue = date.ToString(format);
				}
				catch (System.Exception)
				{
				}
			}
			return strValue;
		}

		/// <summary>A DICOM date (yyyyMMdd, dots allowed) in the short date pattern of the culture; anything else as it is.</summary>
		public static String DateFormat(String strValue)
		{
			// Removing the dots turns "yyyy.MM.dd" into eight digits, and only the first eight
			// characters are parsed, so any time part after them is ignored.
			String p = DateFormatStandard(strValue);
			if (StringImpl.length(p) >= 8)
			{
				try
				{
					System.DateTime date = System.DateTime.ParseExact(p.Substring(0, 8), "yyyyMMdd", null, System.Globalization.DateTimeStyles.None);
					strValue = date.ToString(System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern);
				}
				catch (System.Exception)
				{
				}
			}
			return strValue;
		}

		public static String DateFormatStandard(String strValue)
		{
			return strValue.Replace(".", "").Trim();
		}

		/// <summary>
		/// Loads the maps on first use. If loading fails, the result is "", and the next call tries
		/// to load again. Values that are null or not in the map come back unchanged.
		/// </summary>
		public static String GetReviewStatusAlias(String strDICOMValue)
		{
			String result;
			if (s_ReviewStatusAliasMap == null && !GenerateReviewStatusAliasMaps())
			{
				return "";
			}
			else
			{
				if (strDICOMValue != null && s_ReviewStatusAliasMap.containsKey(strDICOMValue))
				{
					result = (String) s_ReviewStatusAliasMap.get(strDICOMValue);
				}
				else
				{
					result = strDICOMValue;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns false, leaving the maps null, when the file is missing or has no items. Each
		/// item's inner XML is the stored value, and its Alias attribute, when present, overrides
		/// the display text.
		/// </summary>
		private static bool GenerateReviewStatusAliasMaps()
		{
			String tListPath = ConfigUtil.GetFile("MultipleValueAttributesList.xml");
			if (!new java.io.File(tListPath).exists())
			{
				return false;
			}
			XmlDocument xmlList = new XmlDocument();
			xmlList.XmlResolver = null;
			xmlList.Load(tListPath);
			String tListNode1 = "Lists/T00652093/Item";
			XmlNodeList nodeList1 = null;
			nodeList1 = xmlList.SelectNodes(tListNode1);
			if (nodeList1.Count == 0)
			{
				return false;
			}
			s_ReviewStatusAliasMap = new HashMap(nodeList1.Count);
			s_AliasReviewStatusMap = new HashMap(nodeList1.Count);
			for (int i = 0; i < nodeList1.Count; i++)
			{
				XmlNode nd = nodeList1.Item(i);
				String alias = nd.InnerXml;
				if (nd.Attributes.GetNamedItem("Alias") != null)
				{
					alias = nd.Attributes.GetNamedItem("Alias").Value;
				}
				// When keys repeat, the first item wins in each direction, so the two maps need
				// not be exact inverses.
				if (!s_ReviewStatusAliasMap.containsKey(nd.InnerXml))
				{
					s_ReviewStatusAliasMap.put(nd.InnerXml, alias);
				}
				if (!s_AliasReviewStatusMap.containsKey(alias))
				{
					s_AliasReviewStatusMap.put(alias, nd.InnerXml);
				}
			}
			return true;
		}

		/// <summary>
		/// Mirror of GetReviewStatusAlias: it maps a display alias back to its stored value and
		/// loads the same maps on demand.
		/// </summary>
		public static String GetReviewStatusDICOMValue(String strAlias)
		{
			String result;
			if (s_AliasReviewStatusMap == null && !GenerateReviewStatusAliasMaps())
			{
				return "";
			}
			else
			{
				if (strAlias != null && s_AliasReviewStatusMap.containsKey(strAlias))
				{
					result = (String) s_AliasReviewStatusMap.get(strAlias);
				}
				else
				{
					result = strAlias;
				}
			}
			return result;
		}

		/// <summary>
		/// Splits the value into segments at each ESC, so every segment after the first begins with
		/// its escape sequence. Each segment is decoded with the charset whose sequence it
		/// contains, and the pieces are joined again. Any exception returns the input unchanged.
		/// </summary>
		public static String decode(String strValue, ArrayList charsets)
		{
			String result = strValue;
			if (charsets.size() == 0)
			{
				return result;
			}
			try
			{
				ArrayList text = new ArrayList();
				int p = strValue.IndexOf("\u001b");
				bool hasEsc = p >= 0;
				int q = 0;
				// When the value starts with ESC, the first segment begins at position 0 and the
				// search for the next ESC starts after it.
				if (p == 0)
				{
					p = StringImpl.indexOf(strValue, "\u001b", 1);
				}
				while (p > 0)
				{
					text.add(strValue.Substring(q, p - q));
					q = p;
					p = StringImpl.indexOf(strValue, "\u001b", q + 1);
				}
				if (q < StringImpl.length(strValue) - 1)
				{
					text.add(strValue.Substring(q, StringImpl.length(strValue) - q));
				}
				bool[] found = new bool[text.size()];
				Iterator iter = charsets.iterator();
				while (iter.hasNext())
				{
					String cs = (String) iter.next();
					if (!s_DICOMCharsets.containsKey(cs))
					{
						continue;
					}
					CharsetEncoding encoding = (CharsetEncoding) s_DICOMCharsets.get(cs);
					// The first known charset with no escape list, or any known charset when the
					// value has no ESC at all, decodes the whole value and returns at once. Later
					// charsets are not used in that case.
					if (encoding.EscapeSeq == null)
					{
						sbyte[] tb = StringImpl.getBytes(strValue);
						return context.getTextEncoder().decode(tb, 0, tb.Length, cs);
					}
					if (!hasEsc)
					{
						sbyte[] tb = StringImpl.getBytes(strValue);
						return context.getTextEncoder().decode(tb, 0, tb.Length, cs);
					}
					Iterator iterEsc = encoding.EscapeSeq.iterator();
					while (iterEsc.hasNext())
					{
						String es = (String) iterEsc.next();
						for (int j = 0; j < text.size(); j++)
						{
							String tline = (String) text.get(j);
							if (StringImpl.indexOf(tline, es) >= 0)
							{
								sbyte[] tb = StringImpl.getBytes(tline);
								String strTemp = context.getTextEncoder().decode
									(tb, 0, tb.Length, cs);
								// The matched escape sequence is removed after decoding, so the
								// joined result has no escape sequences left.
								strTemp = strTemp.Replace(es, "");
								text.set(j, strTemp);
								found[j] = true;
							}
						}
					}
				}
				// Segments that match no known escape sequence are decoded with the first listed
				// charset, even when that charset is not in s_DICOMCharsets.
				for (int i = 0; i < found.Length; i++)
				{
					if (!found[i])
					{
						sbyte[] tb = StringImpl.getBytes((String) text.get(i));
						String tst = context.getTextEncoder().decode(tb, 0, tb.Length, (String)
							 charsets.get(0));
						text.set(i, tst);
						found[i] = true;
					}
				}
				String str = "";
				for (int i = 0; i < text.size(); i++)
				{
					String t = (String) text.get(i);
					str = new java.lang.StringBuffer().append(str).append(t).ToString();
				}
				result = str;
			}
			catch (System.Exception)
			{
				result = strValue;
			}
			return result;
		}

		private static sbyte[] encodeToBytes(StringAttribute strAttr, String charsets)
		{
			return context.getTextEncoder().encode(strAttr, getListOfCharsets(charsets
				), null);
		}

		public static String encode(StringAttribute strAttr, String charsets)
		{
			return StringImpl.createString(encodeToBytes(strAttr, charsets));
		}

		/// <summary>
		/// Splits on backslashes, and an empty value becomes "ISO 2022 IR 6". For example, "\ISO
		/// 2022 IR 87" gives ["ISO 2022 IR 6", "ISO 2022 IR 87"]. An empty input gives an empty
		/// list, and a trailing backslash adds an empty last entry.
		/// </summary>
		private static ArrayList getListOfCharsets(String charsets)
		{
			ArrayList result = new ArrayList();
			int p = StringImpl.indexOf(charsets, "\\");
			if (p == -1 && StringImpl.length(charsets) > 0)
			{
				result.add(charsets);
			}
			else
			{
				String s = charsets;
				while (p >= 0)
				{
					String t = s.Substring(0, p);
					if (p == 0)
					{
						t = "ISO 2022 IR 6";
					}
					result.add(t);
					s = s.Substring(p + 1, StringImpl.length(s) - (p + 1));
					p = StringImpl.indexOf(s, "\\");
					if (p == -1)
					{
						result.add(s);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the first value, or the second when the string starts with a backslash. For
		/// example, "\X\Y" gives "X".
		/// </summary>
		private static String parseCharset(String charset)
		{
			String result = charset;
			int p = StringImpl.indexOf(charset, "\\");
			if (p == 0)
			{
				result = StringImpl.substring(charset, p + 1, StringImpl.length(charset));
				p = StringImpl.indexOf(result, "\\");
				if (p > 0)
				{
					result = StringImpl.substring(result, 0, p);
				}
			}
			else
			{
				if (p > 0)
				{
					result = StringImpl.substring(result, 0, p);
				}
			}
			return result;
		}

		/// <summary>
		/// Pads to eight hex digits, adds "T" in front and upper-cases the result, so 0x1A gives
		/// "T0000001A". HexStringToInt reverses this format.
		/// </summary>
		public static String IntToHexString(int hexValue)
		{
			String hexStr = java.lang.Integer.toHexString(hexValue);
			int len = StringImpl.length(hexStr);
			for (int i = 0; i < 8 - len; i++)
			{
				hexStr = new java.lang.StringBuffer().append("0").append(hexStr).ToString();
			}
			hexStr = new java.lang.StringBuffer().append("T").append(hexStr).ToString();
			return StringImpl.toUpperCase(hexStr);
		}

		private static int HexStringToInt(String strIdent)
		{
			// Drops the first character, assumed to be "T", and parses the rest as base 16. Eight
			// digits with the top bit set give a negative int.
			String str = strIdent.Substring(1);
			return System.Convert.ToInt32(str, 16);
		}

		#region Utilities

		/// <summary>
		/// Encodes the string as UTF-8, then reads those bytes as code page 1252. ASCII text is
		/// unchanged, while each non-ASCII character becomes two or more 1252 characters.
		/// </summary>
		public static string convert(string @string)
		{							
			byte[] bytes=System.Text.UTF8Encoding.UTF8.GetBytes(@string);
			return System.Text.UTF8Encoding.GetEncoding(1252).GetString(bytes);
		}
		#endregion Utilities
	}
}
