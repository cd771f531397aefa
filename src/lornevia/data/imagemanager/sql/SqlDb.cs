/*
 * Maps index operations (insert, delete, update, count and find) onto four SQL Server tables
 * chosen by level: 1 Study, 2 Series, 3 Instance and 5 P10VolumeInfo. The constructor reads each
 * table's column list from sys.columns into a Table with its unique key moved to position 0. It
 * then loads the volume rows, creating a default volume directory and row when there are none.
 * Queries are assembled as text: extractQueryKeys gathers columns and filter values from a
 * SqlValueSet, buildColumnList and buildWhereCondition write the SELECT and WHERE parts, and joins
 * match a child table's copy of the parent's key column. Matching rows are streamed to a
 * FindListener from a ResultValueSet that is closed afterwards.
 */
using System;
using System.Data.SqlClient;
using lornevia.data.imagemanager;
using com.ms.vjsharp.lang;
using ArrayList=java.util.ArrayList;
using HashMap=java.util.HashMap;
using Iterator=java.util.Iterator;
using File=java.io.File;
using Integer=java.lang.Integer;
using StringBuffer=java.lang.StringBuffer;
using RangeValue=lornevia.data.imagemanager.sql.SqlIndexerSchema.RangeValue;
using WildcardKey=lornevia.data.imagemanager.sql.SqlIndexerSchema.WildcardKey;
namespace lornevia.data.imagemanager.sql
{
	[com.ms.vjsharp.cor.JavaFlags(32)]
	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/IndexerSchema+DbConnection;")]
	public partial class SqlDb:SqlBase, IndexerSchema.DbConnection
	{
		private SqlDb.Table studyTable;
		private SqlDb.Table seriesTable;
		private SqlDb.Table instanceTable;
		private SqlDb.Table volInfoTable;
		/// <summary>
		/// Volume records keyed by volume ID.
		/// </summary>
		private HashMap volumeInfos;
		/// <summary>
		/// The volume that createDataReference builds references from.
		/// </summary>
		private VolumeInfo currentVolume;
		/// <summary>
		/// Merged column list for levels without a table, built on first use by getColumns.
		/// </summary>
		private DbColumn[] allColumns;

		/// <summary>
		/// initTables must run before readVolumeInfo, because creating a default volume reads the
		/// volume table's columns; both steps query the database, so construction needs a working
		/// connection.
		/// </summary>
		public SqlDb(object context)
			: base(context)
		{
			this.volumeInfos = new HashMap();
			this.allColumns = null;
			initTables();
			readVolumeInfo();
		}
		
		/// <summary>
		/// Each Table constructor queries sys.columns for its table, and the string given is the
		/// name of the column moved to position 0.
		/// </summary>
		private void  initTables()
		{
		    //Volume
            volInfoTable = new Table(this, "P10VolumeInfo", 5, "volumeID", null);
            //Study 
            studyTable = new Table(this, "Study", 1, "studyInstanceUid", null);
            //Series
            seriesTable = new Table(this, "Series", 2, "seriesInstanceUid", studyTable);
            //Instance
            instanceTable = new Table(this, "Instance", 3, "sopInstanceUid", instanceTable);
        
		}
		
		private void  readVolumeInfo()
		{
			this.volumeInfos = new HashMap();
			ResultValueSet results = executeQuery("SELECT * FROM P10VolumeInfo", 5);
			try
			{
				while (results != null && results.next())
				{
					VolumeInfo info = new VolumeInfo(results, this);
					volumeInfos.put(info.volumeID, info);
				}
			}
			finally
			{
				results.close();
			}
			// With no volume rows, a directory is created at the first path that does not exist
			// among base, base0, base1, and so on; e.g. if base and base0 exist, base1 is used.
			if (volumeInfos.size() == 0)
			{
				System.String id = "VolDefault";
				System.String basePath = "C:\\OEDatabase";
				System.String path = basePath;
				int i = 0;
                File nf = new File(path);
				while (nf.exists())
				{
					path = basePath + System.Convert.ToString(i);
					i++;
                    nf = new File(path);
				}
				nf.mkdir();
				VolumeSet info = new VolumeSet(this, id, path);
				// The row is written through the volume table's insert statement; VolumeSet
				// upper-cases the ID for the row, while the map key below keeps "VolDefault" as
				// written.
				insertRecord(info);
				currentVolume = new VolumeInfo(info, this);
				volumeInfos.put(id, currentVolume);
			}
			else
			{
                // HashMap iteration order depends on hashing, not on row order, so which volume
                // becomes current is not tied to the table's order.
                java.util.Iterator it = volumeInfos.values().iterator();
                currentVolume = (VolumeInfo)it.next();
			}
		}
		
