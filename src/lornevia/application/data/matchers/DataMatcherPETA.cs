/*
 * Accepts only nodes that isPET accepts and that isPETAttenuated also accepts.
 */
using java.lang;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.utilities;

namespace lornevia.application.data.matchers {
	public class DataMatcherPETA : DataMatcherPET {

		public DataMatcherPETA() : base() { }

		public override bool isMatch(DataNode node) {
			return base.isMatch(node) && this.isPETAttenuated(node) ? true : false;
		}
	}
}
