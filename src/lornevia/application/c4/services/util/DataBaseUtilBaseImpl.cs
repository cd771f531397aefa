using System;
using System.Data.Common;
using System.Configuration;
using java.lang;

namespace lornevia.application.c4.services.util
{
	public class DataBaseUtilBaseImpl
	{
		/// <summary>
		/// Resolved once and cached for the process; later changes to C4ADODBFactory are not picked
		/// up.
		/// </summary>
		private static DbProviderFactory providerFactory;
		
		public static DbProviderFactory getDBProviderFactory()
		{
			if (providerFactory == null)
			{
				// An absent or empty setting falls back to the OleDb provider.
				System.String providerStr = ConfigurationSettings.AppSettings["C4ADODBFactory"];
				if (null == providerStr || 0 == providerStr.Length)
					providerStr = "System.Data.OleDb";
				providerFactory = DbProviderFactories.GetFactory(providerStr);
			}
			return providerFactory;
		}

        /// <summary>
        /// Each of these getters returns null when its setting is absent.
        /// </summary>
        private static string getServerNameFromProperty()
		{
			System.String serverProp = ConfigurationSettings.AppSettings["C4Server"];
			return serverProp;
		}
		
		private static System.String getDBNameFromProperty()
		{
			System.String propDBName = ConfigurationSettings.AppSettings["C4Database"];
			return propDBName;
		}
		
		public static System.String getUidNameFromProperty()
		{
			System.String portProp = ConfigurationSettings.AppSettings["C4Uid"];
			return portProp;
		}
		
		public static System.String getPasswdNameFromProperty()
		{
			System.String portProp = ConfigurationSettings.AppSettings["C4PWD"];
			return portProp;
		}

        public static bool getWindowsAuthenticationFromProperty()
        {
            System.String authenticationType = ConfigurationSettings.AppSettings["C4WindowsAuthentication"];

            // Only "true", ignoring case, enables integrated security; any other value or a
            // missing setting selects the user/password form.
            if (authenticationType != null && authenticationType.Equals("true", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		
		/// <summary>
		/// C4DbUid and C4DbPWD are the keys used for the database login; C4Uid and C4PWD are read
		/// by separate getters.
		/// </summary>
		public static System.String getDbUidNameFromProperty()
		{
            System.String portProp = ConfigurationSettings.AppSettings["C4DbUid"];
			return portProp;
		}
		
		public static System.String getDbPasswdNameFromProperty()
		{
			System.String portProp = ConfigurationSettings.AppSettings["C4DbPWD"];
			return portProp;
		}
		
		public static System.String getSchemaNameFromProperty()
		{
			System.String schemaProp = ConfigurationSettings.AppSettings["C4Schema"];
			return schemaProp;
		}
		
		/// <summary>
		/// Appended to the end of the connection string as it stands, so it should be written as
		/// key=value pairs ending in semicolons.
		/// </summary>
		private static System.String getParametersFromProperty()
		{
			System.String parmProp = ConfigurationSettings.AppSettings["C4DBParameters"];
			return parmProp;
		}

        /// <summary> 
		/// Create a connection string to a SQL Server database.
		/// <i><b>Attention : </b>This connection string uses the C4 DB authentication (i.e. an userid/password)
		/// and not the authentication based in the current computer user</i>
		/// </summary>
		/// <param name="server">  ip address of the server
		/// </param>
		/// <param name="database">  name of the database
		/// </param>
		/// <param name="uid">  username
		/// </param>
		/// <param name="passwd">  password for username
		/// </param>
		/// <param name="append">  optional SQL Server options (ie. "User ID=admin") this string is added after the composed string.
		/// </param>
		public static System.String connStrBuilder(System.String server, System.String database, System.String uid, System.String passwd, System.String append)
		{
			System.String strConn = null;
			strConn = new System.Text.StringBuilder().Append("Server=").Append(server).Append(";").Append("Database=").Append(database).Append(";").Append("uid=").Append(uid).Append(";").Append("password=").Append(passwd).Append(";").ToString();
			
			if (append != null)
			{
				strConn = new System.Text.StringBuilder().Append(strConn).Append(append).ToString();
			}
			
			return strConn;
		}
		
		public static System.String connStrBuilder(System.String server, System.String database, System.String append)
		{
			System.String strConn = null;
			strConn = System.String.Format("Data Source={0};Initial Catalog={1};Integrated Security=True;", server, database);
			
			if (append != null)
			{
				strConn = new System.Text.StringBuilder().Append(strConn).Append(append).ToString();
			}
			
			return strConn;
		}
		
		/// <summary> 
		/// Create a connection string to a SQL Server database using
		/// the server name, database name, username and password information
		/// from the application settings<br>
		/// The settings are:<br>
		/// <ul>
		/// <li> C4Server=<ip address of the server></li>
		/// <li> C4Database=<C4 Database name></li>
		/// <li> C4DBParameters=<extra connection options></li>
		/// <li> C4WindowsAuthentication=<true to use the current computer user></li>
		/// <li> C4DbUid=<database user name></li>
		/// <li> C4DbPWD=<database password></li>
		/// </ul>
		/// </summary>
		public static System.String connStrBuilder()
        {
            System.String server = getServerNameFromProperty();
            System.String dbName = getDBNameFromProperty();
            System.String parametros = getParametersFromProperty();

            System.String connStr = null;
            // The two branches call the overloads with three and five arguments; the user and
            // password settings are read only when integrated security is off.
            if (getWindowsAuthenticationFromProperty())
            {
                connStr = connStrBuilder(server, dbName, parametros);
            }
            else
            {
                System.String uid = getDbUidNameFromProperty();
                System.String passwd = getDbPasswdNameFromProperty();
                connStr = connStrBuilder(server, dbName, uid, passwd, parametros);
            }
            return connStr;
        }
		
		
		/**
		* Creates a non-initialized Command object for the given language and provider.
		* @param sCmd an initial Statement to be used for the command
		* */
		public static DbCommand CreateCommand(System.String sCmd)
		{
			DbProviderFactory factory = getDBProviderFactory();
			DbCommand cmd = factory.CreateCommand();
			// A null or empty statement leaves CommandText at the provider default.
			if (sCmd != null && sCmd.Length > 0)
				cmd.CommandText = sCmd;
			return cmd;
		}
		
		/// <summary>
		/// Creates the table in the C4Schema schema of the database that the settings name, with the
		/// given column definitions, unless the database has it already.
		/// </summary>
		/// <param name="table">  name of the table, without its schema
		/// </param>
		/// <param name="columns">  the column definitions of CREATE TABLE, in their parentheses
		/// </param>
		public static void dbSetup(System.String table, System.String columns)
		{
			System.String schema = getSchemaNameFromProperty();
			DbConnection conn = getDBProviderFactory().CreateConnection();
			conn.ConnectionString = connStrBuilder();
			conn.Open();
			try
			{
				if (conn.GetSchema("Tables", new System.String[] { null, schema, table, null }).Rows.Count == 0)
				{
					DbCommand cmd = CreateCommand(new System.Text.StringBuilder().Append("CREATE TABLE ").Append(schema).Append(".").Append(table).Append(" ").Append(columns).ToString());
					cmd.Connection = conn;
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				conn.Close();
			}
		}
    } // END class DataBaseUtilBaseImpl
} // END namespace lornevia.application.c4.services.util
