using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.data.model;

namespace lornevia.data {
	/// <summary>
	/// This class intends to provide implementation of retrieving tag attribute with given attribute name.
	/// This class will consecutively perform translate method to translate the result property value from retrieved
	/// DataSet object.
	/// 
	/// This class is instantiated with following constructor:
	/// ArgumentResolver(DataSet[] candidates, String attr) where
	/// candidates is collection of DataSet objects to fetch the data, and attr denotes the string of attribute name.
	/// 
	/// To get the tag attribute in instance level, one should invoke da() method.
	/// </summary>
	public partial class ArgumentResolver : DataSentry {
		public readonly AttributeDefinition dad;

		private DataAttribute ba;

		public readonly string attribute;

		private static DataEntity.TraverseHandler traverseHandler = new DefinitionHandler();

		private static ArrayList _warnonce = new ArrayList();

		/// <summary>
		/// Resolves the attribute once at construction. When no candidate holds it, dad stays null
		/// and ba and the data set stay unset, so da() returns null and translate cannot be used.
		/// </summary>
		public ArgumentResolver(DataSet[] candidates, string attr) {
			attr = this.getAttributeName(attr);
			this.attribute = attr;
			DataSet dataSet = this.seek(attr, candidates);
			if (dataSet == null) {
				this.dad = null;
				return;
			}
			// The definition is looked up again here; seek only returns non-null when traverse
			// found a definition for the same name, so dad is non-null past this point.
			this.dad = this.getSourceAttribute(attr);
			this.ba = dataSet.get(this.dad.getTag());
			this.setDataSet(dataSet);
		}

		[JavaFlags(4)]
		public virtual DataSet seek(string attr, DataSet[] candidates) {
			DataSet dataSet = null;
			int i = 0;
			while (i < candidates.Length && dataSet == null) {
				dataSet = this.traverse(candidates[i], attr);
				i++;
			}
			return dataSet;
		}

		public virtual DataAttribute da() {
			return this.ba;
		}

		/// <summary>
		/// Searches the origin first, then walks up the parent chain. At each parent, every child
		/// attribute is searched with that parent as the starting path, and the nearest ancestor
		/// that yields a match wins.
		/// </summary>
		private DataSet traverse(DataSet origin, string attr) {
			if (origin == null) {
				return null;
			}
			AttributeDefinition attributeDefinition = this.getSourceAttribute(attr);
			if (attributeDefinition == null) {
				return null;
			}
			DataSet dataSet1 = (DataSet)origin.traverse(ArgumentResolver.traverseHandler, attributeDefinition);
			if (dataSet1 != null) {
				return dataSet1;
			}
			if (!(origin is DataNode)) {
				return null;
			}
			// Holds the path passed to each child search; it is cleared before moving to the next
			// parent so that paths from different levels are not mixed.
			List arrayLists = new ArrayList(1);
			DataNode parent = ((DataNode)origin).getParent();
			while (parent != null) {
				arrayLists.add(parent);
				Iterator iterator = parent.iterator();
				while (iterator.hasNext()) {
					DataSet dataSet = (DataSet)((DataAttribute)iterator.next()).traverse(ArgumentResolver.traverseHandler, attributeDefinition, arrayLists);
					if (dataSet != null) {
						return dataSet;
					}
				}
				arrayLists.clear();
				parent = parent.getParent();
			}
			return null;
		}

		/// <summary>
		/// Parses pure DICOM time string (HHMMSS.FFFFFF) and returns Date object.
		/// </summary>
		/// <param name="dicom">DICOM time string (HHMMSS.FFFFFF)</param>
		public static Date time(string dicom) {
			Calendar instance = Calendar.getInstance();
			// Non-lenient, so out-of-range fields make getTime throw instead of rolling over into
			// the next field.
			instance.setLenient(false);
			instance.clear();
			// Clears to a fixed base date of year 1, month index 1, day 1, so a time-only value
			// carries no current date.
			instance.set(1, 1, 1);
			ArgumentResolver.setTime(instance, dicom);
			return instance.getTime();
		}

		/// <summary>
		/// Parses the given DICOM date string and returns proper date object result.
		/// </summary>
		/// <param name="dicom">DICOM date string</param>
		public static Date date(string dicom) {
			Calendar instance = Calendar.getInstance();
			instance.setLenient(false);
			instance.clear();
			// Starts from the same fixed base as time(), so fields the date string leaves unset
			// keep known values.
			instance.set(1, 1, 1);
			ArgumentResolver.setDate(instance, dicom);
			return instance.getTime();
		}

		[JavaFlags(4)]
		public virtual object translate(object raw) {
			ValueRepresentation valueRepresentation = this.ba.definition().getValueRepresentation();
			if (ValueRepresentation.DA.Equals(valueRepresentation)) {
				return ArgumentResolver.date((string)raw);
			}
			if (ValueRepresentation.DT.Equals(valueRepresentation)) {
				return ArgumentResolver.datetime((string)raw);
			}
			if (!ValueRepresentation.TM.Equals(valueRepresentation)) {
				return raw;
			}
			return ArgumentResolver.time((string)raw);
		}

		[JavaFlags(4)]
		public virtual string getAttributeName(string attr) {
			return attr;
		}

		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
		public class DefinitionHandler : DataEntity.TraverseHandler {
			/// <summary>
			/// Matches only when the entity's definition is the same instance as the relay; it then
			/// returns the last data set on the path. An empty path at a match makes get(-1) throw.
			/// </summary>
			public virtual object handle(DataEntity entity, object relay, List path) {
				if (entity == null) {
					return null;
				}
				if (entity.entityDefinition() != relay) {
					return null;
				}
				return (DataSet)path.get(path.size() - 1);
			}
		}
	}
}
