/*
 * Accepts only nodes that isPET accepts and that isPETUnattenuated also accepts.
 */
using java.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.utilities;

namespace lornevia.application.data.matchers {
	public class DataMatcherPETU : DataMatcherPET {

		public DataMatcherPETU() : base() { }

		public override bool isMatch(DataNode node) {
			return base.isMatch(node) && this.isPETUnattenuated(node) ? true : false;
		}
	}
}
