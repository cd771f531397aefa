/*
 * Orders objects by chaining three attribute comparators: one double-valued comparator, then two
 * integer-valued ones. The same reverse flag goes to all three, so the whole order flips together.
 */
using java.util;

namespace lornevia.application.data.comparators {
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorDefault : java.util.Comparator {

		public ComparatorDefault() : 
				this(false) { }

		public ComparatorDefault(bool reverse) 
				: base()  {
			positionComparator = new ComparatorAttributeDouble(2097202, 2, reverse);
			instanceComparator = new ComparatorAttributeInteger(2097171, 0, reverse);
			frameComparator = new ComparatorAttributeInteger(536940668, 0, reverse);
		}

		/// <summary>
		/// A nonzero result from any stage is returned as it is. Only a tie (0) passes on to the
		/// next stage, so the later comparators only break ties left by the earlier ones.
		/// </summary>
		public virtual int compare(object o1, object o2) {
			int c = positionComparator.compare(o1, o2);
			if( c == 0 ) {
				c = instanceComparator.compare(o1, o2);
			}
			if( c == 0 ) {
				c = frameComparator.compare(o1, o2);
			}
			return c;
		}

		private readonly ComparatorAttributeDouble positionComparator = null;
		private readonly ComparatorAttributeInteger instanceComparator = null;
		private readonly ComparatorAttributeInteger frameComparator = null;
	}
}
