/*
 * Matches data nodes whose identifier at a named level is one of a set of identifiers. For a level
 * of "top", "patient", "study", "series" or "sop", any letter case, the identifier is read from
 * the node's image, series, study or patient. set compares a hash sum to detect changes and asks
 * attached scopes to reconfigure; Equals compares identifiers as a multiset.
 */
namespace lornevia.application.data.matchers {
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using ArrayList = java.util.ArrayList;
	using List = java.util.List;
	
	public class DataMatcherIdentifiers:DataMatcherBase {
		public string level;
		public string[] identifiers;
		private int hash;
		public DataMatcherIdentifiers() : this((string) null, (string[]) null) {
		}
		public DataMatcherIdentifiers(string level, string[] identifiers) {
			this.set(level, identifiers);
		}
		/// <summary>
		/// The hash is the level's hash plus each identifier's hash, so identifier order does not
		/// affect it. A change is detected when the sum differs or identifiers switch between null
		/// and non-null. Example: calling set("study", {"1.2"}) twice returns false the second
		/// time, without a reconfigure.
		/// </summary>
		public virtual bool set(string level, string[] identifiers) {
			int newHash = level != null ? level.GetHashCode() : 0;
			if (identifiers != null) {
				for (int i = 0; i < identifiers.Length; i++) {
					newHash += identifiers[i].GetHashCode();
				}
			}
			bool changed;
			if (newHash != hash || (identifiers == null) != (this.identifiers == null)) {
				this.level = level;
				this.identifiers = identifiers;
				hash = newHash;
				this.reconfigure();
				changed = true;
			}
			else {
				changed = false;
			}
			return changed;
		}
		public override bool isMatch(DataNode node) {
			bool found = false;
			// Null identifiers match every node. Otherwise a match needs the node's identifier to
			// equal one identifier exactly.
			if (identifiers != null) {
				string foundIdentifier = this.getIdentifier(node);
				for (int i = 0; i < identifiers.Length; i++) {
					if (foundIdentifier.Equals(identifiers[i])) {
						found = true;
						break;
					}
				}
			}
			else {
				found = true;
			}
			return found;
		}
		public virtual string getIdentifier(DataNode node) {
			string found = null;
			DataNode image = DataModelUtil.getImageFromImage(node);
			DataNode series = DataModelUtil.getSeriesFromImage(node);
			DataNode study = DataModelUtil.getStudyFromImage(node);
			DataNode patient = DataModelUtil.getPatientFromImage(node);
			// The level is compared ignoring case. A level outside the five names leaves the
			// result null.
			if (level.Equals("top", System.StringComparison.OrdinalIgnoreCase)) {
				found = "";
			}
			else if (level.Equals("patient", System.StringComparison.OrdinalIgnoreCase)) {
				found = DataModelUtil.generatePatientUid(patient);
			}
			else if (level.Equals("study", System.StringComparison.OrdinalIgnoreCase)) {
				found = study.getStringAt(2097165, 0, "");
			}
			else if (level.Equals("series", System.StringComparison.OrdinalIgnoreCase)) {
				found = series.getStringAt(2097166, 0, "");
			}
			else if (level.Equals("sop", System.StringComparison.OrdinalIgnoreCase)) {
				found = image.getStringAt(524312, 0, "");
			}
			return found;
		}
		/// <summary>
		/// Identifiers are compared as a multiset. Example: {"a","a","b"} against {"a","b","b"} has
		/// equal lengths, but the second "b" finds no copy left, so the result is false.
		/// </summary>
		public override bool Equals(object o) {
			bool equals;
			if (!(o is DataMatcherIdentifiers)) {
				equals = false;
			}
			else {
				DataMatcherIdentifiers matcher = (DataMatcherIdentifiers) o;
				if (!string.Equals(matcher.level, level)) {
					equals = false;
				}
				else if (identifiers == null && matcher.identifiers == null) {
					equals = true;
				}
				else if (identifiers == null || matcher.identifiers == null) {
					equals = false;
				}
				else if (matcher.identifiers.Length != identifiers.Length) {
					equals = false;
				}
				else {
					List tmp = new ArrayList();
					for (int i = 0; i < identifiers.Length; i++) {
						tmp.add(identifiers[i]);
					}
					equals = true;
					for (int i = 0; i < matcher.identifiers.Length; i++) {
						if (!tmp.contains(matcher.identifiers[i])) {
							equals = false;
							break;
						}
						tmp.remove(matcher.identifiers[i]);
					}
					if (equals && tmp.size() != 0) {
						equals = false;
					}
				}
			}
			return equals;
		}
		public override int GetHashCode() {
			// Returns the sum that set stored.
			int code = hash;
			return code;
		}
	}
}
