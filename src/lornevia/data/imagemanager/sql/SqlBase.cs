/*
 * Runs SQL text against SQL Server through a connection string and exposes query results through a
 * cursor-like wrapper. Each call opens its own SqlConnection from the stored string. executeSQL
 * closes that connection before returning, while executeQuery passes the open reader (opened with
 * CloseConnection) to a ResultValueSet, which keeps the connection until its close.
 * SqlPreparedStatement imitates parameter binding by writing escaped literals into the SQL text at
 * each '?'. ResultValueSet maps column names to ordinals, turns Int32 and Int16 values into
 * java.lang.Integer, and merges up to three specificCharacterSet columns into one value.
 */
using System;
using System.Data.SqlClient;
using com.ms.vjsharp.lang;
using ObjectImpl=com.ms.vjsharp.lang.ObjectImpl;
using lornevia.data.imagemanager;

namespace lornevia.data.imagemanager.sql
{
	[com.ms.vjsharp.cor.JavaFlags(1056)]
	public abstract class SqlBase
	{
        /// <summary>
        /// The connection string; every command builds a new connection from it, so no connection
        /// is shared between calls.
        /// </summary>
        private readonly System.String dsn;

		public SqlBase(object dsn)
		{
			// Any object is accepted and its ToString result becomes the connection string; a null
			// argument throws here.
			this.dsn = dsn.ToString();
		}

        /// <summary>
        /// Returns a new, unopened connection each time; callers must open it and are responsible
        /// for closing it.
        /// </summary>
        private SqlConnection connection()
		{
            return new SqlConnection(dsn);
		}

		internal static System.String escapeLiteral(System.Object value)
		{
			// Does not add surrounding quotes; it only doubles each single quote so the text can
			// sit inside a '...' literal, e.g. O'Hara becomes O''Hara, and null becomes the bare
			// word null.
			System.String text = value == null ? "null" : value.ToString();
			return text.Replace("'", "''");
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual SqlBase.ResultValueSet executeQuery(System.String query, int level)
		{
			SqlBase.ResultValueSet res = null;
            SqlDataReader reader = null;
            // The connection is opened before the try, so a failure to open propagates as-is
            // rather than as IllegalStateException.
            SqlCommand cmd = new SqlCommand(query, this.connection());
            cmd.Connection.Open();
			try
			{
                // CloseConnection ties the connection's lifetime to the reader, so closing the
                // ResultValueSet also releases the connection.
                reader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.CloseConnection);
			}
            catch (System.Exception x)
			{
                {
                    // No reader exists to close the connection on this path, so it is closed here
                    // before the error is wrapped.
                    cmd.Connection.Close();
                    throw new java.lang.IllegalStateException("Failed to execute query", x);
				}
			}
			if (reader != null)
			{
				// From here the result set owns the reader, command and connection; the caller
				// must close it or read to the end with next.
				res = new SqlBase.ResultValueSet(this, reader, cmd, level);
			}
			return res;
		}

