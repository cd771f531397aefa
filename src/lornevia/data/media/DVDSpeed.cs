/*
 * Maps DVD write speeds between named static fields and ints: ToString gives the name, toInt the
 * value, and fromInt compares an int with each field's value in declaration order. The values are
 * all distinct, so fromInt(s.toInt()) returns s for every field, while an input such as 5 comes
 * back as a field whose toInt is 21.
 */
namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named DVD write speeds with int values.
    /// </summary>
    public class DVDSpeed {
        
        public readonly static DVDSpeed DVD_SPEED_1X = new DVDSpeed("DVD_SPEED_1X", 1);
        
        public readonly static DVDSpeed DVD_SPEED_2X = new DVDSpeed("DVD_SPEED_2X", 2);
        
        /// <summary>
        /// Its int is 3, between the 2X and 4X values, so fromInt(3) returns this field rather than
        /// the fallback.
        /// </summary>
        public readonly static DVDSpeed DVD_SPEED_2_4X = new DVDSpeed("DVD_SPEED_2_4X", 3);
        
        public readonly static DVDSpeed DVD_SPEED_4X = new DVDSpeed("DVD_SPEED_4X", 4);
        
        public readonly static DVDSpeed DVD_SPEED_6X = new DVDSpeed("DVD_SPEED_6X", 6);
        
        public readonly static DVDSpeed DVD_SPEED_8X = new DVDSpeed("DVD_SPEED_8X", 8);
        
        public readonly static DVDSpeed DVD_SPEED_10X = new DVDSpeed("DVD_SPEED_10X", 10);
        
        public readonly static DVDSpeed DVD_SPEED_12X = new DVDSpeed("DVD_SPEED_12X", 12);
        
        public readonly static DVDSpeed DVD_SPEED_16X = new DVDSpeed("DVD_SPEED_16X", 16);
        
        public readonly static DVDSpeed DVD_SPEED_20X = new DVDSpeed("DVD_SPEED_20X", 20);

        /// <summary>
        /// DVD_SPEED_MAX holds 21, one above the largest listed speed, so fromInt(21) passes every
        /// check without a match and returns it through the fallback.
        /// </summary>
        public readonly static DVDSpeed DVD_SPEED_MAX = new DVDSpeed("DVD_SPEED_MAX", 21);
        
        private readonly string myName;
        
        private readonly int value;
        
        /// <summary>
        /// The constructor is private, so outside code can get a speed only from the listed fields
        /// or through MemberwiseClone.
        /// </summary>
        private DVDSpeed(string name, int value) {
            this.myName = name;
            this.value = value;
        }
        
        public override string ToString() {
            return myName;
        }
        
        public virtual int toInt() {
            return value;
        }
        
        /// <summary>
        /// An unlisted value yields DVD_SPEED_MAX instead of null.
        /// </summary>
        public static DVDSpeed fromInt(int value) {
            // Ten checks cover 1 through 20. An input of 5 matches none of them and returns the
            // last field, whose toInt is 21, not 5.
            if ((value == DVD_SPEED_1X.value
            )) {
                return DVD_SPEED_1X;
            }
            if ((value == DVD_SPEED_2X.value)) {
                return DVD_SPEED_2X;
            }
            if ((value == DVD_SPEED_2_4X.value)) {
                return DVD_SPEED_2_4X;
            }
            if ((value == DVD_SPEED_4X.value)) {
                return DVD_SPEED_4X;
            }
            if ((value == DVD_SPEED_6X.value)) {
                return DVD_SPEED_6X;
            }
            if ((value == DVD_SPEED_8X.value)) {
                return DVD_SPEED_8X;
            }
            if ((value == DVD_SPEED_10X.value)) {
                return DVD_SPEED_10X;
            }
            if ((value == DVD_SPEED_12X.value)) {
                return DVD_SPEED_12X;
            }
            if ((value == DVD_SPEED_16X.value)) {
                return DVD_SPEED_16X;
            }
            if ((value == DVD_SPEED_20X.value)) {
                return DVD_SPEED_20X;
            }
            return DVD_SPEED_MAX;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            // A copy carries the same name and value, and fromInt on that value still returns the
            // static field.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
