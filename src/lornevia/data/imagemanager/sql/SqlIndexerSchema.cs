/*
 * Maps DICOM attributes to and from columns of an SQL index. wrap and wrapQuery place a Composite
 * behind a ValueSet whose getValue answers for each DbColumn, finding the attribute through
 * getDefinition. The study, series and instance sets fill rows at levels 1 to 3, and the query set
 * turns values into match keys: plain strings, WildcardKey or RangeValue. read goes the other way
 * and turns a row's column values into attributes of a DataSet. PersonName splits the
 * '='-separated patient name into the separate name columns and joins them back.
 */
using System.Text;
using lornevia.data.model;
using lornevia.data.dicom;

namespace lornevia.data.imagemanager.sql
{
	public class SqlIndexerSchema : IndexerSchema
	{
		private Infoset dicom;

		public SqlIndexerSchema()
		{
			dicom = lornevia.core.ContextBroker.infospace().getInfosetByPrefix("dicom");
		}

		/// <summary>
		/// A null value becomes the text "null", so callers such as formatDate always receive a
		/// string.
		/// </summary>
		internal static string ToText(object value)
		{
			return value == null ? "null" : value.ToString();
		}

		public override DbConnection createConnection(object dsn)
		{
			return new SqlDb(dsn);
		}

		private AttributeDefinition getDefinition(DbColumn col)
		{
			// A column is matched by its name first. Failing that, a name of T plus hex digits is
			// parsed base 16 and looked up by tag, e.g. "TABCD" gives 0xABCD. Any other name gives
			// null, and non-hex text after T makes parseInt throw NumberFormatException.
			string name = col.getName();
			AttributeDefinition def = dicom.getAttributeDefinition(name);
			if(def != null) return def;
			if(name.StartsWith("T"))
			{
				int tag = java.lang.Integer.parseInt(name.Substring(1), 16);
				def = dicom.getAttributeDefinition(tag);
			}
			else def = null;

			return def;
		}

		public override ValueSet wrap(Composite set, int level, DbConnection db)
		{
			ValueSet row;
			// Levels 1, 2 and 3 pick the study, series and instance sets; any level other than 1
			// to 4 gives null.
			switch(level)
			{
				case 3:
					row = new InstanceValueSet(this, set, (SqlDb)db);
					break;
				case 2:
					row = new SeriesValueSet(this, set, (SqlDb)db);
					break;
				case 1:
					row = new StudyValueSet(this, set, (SqlDb)db);
					break;
				// Level 4 tries instance, then series, then study. It keeps the first set whose
				// columns find any attribute in the composite, and gives null if none does.
				case 4:
				{
					CompositeValueSet v = new InstanceValueSet(this, set, (SqlDb)db);
					if(v.hasValues()) row = v;
					else
					{
						v = new SeriesValueSet(this, set, (SqlDb)db);
						if(v.hasValues()) row = v;
						else
						{
							v = new StudyValueSet(this, set, (SqlDb)db);
							if(v.hasValues()) row = v;
							else row = null;
						}
					}
					break;
				}
				default:
					row = null;
					break;
			}
			return row;
		}

		/** Creates query keys. */
		public override ValueSet wrapQuery(Composite set, int level, DbConnection db)
		{
			return new QueryValueSet(this, set, level, (SqlDb)db);
		}

		public override DataSet read(ValueSet values, DbConnection db, DataSet destination)
		{
			if(destination == null)
				destination = dicom.createDataSet("Image");
			SqlDb db0 = (SqlDb)db;
			SqlValueSet vs0 = (SqlValueSet)values;
			// Only the columns of the row's own level are read back.
			DbColumn[] cols = db0.getColumns(values.getLevel());
			for(int i=0; i < cols.Length; i++)
			{
				DbColumn col = cols[i];
				object val = vs0.getValue(col);
				// Columns with no stored value or no known attribute are skipped, so the
				// destination keeps whatever it already held for them.
				if(val == null) continue;
				AttributeDefinition def = getDefinition(col);
				if(def == null) continue;
				int tag = def.getTag();
				// The patient name is rebuilt from its column plus the level-1 ideographic and
				// phonetic columns through getFullName. For example, name "Doe^John", ideographic
				// null and phonetic "X" give "Doe^John==X".
				if(tag == 0x00100010)
				{
					// A missing component arrives here as a null reference, not as the text
					// "null".
					string phoneticName = vs0.getValue(db0.getColumn("phoneticName", 1))?.ToString();
					string ideographicName = vs0.getValue(db0.getColumn("ideographicName", 1))?.ToString();
					PersonName patientName = new PersonName(ToText(val), ideographicName, phoneticName);
					val = patientName.getFullName();
				}
				destination.set(DataCluster.createAttribute(def, val));
			}
			return destination;
		}

