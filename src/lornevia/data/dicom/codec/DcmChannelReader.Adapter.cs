using lornevia.data.model;
using lornevia.data.dicom.channels;

namespace lornevia.data.dicom.codec
{
	public partial class DcmChannelReader
	{
		public partial class Adapter
		{
			/// <summary>
			/// Takes the header of the next element and tells whether it is wanted: the marks
			/// that open and close items, sequences and pixel frames always are, group lengths
			/// never, and any other element when it has a definition (in pass-all mode private
			/// tags get one made for them).
			/// </summary>
			public bool nextElement(DataElement el)
			{
				current = el;
				currentAttribute = null;
				if (currentDefinition != null && currentDefinition.getTag() != el.getTag())
					currentDefinition = null;
				if (el.isImplicitHeader() || el.getType() == DataElement.Type.PIXEL_FRAME || el.getType() == DataElement.Type.END_OF_PIXEL_FRAMES)
					return true;
				if (el.getType() == DataElement.Type.GROUP_LENGTH)
					return false;
				// The value of a private creator is needed to place the private tags after it.
				if (passAll && el.isPrivateCreator())
					return true;
				return definition(el.getTag(), el.getVr(), false) != null;
			}

			/// <summary>
			/// Builds the attribute of the current element from its value: a sequence attribute
			/// for a sequence header, strings decoded in the data set's character set, and the
			/// numbers and bytes of the other representations. The Specific Character Set and the
			/// private creators are taken note of for the elements that follow.
			/// </summary>
			private object attribute()
			{
				DataElement el = current;
				if (el == null)
					return null;
				int tag = el.getTag();
				if (passAll && el.isPrivateCreator())
				{
					string creator = el.getStringValue();
					if (creator != null && creator.Trim().Length > 0)
					{
						PrivateGroupDefinition pgd = dicom.getPrivateGroupDefinition(tag, creator.Trim());
						if (pgd != null)
							privateGroups.put((tag & unchecked((int) 0xffff0000)) | ((tag & 0xff) << 8), pgd);
					}
				}
				AttributeDefinition def = definition(tag, el.getVr(), false);
				if (def == null)
					return null;
				ValueRepresentation vr = def.getValueRepresentation();
				if (el.isSequence() || vr == ValueRepresentation.SQ)
					return infospace.createDataAttribute(def, lornevia.data.model.TypeCode.Dataset);

				int code = el.getVr();
				if (code == DcmChannelCodec.DicomVr.VR_UNKNOWN || code == DcmChannelCodec.DicomVr.VR_US_SS || code == DcmChannelCodec.DicomVr.VR_CONFLICT)
					code = translateVr(vr);
				if (vr.canBeBulk() && tag != DataElement.PIXEL_DATA_TAG)
					code = DcmChannelCodec.DicomVr.VR_OB;
				else if (code == DcmChannelCodec.DicomVr.VR_UNKNOWN || code == DcmChannelCodec.DicomVr.VR_US_SS || code == DcmChannelCodec.DicomVr.VR_CONFLICT)
					code = codeOf(def.getTypeCode());

				if (def.getTypeCode() == lornevia.data.model.TypeCode.String)
				{
					currentAttribute = infospace.createDataAttribute(def, lornevia.data.model.TypeCode.String);
					java.nio.ByteBuffer value = el.getValue();
					if (value == null || value.remaining() == 0)
					{
						currentAttribute.setDBNull(true);
					}
					else
					{
						sbyte[] bytes = value.array();
						int start = value.arrayOffset() + value.position();
						int end = start + value.remaining();
						// Padding zero bytes are no part of the text.
						while (end > start && bytes[end - 1] == 0)
							end--;
						bool split = allowsBackslash(vr);
						bool trim = allowsTrimming(vr);
						for (int i = start; i <= end; i++)
						{
							if (i == end || (split && bytes[i] == DicomCharset.VALUE_SEPARATOR))
							{
								if (!addStringValue(bytes, start, i - start, trim, true))
									break;
								start = i + 1;
							}
						}
					}
					if (tag == 0x00080005)
						defaultCharset = currentAttribute.toDcmString();
					return currentAttribute;
				}
				object values = DcmChannelCodec.Convert.toArray(el, code);
				// Text of a numeric attribute (IS, DS) comes as its parts, each parsed by its attribute
				// (a part may keep its padding space).
				return DataCluster.createAttribute(def, values);
			}

			/// <summary>The VR code that reads a value of the given data model type.</summary>
			private static int codeOf(int typeCode)
			{
				switch (typeCode)
				{
					case lornevia.data.model.TypeCode.Int16:
						return DcmChannelCodec.DicomVr.VR_SS;
					case lornevia.data.model.TypeCode.UInt16:
						return DcmChannelCodec.DicomVr.VR_US;
					case lornevia.data.model.TypeCode.Int32:
						return DcmChannelCodec.DicomVr.VR_SL;
					case lornevia.data.model.TypeCode.UInt32:
						return DcmChannelCodec.DicomVr.VR_UL;
					case lornevia.data.model.TypeCode.Float:
						return DcmChannelCodec.DicomVr.VR_FL;
					case lornevia.data.model.TypeCode.Double:
						return DcmChannelCodec.DicomVr.VR_FD;
					default:
						return DcmChannelCodec.DicomVr.VR_OB;
				}
			}
		}
	}
}
