/*
 * Extends the authorization service with calls that add, remove, read, update and list profiles,
 * operations and users, each returning an AsyncResult. The three nested record types write their
 * fields with a Serializer and read them back with a Deserializer in exactly the same order. Array
 * fields are stored as an int count followed by one string per element. A reader that takes the
 * fields in any other order gets the wrong values.
 */
namespace lornevia.c4.services {
    using System;
    using Serializer = lornevia.c4.utilities.Serialization.Serializer;
    using Deserializer = lornevia.c4.utilities.Serialization.Deserializer;
    
    
    [com.ms.vjsharp.cor.JavaInterface()]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/c4/services/AuthorizationService;")]
    public interface AuthorizationManagerService : AuthorizationService {
        
        /// <summary>
        /// The JavaThrownExceptions attribute on this and every later call records that it may
        /// throw java.lang.Exception, apart from returning an AsyncResult.
        /// </summary>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult addProfile(String profileID, String description, bool defaultPermission, String[] operationIDs);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult removeProfile(String profileID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getProfile(String profileID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult updateProfile(String profileID, String description, bool defaultPermission, String[] operationIDs);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getProfileList();
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult addOperation(String operationID, String description);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult removeOperation(String operationID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getOperation(String operationID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult updateOperation(String operationID, String description);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getOperationList();
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getUser(String userID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult getUserList();
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult addUser(String userID, String[] profileIDs);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult removeUser(String userID);
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
        AsyncResult updateUser(String userID, String[] profileIDs);
        
        /// <summary>
        /// Pairs a user ID with the IDs of the profiles assigned to that user.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class UserInfo : java.io.Serializable, Serializable {
            
            public String userID;
            
            public String[] profileIDs;
            
            /// <summary>
            /// Starts with an empty ID and a zero-length array, so serialize can read
            /// profileIDs.Length without a null check.
            /// </summary>
            public UserInfo() : 
                    base() {
                this.userID = "";
                int count = 0;
                this.profileIDs = new String[count];
            }
            
            public override String ToString() {
                return this.userID;
            }
            
            /// <summary>
            /// Writes the userID, then the count, then each profile ID in order; ["a","b"] becomes
            /// userID, 2, "a", "b".
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.userID);
                serializer.putInt(this.profileIDs.Length);
                for (int i = 0; i < this.profileIDs.Length; i++) {
                    serializer.putString(this.profileIDs[i]);
                }
                return serializer.bytes();
            }
            
            /// <summary>
            /// Reads the fields in the order serialize wrote them and replaces both fields on this
            /// instance.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.userID = deserializer.getString();
                /* checkArraySize */
                int count = deserializer.getInt();
                // A negative count throws before the array is allocated; by then userID has
                // already been overwritten from the bytes.
                if ((count < 0)) {
                    throw new java.lang.NegativeArraySizeException();
                }
                this.profileIDs = new String[count];
                for (int i = 0; i < this.profileIDs.Length; i++) {
                    this.profileIDs[i] = deserializer.getString();
                }
            }
        }
        
        /// <summary>
        /// Holds a profile's ID, its description, its default permission and the IDs of the
        /// operations it lists.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class ProfileInfo : java.io.Serializable, Serializable {
            
            public String profileID;
            
            public String description;
            
            public bool defaultPermission;
            
            public String[] operationIDs;
            
            public ProfileInfo() : 
                    base() {
                this.profileID = "";
                this.description = "";
                this.defaultPermission = false;
                int count = 0;
                this.operationIDs = new String[count];
            }
            
            /// <summary>
            /// Falls back to the bare ID when the description is null or empty; otherwise "admin"
            /// with description "All" gives "admin(All)".
            /// </summary>
            public override String ToString() {
                String s;
                if (((this.description == null) 
                            || (this.description.Length == 0))) {
                    s = this.profileID;
                }
                else {
                    s = new java.lang.StringBuffer().append(this.profileID).append("(").append(this.description).append(")").ToString();
                }
                return s;
            }
            
            /// <summary>
            /// Writes profileID, description, defaultPermission, the operation count and then each
            /// operation ID; deserialize depends on this order.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.profileID);
                serializer.putString(this.description);
                serializer.putBoolean(this.defaultPermission);
                serializer.putInt(this.operationIDs.Length);
                for (int i = 0; i < this.operationIDs.Length; i++) {
                    serializer.putString(this.operationIDs[i]);
                }
                return serializer.bytes();
            }
            
            /// <summary>
            /// Reads the fields back in the order serialize wrote them and replaces each field on
            /// this instance.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.profileID = deserializer.getString();
                this.description = deserializer.getString();
                this.defaultPermission = deserializer.getBoolean();
                /* checkArraySize */
                int count = deserializer.getInt();
                // A negative count throws before the array is allocated; profileID, description
                // and defaultPermission have already been overwritten by then.
                if ((count < 0)) {
                    throw new java.lang.NegativeArraySizeException();
                }
                this.operationIDs = new String[count];
                for (int i = 0; i < this.operationIDs.Length; i++) {
                    this.operationIDs[i] = deserializer.getString();
                }
            }
        }
        
        /// <summary>
        /// Holds an operation's ID and description, with no array, so it is written as just two
        /// strings.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class OperationInfo : java.io.Serializable, Serializable {
            
            public String operationID;
            
            public String description;
            
            public OperationInfo() : 
                    base() {
                this.operationID = "";
                this.description = "";
            }
            
            /// <summary>
            /// Formats the same way as ProfileInfo: the ID alone when there is no description,
            /// otherwise ID(description).
            /// </summary>
            public override String ToString() {
                String s;
                if (((this.description == null) 
                            || (this.description.Length == 0))) {
                    s = this.operationID;
                }
                else {
                    s = new java.lang.StringBuffer().append(this.operationID).append("(").append(this.description).append(")").ToString();
                }
                return s;
            }
            
            /// <summary>
            /// Writes operationID and then description, with no count, because this type has no
            /// array field.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.operationID);
                serializer.putString(this.description);
                return serializer.bytes();
            }
            
            /// <summary>
            /// Reads the same two strings in the order serialize wrote them.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.operationID = deserializer.getString();
                this.description = deserializer.getString();
            }
        }
    }
}
