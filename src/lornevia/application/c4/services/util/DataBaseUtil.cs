/*
 * Static helpers for building SQL connection strings and small pieces of SQL text. Two
 * connStrBuilder overloads compose a connection string, either with a user id and password or with
 * integrated security. Each overload then adds an optional raw suffix. replace, createWhereClause
 * and removeInvalidChar work on strings alone and share no state.
 */
using System;
using System.Data.Common;
using com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.util
{
	/// <summary> 
	/// This class should not be used by .jsl code - use DataBaseUtilBaseImpl
	/// </summary>
	public class DataBaseUtil : DataBaseUtilBaseImpl
	{
		/// <summary>
		/// Characters that removeInvalidChar drops: semicolon, comma, single quote, asterisk,
		/// colon, double quote and space.
		/// </summary>
		public const System.String INVALIDCHAR = ";,\'*:\" ";
		
		public static System.String connStrBuilder(System.String server, System.String database, System.String uid, System.String passwd, System.String append)
		{
			System.String strConn = null;
			// For server "db1", database "c4", uid "u" and passwd "p" this gives
			// "Server=db1;Database=c4;uid=u;password=p;".
			strConn = new System.Text.StringBuilder().Append("Server=").Append(server).Append(";").Append("Database=").Append(database).Append(";").Append("uid=").Append(uid).Append(";").Append("password=").Append(passwd).Append(";").ToString();
			
			if (append != null)
			{
				// The suffix goes in as is after the trailing semicolon, so it must carry its own
				// separators.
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
		
		public static System.String replace(System.String sqlCommand, System.String sourceStr, System.String targetString)
		{
			// The command comes back unchanged when targetString is null or sourceStr does not
			// occur in it.
			return (targetString != null && sqlCommand.LastIndexOf(sourceStr) != - 1)?(sqlCommand.Replace(sourceStr, targetString)):(sqlCommand);
		}
		
		public static System.String createWhereClause(System.String sqlOperator, System.String[] items)
		{
			if (items != null && sqlOperator != null)
			{
				System.String clause = "";
				for (int i = 0; i < items.Length; i++)
				{
					// With operator "AND" and items {"a","b"}, the loop gives " a=? AND b=?", with
					// a leading space; an empty array gives "".
					clause = clause + " " + items[i] + "=?";
					if (i < items.Length - 1)
					{
						clause = clause + " " + sqlOperator;
					}
				}
				return clause;
			}
			else
			{
				// Either argument being null yields null, not an empty clause.
				return null;
			}
		}
		
		public static System.String removeInvalidChar(System.String inputStr)
		{
			System.String returnStr = "";
			if (inputStr != null)
			{
				for (int i = 0; i < inputStr.Length; i++)
				{
					// A character is kept only if INVALIDCHAR does not hold it; null input returns
					// "".
					if (INVALIDCHAR.IndexOf(inputStr[i]) == - 1)
					{
						returnStr = returnStr + inputStr[i];
					}
				}
			}
			return returnStr;
		}
    } // END class DataBaseUtil
} // END namespace lornevia.application.c4.services.util
