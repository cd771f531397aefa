/*
 * Maps DICOM character set names and escape sequences to text encodings, and converts string
 * attribute values between text and signed bytes. Each DicomCharset constructed registers itself
 * in two static tables: one by name and a byte trie keyed by its escape sequence. Decoding splits
 * a value into a linked chain of StringValueDecoder segments, where each ESC byte starts a new
 * segment whose charset is found by matching the bytes after it in the trie. Encoding with several
 * charsets writes ESC plus an escape sequence wherever the active charset changes. Name and escape
 * lookups return null for charsets whose isSupported check fails.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.data.dicom
{
	public partial class DicomCharset
	{
		/// <summary>
		/// ESC is the only byte isControlChar treats as a segment break; the escape sequences
		/// stored in escapes do not include it.
		/// </summary>
		public const sbyte ESC = 0x1b;
		public const sbyte LF = 0x0a;
		public const sbyte CR = 0x0c;
		public const sbyte FF = 0x0d;
		public const sbyte VALUE_SEPARATOR = 0x5c;

		String chrsetName;
		String[] isoNames;
		internal SByte[] escapes;
		/// <summary>
		/// Null until isSupported first runs, after which it caches that result.
		/// </summary>
		internal bool? supported = null;
		/// <summary>
		/// Each level maps one escape byte either to the next Hashtable level or, at the sequence's
		/// last byte, to the DicomCharset itself.
		/// </summary>
		static Hashtable charsetsByEsc = new Hashtable();
		static Hashtable charsetsByName = new Hashtable();

		sealed partial class StringValueDecoder 
		{

			SByte[] source;
			int startPos = 0;
			int endPos = 0;
			DicomCharset dcs = null;
			StringValueDecoder next = null;

			/// <summary>
			/// Decodes one segment from pos up to the next ESC, zero byte or lastPos, then chains a
			/// decoder for the rest. Example: bytes A B ESC x y C, with x y registered: this
			/// segment ends at 2, and the next starts at 2 with startPos 3 + 2 = 5.
			/// </summary>
			public StringValueDecoder(SByte[] source, int pos, int lastPos, String defaultCharset) 
			{

				this.source = source;
				startPos = pos;

				// Starting one past pos means a leading ESC of this segment is not taken as a
				// break by the scan below.
				endPos = pos + 1;
				if(source[pos] == 0) 
				{
					// A zero byte gives an empty segment with no next decoder.
					endPos = pos;
				}
				else
				{
					if(source[pos] == ESC) 
					{
						// increase position because of the esc character
						pos++;

						// set dicom char set to the detected character set
						dcs = getCharsetByEscape(source, pos);

						// For an unknown or unsupported sequence, startPos stays at the ESC byte
						// and ISO_IR 192 is used.
						if(dcs == null) 
						{
							Logger.getLogger("lornevia.data.dicom.DicomCharset").warn(
								"Unknown escape sequence in string value, Decoding as Unicode");
							dcs = getCharset("ISO_IR 192");
						}
						else 
						{
							// Skips the escape bytes so only the payload is decoded.
							startPos = pos + dcs.escapes.Length;
						}
					}
					else 
					{
						// getCharset turns a null or empty default into ISO IR 6.
						dcs = getCharset(defaultCharset);
					}
					while(endPos < lastPos && source[endPos] != 0) 
					{
						if(isControlChar(source[endPos])) 
						{
							next = new StringValueDecoder(source, endPos, lastPos, defaultCharset);
							break;
						}
						endPos++;
					}
				}
			}

			public override String ToString() 
			{
				StringBuilder buffer = new StringBuilder();
				getStringValue(buffer);
				return buffer.ToString();
			}

			internal int getEndPos() 
			{
				return endPos;
			}

			internal bool isControlChar(SByte b) 
			{
				return b == ESC;
			}

		} //StringValueDecoder

		/// <summary>
		/// Walks the trie, adding levels for every escape byte but the last, and stores this
		/// charset at the last byte. Example: escapes {0x28, 0x42} gives charsetsByEsc[0x28][0x42]
		/// = this. It throws if the path reaches another charset's leaf. A later charset with the
		/// same name replaces the earlier one.
		/// </summary>
		public DicomCharset(String dicomName, String[] isoNames, SByte[] escapes) 
		{
			this.isoNames = isoNames;

			// isoName used in Java Runtimes as supported character
			// encoding.
			this.chrsetName = isoNames[0];
			this.escapes = escapes;
			if(escapes != null) 
			{
				Hashtable cur = charsetsByEsc;
				for(int i = 0; i < escapes.Length-1; i++) 
				{
					object next = cur[escapes[i]];
					if(next == null) 
					{
						Hashtable newLevel = new Hashtable();
						cur[escapes[i]] = newLevel;
						cur = newLevel;
					}
					else if(next is Hashtable) 
					{
						cur = (Hashtable) next;
					}
					else 
					{
						throw new InvalidOperationException("Multiple charactersets with matching escape sequences " + dicomName);
					}
				}
				cur[escapes[escapes.Length-1]] = this;
			}
			charsetsByName[dicomName] = this;
		}


		public SByte[] getEscapeSequence() 
		{
			return escapes;
		}

		/// <summary>
		/// Only charsets with a nonempty escape sequence can be used when encode is given several
		/// charsets.
		/// </summary>
		public bool supportsExtension() 
		{
			return (escapes != null) && (escapes.Length > 0);
		}

		/// <summary>
		/// Follows one trie level per byte from pos and stops at the first missing byte or at the
		/// first charset leaf; reaching the end of seq first gives null.
		/// </summary>
		public static DicomCharset getCharsetByEscape(SByte[] seq, int pos) 
		{
			DicomCharset dcs = null;
			Hashtable cur = charsetsByEsc;
			for(;pos < seq.Length;pos ++) 
			{
				Object next = cur[seq[pos]];
				if (next == null) 
				{
					break;
				}
				if (next is DicomCharset) 
				{
					dcs = (DicomCharset) next;
					break;
				}
				cur = (Hashtable) next;
			}
			// no Character set for this Escape sequence found
			if (dcs != null && !dcs.isSupported()) 
			{
				dcs = null;
			}
			return dcs;
		}

		public static DicomCharset getCharset(String dicomName) 
		{
			if (dicomName == null || dicomName.Length == 0) 
			{
				// Before lookup, underscores become spaces, so "ISO_IR 100" is looked up as "ISO
				// IR 100".
				dicomName = "ISO IR 6";
			}
			DicomCharset dcs = (DicomCharset) charsetsByName[dicomName.Replace('_', ' ')];
			// no Character set for this Character set name found
			if (dcs != null && !dcs.isSupported()) 
			{
				dcs = null;
			}
			return dcs;
		}

		public static DicomCharset getDefault() 
		{
			return getCharset("ISO_IR 192");
		}

		/**
		 * Checks if the character set is installed at the
		 * current JVM. Synhronized because multiple threads may want to
		 * check on an not initialized charset
		 */
		[MethodImpl(MethodImplOptions.Synchronized)]
		public bool isSupported() 
		{
			// On the first call, isoNames are tried in order, and the first one the platform
			// supports becomes chrsetName for later encoding.
			if (supported == null) 
			{
				int i=0;
				for(;i < isoNames.Length ;i++) 
				{
					if(CharsetBase.charsetSupported(isoNames[i])) 
					{
						break;
					}
				}
				if(i == isoNames.Length) 
				{
					supported = false;
				}
				else 
				{
					supported = true;
					chrsetName = chrsetName = isoNames[i];
				}
			}
			return supported.Value;
		}



		/**
            * @return dicom char set name
            */
		public String getCharsetName()
		{
			return isSupported() ? chrsetName : "";
		}


		public sealed partial class DcmStringLocaleEncoder : DicomContext.DicomTextEncoder {

			static Hashtable verifiedCharsets = new Hashtable();
	
			/// <summary>
			/// Trailing zero bytes are dropped: {0x41, 0x42, 0, 0} gives max 1, so length 2 is
			/// decoded.
			/// </summary>
			public String decode(SByte[] source, String defaultCharset) 
			{
				int max = source.Length-1;
				while(source != null && max >= 0 && source[max] == 0) max--;
				return decode(source, 0, max+1, defaultCharset);
			}
	
			/// <summary>
			/// Delimiters are always written in dcs[0]. Example with dcs [A, B] and "x=y": x goes
			/// out in A, then '=' in A, then ESC plus B's escapes, then y in B. A backslash resets
			/// to A, while '^' or a space switches back to the active set after it.
			/// </summary>
			private SByte[] encodeWithCodeExtension(StringAttribute att, DicomCharset[] dcs) 
			{
				ArrayList list = new ArrayList();

				String s = att.toDcmString();
				int charSetIndex = 0;

				for(int i = 0; i < s.Length; i++) 
				{
					Char c = s[i];
					
					if (c == '=' || c == '^' || c == '\\' || c == ' ') 
					{
						if (charSetIndex != 0) 
						{
							list.Add(new SByte[]{ 27 }); //0x1B
                            list.Add(dcs[0].escapes);
							if( c == '\\' ) 
							{
								charSetIndex = 0;
							}
						}
						list.Add(CharsetBase.encode(new String(c,1), dcs[0].chrsetName));
						if (c == '=' && charSetIndex+1 < dcs.Length) 
						{
							charSetIndex++;
						}
						if (charSetIndex != 0) 
						{
							list.Add(new SByte[]{ 27 }); //0x1B
							list.Add(dcs[charSetIndex].escapes);
						}
					} 
					else 
					{
						// If the current set can't encode c, the first set in dcs that can is
						// chosen; if none can, c is encoded in the current set anyway.
						if (!CharsetBase.canEncode(dcs[charSetIndex].chrsetName, c)) 
						{
							for (int k = 0; k < dcs.Length; k++) 
							{
								if (CharsetBase.canEncode(dcs[k].chrsetName, c)) 
								{
									list.Add(new SByte[]{ 27 }); //0x1B
									list.Add(dcs[k].escapes);
									charSetIndex = k;
									break;
								}
							}
						}
						list.Add(CharsetBase.encode(new String(c,1), dcs[charSetIndex].chrsetName));
					}
				}
				// A value that ends outside the first set gets a closing switch to ISO 2022 IR 6.
				if (s.Length > 0 && charSetIndex != 0) 
				{
					var farEast = DicomCharset.getCharset("ISO 2022 IR 6");
					list.Add(new SByte[]{ 27 }); //0x1B
					list.Add(farEast.escapes);
				}
				// Two passes: the first sums the part lengths, the second copies the parts into
				// one array.
				int size = 0;

				for(int idx = 0; idx < list.Count; idx++) 
				{
					size += ((SByte[]) list[idx]).Length;
				}

				SByte[] buffer = new SByte[size];
				int n = 0;
				for(int idx = 0; idx < list.Count; idx++) 
				{
					SByte[] arr = (SByte[]) list[idx];
					for(int jdx = 0; jdx < arr.Length; jdx++,n++) 
					{
						buffer[n] = arr[jdx];
					}
				}
				return buffer;
			}

			/// <summary>
			/// With several charsets, each one must resolve, be supported and have an escape
			/// sequence, or this throws; an empty name stands for ISO 2022 IR 6. With one charset,
			/// a DICOM name maps to its supported ISO name; any other name is used directly as an
			/// encoding name, and if that fails the system default is used with a warning.
			/// </summary>
			public SByte[] encode(StringAttribute att, java.util.ArrayList charsets, Object originator)
			{
				DicomCharset[] dcs;
				if(charsets.size() > 1) 
				{
					dcs = new DicomCharset[charsets.size()];
					for(int i = 0;i < dcs.Length; i++) 
					{
						String dcsName  = charsets.get(i).ToString();
						if(dcsName.Length == 0){
							dcsName = "ISO 2022 IR 6";
						}
						dcs[i] = getCharset(dcsName);
						if(dcs[i] == null || !dcs[i].supportsExtension()) 
						{
							throw new InvalidOperationException("Unsupported character set for code extension: "+dcsName);
						}
					}
					return encodeWithCodeExtension(att, dcs);
				}
				else if(att.size() == 0 || charsets.size() == 0) 
				{
					return SupportClass.ToSByteArray(Encoding.Default.GetBytes(att.toDcmString()));
				}
				else 
				{
					String dcsName = charsets.get(0).ToString();
					DicomCharset dicomCharset = getCharset(dcsName);
					if(dicomCharset != null) 
					{
						dcsName = dicomCharset.chrsetName;
					}
					else if(!CharsetBase.charsetSupported(dcsName)) 
					{
						Logger.getLogger("lornevia.data.dicom.DicomCharset").warn("Unknown characterset "+
							dcsName + ". Encoding using the system's default.");
						return SupportClass.ToSByteArray(Encoding.Default.GetBytes(att.toDcmString()));
					}
					return CharsetBase.encode(att.toDcmString(), dcsName);
				}
			}
		} // DcmStringLocaleEncoder
	}
}
