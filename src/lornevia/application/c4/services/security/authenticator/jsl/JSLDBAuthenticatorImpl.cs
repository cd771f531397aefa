/*
 * Checks a user ID and password against a database table over one connection that the constructor
 * opens and every call shares. authenticate reads the stored password and Enabled flag while
 * holding a lock on that connection. It then compares the stored value with the SHA string of the
 * given password and returns a plain AccessToken. Dispose closes the connection.
 */
using System;
using System.Data;
using System.Data.Common;
using com.ms.vjsharp.lang;
using lornevia.application.c4.services.security.authenticator;
using lornevia.application.c4.services.security.authenticator.jsl;
using lornevia.application.c4.services.util;
namespace lornevia.application.c4.services.security.authenticator.jsl
{
 
	[com.ms.vjsharp.cor.JavaInterfaces("1;System/IDisposable;")]
	public class JSLDBAuthenticatorImpl : AuthenticatorImpl, System.IDisposable
	{
		private System.Data.Common.DbConnection m_DbConn;
		private System.String m_table;
		public JSLDBAuthenticatorImpl(System.String connection, System.String table)
		{
			// The connection is opened here and stays open until Dispose, and a failure to open
			// throws out of the constructor.
			m_DbConn = DataBaseUtilBaseImpl.getDBProviderFactory().CreateConnection();
			m_DbConn.ConnectionString=connection; 
			m_DbConn.Open();
			m_table = table;
		}
		public virtual System.Object MemberwiseClone()
		{
			return null;
		}
		public override System.String ToString()
		{
			System.String str = null;
			return str;
		}
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		public override AccessToken authenticate(System.String userID, System.String userPassword)
		{
			System.String pd = "";
			bool bEnabled = false; 
			
			//Get User Password from DB
			lock(m_DbConn){
				try
				{
					using (System.Data.Common.DbCommand dbComm = DataBaseUtilBaseImpl.getDBProviderFactory().CreateCommand())
					{
					// Doubling single quotes stops a quote in the ID from closing the SQL string
					// literal, so O'Neil becomes O''Neil.
					System.String quotedUserID = userID == null ? null : userID.Replace("'", "''");
					dbComm.CommandText = "SELECT Passwd, Enabled FROM "+m_table+" WHERE UserID ='"+quotedUserID+"'";
					dbComm.Connection = m_DbConn; 
					using (System.Data.Common.DbDataReader dr = dbComm.ExecuteReader())
					{
			
					// Only the first matching row is read. With no row, pd stays empty and
					// bEnabled stays false, so an unknown user is reported as disabled.
					while (dr.Read())
					{
						pd = dr.GetString(0);
						bEnabled = dr.GetBoolean(1);
						break;
					}
					}
					}
		 
				}
				catch (System.Exception e)
				{
					java.lang.Throwable tempThrowable = null;
					java.lang.Throwable jle = tempThrowable = ThrowableWrapper.wrapThrowable(e);
					LogToServer.error(this, jle);
					throw new java.lang.Exception("Unable to retrieve user password from = "+m_table+": "+jle.ToString());
				}
			}
	
			// This check runs before the password comparison, so a disabled account fails even
			// with the correct password.
			if(!bEnabled){
				java.lang.Exception jle = new java.lang.Exception("User : " + userID+" account is disabled!!!");
				LogToServer.info(this, jle);
				throw jle;				
			}

			System.String shaPassword = Converter.toSHAString(userPassword);
			if ( !pd.Equals(shaPassword))
			{
			    java.lang.Exception jle = new java.lang.Exception("User : " + userID+" cannot be authenticated!!!");
				LogToServer.info(this, jle);
				throw jle;
			}
			
			lornevia.application.c4.services.security.authenticator.jsl.JSLAccessTokenImpl jsling = new lornevia.application.c4.services.security.authenticator.jsl.JSLAccessTokenImpl();
			AccessToken ACCESSTOKENTypeVar = new AccessToken(jsling);
			ACCESSTOKENTypeVar.set_UserID(userID);
			return ACCESSTOKENTypeVar;
		}

		public virtual void Dispose()
		{
			if (m_DbConn != null)
			{
				
				try
				{
					m_DbConn.Close();
				}
				finally
				{
					m_DbConn = null;
					System.GC.SuppressFinalize(this);
				}
			}
		}
	}
}