		public virtual void  insertRecord(IndexerSchema.ValueSet values)
		{
			// Only levels 1, 2, 3 and 5 have tables; any other level throws.
			int level = values.getLevel();
			Table table = this.getTable(level);
			if (table == null)
				throw new java.lang.IllegalStateException("inserRecord: Level not specified.");
			table.insertRecord(values);
		}
		
		public virtual void  deleteRecord(System.String key, int level)
		{
			Table table = this.getTable(level);
			if (table == null)
				throw new java.lang.IllegalStateException("Unknown level for delete, " + System.Convert.ToString(level));
			// Removes rows whose first column (the unique key) equals key.
			table.deleteRecord(key);
		}
		
		public virtual void  updateRecords(IndexerSchema.ValueSet values)
		{
			Table table = this.getTable(values.getLevel());
			if (table == null)
				throw new java.lang.IllegalStateException("Unknown level for update, " + System.Convert.ToString(values.getLevel()));
			table.updateRecords(values);
		}
		
		/// <summary>
		/// Only the table for the query's level is searched; e.g. a level 2 query with only
		/// seriesInstanceUid set to 1.2 counts Series rows where Series.seriesInstanceUid equals
		/// '1.2' (N'1.2' for a Unicode column). Level 0 is passed because only the count is read.
		/// </summary>
		public virtual int getRecordCount(IndexerSchema.ValueSet query)
		{
			int level = query.getLevel();
			Table table = this.getTable(level);
			if (table == null)
				throw new java.lang.IllegalStateException("getRecordCount: Level not specified.");
			
			HashMap qrecords = new HashMap();
			HashMap processedCols = new HashMap();
			bool hasWhere = extractQueryKeys(query, qrecords, processedCols, table, false);
			StringBuffer buf = new StringBuffer("SELECT count(*) FROM ");
			buf.append(table.name);
			if (hasWhere)
				buildWhereCondition(qrecords, buf);
			buf.append(";");
			int cnt = 0;
			ResultValueSet res = executeQuery(buf.ToString(), 0);
			if (res != null)
			{
				if (res.next())
				{
					cnt = res.getInt(1);
				}
				res.close();
			}
			return cnt;
		}

