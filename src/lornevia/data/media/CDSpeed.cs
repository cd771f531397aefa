/*
 * Maps CD write speeds between named constants and plain ints. Each static field pairs a name,
 * which ToString returns, with an int, which toInt returns, and fromInt turns an int back into a
 * field by comparing it with each field's value in turn. Every listed value is distinct, so
 * fromInt(s.toInt()) returns s for each field, CD_SPEED_MAX included. Other ints do not survive
 * the round trip: fromInt(3).toInt() gives 53, not 3.
 */
namespace lornevia.data.media {
    using java.lang;
    using com.ms.vjsharp.lang;
    
    
    /// <summary>
    /// Fixed set of named CD write speeds, each carrying an int value; instances exist only as the
    /// static fields.
    /// </summary>
    public class CDSpeed {
        
        /// <summary>
        /// The static fields are initialized in textual order before fromInt can read them from
        /// outside the class, so every value it compares against is already set.
        /// </summary>
        public readonly static CDSpeed CD_SPEED_1X = new CDSpeed("CD_SPEED_1X", 1);
        
        public readonly static CDSpeed CD_SPEED_2X = new CDSpeed("CD_SPEED_2X", 2);
        
        public readonly static CDSpeed CD_SPEED_4X = new CDSpeed("CD_SPEED_4X", 4);
        
        public readonly static CDSpeed CD_SPEED_6X = new CDSpeed("CD_SPEED_6X", 6);
        
        public readonly static CDSpeed CD_SPEED_8X = new CDSpeed("CD_SPEED_8X", 8);
        
        public readonly static CDSpeed CD_SPEED_10X = new CDSpeed("CD_SPEED_10X", 10);
        
        public readonly static CDSpeed CD_SPEED_12X = new CDSpeed("CD_SPEED_12X", 12);
        
        public readonly static CDSpeed CD_SPEED_14X = new CDSpeed("CD_SPEED_14X", 14);
        
        public readonly static CDSpeed CD_SPEED_16X = new CDSpeed("CD_SPEED_16X", 16);
        
        public readonly static CDSpeed CD_SPEED_18X = new CDSpeed("CD_SPEED_18X", 18);
        
        public readonly static CDSpeed CD_SPEED_20X = new CDSpeed("CD_SPEED_20X", 20);
        
        public readonly static CDSpeed CD_SPEED_24X = new CDSpeed("CD_SPEED_24X", 24);
        
        public readonly static CDSpeed CD_SPEED_32X = new CDSpeed("CD_SPEED_32X", 32);
        
        public readonly static CDSpeed CD_SPEED_40X = new CDSpeed("CD_SPEED_40X", 40);
        
        public readonly static CDSpeed CD_SPEED_44X = new CDSpeed("CD_SPEED_44X", 44);
        
        public readonly static CDSpeed CD_SPEED_48X = new CDSpeed("CD_SPEED_48X", 48);
        
        public readonly static CDSpeed CD_SPEED_52X = new CDSpeed("CD_SPEED_52X", 52);

        /// <summary>
        /// CD_SPEED_MAX has its own value, 53, so it also round-trips: fromInt(53) matches none of
        /// the seventeen listed checks and reaches the fallback, which returns this same field.
        /// </summary>
        public readonly static CDSpeed CD_SPEED_MAX = new CDSpeed("CD_SPEED_MAX", 53);
        
        private readonly string myName;
        
        /// <summary>
        /// fromInt reads this private field directly on each constant; toInt is the only way other
        /// classes can see it.
        /// </summary>
        private readonly int value;
        
        private CDSpeed(string name, int value) {
            this.myName = name;
            this.value = value;
        }
        
        /// <summary>
        /// Returns the name given at construction, not the numeric value.
        /// </summary>
        public override string ToString() {
            return myName;
        }
        
        /// <summary>
        /// Gives the stored int, which for a fallback result is not the caller's input. For
        /// example, fromInt(100) yields CD_SPEED_MAX, whose toInt is 53.
        /// </summary>
        public virtual int toInt() {
            return value;
        }
        
        /// <summary>
        /// Matches by value in declaration order; an unlisted value gives CD_SPEED_MAX, never null.
        /// </summary>
        public static CDSpeed fromInt(int value) {
            // The checks run from 1 up to 52, so an input of 52 takes seventeen comparisons. A new
            // constant needs its own check in this chain, or fromInt will never return it.
            if ((value == CD_SPEED_1X.value
            )) {
                return CD_SPEED_1X;
            }
            if ((value == CD_SPEED_2X.value)) {
                return CD_SPEED_2X;
            }
            if ((value == CD_SPEED_4X.value)) {
                return CD_SPEED_4X;
            }
            if ((value == CD_SPEED_6X.value)) {
                return CD_SPEED_6X;
            }
            if ((value == CD_SPEED_8X.value)) {
                return CD_SPEED_8X;
            }
            if ((value == CD_SPEED_10X.value)) {
                return CD_SPEED_10X;
            }
            if ((value == CD_SPEED_12X.value)) {
                return CD_SPEED_12X;
            }
            if ((value == CD_SPEED_14X.value)) {
                return CD_SPEED_14X;
            }
            if ((value == CD_SPEED_16X.value)) {
                return CD_SPEED_16X;
            }
            if ((value == CD_SPEED_18X.value)) {
                return CD_SPEED_18X;
            }
            if ((value == CD_SPEED_20X.value)) {
                return CD_SPEED_20X;
            }
            if ((value == CD_SPEED_24X.value)) {
                return CD_SPEED_24X;
            }
            if ((value == CD_SPEED_32X.value)) {
                return CD_SPEED_32X;
            }
            if ((value == CD_SPEED_40X.value)) {
                return CD_SPEED_40X;
            }
            if ((value == CD_SPEED_44X.value)) {
                return CD_SPEED_44X;
            }
            if ((value == CD_SPEED_48X.value)) {
                return CD_SPEED_48X;
            }
            if ((value == CD_SPEED_52X.value)) {
                return CD_SPEED_52X;
            }
            // Reached for 0, for negatives and for every gap between listed speeds, such as 3, 5
            // or 100.
            return CD_SPEED_MAX;
        }
        
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            // A copy holds the same name and value, so fromInt on its value returns the static
            // field, not the copy.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