		[com.ms.vjsharp.cor.JavaFlags(4)]
		public virtual void  executeSQL(System.String sql)
		{
            SqlCommand cmd = new SqlCommand(sql, this.connection());
            cmd.Connection.Open();
			try
			{
				cmd.ExecuteNonQuery();
			}
            finally
            {
                // Closed in finally so a failing statement does not leave the connection open.
                cmd.Connection.Close();
            }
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

		[com.ms.vjsharp.cor.JavaFlags(33)]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class SqlPreparedStatement
		{
			/// <summary>
			/// Holds SQL text with '?' placeholders and a list of values, where setObject index 1
			/// fills the first '?'.
			/// </summary>
			public SqlPreparedStatement(SqlBase _enclosingInstance, System.String sql, DbColumn[] cols)
			{
				this.outer = _enclosingInstance;
				if (_enclosingInstance == null)
				{
                    _enclosingInstance.GetType();
				}

				this.@params = new java.util.ArrayList();
				this.sql = sql;
			}
			
			/// <summary>
			/// Pads the list with nulls up to index, then stores at index - 1; e.g. setObject(3, x)
			/// on an empty list adds three nulls and replaces the third. index must be at least 1.
			/// </summary>
			public virtual void  setObject(int index, System.Object value)
			{
                while (@params.size() < index)
                {
                    @params.add(null);
                }
                @params.set(index - 1, value);
			}

			public virtual void  executeUpdate()
			{
				java.lang.StringBuffer buf = new java.lang.StringBuffer();
				int index = 0;
				// Every '?' in the text, including one inside a quoted literal, takes the next
				// value: numbers are written bare, null or a missing value becomes DEFAULT,
				// anything else becomes N'...' escaped; e.g. "VALUES (?,?)" with [5, "x'y"] gives
				// "VALUES (5,N'x''y')".
				for (int i = 0; i < sql.Length; i++)
				{
					char c = sql[i];
					if (c == '?')
					{
						System.Object param = index < @params.size()?@params.get(index):null;
						if (param is java.lang.Number)
						{
							buf.append(param.ToString());
						}
						else if (param == null)
						{
							buf.append("DEFAULT");
						}
						else
						{
							buf.append("N'").append(escapeLiteral(param)).append('\'');
						}
						index++;
					}
					else
					{
						buf.append(c);
					}
				}
                SqlCommand cmd = new SqlCommand(buf.ToString(), this.outer.connection());
                cmd.Connection.Open();
                try
                {
                    cmd.ExecuteNonQuery();
                    cmd.Cancel();
                }
                finally
				{
					// Clearing in finally leaves the statement empty for its next use even after a
					// failure.
					@params.clear();
					cmd.Connection.Close();
				}
			}
			
			/// <summary>
			/// Nothing to release; executeUpdate opens and closes its own connection each time.
			/// </summary>
			public virtual void  close()
			{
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

            private System.String sql;
            private java.util.ArrayList @params;
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private SqlBase outer;
		}

		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/imagemanager/sql/SqlIndexerSchema+SqlValueSet;")]
		[com.ms.vjsharp.cor.JavaFlags(33)]
		public class ResultValueSet : SqlIndexerSchema.SqlValueSet
		{
			/// <summary>
			/// charsetCols holds the ordinals of up to three specificCharacterSet columns, with -1
			/// for unused slots; readColumns fills it and colMap before any row is read.
			/// </summary>
			public ResultValueSet(SqlBase _enclosingInstance, SqlDataReader res, SqlCommand cmd, int level)
			{
				this.outer = _enclosingInstance;
				if (_enclosingInstance == null)
				{
                    _enclosingInstance.GetType();
				}

				this.closed = false;
				this.colMap = new java.util.HashMap();
				this.charsetCols = 
					new int[]{- 1, - 1, - 1};
				this.cmd = cmd;
				this.res = res;
				this.level = level;
				readColumns();
			}
			
			/// <summary>
			/// Reaching the end closes the set automatically, so a loop that reads every row also
			/// releases the connection.
			/// </summary>
			public virtual bool next()
			{
                bool hasMore = res.Read();
				if (!hasMore)
					close();
				return hasMore;
			}

			/// <summary>
			/// The first non-null charset becomes the result; a later non-empty value that differs
			/// ignoring case replaces it with "ISO_IR 192". E.g. "ISO_IR 100" and "ISO_IR 144" give
			/// "ISO_IR 192", and "ISO_IR 100" with null gives "ISO_IR 100". A first empty string
			/// also counts as set, so any later non-empty value gives "ISO_IR 192".
			/// </summary>
			private System.String readCharset()
			{
				System.String val = null;
				for (int i = 0; i < 3; i++)
				{
					if (charsetCols[i] == - 1)
						continue;
					// A NULL column gives a null charset. Once val is set, a null here is
					// skipped like an empty value.
					System.String charset = getString(charsetCols[i] + 1);
					if (val != null)
					{
						if (charset != null && charset.Length > 0)
						{
							if (!val.Equals(charset, System.StringComparison.OrdinalIgnoreCase))
							{
								val = "ISO_IR 192";
							}
						}
					}
					else
						val = charset;
				}
				return val;
			}
			
			/// <summary>
			/// Columns named exactly specificCharacterSet (case-sensitive) go to charsetCols
			/// instead of colMap, and only three slots exist; for any other repeated name the later
			/// ordinal replaces the earlier one in colMap.
			/// </summary>
			public virtual void  readColumns()
			{
                int cols = res.FieldCount;
				int charsetCount = 0;
				for (int i = 0; i < cols; i++)
				{
                    System.String name = res.GetName(i);
					if (name.Equals("specificCharacterSet"))
				   	{
				   		charsetCols[charsetCount] = i;
						charsetCount++;
				   	}
				   	else
				   		colMap.put(name, new java.lang.Integer(i));
				}
			}
			
			/// <summary>
			/// Lookup is by column name only. An unknown name returns null, except
			/// specificCharacterSet, which returns the merged charset. DBNull becomes null, and
			/// other value types besides Int32 and Int16 are returned unchanged.
			/// </summary>
			public virtual System.Object getValue(DbColumn col)
			{
				System.Object val = null;
                java.lang.Integer ind = (java.lang.Integer) colMap.get(col.getName());
				if (ind == null)
				{
					if (col.getName().Equals("specificCharacterSet"))
						return readCharset();
					return null;
				}
                val = res.GetValue(ind.intValue());
                if (val == System.DBNull.Value){
                    val=null;
                }
                if (val != null && val is System.ValueType)
                {
                    if (val is System.Int32)
                    {
                        val = new java.lang.Integer((System.Int32)val);
                    }
                    else if (val is System.Int16)
                    {
                        val = new java.lang.Integer((System.Int16)val);
                    }
                }
				return val;
			}
			
			public virtual int getInt(int colIndex)
			{
				// colIndex is 1-based; Int16 is widened, and any other type, including DBNull,
				// fails the unboxing cast.
				System.Object val = res.GetValue(colIndex - 1);
				if (val is System.Int16)
					return (System.Int16) val;
				return (System.Int32) val;
			}
			
			public virtual System.String getString(int colIndex)
			{
				// colIndex is 1-based, and SQL NULL comes back as null rather than DBNull.
				System.Object val = res.GetValue(colIndex - 1);
				if (val == System.DBNull.Value)
					return null;
				return val.ToString();
			}
			
			public virtual int getLevel()
			{
				// The level passed to executeQuery, which tells callers which table a row came
				// from.
				return level;
			}
			
			public virtual void  close()
			{
				// The closed flag makes repeated calls harmless, e.g. close after next has already
				// closed at the end.
				if (closed)
					return ;
				closed = true;
                // Cancelling before closing the reader keeps Close from reading through rows that
                // were never consumed.
                cmd.Cancel();
                res.Close();                
				cmd.Connection.Close();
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

            private System.Data.SqlClient.SqlDataReader res;
			private System.Data.SqlClient.SqlCommand cmd;
			private readonly int level;
			private bool closed;
			private java.util.HashMap colMap;
			private int[] charsetCols;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private SqlBase outer;
		}
	}
}
