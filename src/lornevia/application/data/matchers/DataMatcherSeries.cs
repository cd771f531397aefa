/*
 * Filters nodes to one series by comparing an attribute of the node's series with a stored UID.
 * The UID can be set through the constructor, the setter or the public field. An unset UID turns
 * the filter off.
 */
using System;

using java.lang;

using lornevia.data;
using lornevia.data.model;
using lornevia.application.data.utilities;

namespace lornevia.application.data.matchers {

	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/DataScope+Matcher;")]
	public class DataMatcherSeries : lornevia.data.DataScope.Matcher {

		public DataMatcherSeries() {
			this.seriesInstanceUid = null;
		}

		public DataMatcherSeries(string uid) {
			this.seriesInstanceUid = uid;
		}

		public virtual void setSeriesInstanceUid(string uid) {
			seriesInstanceUid = uid;
		}

		public virtual string getSeriesInstanceUid() {
			return seriesInstanceUid;
		}

		public virtual bool isMatch(DataNode node) {
			// A null or empty UID means no filter, so every node matches.
			if( seriesInstanceUid == null || seriesInstanceUid.Equals("") ) {
				return true;
			}

			DataNode Series = DataModelUtil.getSeriesFromImage(node);
			// The comparison is an exact, case-sensitive equality. A missing series attribute
			// reads as "" and so never equals a non-empty UID.
			if( Series != null && Series.getStringAt(2097166, 0, "").Equals(seriesInstanceUid) ) {
				return true;
			}

			return false;
		}

		[com.ms.vjsharp.cor.JavaFlags(0)]
		public string seriesInstanceUid = null;
	}
}
