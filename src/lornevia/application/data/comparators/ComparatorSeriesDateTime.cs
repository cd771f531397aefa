/*
 * Orders image nodes by two string attributes of their series, read through
 * DataModelUtil.getSeriesFromImage. The first attribute decides, and the second breaks ties; both
 * use ordinal string order. Null nodes and series that lack either attribute are placed after
 * complete ones.
 */
using java.lang;
using java.util;
using lornevia.data.model;
using lornevia.application.data.utilities;

namespace lornevia.application.data.comparators {
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorSeriesDateTime : java.util.Comparator {

		private bool reverse;

		public ComparatorSeriesDateTime() : 
				this(false) { }

		public ComparatorSeriesDateTime(bool reverse) 
				: base()  {
			this.reverse = reverse;
		}

		public virtual int compare(object o1, object o2) {
			int t = 0;
			// The same reference, including two nulls, is equal. A single null sorts after any
			// non-null node, and the reverse flag below also flips this.
			if( o1 == o2 ) {
				t = 0;
			}
			else if( o1 == null ) {
				t = 1;
			}
			else if( o2 == null ) {
				t = -1;
			}
			else {
				DataNode ds1 = DataModelUtil.getSeriesFromImage((DataNode) o1);
				DataNode ds2 = DataModelUtil.getSeriesFromImage((DataNode) o2);
				// A series missing either attribute ties with another incomplete series and sorts
				// after a complete one. These returns leave the method directly, before the
				// reverse step.
				if( !ds1.contains(524321) || !ds1.contains(524337) ) {
					return ( !ds2.contains(524321) || !ds2.contains(524337) ) ? 0 : 1;
				}
				if( !ds2.contains(524321) || !ds2.contains(524337) ) {
					return -1;
				}
				string date1 = ds1.getStringAt(524321, 0, "");
				string date2 = ds2.getStringAt(524321, 0, "");
				string time1 = ds1.getStringAt(524337, 0, "");
				string time2 = ds2.getStringAt(524337, 0, "");

				// CompareOrdinal returns the difference of the first differing characters, so the
				// result can have a magnitude above 1; callers should test only its sign.
				t = string.CompareOrdinal(date1, date2);
				if( t == 0 ) {
					t = string.CompareOrdinal(time1, time2);
				}
			}
			if( reverse ) {
				t *= -1;
			}
			return t;
		}
	}
}
