/*
 * Sorts DataSet objects by a single number per image, and a smaller number sorts first.
 * ImageCalculator.patientposition returns vectors; the number is the vectorproduct of the second
 * and third of these, then its scalarproduct with the first.
 */
using java.util;
using java.lang;

using lornevia.data.model;
using lornevia.imaging;
using lornevia.toolkit.utility;

namespace lornevia.application.data.comparators {
	[com.ms.vjsharp.cor.JavaInterfaces("1;java/util/Comparator;")]
	public class ComparatorPosition : java.util.Comparator {

		public virtual int compare(object o1, object o2) {
			double dist1 = this.distance((DataSet) o1);
			double dist2 = this.distance((DataSet) o2);
			// For example, 1.5 against 3.0 gives -1. A NaN value fails both the equality and the
			// less-than test, so it always yields 1.
			int comparison = (dist1 == dist2) ? 0 : ((dist1 < dist2) ? -1 : 1);
			return comparison;
		}

		private double distance(DataSet image) {
			lornevia.toolkit.utility.Vector[] position = (new ImageCalculator(image)).patientposition();
			double product = position[1].vectorproduct(position[2]).scalarproduct(position[0]);
			return product;
		}
	}

}
