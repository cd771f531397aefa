/*
 * Declares the remote account-management contract for adding, updating, reading, listing,
 * removing, activating and deactivating users. Each of its seven methods takes an access token
 * string first and is marked as throwing java.lang.Exception.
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
    public interface IRemoteAccountMgmt
	{
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void addUser(string accessToken, AuthenticationManagerService.UserInfo userInfo);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void removeUser(string accessToken, string userID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void updateUser(string accessToken, AuthenticationManagerService.UserInfo userInfo);
		
		/// <summary>
		/// getUser and getUserList return the same AuthenticationManagerService.UserInfo type that
		/// addUser and updateUser accept, while removal and activation identify the user only by
		/// its userID string.
		/// </summary>
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthenticationManagerService.UserInfo getUser(string accessToken, string userID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		AuthenticationManagerService.UserInfo[] getUserList(string accessToken);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void deActivateUser(string accessToken, string userID);
		
		[JavaThrownExceptions("1;java/lang/Exception;")]
		void activateUser(string accessToken, string userID);
	}
}
