/*
 * Declares an asynchronous user-management contract whose calls return AsyncResult, plus two
 * record types that travel as bytes. UserProperty writes its name and then its value as two
 * strings. UserInfo writes the user ID, password and enabled flag, then a property count, then
 * each property nested through putSerializable. Each deserialize builds a new Deserializer over
 * the given bytes, reads the fields back in exactly the order serialize wrote them, and overwrites
 * the current values. The two methods of a type must therefore always change together.
 */
namespace lornevia.c4.services {
    using System;
    using Serializer = lornevia.c4.utilities.Serialization.Serializer;
    using Deserializer = lornevia.c4.utilities.Serialization.Deserializer;
    
    
    /// <summary>
    /// Adds user management to AuthenticationService; every call may throw.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterface()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/c4/services/AuthenticationService;")]
    public interface AuthenticationManagerService : AuthenticationService {
        
        /// <summary>
        /// Each call hands back an AsyncResult instead of the outcome itself, and the attribute
        /// records that it may throw java.lang.Exception.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult addUser(String userID, String password, bool enabled, AuthenticationManagerService.UserProperty[] properties);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult removeUser(String userID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult updateUser(String userID, String password, bool enabled, AuthenticationManagerService.UserProperty[] properties);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getUser(String userID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getUserList();
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult deActivateUser(String userID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult activateUser(String userID);
        
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class UserProperty : java.io.Serializable, Serializable {
            
            public String name;
            
            public String value;
            
            /// <summary>
            /// Stores both strings as given; null is not checked here.
            /// </summary>
            public UserProperty(String name, String value) : 
                    base() {
                this.name = name;
                this.value = value;
            }
            
            /// <summary>
            /// Both fields start as empty strings rather than null.
            /// </summary>
            public UserProperty() : 
                    this("", "") {
            }
            
            /// <summary>
            /// The output is the name string followed by the value string, so deserialize must read
            /// two strings in that same order.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.name);
                serializer.putString(this.value);
                return serializer.bytes();
            }
            
            /// <summary>
            /// Both fields are overwritten in place, so one instance can be reused to read several
            /// byte arrays.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.name = deserializer.getString();
                this.value = deserializer.getString();
            }
        }
        
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class UserInfo : java.io.Serializable, Serializable {
            
            public String userId;
            
            public String password;
            
            public bool enabled;
            
            public AuthenticationManagerService.UserProperty[] properties;
            
            public UserInfo(String userId, String password, bool enabled, AuthenticationManagerService.UserProperty[] properties) : 
                    base() {
                this.userId = userId;
                this.password = password;
                this.enabled = enabled;
                // The array is kept by reference, not copied, so later changes the caller makes to
                // its elements show up in this object.
                this.properties = properties;
            }
            
            /// <summary>
            /// The empty properties array keeps a new instance serializable, because serialize
            /// reads properties.Length.
            /// </summary>
            public UserInfo() : 
                    this("", "", false, new AuthenticationManagerService.UserProperty[0]) {
            }
            
            /// <summary>
            /// For a user with two properties the layout is userId, password, enabled, the count 2,
            /// then two nested property records.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.userId);
                serializer.putString(this.password);
                serializer.putBoolean(this.enabled);
                // The count goes before the elements so deserialize can size the array; a null
                // properties array throws here.
                serializer.putInt(this.properties.Length);
                for (int i = 0; i < this.properties.Length; i++) {
                    // Each property is written as a nested serializable, read back by
                    // getSerializable.
                    serializer.putSerializable(this.properties[i]);
                }
                return serializer.bytes();
            }
            
            /// <summary>
            /// The count read here is the one serialize wrote right after the enabled flag. A count
            /// of 0 gives an empty array, never null.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.userId = deserializer.getString();
                this.password = deserializer.getString();
                this.enabled = deserializer.getBoolean();
                /* checkArraySize */
                int count = deserializer.getInt();
                // A negative count from corrupt or foreign bytes is rejected before the array is
                // allocated.
                if ((count < 0)) {
                    throw new java.lang.NegativeArraySizeException();
                }
                // A new array replaces the old one, so an earlier properties array still held by a
                // caller is left untouched.
                this.properties = new AuthenticationManagerService.UserProperty[count];
                for (int i = 0; i < this.properties.Length; i++) {
                    // The cast throws if the nested object is not a UserProperty.
                    this.properties[i] = (AuthenticationManagerService.UserProperty)deserializer.getSerializable();
                }
            }
        }
    }
}
