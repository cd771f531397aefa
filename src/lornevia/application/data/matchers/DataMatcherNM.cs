/*
 * Matches an image whose class UID starts with a fixed prefix and whose series attribute equals
 * "NM" (ignoring case). Both conditions must hold. A node with no image, or with no class UID, is
 * rejected.
 */
using System;

using java.lang;

using lornevia.data;
using lornevia.data.model;
using lornevia.application.data.utilities;

namespace lornevia.application.data.matchers {

	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataScope+Matcher;")]
	public class DataMatcherNM : lornevia.data.DataScope.Matcher {

		public virtual bool isMatch(DataNode node) {
			DataNode image = DataModelUtil.getImageFromImage(node);
			if( image != null ) {
				if( image.contains(524310) ) {
					string classUID = image.getStringAt(524310, 0, null);
					// The length check lets a too-short UID fail early. The ordinal prefix test
					// also accepts longer UIDs that begin with the same digits.
					if( classUID != null && classUID.Length >= "1.2.840.10008.5.1.4.1.1.20".Length ) {

						if( classUID.StartsWith("1.2.840.10008.5.1.4.1.1.20", StringComparison.Ordinal) ) {
							DataNode series = DataModelUtil.getSeriesFromImage(node);
							// The series value defaults to "", so a missing value never matches.
							if( string.Equals(series.getStringAt(524384, 0, ""), "NM", StringComparison.OrdinalIgnoreCase) ) {
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}
