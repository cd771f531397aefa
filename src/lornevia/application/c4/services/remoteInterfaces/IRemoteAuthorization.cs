/*
 * Declares the remote authorization contract: permission checks, plus the profiles, operations and
 * users behind them. Only the two isAuthorized overloads take an XML access-token string. They
 * return a string and carry no thrown-exception marker. Every other method is marked as throwing
 * java.lang.Exception and takes no token. A profile combines a description, a default permission
 * flag and a list of operation IDs, and users are linked to lists of profile IDs.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.c4.services;

namespace lornevia.application.c4.services.remoteInterfaces
{
	[JavaInterface]
    public interface IRemoteAuthorization
	{
		string isAuthorized(string xmlStringAccessToken, string operation);
		
		/// <summary>
		/// This overload puts a userID between the token and the operation, unlike the two-argument
		/// form.
		/// </summary>
		string isAuthorized(string xmlStringAccessToken, string userID, string operation);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void addProfile(string profileID, string description, bool defaultPermission, string[] operationIDs);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void removeProfile(string profileID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.ProfileInfo getProfile(string profileID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void updateProfile(string profileID, string description, bool defaultPermission, string[] operationIDs);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.ProfileInfo[] getProfileList();
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void addOperation(string operationID, string description);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void removeOperation(string operationID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.OperationInfo getOperation(string operationID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.OperationInfo[] getOperationList();
		
		/// <summary>
		/// Lookup and removal of users take an authorizationUserID, whereas addUser and updateUser
		/// take a userID together with its profile ID list.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.UserInfo getUser(string authorizationUserID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthorizationManagerService.UserInfo[] getUserList();
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void addUser(string userID, string[] profileIDs);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void removeUser(string authorizationUserID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void updateUser(string userID, string[] profileIDs);
	}
}
