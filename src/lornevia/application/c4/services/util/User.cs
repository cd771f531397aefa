using System;
using com.ms.vjsharp.lang;

namespace lornevia.application.c4.services.util
{
    /// <summary> 
    /// Defines a user object.<p>
    /// </summary>
    /// <seealso cref="JSLC4User">
    /// </seealso>
    public abstract class User
    {
        /** The attributes of the user. */
        private java.util.Hashtable m_attributes = null;

        /**
         * Returns the name of the userName attribute.<p>
         * The two must be overloaded.
         * @return name of the userName attribute of this user
         */
        public abstract System.String getUserIDAttrName();
        /**
         * Returns the name of the password attribute.<p>
         * The two must be overloaded.
         * @return name of the password attribute of this user
         */
        public abstract System.String getPasswdAttrName();

        /// <summary>
        /// Gives the attribute that holds the enabled flag, stored as text.
        /// </summary>
        public abstract System.String getEnabledAttrName();

        public User()
        {
            // Calls the virtual getAttributes while the subclass is still being constructed, so
            // overrides must not depend on their instance fields.
            m_attributes = getAttributes();
        }

        /** Returns the hashtable of all possible attributes of this user.
				  * @return the hashtable of all possible attributes of this user.
				  */
        public abstract java.util.Hashtable getAttributes();

        /// <summary> 
        /// Converts the internal User representation to an UserInfo object.
        /// </summary>
        /// <returns> UserInfo object with the same data as the user</returns>
        public virtual lornevia.c4.services.AuthenticationManagerService.UserInfo getUserInfoData()
        {
            java.util.ArrayList propertyList;

            lornevia.c4.services.AuthenticationManagerService.UserInfo userInfoData = new lornevia.c4.services.AuthenticationManagerService.UserInfo();
            userInfoData.userId = (System.String)getUserIDAttrValue();
            userInfoData.password = (System.String)getPasswdAttrValue();
            // Case-sensitive match on "true"; any other text, including "True", reads as disabled.
            // A null value throws here.
            userInfoData.enabled = (getEnabledAttrValue().ToString().Equals("true")) ? (true) : (false);


            propertyList = new java.util.ArrayList();

            java.util.Iterator it = getAttrIterator();
            while (it.hasNext())
            {
                java.util.Map.Entry entry = ((java.util.Map.Entry)it.next());
                System.String name = (System.String)entry.getKey();
                // The three fixed attributes have their own UserInfo fields, so they are left out
                // of the generic property list.
                if (name.Equals(getEnabledAttrName()) || name.Equals(getPasswdAttrName()) || name.Equals(getUserIDAttrName()))
                    continue;
                // A null attribute value throws here; the defaults from getAttributes are empty
                // strings, not null.
                System.String value = entry.getValue().ToString();

                lornevia.c4.services.AuthenticationManagerService.UserProperty curProp = new lornevia.c4.services.AuthenticationManagerService.UserProperty();
                curProp.name= name;
                curProp.value = value;

                propertyList.add(curProp);
            }
            // The typed empty array makes toArray return a UserProperty array that can be cast.
            userInfoData.properties = (lornevia.c4.services.AuthenticationManagerService.UserProperty[]) propertyList.toArray(new lornevia.c4.services.AuthenticationManagerService.UserProperty[0]);

            return userInfoData;
        }

        /// <summary> 
        /// Initializes the user based on the user data retrieved from the DB
        /// </summary>
        /// <param name="user">different fields of the user 
        /// SSO data as returned from the database
        /// </param>
        /// <exception cref="java.lang.Exception"> when something goes wrong...
        /// </exception>
        public abstract void loadUserFromUserInfo(lornevia.c4.services.AuthenticationManagerService.UserInfo user);

        /// <summary> Returns the username of the user.</summary>
        /// <returns> the username of the user.
        /// </returns>
        public override System.String ToString()
        {
            // Throws if the user ID attribute holds null.
            System.String userID = getUserIDAttrValue().ToString();
            return userID;
        }
        
        /// <summary> Returns the value of an attribute of the user.
        /// 
        /// </summary>
        /// <seealso cref="setAttrValue">
        /// </seealso>
        public virtual System.Object getAttrValue(System.String attribute)
        {
			return m_attributes.get(attribute);
        }
        
        /// <summary> Sets the value of an attribute of the user. If the attribute does not exist,
        /// an exception is thrown.
        /// 
        /// </summary>
        /// <seealso cref="getAttrValue">
        /// </seealso>
        public virtual void  setAttrValue(System.String attr, System.Object value)
        {
            // Only keys created by getAttributes may be set, which keeps the attribute set fixed
            // after construction.
            if (m_attributes.containsKey(attr))
                m_attributes.put(attr, value);
            else
			throw new java.lang.Exception("Attempt to set unexistent attribute in User : " + attr);
        }
        
        /// <summary>
        /// Walks the live hashtable entries; Hashtable order is not defined, so property order in
        /// UserInfo is not stable.
        /// </summary>
        public virtual java.util.Iterator getAttrIterator()
        {
            java.util.Iterator it = m_attributes.entrySet().iterator();
            return it;
        }
        
        /// <summary> Returns the userId value.</summary>
        /// <returns> the userId value.
        /// </returns>
        public virtual System.Object getUserIDAttrValue()
        {
            System.Object userID = getAttrValue(getUserIDAttrName());
            return userID;
        }
        
        /// <summary> Returns the password value.</summary>
        /// <returns> the password value.
        /// </returns>
        public virtual System.Object getPasswdAttrValue()
        {
            System.Object passwd = getAttrValue(getPasswdAttrName());
            return passwd;
        }

        public virtual System.Object getEnabledAttrValue()
        {
            System.Object enabled = getAttrValue(getEnabledAttrName());
            return enabled;
        }
    } // END class User
} // END namespace lornevia.application.c4.services.util