		public interface SqlValueSet : IndexerSchema.ValueSet
		{
			object getValue(DbColumn col);
		}

		/// <summary>
		/// A column maps to an attribute through the schema's getDefinition and yields extractValue
		/// of that attribute. The result is null when there is no definition or the source lacks
		/// the tag.
		/// </summary>
		private abstract class CompositeValueSet : SqlValueSet
		{
			public Composite source;
			protected readonly int level;
			protected readonly SqlDb db;
			protected readonly SqlIndexerSchema schema;

			public CompositeValueSet(SqlIndexerSchema schema, Composite comp, int level, SqlDb db)
			{
				this.schema = schema;
				source = comp;
				this.level = level;
				this.db = db;
			}

			/// <summary>
			/// An 8-character date is returned as is. A 10-character date is accepted when removing
			/// its dots leaves 8 characters, e.g. "01.02.2003" gives "01022003". Null or blank text
			/// gives null, and anything else throws IllegalStateException.
			/// </summary>
			protected string formatDate(string s)
			{
				if(s == null) return null;
				s = s.Trim();
				if(s.Length == 0) return null;
				// 01.02.2003
				if(s.Length == 8) return s;
				if(s.Length == 10)
				{
					StringBuilder sb = new StringBuilder(10);
					for(int i=0; i < s.Length; i++)
					{
						if(s[i] == '.') continue;
						sb.Append(s[i]);
					}
					if(sb.Length == 8) return sb.ToString();
				}
				throw new java.lang.IllegalStateException("Invalid date value: " + s);
			}

			protected string formatTime(string s)
			{
				return s;
			}

			protected string formatDateTime(string s)
			{
				return s;
			}

			/// <summary>
			/// Returns true as soon as one column of this level maps to an attribute present in the
			/// source. wrap relies on this to choose a set for level 4.
			/// </summary>
			public virtual bool hasValues()
			{
				DbColumn[] cols = db.getColumns(level);
				for(int i=0; i < cols.Length; i++)
				{
					AttributeDefinition def = schema.getDefinition(cols[i]);
					if(def == null) continue;
					if(source.contains(def.getTag()))
						return true;
				}
				return false;
			}

			/// <summary>
			/// An empty attribute gives null. DA goes through formatDate and DT and TM through
			/// their formatters, which return their text unchanged. Other string attributes give
			/// their whole DICOM string, and the remaining attributes give only their first value.
			/// </summary>
			protected virtual object extractValue(DataAttribute att)
			{
				object val;
				if(att.size() == 0) val = null;
				else
				{
					ValueRepresentation vr = att.definition().getValueRepresentation();
					if(vr == ValueRepresentation.DA)
						val = formatDate(ToText(att.getAt(0)));
					else if(vr == ValueRepresentation.DT)
						val = formatDateTime(ToText(att.getAt(0)));
					else if(vr == ValueRepresentation.TM)
						val = formatTime(ToText(att.getAt(0)));
					else if(att is StringAttribute)
						val = att.toDcmString();
					else val = att.getAt(0);
				}
				return val;
			}

			public virtual object getValue(DbColumn col)
			{
				AttributeDefinition def = schema.getDefinition(col);
				if(def == null) return null;
				int tag = def.getTag();
				if(!source.contains(tag)) return null;
				return extractValue(source.getAt(tag));
			}

			public virtual int getLevel()
			{
				return level;
			}
		}

		/** ValueSet for level=PATIENT,  Study Root. */
		private class StudyValueSet : CompositeValueSet
		{
			private PersonName patientName;

			public StudyValueSet(SqlIndexerSchema schema, Composite comp, SqlDb db) : base(schema, comp, 1, db)
			{
				patientName = null;
			}

			/// <summary>
			/// The name is parsed once, on first use, and reused for all three name columns.
			/// </summary>
			private PersonName getPatientName()
			{
				if(patientName == null)
					patientName = new PersonName(source.getAt(0x00100010));
				return patientName;
			}

			public override object getValue(DbColumn col)
			{
				object val;
				if("patientName".Equals(col.getName()))
					val = getPatientName().name;
				else if("ideographicName".Equals(col.getName()))
					val = getPatientName().ideographicName;
				else if("phoneticName".Equals(col.getName()))
					val = getPatientName().phoneticName;
				else val = base.getValue(col);
				return val;
			}
		}

