/*
 * Declares a preferences contract with asynchronous get, set and remove calls that return
 * AsyncResult, and the Preference record they carry. A Preference serializes as its path string
 * and then its value string, and deserialize reads them back in that same order, overwriting both
 * fields.
 */
namespace lornevia.c4.services {
    using System;
    using Serializer = lornevia.c4.utilities.Serialization.Serializer;
    using Deserializer = lornevia.c4.utilities.Serialization.Deserializer;
    
    
    /// <summary>
    /// Preferences are path/value pairs; remove takes paths, not Preference objects.
    /// </summary>
    [com.ms.vjsharp.cor.JavaInterface()]
    public interface PreferencesService {
        
        AsyncResult get();
        
        AsyncResult set(PreferencesService.Preference[] preferences);
        
        AsyncResult remove(String[] paths);
        
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class Preference : java.io.Serializable, Serializable {
            
            public String path;
            
            public String value;
            
            /// <summary>
            /// Both fields start as empty strings, not null.
            /// </summary>
            public Preference() : 
                    base() {
                this.path = "";
                this.value = "";
            }
            
            /// <summary>
            /// Writes path before value. Changing this order breaks reading of bytes written
            /// earlier, since deserialize depends on it.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.path);
                serializer.putString(this.value);
                return serializer.bytes();
            }
            
            /// <summary>
            /// Overwrites both fields in place, reading from a new Deserializer over the given
            /// bytes.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.path = deserializer.getString();
                this.value = deserializer.getString();
            }
        }
    }
}