		public virtual void findRecords(IndexerSchema.ValueSet query, bool fullInfo, IndexerSchema.FindListener listener)
		{
			StringBuffer buf = new StringBuffer("SELECT ");
			// 4 marks a joined result; getTable has no table for it.
			int level = 4;
			// A volume query returns every volume row, and none of its values are used as filters.
			if (query.getLevel() == 5)
			{
				buf.append("* FROM P10VolumeInfo");
				level = 5;
			}
			else
			{
				HashMap qrecords = new HashMap();
				HashMap cols = new HashMap();
				// The three calls share cols, so a column name already taken by Study is skipped
				// for Series and Instance. With fullInfo set, every column is selected even when
				// it has no value.
				bool inStudy = extractQueryKeys(query, qrecords, cols, studyTable, fullInfo);
				bool inSeries = extractQueryKeys(query, qrecords, cols, seriesTable, fullInfo);
				bool inInstance = extractQueryKeys(query, qrecords, cols, instanceTable, fullInfo);

				// No table involved means no query and no listener call.
				if (!(inStudy || inSeries || inInstance))
				{
					return ;
				}
				else
				{
					buildColumnList(cols, buf);
					// specificCharacterSet is never put in cols, so each involved table's copy is
					// added here for ResultValueSet to merge.
					if (inStudy)
						buf.append(", Study.specificCharacterSet");
					if (inSeries)
						buf.append(", Series.specificCharacterSet");
					if (inInstance)
						buf.append(", Instance.specificCharacterSet");
					buf.append(" FROM ");
					
					bool multiJoin = (inInstance == true) && (inSeries == true) && (inStudy == true);
					// A single table is queried alone and keeps its own level; Instance with
					// Series, or Series with Study, use an INNER JOIN; all three tables, or
					// Instance with Study but not Series, fall to the comma-listed form of all
					// three.
					if (inInstance && !inSeries && !inStudy)
					{
						buf.append(instanceTable.name);
						level = 3;
					}
					else if (inSeries && !inInstance && !inStudy)
					{
						buf.append(seriesTable.name);
						level = 2;
					}
					else if (inStudy && !inInstance && !inSeries)
					{
						buf.append(studyTable.name);
						level = 1;
					}
					else if ((inInstance == true && inSeries == true) && inStudy == false)
					{
						buf.append(instanceTable.name).append(" INNER JOIN ").append(seriesTable.name);
						buf.append(" ON ");
						buildJoinCondition(instanceTable, seriesTable, buf);
					}
					else if ((inInstance == false && inSeries == true) && inStudy == true)
					{
						buf.append(seriesTable.name).append(" INNER JOIN ").append(studyTable.name);
						buf.append(" ON ");
						buildJoinCondition(seriesTable, studyTable, buf);
					}
					else
					{
						buf.append(instanceTable.name).append(", ").append(seriesTable.name);
						buf.append(", ").append(studyTable.name);
						multiJoin = true;
					}

					bool hasWhere = buildWhereCondition(qrecords, buf);

					// In the comma form the join conditions follow the filters, e.g. "... WHERE
					// <filters> AND Instance.seriesInstanceUid = Series.seriesInstanceUid AND
					// Series.studyInstanceUid = Study.studyInstanceUid".
					if (multiJoin)
					{
						if (!hasWhere)
							buf.append(" WHERE ");
						else
							buf.append(" AND ");
						buildJoinCondition(instanceTable, seriesTable, buf);
						buf.append(" AND ");
						buildJoinCondition(seriesTable, studyTable, buf);
					}
				}
			}
			buf.append(";");

			ResultValueSet res = executeQuery(buf.ToString(), level);
			if (res == null)
				return ;
			try
			{
				while (res.next())
				{
					// A false return from the listener stops reading early; finally still closes
					// the set and its connection.
					if (!listener.result(res))
						break;
				}
			}
			finally
			{
				res.close();
			}
		}
		
		/// <summary>
		/// Both sides use t2's first column (its unique key), so t1 must have a column with the
		/// same name.
		/// </summary>
		private void  buildJoinCondition(Table t1, Table t2, StringBuffer sb)
		{
			sb.append(t1.name).append(".").append(t2.columns[0].getName());
			sb.append(" = ").append(t2.name).append(".").append(t2.columns[0].getName());
		}
		
		/// <summary>
		/// Writes the columns comma-separated in HashMap order, each prefixed with its table name
		/// when its level maps to a table.
		/// </summary>
		private void  buildColumnList(HashMap cols, StringBuffer sb)
		{
			bool multiColl = false;
			Iterator citer = cols.values().iterator();
			while (citer.hasNext())
			{
				DbColumn col = (DbColumn) citer.next();
				if (multiColl)
					sb.append(",");
				multiColl = true;
				Table table = getTable(col.getLevel());
				if (table != null)
					sb.append(table.name).append(".");
				sb.append(col.getName());
			}
		}

