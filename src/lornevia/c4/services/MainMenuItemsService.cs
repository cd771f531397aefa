/*
 * Reads and replaces the list of main menu items through calls that return an AsyncResult. Each
 * Item is a name plus a list of name/value Property records, and both types serialize themselves.
 * Item writes its properties as a count followed by one nested serialized Property each, and reads
 * them back in that order.
 */
namespace lornevia.c4.services {
    using System;
    using Serializer = lornevia.c4.utilities.Serialization.Serializer;
    using Deserializer = lornevia.c4.utilities.Serialization.Deserializer;
    
    
    [com.ms.vjsharp.cor.JavaInterface()]
    public interface MainMenuItemsService {
        
        AsyncResult getItems();
        
        AsyncResult setItems(MainMenuItemsService.Item[] items);
        
        /// <summary>
        /// A menu entry named by name, with settings carried in properties.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class Item : java.io.Serializable, Serializable {
            
            public String name;
            
            public MainMenuItemsService.Property[] properties;
            
            /// <summary>
            /// The zero-length array means serialize works on a new Item without a null check.
            /// </summary>
            public Item() : 
                    base() {
                this.name = "";
                int count = 0;
                this.properties = new MainMenuItemsService.Property[count];
            }
            
            /// <summary>
            /// Writes the name, the property count and then each Property through putSerializable,
            /// nesting each one's own serialized form.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.name);
                serializer.putInt(this.properties.Length);
                for (int i = 0; i < this.properties.Length; i++) {
                    serializer.putSerializable(this.properties[i]);
                }
                return serializer.bytes();
            }
            
            /// <summary>
            /// Reads the fields in the order serialize wrote them and replaces both fields on this
            /// instance.
            /// </summary>
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.name = deserializer.getString();
                /* checkArraySize */
                int count = deserializer.getInt();
                // A negative count throws before the array is allocated; name has already been
                // overwritten by then.
                if ((count < 0)) {
                    throw new java.lang.NegativeArraySizeException();
                }
                this.properties = new MainMenuItemsService.Property[count];
                for (int i = 0; i < this.properties.Length; i++) {
                    // Each stored object is cast to Property, so the cast fails if the bytes hold
                    // a different serializable type.
                    this.properties[i] = ((MainMenuItemsService.Property)deserializer.getSerializable());
                }
            }
        }
        
        /// <summary>
        /// A single name/value setting belonging to an Item.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        [com.ms.vjsharp.cor.JavaInterfaces("2;java/io/Serializable;lornevia/c4/Serializable;")]
        public class Property : java.io.Serializable, Serializable {
            
            public String name;
            
            public String value;
            
            public Property() : 
                    base() {
                this.name = "";
                this.value = "";
            }
            
            /// <summary>
            /// Writes name and then value; deserialize reads them back in that same order.
            /// </summary>
            public virtual sbyte[] serialize() {
                Serializer serializer = new Serializer();
                serializer.putString(this.name);
                serializer.putString(this.value);
                return serializer.bytes();
            }
            
            public virtual void  deserialize(sbyte[] bytes) {
                Deserializer deserializer = new Deserializer(bytes);
                this.name = deserializer.getString();
                this.value = deserializer.getString();
            }
        }
    }
}
