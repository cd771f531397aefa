/*
 * Writes DICOM directory records as XML through an XmlWriter over the given Writer. The reader
 * side calls writeStart once, then writeRecordStart and later writeRecordEnd for each record, then
 * writeEnd, and close closes the XmlWriter. Each record becomes an element named by its record
 * type, holding one "element" child per data element with tag, VR, type and value attributes. The
 * record element is closed only in writeRecordEnd, so a record started before an earlier one ends
 * is nested inside it.
 */
namespace lornevia.data.dicom.codec
{
	using DataElement = lornevia.data.dicom.codec.DcmChannelCodec.DataElement;
	using DicomDirRecord = lornevia.data.dicom.codec.DcmChannelDirReader.DicomDirRecord;
	using DcmDirTransformer = lornevia.data.dicom.codec.DcmChannelDirReader.DcmDirTransformer;
	using Base64Codec = lornevia.util.Base64Codec;
	using XmlWriter = lornevia.xml.XmlWriter;
	using ArrayList = java.util.ArrayList;
	using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;
	using Iterator = java.util.Iterator;
	using Integer = java.lang.Integer;
	using StringBuffer = java.lang.StringBuffer;
	using IOException = java.io.IOException;
	using FileNotFoundException = java.io.FileNotFoundException;
	using Writer = java.io.Writer;
	using JavaInterfaces = com.ms.vjsharp.cor.JavaInterfacesAttribute;
	using JavaFlags = com.ms.vjsharp.cor.JavaFlagsAttribute;
	using JavaThrownExceptions = com.ms.vjsharp.cor.JavaThrownExceptionsAttribute;

	[JavaInterfaces("1;lornevia/data/dicom/codec/DcmChannelDirReader+DcmDirTransformer;")]
	public class DcmDirXmlTransformer : DcmDirTransformer
	{
		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeElement(DataElement el)
		{
			DcmDirXmlTransformer _this = this;
			xmlWrt.writeStartElement("element");
			// Integer.toHexString gives lowercase hex without leading zeros, so a tag of
			// 0x0001000A is written as "1000a".
			xmlWrt.writeAttributeString("tag", Integer.toHexString(el.getTag()));
			xmlWrt.writeAttributeString("vr", DcmChannelCodec.DicomVr.toString(el.getVr()));
			xmlWrt.writeAttributeString("type", el.getType().ToString());
			xmlWrt.writeAttributeString("value", _this.encodeData(el));
			xmlWrt.writeEndElement();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeRecordStart(DicomDirRecord record)
		{
			xmlWrt.writeStartElement(record.getDirRecordType());
			ArrayList recordData = record.getRecordData();
			for (int i = 0;i < recordData.size();i++)
			{
				DataElement el = (DataElement)recordData.get(i);
				writeElement(el);
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeStart()
		{
			xmlWrt.writeStartDocument();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeEnd()
		{
			xmlWrt.writeEndDocument();
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void writeRecordEnd()
		{
			xmlWrt.writeEndElement();
		}

		[JavaFlags(0)]
		public XmlWriter xmlWrt;

		[JavaFlags(0)]
		public Writer @out;

		public DcmDirXmlTransformer(Writer @out)
		{
			this.@out = @out;
			xmlWrt = new XmlWriter(@out);
		}

		/// <summary>
		/// Turns an element's value into text according to its VR. Each VR is matched as a
		/// two-character code packed with the first letter in the low byte and the second in the
		/// high byte, so "OB" is 'O' (0x4F) | 'B' (0x42) &lt;&lt; 8 = 0x424F.
		/// </summary>
		private string encodeData(DataElement el)
		{
			string stringValueSeparator = "\\";
			StringBuffer str = null;
			int i;
			int vm;
			sbyte[] arr;
			switch (el.getVr())
			{
				// A VR of 0 and the OB, OW and UN codes are written as Base64 of the value
				// buffer's backing byte array.
				case 0:
				case 'O' | ('B' << 8):
				case 'O' | ('W' << 8):
				case 'U' | ('N' << 8):
				{
					arr = el.getValue().array();
					return Base64Codec.encode(arr);
				}

				case 'U' | ('T' << 8):
				case 'P' | ('N' << 8):
				case 'L' | ('O' << 8):
				case 'I' | ('S' << 8):
				case 'S' | ('H' << 8):
				case 'A' | ('S' << 8):
				case 'C' | ('S' << 8):
				case 'D' | ('A' << 8):
				case 'D' | ('S' << 8):
				case 'D' | ('T' << 8):
				case 'L' | ('T' << 8):
				case 'T' | ('M' << 8):
				case 'U' | ('I' << 8):
				case 'A' | ('E' << 8):
				case 'S' | ('T' << 8):
				{
					// String VRs are returned as the element's string value without conversion.
					return el.getStringValue();
				}

				case 'U' | ('L' << 8):
				{
					str = new StringBuffer();
					// The value count is the byte length divided by the item size (4 here),
					// rounded down, so leftover bytes are ignored; values are joined with a
					// backslash, so a length of 8 yields "v0\v1" and a length of 0 yields an empty
					// string.
					vm = (int)el.getLength() / 4;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getUlValue(i));
					}
					return str.ToString();
				}

				case 'A' | ('T' << 8):
				{
					str = new StringBuffer();
					// Each AT value is read as two consecutive US values and written as
					// "first,second", so a length of 8 reads US indices 0 to 3 and gives
					// "a,b\c,d".
					vm = (int)el.getLength() / 4;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getUsValue(2 * i)).append(",").append(el.getUsValue(2 * i + 1));
					}
					return str.ToString();
				}

				case 'U' | ('S' << 8):
				{
					str = new StringBuffer();
					// US and SS items are 2 bytes each, so a length of 6 gives three values.
					vm = (int)el.getLength() / 2;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getUsValue(i));
					}
					return str.ToString();
				}

				case 'S' | ('S' << 8):
				{
					str = new StringBuffer();
					vm = (int)el.getLength() / 2;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getSsValue(i));
					}
					return str.ToString();
				}

				case 'F' | ('L' << 8):
				{
					str = new StringBuffer();
					vm = (int)el.getLength() / 4;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getFlValue(i));
					}
					return str.ToString();
				}

				case 'O' | ('F' << 8):
				{
					str = new StringBuffer();
					vm = (int)el.getLength() / 4;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getOfValue(i));
					}
					return str.ToString();
				}

				case 'F' | ('D' << 8):
				{
					str = new StringBuffer();
					// FD items are 8 bytes each, so a length of 16 gives two values.
					vm = (int)el.getLength() / 8;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getFdValue(i));
					}
					return str.ToString();
				}

				case 'S' | ('L' << 8):
				{
					str = new StringBuffer();
					vm = (int)el.getLength() / 4;
					for (i = 0;i < vm;i++)
					{
						if (i > 0)
						{
							str.append(stringValueSeparator);
						}
						str.append(el.getSlValue(i));
					}
					return str.ToString();
				}

				default:
				{
					// Any other VR is written with an empty value attribute.
					return "";
				}
			}
		}

		[JavaThrownExceptions("1;java/io/IOException;")]
		public virtual void close()
		{
			xmlWrt.close();
		}
	}
}