		/// <summary>
		/// Writes nothing and returns false for an empty map; otherwise writes one clause per
		/// column joined by AND. WildcardKey gives LIKE, String[] gives a parenthesised OR of
		/// equalities, RangeValue gives &gt;= and &lt;= bounds (dropping a null bound), Number
		/// gives a bare equality, and anything else gives a quoted equality.
		/// </summary>
		private bool buildWhereCondition(HashMap keys, StringBuffer sb)
		{
			if (keys.size() == 0)
				return false;

			sb.append(" WHERE ");
			bool multiCondition = false;
			Iterator iter = keys.keySet().iterator();
			while (iter.hasNext())
			{
				DbColumn col = (DbColumn) iter.next();
				System.Object key2 = keys.get(col);
				Table table = getTable(col.getLevel());
				System.String colName = (table != null)?table.name + "." + col.getName():col.getName();
				if (multiCondition)
					sb.append(" AND ");
				multiCondition = true;
				if (key2 is WildcardKey)
				{
					WildcardKey wkey = (WildcardKey) key2;
					sb.append(colName);
					// Unicode columns get N'...' literals; the String[] and RangeValue forms
					// always use plain '...'.
					if (col.isUnicode())
						sb.append(" LIKE N'");
					else
						sb.append(" LIKE '");
					sb.append(escapeLiteral(wkey.val)).append("'");
				}
				else if (key2 is System.String[])
				{
					sb.append(" ( ");
					System.String[] skeys = (System.String[]) key2;
					for (int i = 0; i < skeys.Length; i++)
					{
						if (i > 0)
							sb.append(" OR ");
						sb.append(colName).append(" = '").append(escapeLiteral(skeys[i])).append("'");
					}
					sb.append(" )");
				}
				else if (key2 is RangeValue)
				{
					RangeValue range = (RangeValue) key2;
					if (range.lower == null)
					{
						sb.append(colName).append(" <= '").append(escapeLiteral(range.upper)).append("'");
					}
					else if (range.upper == null)
					{
						sb.append(colName).append(" >= '").append(escapeLiteral(range.lower)).append("'");
					}
					else
					{
						// Both bounds give an inclusive range, e.g. lower A and upper M give col
						// >= 'A' AND col <= 'M'.
						sb.append(colName).append(" >= '").append(escapeLiteral(range.lower)).append("' AND ");
						sb.append(colName).append(" <= '").append(escapeLiteral(range.upper)).append("'");
					}
				}
				else if (key2 is java.lang.Number)
				{
					sb.append(colName).append(" = ").append(key2.ToString());
				}
				else
				{
					sb.append(colName);
					if (col.isUnicode())
					{
						sb.append(" = N'");
					}
					else
					{
						sb.append(" = '");
					}
					sb.append(escapeLiteral(key2)).append("'");
				}
			}
			return true;
		}

		/// <summary>
		/// Claims each column of the table not already in cols and returns whether any was claimed.
		/// Unless fullInfo is set, a null value skips the column, and specificCharacterSet is
		/// always skipped. An empty string selects the column without filtering on it. query must
		/// be a SqlValueSet or the cast throws.
		/// </summary>
		private bool extractQueryKeys(IndexerSchema.ValueSet query, HashMap keys, HashMap cols, Table table, bool fullInfo)
		{
			bool res = false;
			for (int i = 0; i < table.columns.Length; i++)
			{
				DbColumn col = table.columns[i];
				if (cols.containsKey(col.getName()))
					continue;
				System.Object vkey = ((SqlIndexerSchema.SqlValueSet) query).getValue(col);
				if (!fullInfo && vkey == null)
					continue;
				if (col.getName().Equals("specificCharacterSet"))
					continue;
				if (vkey is System.String)
				{
					if (vkey.ToString().Length > 0)
						keys.put(col, vkey);
				}
				else if (vkey != null)
					keys.put(col, vkey);
				cols.put(col.getName(), col);
				res = true;
			}
			return res;
		}
		
		public virtual IndexerSchema.ValueSet findRecord(System.String key, int level)
		{
			Table table = getTable(level);
			if (table == null)
				{
					throw new java.lang.IllegalStateException("findRecord: invalid level: " + System.Convert.ToString(level));
				}
			// The result is the still-open ResultValueSet positioned on the matching row, or null
			// when there is none.
			return table.getRow(key);
		}
		
		public virtual System.String createDataReference(System.String instanceID)
		{
			return currentVolume.getVolumeRefUri(instanceID);
		}
		
		private Table getTable(int level)
		{
			switch (level)
			{
				
				case 3: 
					return instanceTable;
				
				case 2: 
					return seriesTable;
				
				case 1: 
					return studyTable;

				case 5:
					return volInfoTable;

				default: 
					return null;
				
			}
		}

