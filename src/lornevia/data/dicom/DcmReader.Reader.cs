using Integer = java.lang.Integer;
using String = System.String;
using lornevia.data;
using lornevia.data.model;

namespace lornevia.data.dicom
{
	public partial class DcmReader
	{
		private partial class Reader
		{
			/// <summary>
			/// Tags whose values are US or SS as the pixel representation says; they are held
			/// back until it is known.
			/// </summary>
			private static readonly int[] pixelRepresentationTags = new int[]{0x00280106, 0x00280107, 0x00280108, 0x00280109, 0x00280110, 0x00280111, 0x00280120, 0x00281101, 0x00281102, 0x00281103, 0x00283002, 0x00603004, 0x00603006};

			/// <summary>
			/// Transfers the data set to the destination: the file meta information, the
			/// requested attributes with their sequences, then the pixel data. Answers true when
			/// the read is over, false while the pixel data is still arriving; a failure ends the
			/// read and is kept as its state.
			/// </summary>
			public virtual bool read()
			{
				if (isCompleted())
					return true;
				try
				{
					if (!waitingForPixelData)
					{
						if (!decoder.readHeaderInfo())
							throw new java.lang.IllegalStateException("Invalid pixel data");
						destination.beginDataset(sopClass);
						readFileElements();
						transfer(decoder);
						addDelayedAttributes();
						waitingForPixelData = true;
					}
					if (tagRequested(DcmReader.PixelDataTag))
					{
						if (!decoder.readPixelData(DcmReader_me.bulkProvider))
							return false;
						// Several frames go to frame data sets under the frame pixel data tag, as the
						// channel reader adds them; one frame stays the image's pixel data.
						object frames = decoder.getFrames();
						addAttrib(frames is Bulk[] ? 0x2001107D : DcmReader.PixelDataTag, frames);
					}
					destination.endDataset();
				}
				catch (java.lang.Exception e)
				{
					readException = e;
				}
				complete();
				return true;
			}

			/// <summary>
			/// Transfers the attributes of a data set or item, each sequence item as a sequence
			/// block of its own. Reading stops after the reader's highest tag.
			/// </summary>
			private void transfer(DcmDecoder source)
			{
				source.restart();
				for (bool more = source.getTag() != 0 || source.moveNext(); more; more = source.moveNext())
				{
					int tag = source.getTag();
					if (decoderMaxTag != 0 && (tag & 0xFFFFFFFFL) > (decoderMaxTag & 0xFFFFFFFFL))
						break;
					if (tag == DcmReader.PixelDataTag || !tagRequested(tag))
						continue;
					if (source.getVR() == ValueRepresentation.SQ)
					{
						for (DcmDecoder item = source.getNextItem(); item != null; item = source.getNextItem())
						{
							if (destination.beginSequence(tag))
							{
								transfer(item);
								destination.endSequence();
							}
							item.dispose();
						}
						continue;
					}
					object value = source.getValue();
					if (tag == 0x00280103)
						pixelRepresentation = intOf(value);
					if (System.Array.IndexOf(pixelRepresentationTags, tag) >= 0)
						delayedAttributes.put(new Integer(tag), value);
					else
						addAttrib(tag, value);
				}
			}

			private static int intOf(object value)
			{
				if (value is System.Array)
					value = ((System.Array) value).Length > 0 ? ((System.Array) value).GetValue(0) : null;
				if (value is java.lang.Number)
					return ((java.lang.Number) value).intValue();
				return value == null ? 0 : System.Convert.ToInt32(value);
			}

			/// <summary>
			/// Adds a value to the destination. US-or-SS values take their sign from the pixel
			/// representation, except the entry count and bit depth of a lookup table descriptor,
			/// which are always unsigned.
			/// </summary>
			private void addAttrib(int tag, object value)
			{
				if (value == null)
					return;
				if (System.Array.IndexOf(pixelRepresentationTags, tag) >= 0 && value is System.Array && !(value is String[]))
				{
					System.Array array = (System.Array) value;
					bool descriptor = tag == 0x00281101 || tag == 0x00281102 || tag == 0x00281103 || tag == 0x00283002;
					int[] values = new int[array.Length];
					for (int i = 0; i < values.Length; i++)
					{
						int v = intOf(array.GetValue(i));
						bool signed = pixelRepresentation == 1 && (!descriptor || i == LUT_FIRST_PIXEL_INDEX);
						values[i] = signed ? (short) v : v & 0xFFFF;
					}
					if (descriptor)
						palDescriptorArray.add(values);
					value = values;
				}
				destination.addAttribute(tag, value);
			}
		}

		private const int PixelDataTag = 0x7FE00010;
	}
}
