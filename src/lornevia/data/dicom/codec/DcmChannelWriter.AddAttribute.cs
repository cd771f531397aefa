using System;
using java.nio;
using lornevia.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data.dicom.codec
{
	public partial class DcmChannelWriter
	{
		/// <summary>
		/// Encodes one attribute at the current level. A sequence attribute is written item by
		/// item, bulk values go to the bulk jobs, and any other value is encoded in its value
		/// representation, text in the character sets in force. The SOP class and instance are
		/// kept for the file meta information, and the character set and the pixel, waveform and
		/// audio settings for the attributes that follow.
		/// </summary>
		public virtual void addAttribute(int tag, object value)
		{
			closeLastSequence();
			if (value == null)
				return;
			DataAttribute attribute = value as DataAttribute;
			AttributeDefinition def = attribute != null ? attribute.definition() : infospace.getAttributeDefinition(tag);
			if (attribute != null && attribute.isDBNull() && !(attribute is SequenceAttribute))
				value = null;
			if (value == null && attribute is BulkAttribute)
				return;
			getDataContext().updateContext(tag, value);
			if (tag == 0x00080016)
				fileSopClassUid = stringOf(value);
			else if (tag == 0x00080018)
				fileSopInstanceUid = stringOf(value);
			else if (tag == 0x00080005 && attribute != null)
			{
				java.util.ArrayList characterSets = new java.util.ArrayList();
				for (int i = 0; i < attribute.size(); i++)
					characterSets.add(attribute.getAt(i) == null ? "" : attribute.getAt(i).ToString().Trim());
				getDataContext().setCharacterSets(characterSets);
			}
			else if (tag == MetaInfo.mediaStorageSOPClassUid && fileSopClassUid == null)
				fileSopClassUid = stringOf(value);
			else if (tag == MetaInfo.mediaStorageSOPInstanceUid && fileSopInstanceUid == null)
				fileSopInstanceUid = stringOf(value);

			if (attribute is SequenceAttribute)
			{
				SequenceAttribute sequence = (SequenceAttribute) attribute;
				for (int i = 0; i < sequence.size(); i++)
				{
					if (!beginSequence(tag))
						return;
					encode(sequence.get(i));
					endSequence();
				}
				closeLastSequence();
				return;
			}
			if (attribute is BulkAttribute || value is Bulk || value is Bulk[])
			{
				ValueRepresentation bulkVr = def != null ? resolveVr(def.getValueRepresentation(), tag) : ValueRepresentation.OB;
				writeBulk(tag, bulkVr, value);
				return;
			}

			ValueRepresentation vr;
			if (def != null)
			{
				if (def.getPrivateGroupDefinition() != null && def.getPrivateGroupDefinition().isTagMappable())
					tag = translatePrivateTag(def.getPrivateGroupDefinition(), tag);
				vr = resolveVr(def.getValueRepresentation(), tag);
			}
			else if (value is string || value is string[])
				vr = ValueRepresentation.LO;
			else if (value is sbyte[])
				vr = ValueRepresentation.OB;
			else
				return;
			int dcmVr = DcmChannelCodec.DicomVr.fromString(vr.ToString());
			ByteOrder order = ((tag >> 16) & 0xffff) == MetaInfo.group ? ByteOrder.LITTLE_ENDIAN : DcmChannelCodec.Encoding.fromString(encoder.getTransferSyntUid()).order;
			ByteBuffer bytes = value == null ? null : encodeValue(dcmVr, vr, attribute, value, order);
			DataElement el = new DataElement(tag, dcmVr, bytes == null ? 0L : bytes.remaining(), 0L);
			el.setValue(bytes);
			writeNext(el);
		}

		/// <summary>The first value of an attribute, or the value itself, as text.</summary>
		private static string stringOf(object value)
		{
			if (value is DataAttribute)
				value = ((DataAttribute) value).size() > 0 ? ((DataAttribute) value).getAt(0) : null;
			return value == null ? null : value.ToString().Trim();
		}

		/// <summary>The values of an attribute, of an array or the single value.</summary>
		private static object[] valuesOf(DataAttribute attribute, object value)
		{
			object[] values;
			if (attribute != null)
			{
				values = new object[attribute.size()];
				for (int i = 0; i < values.Length; i++)
					values[i] = attribute.getAt(i);
			}
			else if (value is Array)
			{
				Array array = (Array) value;
				values = new object[array.Length];
				for (int i = 0; i < values.Length; i++)
					values[i] = array.GetValue(i);
			}
			else
			{
				values = new object[]{value};
			}
			return values;
		}

		private static long longOf(object value)
		{
			if (value is java.lang.Number)
				return ((java.lang.Number) value).longValue();
			if (value is string)
				return (long) System.Double.Parse(((string) value).Trim(), System.Globalization.CultureInfo.InvariantCulture);
			return System.Convert.ToInt64(value);
		}

		private static double doubleOf(object value)
		{
			if (value is java.lang.Number)
				return ((java.lang.Number) value).doubleValue();
			if (value is string)
				return System.Double.Parse(((string) value).Trim(), System.Globalization.CultureInfo.InvariantCulture);
			return System.Convert.ToDouble(value);
		}

		/// <summary>
		/// The bytes of a value in the given VR: text in the character sets in force for the
		/// text representations, numbers in binary in the given byte order, bytes as they are.
		/// </summary>
		private ByteBuffer encodeValue(int dcmVr, ValueRepresentation vr, DataAttribute attribute, object value, ByteOrder order)
		{
			object[] values = valuesOf(attribute, value);
			ByteBuffer buffer;
			switch (dcmVr)
			{
				case DcmChannelCodec.DicomVr.VR_US: case DcmChannelCodec.DicomVr.VR_SS: case DcmChannelCodec.DicomVr.VR_OW:
					if (value is sbyte[])
						return ByteBuffer.wrap((sbyte[]) value).order(order);
					buffer = ByteBuffer.allocate(2 * values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
						buffer.putShort((short) longOf(values[i]));
					break;
				case DcmChannelCodec.DicomVr.VR_UL: case DcmChannelCodec.DicomVr.VR_SL:
					buffer = ByteBuffer.allocate(4 * values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
						buffer.putInt((int) longOf(values[i]));
					break;
				case DcmChannelCodec.DicomVr.VR_AT:
					buffer = ByteBuffer.allocate(4 * values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
					{
						int at = (int) longOf(values[i]);
						buffer.putShort((short) (at >> 16));
						buffer.putShort((short) at);
					}
					break;
				case DcmChannelCodec.DicomVr.VR_FL: case DcmChannelCodec.DicomVr.VR_OF:
					buffer = ByteBuffer.allocate(4 * values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
						buffer.putInt(java.lang.Float.floatToIntBits((float) doubleOf(values[i])));
					break;
				case DcmChannelCodec.DicomVr.VR_FD:
					buffer = ByteBuffer.allocate(8 * values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
						buffer.putLong(java.lang.Double.doubleToLongBits(doubleOf(values[i])));
					break;
				case DcmChannelCodec.DicomVr.VR_OB: case DcmChannelCodec.DicomVr.VR_UN:
					if (value is sbyte[])
						return ByteBuffer.wrap((sbyte[]) value).order(order);
					buffer = ByteBuffer.allocate(values.Length).order(order);
					for (int i = 0; i < values.Length; i++)
						buffer.put((sbyte) longOf(values[i]));
					break;
				default:
				{
					sbyte[] text;
					if (attribute is StringAttribute && DcmChannelReader.Adapter.isLocaleSpecific(vr))
						text = context.getTextEncoder().encode((StringAttribute) attribute, getCharacterSets(), this);
					else if (attribute != null)
						text = SupportClass.ToSByteArray(System.Text.Encoding.Default.GetBytes(attribute.toDcmString()));
					else
						text = SupportClass.ToSByteArray(System.Text.Encoding.Default.GetBytes(string.Join("\\", Array.ConvertAll(values, v => v == null ? "" : v.ToString()))));
					return ByteBuffer.wrap(text).order(order);
				}
			}
			buffer.rewind();
			return buffer;
		}

		private partial class Job
		{
			/// <summary>
			/// Does the work of this stage and completes, which hands the job to the scheduler. A
			/// failure is kept as the job's state and puts it in the error state. A job that waits
			/// for an asynchronous result completes when that result does.
			/// </summary>
			public virtual void run()
			{
				if (this is AsyncResult.Listener)
					return;
				try
				{
					doJob();
				}
				catch (java.lang.Exception e)
				{
					exception = e;
					writeState = WriteState.ERROR;
				}
				complete();
			}
		}
	}
}