		/// <summary>
		/// For a table level, returns that table's columns with the unique key first. For any other
		/// level, returns the Study, Series and Instance columns merged by name, where a later
		/// table's column replaces an earlier one with the same name; the volume table is left out,
		/// and the order follows HashMap iteration.
		/// </summary>
		public virtual DbColumn[] getColumns(int level)
		{
			Table table = getTable(level);
			if (table != null)
				return table.columns;
			if (allColumns == null)
			{
				HashMap t = new HashMap();
				for (int j = 0; j < studyTable.columns.Length; j++)
				{
					t.put(studyTable.columns[j].getName(), studyTable.columns[j]);
				}
				for (int j = 0; j < seriesTable.columns.Length; j++)
				{
					t.put(seriesTable.columns[j].getName(), seriesTable.columns[j]);
				}
				for (int j = 0; j < instanceTable.columns.Length; j++)
				{
					t.put(instanceTable.columns[j].getName(), instanceTable.columns[j]);
				}
                
                allColumns = new DbColumn[t.size()];
                Iterator iter = t.values().iterator();
                int i = 0;
                while (iter.hasNext())
                {
                    allColumns[i] = (DbColumn)iter.next();
                    i++;
                }
			}
			return allColumns;
		}
		
		/// <summary>
		/// For a table level, searches only that table; otherwise returns the first match from
		/// Study, Series, Instance and then the volume table.
		/// </summary>
		public virtual DbColumn getColumn(System.String name, int level)
		{
			Table table = getTable(level);
			if (table != null)
				return (DbColumn) table.colMap.get(name);
			DbColumn col = (DbColumn) studyTable.colMap.get(name);
			if (col == null)
			{
				col = (DbColumn) seriesTable.colMap.get(name);
				if (col == null)
				{
					col = (DbColumn) instanceTable.colMap.get(name);
					if (col == null)
					{
						col = (DbColumn) volInfoTable.colMap.get(name);
					}
				}
			}
			return col;
		}
		
		public virtual DbColumn getUniqueKey(int level)
		{
			// For table levels this is the key moved to position 0 in the Table constructor; for
			// other levels it is whichever merged column comes first.
			return getColumns(level)[0];
		}

		private java.util.ArrayList getTableAttributes(System.String tableName, int level)
		{
            java.util.ArrayList res = new java.util.ArrayList();
			// Ordinals 1, 3 and 5 are read below as the name, user_type_id and max_length;
			// max_length arrives as Int16, which getInt widens. There is no ORDER BY, so column
			// order is as the server returns it.
			ResultValueSet results = executeQuery("SELECT c.name as colName, c.is_nullable, c.user_type_id, t.name as typeName, c.max_length FROM sys.columns as c, sys.types as t " 
				+ "WHERE object_id = OBJECT_ID('" + tableName + "') AND c.user_type_id = t.user_type_id;", 0);
			while (results.next())
			{
				System.String name = results.getString(1);
				int type = results.getInt(3);
				int len = results.getInt(5);
				res.add(new DbColumn(level, name, type, len));
			}
			results.close();
			return res;
		}
		
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/sql/SqlIndexerSchema+SqlValueSet;")]
		[com.ms.vjsharp.cor.JavaFlags(34)]
		private class VolumeSet:SqlIndexerSchema.SqlValueSet
		{
            /// <summary>
            /// Supplies a volume ID (upper-cased) and a path for inserting a volume row.
            /// </summary>
            public VolumeSet(SqlDb _enclosingInstance, System.String id, System.String path)
			{
				this.outer = _enclosingInstance;
				if (_enclosingInstance == null)
				{
                    _enclosingInstance.GetType();
				}
				
				DbColumn[] cols = _enclosingInstance.getColumns(5);
				idCol = cols[0]; // volumeID
				pathCol = _enclosingInstance.getColumn("VolumePath", 5);
				this.id = id.ToUpper();
				this.path = path;
			}
			
			public virtual System.Object getValue(DbColumn col)
			{
				// Matches by reference, so only the exact column objects from the volume table
				// match; every other column yields null, which the insert writes as DEFAULT.
				if ((object) col == (object) idCol)
					return id;
				else if ((object) col == (object) pathCol)
					return path;
				return null;
			}
			
