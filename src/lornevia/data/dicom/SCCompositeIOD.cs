/*
 * Completes the patient, study, series and image data sets of one composite object: each gets the
 * attributes of its listed modules filled in through ModuleUtility, then two extra attributes are
 * added when needed.
 */
namespace lornevia.data.dicom
{
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using ObjectImpl = com.ms.vjsharp.lang.ObjectImpl;

	public class SCCompositeIOD
	{
		private SCCompositeIOD()
		{
		}

		public static void complete(DataNode patient, DataNode study, DataNode series, DataNode image)
		{
			ModuleUtility.completeType2Tags(patient, "Patient");
			ModuleUtility.completeType2Tags(study, "GeneralStudy");
			ModuleUtility.completeType2Tags(series, "GeneralSeries");
			ModuleUtility.completeType2Tags(series, "SCEquipment");
			ModuleUtility.completeType2Tags(image, "GeneralImage");
			ModuleUtility.completeType2Tags(image, "ImagePixel");
			ModuleUtility.completeType2Tags(image, "SCImage");
			ModuleUtility.completeType2Tags(image, "SOPCommon");
			// A missing or empty 0x00080064 attribute on the series is replaced by one holding the
			// single value "WSD".
			if (series != null && isMissingOrZeroLength(series, 0x00080064))
			{
				DataAttribute da = series.infospace().createDataAttribute(0x00080064);
				da.setAt(0, "WSD");
				series.set(da);
			}
			if (image != null)
			{
				// Only when the image has neither 0x00200037 nor 0x00200032 is a new 0x00200020
				// attribute added, with its DB-null flag cleared and no value set.
				if (!image.contains(0x00200037) && !image.contains(0x00200032))
				{
					DataAttribute da = image.infospace().createDataAttribute(0x00200020);
					da.setDBNull(false);
					image.set(da);
				}
			}
		}

		private static bool isMissingOrZeroLength(DataSet set, int tag)
		{
			int doReturn;
			// True when the tag is absent, or present with size 0.
			if (set.contains(tag) && set.get(tag).size() != 0)
			{
				doReturn = 0;
			}
			else
			{
				doReturn = 1;
			}
			return doReturn != 0;
		}
	}
}
