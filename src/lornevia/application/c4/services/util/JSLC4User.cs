/*
 * A User with a fixed set of eleven attribute names. getAttributes maps each name to "", and the
 * base class stores that table, so later sets accept only these names. loadUserFromUserInfo copies
 * enabled, password and userId, and then each extra property by its own name.
 */
using System;

namespace lornevia.application.c4.services.util
{
	
	public class JSLC4User : User
	{
		/// <summary>
		/// The order matters, since the name getters read positions 0, 1 and 10.
		/// </summary>
		public static readonly string[] ATTRIBUTES = new string[]{"userId", "password", "firstName", "lastName", "emailAddresses", "mobileNumbers", "telephoneNumbers", "clinicalGroupPriv", "profileGroupPriv", "serverGroupPriv", "enabled"};
		override public System.String getUserIDAttrName()
		{
			return ATTRIBUTES[0];
		}
		
		override public System.String getPasswdAttrName()
		{
			return ATTRIBUTES[1];
		}
		
		override public System.String getEnabledAttrName()
		{
			return ATTRIBUTES[10];
		}
		
        [com.ms.vjsharp.cor.JavaFlags(4)]
		override public java.util.Hashtable getAttributes()
		{
			java.util.Hashtable attHash = new java.util.Hashtable();
			
			//set initial empty values.
			for (int i = 0; i < ATTRIBUTES.Length; i++)
			{
				// Every attribute must exist as a key, because setAttrValue rejects names that are
				// not already present.
				attHash.put(ATTRIBUTES[i], "");
			}
			
			return attHash;
		}
		
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
		override public void  loadUserFromUserInfo(lornevia.c4.services.AuthenticationManagerService.UserInfo user)
		{
			
			// The flag is stored as the text "true" or "false", which getUserInfoData compares
			// against "true".
			setAttrValue(getEnabledAttrName(), (!user.enabled)?(java.lang.Boolean.FALSE.ToString()):(java.lang.Boolean.TRUE.ToString()));
			setAttrValue(getPasswdAttrName(), user.password);
			setAttrValue(getUserIDAttrName(), user.userId);
			
			//all other fields are set as extended properties
			if (user.properties != null)
			for (int i = 0; i < user.properties.Length; i++) {
				lornevia.c4.services.AuthenticationManagerService.UserProperty prop = user.properties[i];
				// A property name outside ATTRIBUTES makes setAttrValue throw, and the values set
				// before it stay in place.
				setAttrValue(prop.name, prop.value);
			}
		}
    } // END class JSLC4User
} // END namespace lornevia.application.c4.services.util