			public virtual int getLevel()
			{
				return 5;
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
			}
			
			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override System.String ToString()
			{
                return ObjectImpl.jloToString(this);
			}

            private System.String id;
            private System.String path;
            private DbColumn idCol;
            private DbColumn pathCol;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private SqlDb outer;
		}
		
		[com.ms.vjsharp.cor.JavaFlags(33)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public partial class Table
		{
            [com.ms.vjsharp.cor.JavaFlags(2)]
            public Table(SqlDb _enclosingInstance, System.String name, int level, System.String uniqueKey, SqlDb.Table parent)
			{
				this.outer = _enclosingInstance;
				if (_enclosingInstance == null)
				{
                    _enclosingInstance.GetType();
				}

				this.insertPrep = null;
				this.name = name;
				this.parent = parent;
                ArrayList lc = _enclosingInstance.getTableAttributes(name, level);
                int count = lc.size();
                this.columns=new DbColumn[count];
				this.colMap = new HashMap(columns.Length);
				for (int i = 0; i < columns.Length; i++)
				{
					DbColumn col = (DbColumn) lc.get(i);
					System.String cname = col.getName();
					if (i != 0 && ((System.Object) cname.ToUpper()).Equals(uniqueKey.ToUpper()))
					{
						DbColumn firstCol = columns[0];
						columns[0] = col;
						col = firstCol;
					}
					columns[i] = col;
				}
				for (int i = 0; i < columns.Length; i++)
				{
					colMap.put(columns[i].name, columns[i]);
                }
            }

            /// <summary>
            /// Built once and cached, with one '?' per column in column order, so each insert on
            /// this table reuses the same statement and its parameter list.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(4)]
			public virtual SqlBase.SqlPreparedStatement getInsertStatement()
			{
				if (insertPrep == null)
				{
					StringBuffer buf = new StringBuffer("INSERT INTO ");
					buf.append(name);
					buf.append(" ( ");
					for (int i = 0; i < columns.Length; i++)
					{
						if (i > 0)
							buf.append(",");
						buf.append(columns[i].name);
					}
					buf.append(") VALUES (");
					for (int i = 0; i < columns.Length; i++)
					{
						if (i > 0)
							buf.append(",");
						buf.append("?");
					}
					buf.append(" );");
					insertPrep = new SqlBase.SqlPreparedStatement(outer, buf.ToString(), columns);
				}
				return insertPrep;
			}
			
			public virtual void  deleteRecord(System.String key)
			{
				// Matches on the unique key column at position 0.
				System.String sql = "DELETE FROM " + name + " WHERE " + columns[0].name + "='" + escapeLiteral(key) + "'";
				outer.executeSQL(sql);
            }
			
			public virtual void  insertRecord(IndexerSchema.ValueSet record)
			{
				SqlBase.SqlPreparedStatement prep = getInsertStatement();
				// Parameters are 1-based and follow column order, which matches the placeholders
				// in the cached INSERT.
				for (int i = 0; i < columns.Length; i++)
				{
					System.Object val = ((SqlIndexerSchema.SqlValueSet) record).getValue(columns[i]);
					prep.setObject(i + 1, val);
				}
				prep.executeUpdate();
			}
			
			public virtual IndexerSchema.ValueSet getRow(System.String key)
			{
				// The returned set is left open on the found row and must be closed by the caller;
				// when no row matches, next has already closed it.
				System.String sql = "SELECT * FROM " + name + " WHERE " + columns[0].name + " ='" + escapeLiteral(key) + "';";
				ResultValueSet rset = outer.executeQuery(sql, columns[0].level);
                IndexerSchema.ValueSet res;
				if (rset.next())
				{
					res = rset;
				}
				else
				{
					res = null;
				}
                return res;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual System.Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            /// <summary>
            /// Ordered with the unique key at position 0; deleteRecord, getRow, buildJoinCondition
            /// and getUniqueKey rely on that.
            /// </summary>
            public readonly DbColumn[] columns;
            public readonly HashMap colMap;
			public readonly System.String name;
			public readonly SqlDb.Table parent;
			private SqlBase.SqlPreparedStatement insertPrep;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private SqlDb outer;
		}
	}
}
