using ArrayList=java.util.ArrayList;
using StringBuffer=java.lang.StringBuffer;
namespace lornevia.data.imagemanager.sql
{
	public partial class SqlDb
	{
		public partial class Table
		{
			/// <summary>
			/// Sets the columns the record carries on the row with the record's unique key. The
			/// key and columns without a value are left out; a record with nothing else to set
			/// changes nothing.
			/// </summary>
			public virtual void  updateRecords(IndexerSchema.ValueSet record)
			{
				SqlIndexerSchema.SqlValueSet values = (SqlIndexerSchema.SqlValueSet) record;
				ArrayList cols = new ArrayList();
				StringBuffer buf = new StringBuffer("UPDATE ");
				buf.append(name);
				buf.append(" SET ");
				for (int i = 1; i < columns.Length; i++)
				{
					if (values.getValue(columns[i]) == null)
						continue;
					if (cols.size() > 0)
						buf.append(",");
					buf.append(columns[i].name);
					buf.append("=?");
					cols.add(columns[i]);
				}
				if (cols.size() == 0)
					return;
				buf.append(" WHERE ");
				buf.append(columns[0].name);
				buf.append("=?;");
				cols.add(columns[0]);
				DbColumn[] pcols = new DbColumn[cols.size()];
				for (int i = 0; i < pcols.Length; i++)
					pcols[i] = (DbColumn) cols.get(i);
				SqlBase.SqlPreparedStatement prep = new SqlBase.SqlPreparedStatement(outer, buf.ToString(), pcols);
				for (int i = 0; i < pcols.Length; i++)
					prep.setObject(i + 1, values.getValue(pcols[i]));
				prep.executeUpdate();
				prep.close();
			}
		}
	}
}