		/** ValueSet for level=SERIES. */
		private class SeriesValueSet : CompositeValueSet
		{
			public SeriesValueSet(SqlIndexerSchema schema, Composite comp, SqlDb db) : base(schema, comp, 2, db)
			{
			}
		}

		/** ValueSet for level=INSTANCE. */
		private class InstanceValueSet : CompositeValueSet
		{
			public InstanceValueSet(SqlIndexerSchema schema, Composite comp, SqlDb db) : base(schema, comp, 3, db)
			{
			}

			public override object getValue(DbColumn col)
			{
				object val;
				// The transfer syntax defaults to a fixed UID. It is replaced only when the
				// attribute at 0x7FE00010, or failing that at 0x2001107D, holds an EncodedBulk,
				// whose transfer syntax is then used.
				if("transferSyntaxUid".Equals(col.getName()))
				{
					string uid = "1.2.840.10008.1.2.1";
					Bulk bulk = (Bulk)source.getAt(0x7FE00010, 0, null);
					if(bulk == null)
						bulk = (Bulk)source.getAt(0x2001107D, 0, null);
					if(bulk != null && bulk is EncodedBulk)
						uid = ((EncodedBulk)bulk).getTransferSyntax();
					val = uid;
				}
				else val = base.getValue(col);
				return val;
			}
		}

		/** ValueSet for query key generation. Supports range and wildcard matching. */
		private class QueryValueSet : CompositeValueSet
		{
			/** The actual name may not match the one in dataset
			 * if it is split into several components.
			 */
			private PersonName patientName;

			public QueryValueSet(SqlIndexerSchema schema, Composite comp, int level, SqlDb db) : base(schema, comp, level, db)
			{
				patientName = null;
			}

			/// <summary>
			/// When the attribute exists, missing components are rebuilt as "" instead of null, so
			/// prepareStringKey yields "" for them. An absent attribute leaves all three components
			/// null, which yields null keys.
			/// </summary>
			private PersonName getPatientName()
			{
				if(patientName == null)
				{
					DataAttribute att = source.getAt(0x00100010);
					patientName = new PersonName(att);
					if(att != null)
					{
						string n = patientName.name != null? patientName.name : "";
						string i = patientName.ideographicName != null? patientName.ideographicName : "";
						string p = patientName.phoneticName != null? patientName.phoneticName : "";
						patientName = new PersonName(n, i, p);
					}
				}
				return patientName;
			}

			public override object getValue(DbColumn col)
			{
				object val;
				// specificCharacterSet never yields a query key.
				if("specificCharacterSet".Equals(col.getName()))
					val = null;
				else if("patientName".Equals(col.getName()))
					val = prepareStringKey(getPatientName().name);
				else if("ideographicName".Equals(col.getName()))
					val = prepareStringKey(getPatientName().ideographicName);
				else if("phoneticName".Equals(col.getName()))
					val = prepareStringKey(getPatientName().phoneticName);
				else val = base.getValue(col);
				return val;
			}

			/// <summary>
			/// A lone "*" becomes the empty string. Other text containing '*' or '?' becomes a
			/// WildcardKey, e.g. "Do*" gives "Do%", and the rest stays a plain string.
			/// </summary>
			private object prepareStringKey(string s)
			{
				object key = null;
				if(s == null)
				{
					key = null;
				}
				else
				{
					if("*".Equals(s))
					{
						key = ""; // "display all!"
					}
					else if(s.IndexOf('*') >= 0 || s.IndexOf('?') >= 0)
					{
						key = new WildcardKey(s);
					}
					else key = s;
				}
				return key;
			}

