namespace lornevia.application.data.matchers {
	using DataNode = lornevia.data.model.DataNode;
	using DataSet = lornevia.data.model.DataSet;
	using DataModelUtil = lornevia.application.data.utilities.DataModelUtil;
	using ArrayList = java.util.ArrayList;
	using Collection = java.util.Collection;
	using List = java.util.List;
	
	/// <summary>
	/// Defines a filter that accepts <code>DataNode</code>s with specified identifiers at the specified level.  The level can be:
	/// 0\tTop
	/// 1\tPatient
	/// 2\tStudy
	/// 3\tSeries
	/// 4\tSOPInstance
	/// The identifiers can be null to indicate that a node is accepted regardless of value of any identifier.  Each identifier is tested for equality rather than containment.  Only one identifier is required to accept a node.  The identifiers must
	/// be the <b>Patient ID</b> (<code>DataTag.PatientID</code>), <b>Study Instance UID</b> (<code>DataTag.StudyInstanceUID</code>), <b>Series Instance UID</b> (<code>DataTag.SeriesInstanceUID</code>) or <b>SOP Instance UID</b> (<code>DataTag.SOPInstanceUID</code>)
	/// according to the specified identifier level.
	/// </summary>
	public class DataFilterIdentifiers:DataFilterBase {
		public int level;
		public string[] identifiers;
		private int hash;
		private DataFilterBase.Filter nodeFilter;
		public DataFilterIdentifiers() : this(0, (string[]) null) {
		}
		public DataFilterIdentifiers(int level, string[] identifiers) {
			nodeFilter = new DataFilterIdentifiers.IdentifierNodeFilter(this);
			this.set(level, identifiers);
		}
		private DataFilterIdentifiers(int level, string[] identifiers, bool unused) {
			this.level = level;
			this.identifiers = identifiers;
		}
		/// <summary>
		/// Set the identifiers.
		/// </summary>
		/// <p>
		/// The identifiers can be null to indicate that a node is accepted regardless of value of any identifier.  Each identifier is tested for equality rather than containment.  Only one identifier is required to accept a node.  The identifiers must
		/// be the <b>Patient ID</b> (<code>DataTag.PatientID</code>), <b>Study Instance UID</b> (<code>DataTag.StudyInstanceUID</code>), <b>Series Instance UID</b> (<code>DataTag.SeriesInstanceUID</code>) or <b>SOP Instance UID</b> (<code>DataTag.SOPInstanceUID</code>)
		/// according to the specified identifier level.
		/// </p>
		/// <param name="level">
		/// The level.
		/// </param>
		/// <param name="identifiers">
		/// The identifiers.
		/// </param>
		/// <returns>
		/// Returns <code>true</code> if changed, <code>false</code> if no change.
		/// </returns>
		public virtual bool set(int level, string[] identifiers) {
			bool changed = false;
			// The hash starts at the level only when it lies in 0 to 4, so an out-of-range level
			// hashes the same as level 0.
			int newHash = 0;
			if (level >= 0 && level <= 4) {
				newHash = level;
			}
			// Identifier hashes are summed, so order does not matter: ["a","b"] and ["b","a"] give
			// the same hash and the second call reports no change. A null entry throws here.
			if (identifiers != null) {
				for (int i = 0; i < identifiers.Length; i++) {
					newHash += identifiers[i].GetHashCode();
				}
			}
			// Change is detected by comparing the level and identifiers, so two different settings
			// whose sums collide are still treated as changed.
			if (newHash != hash || !new DataFilterIdentifiers(level, identifiers, false).Equals(this)) {
				this.level = level;
				this.identifiers = identifiers;
				hash = newHash;
				// The fields and hash are updated before the event is raised, so listeners see the
				// new level and identifiers.
				raiseChangedEvent();
				changed = true;
			}
			return changed;
		}
		/// <summary>
		/// Filter the specified nodes using the filter.
		/// </summary>
		/// <param name="nodes">
		/// The nodes.
		/// </param>
		/// <returns>
		/// Returns a collection.
		/// </returns>
		public override Collection filter(Collection nodes) {
			// The owner's current level is passed on each call, so a later set takes effect on the
			// next filter without rebuilding nodeFilter.
			Collection filtered = base.filter(nodes, level, nodeFilter);
			return filtered;
		}
		private bool check(DataNode node) {
			bool found = false;
			// A null identifier array accepts every node; an empty array accepts none.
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
		/// <summary>
		/// Extract the required identifier from a data node.
		/// </summary>
		/// <p>
		/// If the level is not 0\tTop, 1\tPatient, 2\tStudy, 3\tSeries, 4\tSOPInstance, an <code>IllegalStateException</code> is thrown. The returned identifier is:
		/// 0\tTop			-> ""
		/// 1\tPatient		-> generated patient identifier
		/// 2\tStudy		-> StudyInstanceUID
		/// 3\tSeries		-> SeriesInstanceUID
		/// 4\tSOPInstance	-> SOPInstanceUID
		/// </p>
		/// <param name="node">
		/// The node.
		/// </param>
		/// <returns>
		/// Returns a string.
		/// </returns>
		public virtual string getIdentifier(DataNode node) {
			string found = null;
			// An out-of-range level is accepted by set but only fails here, when a node is first
			// checked.
			switch(level) {
				case 0:
					// At the top level the identifier is the empty string, so a node matches only
					// if the empty string is among the identifiers.
					found = "";
					break;
				case 1:
					found = DataModelUtil.generatePatientUid(node);
					break;
				case 2:
					// The casts assume nodes at levels 2 to 4 are DataSets; any other node type
					// throws.
					found = node.getStringAt(2097165, 0, "");
					break;
				case 3:
					found = node.getStringAt(2097166, 0, "");
					break;
				case 4:
					found = node.getStringAt(524312, 0, "");
					break;
				default:
					throw new java.lang.IllegalStateException("Unknown level.");
				}
			return found;
		}
		public override bool Equals(object o) {
			bool equals;
			if (!(o is DataFilterIdentifiers)) {
				equals = false;
			}
			else {
				DataFilterIdentifiers filter = (DataFilterIdentifiers) o;
				if (filter.level != level) {
					equals = false;
				}
				else if (identifiers == null && filter.identifiers == null) {
					equals = true;
				}
				else if (identifiers == null || filter.identifiers == null) {
					equals = false;
				}
				else if (filter.identifiers.Length != identifiers.Length) {
					equals = false;
				}
				else {
					// Multiset comparison: each match is removed once, so ["a","a","b"] and
					// ["a","b","b"] are unequal despite equal lengths.
					List tmp = new ArrayList();
					for (int i = 0; i < identifiers.Length; i++) {
						tmp.add(identifiers[i]);
					}
					equals = true;
					for (int i = 0; i < filter.identifiers.Length; i++) {
						if (!tmp.contains(filter.identifiers[i])) {
							equals = false;
							break;
						}
						tmp.remove(filter.identifiers[i]);
					}
					if (equals && tmp.size() != 0) {
						equals = false;
					}
				}
			}
			return equals;
		}
		public override int GetHashCode() {
			// Equal filters always have equal hashes, since the sum ignores order, which keeps
			// Equals and GetHashCode consistent.
			int code = hash;
			return code;
		}
		public class IdentifierNodeFilter:DataFilterBase.Filter {
			private DataFilterIdentifiers owner;
			public virtual bool check(DataNode node) {
				return owner.check(node);
			}
			public IdentifierNodeFilter(DataFilterIdentifiers a) {
				owner = a;
			}
		}
	}
}
