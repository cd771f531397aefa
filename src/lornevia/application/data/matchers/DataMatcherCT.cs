/*
 * Narrows the matches of its base matcher to images whose multi-valued attribute holds the value
 * "AXIAL". It checks every value of that attribute, ignoring case, and accepts on the first hit.
 */
using System;

using java.lang;

using lornevia.data.model;
using lornevia.application.data.utilities;

namespace lornevia.application.data.matchers {

	public class DataMatcherCT : DataMatcherCTAll {

		public override bool isMatch(DataNode node) {
			if( base.isMatch(node) ) {
				DataNode image = DataModelUtil.getImageFromImage(node);

				DataAttribute imageType = image.get(524296);
				if( imageType != null ) {
					for( int i = 0; i < imageType.size(); i++ ) {
						// An absent attribute or no matching value falls through and rejects the
						// node.
						if( string.Equals(image.getStringAt(524296, i, ""), "AXIAL", StringComparison.OrdinalIgnoreCase) ) {
							return true;
						}
					}
				}
			}
			return false;
		}
	}

}
