using java.util;
using lornevia.data.model;

namespace lornevia.data {
	public partial class ArgumentResolver {
		/// <summary>
		/// The definition of the attribute of the given qualified name, such as
		/// "dicom:patientName"; an unknown name gives null and is logged once.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual AttributeDefinition getSourceAttribute(string attr) {
			AttributeDefinition definition = lornevia.core.ContextBroker.infospace().getAttributeDefinition(attr);
			if (definition == null) {
				lock (_warnonce) {
					if (!_warnonce.contains(attr)) {
						_warnonce.add(attr);
						lornevia.util.Logger.getLogger("lornevia.data").warn("Unknown attribute " + attr);
					}
				}
			}
			return definition;
		}

		/// <summary>
		/// Parses a DICOM date time (YYYYMMDDHHMMSS.FFFFFF, with an optional &amp;ZZXX offset that
		/// is not applied) and returns its Date.
		/// </summary>
		public static Date datetime(string dicom) {
			Calendar instance = Calendar.getInstance();
			instance.setLenient(false);
			instance.clear();
			instance.set(1, 1, 1);
			int zone = System.Math.Max(dicom.IndexOf('+'), dicom.IndexOf('-'));
			if (zone >= 0) {
				dicom = dicom.Substring(0, zone);
			}
			ArgumentResolver.setDate(instance, dicom.Length > 8 ? dicom.Substring(0, 8) : dicom);
			if (dicom.Length > 8) {
				ArgumentResolver.setTime(instance, dicom.Substring(8));
			}
			return instance.getTime();
		}

		/// <summary>
		/// Sets the year, month and day of a DICOM date, YYYYMMDD (or the older YYYY.MM.DD).
		/// </summary>
		private static void setDate(Calendar calendar, string dicom) {
			string date = dicom.Trim().Replace(".", "").Replace("-", "");
			calendar.set(Calendar.YEAR, System.Int32.Parse(date.Substring(0, 4)));
			if (date.Length >= 6) {
				calendar.set(Calendar.MONTH, System.Int32.Parse(date.Substring(4, 2)) - 1);
			}
			if (date.Length >= 8) {
				calendar.set(Calendar.DAY_OF_MONTH, System.Int32.Parse(date.Substring(6, 2)));
			}
		}

		/// <summary>
		/// Sets the hours, minutes, seconds and milliseconds of a DICOM time, HHMMSS.FFFFFF (or the
		/// older HH:MM:SS.FFFFFF); the parts after the hours may be left out.
		/// </summary>
		private static void setTime(Calendar calendar, string dicom) {
			string time = dicom.Trim().Replace(":", "");
			string fraction = null;
			int dot = time.IndexOf('.');
			if (dot >= 0) {
				fraction = time.Substring(dot + 1);
				time = time.Substring(0, dot);
			}
			calendar.set(Calendar.HOUR_OF_DAY, System.Int32.Parse(time.Substring(0, 2)));
			if (time.Length >= 4) {
				calendar.set(Calendar.MINUTE, System.Int32.Parse(time.Substring(2, 2)));
			}
			if (time.Length >= 6) {
				calendar.set(Calendar.SECOND, System.Int32.Parse(time.Substring(4, 2)));
			}
			if (fraction != null && fraction.Length > 0) {
				calendar.set(Calendar.MILLISECOND, System.Int32.Parse((fraction + "000").Substring(0, 3)));
			}
		}
	}
}