			/// <summary>
			/// Unlike the base class, an empty attribute gives "", and DT and TM always give "". DA
			/// text is split at the first '-': "-20010202" gives RangeValue(null, "20010202"),
			/// "20010101-20010202" gives both bounds, "20010101-" gives only the lower bound, and
			/// text with no '-' gives one formatted date. A single UID keeps its value, while
			/// several UIDs become a string array.
			/// </summary>
			protected override object extractValue(DataAttribute att)
			{
				object val;
				if(att.size() == 0) val = "";
				else
				{
					ValueRepresentation vr = att.definition().getValueRepresentation();
					if(vr == ValueRepresentation.DA)
					{
						string s = ToText(att.getAt(0));
						int i = s.IndexOf('-');
						if(i == 0) val = new RangeValue(null, formatDate(s.Substring(1)));
						else if(i < 0) val = formatDate(s);
						else if(s.Length-i > 1) val = new RangeValue(formatDate(s.Substring(0, i)), formatDate(s.Substring(i+1)));
						else val = new RangeValue(formatDate(s.Substring(0, i)), null);
					}
					else if(vr == ValueRepresentation.DT)
						val = "";
					else if(vr == ValueRepresentation.TM)
						val = "";
					else if(vr == ValueRepresentation.UI)
					{
						if(att.size() == 1)
							val = att.getAt(0);
						else
						{
							string[] uids = new string[att.size()];
							for(int i=0; i < att.size(); i++)
								uids[i] = ToText(att.getAt(i));
							val = uids;
						}
					}
					else if(att is StringAttribute)
						val = prepareStringKey(ToText(att.getAt(0)));
					else val = att.toDcmString();
				}
				return val;
			}
		}

		/** A key with wildcard matching. */
		public class WildcardKey
		{
			public readonly string val;

			public WildcardKey(string s)
			{
				// Each '*' becomes '%', and every other character, including '?', is kept.
				val = s.Replace('*', '%');
			}
		}

		/** A key with range matching. Two sides are not both neccessary.
		 * E.g. 20010101-  20010101-20010202   -20010202
		 */
		public class RangeValue
		{
			public readonly string lower,
				upper;

			/// <summary>
			/// Either bound may be null; extractValue passes null for a side of the '-' that holds
			/// no text.
			/// </summary>
			public RangeValue(string lower, string upper)
			{
				this.lower = lower;
				this.upper = upper;
			}
		}

		/** Decomposes PersonName attribute into two or three components.
		 * ideographic and/or phonetic name may be null or empty string.
		 */
		private class PersonName
		{
			public readonly string name,
				ideographicName,
				phoneticName;

			public PersonName(string name, string ideographic, string phonetic)
			{
				this.name = removeCarets(name);
				this.ideographicName = removeCarets(ideographic);
				this.phoneticName = removeCarets(phonetic);
			}

			public PersonName(DataAttribute att)
			{
				string s = null;
				if(att != null && att.size() > 0)
					s = ToText(att.getAt(0));
				string name = null,
					ideographic = null,
					phonetic = null;
				if(s != null)
				{
					// The text is split at its first two '=' signs. For example, "A^B^=C=D^" gives
					// name "A^B", ideographic "C" and phonetic "D". With no '=' both other parts
					// stay null, and with one '=' only phonetic stays null.
					int i1 = s.IndexOf('='),
						i2 = -1;
					if(i1 >= 0) i2 = s.IndexOf('=', i1+1);
					name = removeCarets(i1 < 0? s : s.Substring(0, i1));
					ideographic = i1 < 0? null :
						removeCarets(i2 < 0? s.Substring(i1+1) : s.Substring(i1+1, i2-i1-1));
					phonetic = i2 < 0? null : removeCarets(s.Substring(i2+1));
				}
				this.name = name;
				this.ideographicName = ideographic;
				this.phoneticName = phonetic;
			}

			/** Pack name components into one string. */
			public virtual string getFullName()
			{
				// Components are joined with '=' only when ideographic or phonetic text is
				// present; otherwise the bare name is returned, which may be null.
				if(ideographicName != null && ideographicName.Length > 0 ||
					phoneticName != null && phoneticName.Length > 0)
				{
					StringBuilder sb = new StringBuilder();
					if(name != null) sb.Append(name);
					sb.Append("=");
					if(ideographicName != null) sb.Append(ideographicName);
					if(phoneticName != null) sb.Append("=").Append(phoneticName);
					return sb.ToString();
				}
				else return name;
			}

			/// <summary>
			/// Only trailing '^' characters are removed: "Doe^John^^" gives "Doe^John", and "^^"
			/// gives "".
			/// </summary>
			private string removeCarets(string s)
			{
				if(s == null) return null;
				if(s.Length == 0) return s;
				for(int i = s.Length-1; i >= 0; i--)
				{
					if(s[i] != '^')
						return s.Substring(0, i+1);
				}
				return "";
			}
		}

		public override string createDataReference(Composite data, DbConnection db)
		{
			// The SqlDb builds the reference from the text of the attribute at 0x00080018; ToText
			// turns a null value into "null".
			return ((SqlDb)db).createDataReference(ToText(data.getAt(0x00080018, 0, null)));
		}
	}
}
