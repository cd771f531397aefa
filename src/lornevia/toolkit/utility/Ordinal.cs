using System;
using System.Collections.Generic;
using System.Linq;


namespace lornevia.toolkit.utility {
    /// <summary>
    /// An ordinal type creates a finite list of unique objects
    /// representing a fixed number of named integer values.
    /// </summary>
    public abstract class Ordinal : java.lang.Comparable {
        /// <summary>
        /// The String name of the enumeration value
        /// </summary>
        public readonly string name;
        /// <summary>
        /// The integer identity of the ordinal. Equals, GetHashCode and compareTo all use only this
        /// field.
        /// </summary>
        public readonly int value;
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public Ordinal(string name, int value) {
            // Stores the fields without registering the instance anywhere. Only the overloads that
            // take a Vector add it to a list.
            this.name = name;
            this.value = value;
        }
        /// <summary>
        /// Create next value as max value in ordinals + 1;
        /// </summary>
        /// <param name="name">The name of the ordinal.</param>
        /// <param name="ordinals">The List of ordinals.</param>
        public Ordinal(string name, java.util.Vector ordinals) : this(name, ordinals.size() != 0 ? ((Ordinal)ordinals.lastElement()).value + 1 : 0, ordinals) {
        }
        /// <summary>
        /// Constructor for subclasses to use to add themselves to the
        /// list of ordinals.
        /// </summary>
        /// <param name="name">The name of the ordinal.</param>
        /// <param name="value">The int value for the ordinal.</param>
        /// <param name="ordinals">The List of ordinals.</param>
        public Ordinal(string name, int value, java.util.Vector ordinals) : this(name, value) {
            // Adds this object to the shared list while it is still being constructed. The lookups
            // find it by scanning that list in insertion order.
            ordinals.addElement(this);
        }
        /// <summary>
        /// ordinal lookup from its value
        /// </summary>
        /// <param name="value">value associated to the ordinal.</param>
        /// <param name="ordinals">a vector contains the enumeration of ordinals.</param>
        /// <returns>the corresponding ordinal.</returns>
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static Ordinal lookup(int value, java.util.Vector ordinals) {
            // Linear scan that returns the first match, so when two entries share a value, the
            // earlier one wins.
            for (int a = 0; a < ordinals.size(); a++) {
                Ordinal b = (Ordinal)ordinals.elementAt(a);
                if (b.value == value) {
                    return b;
                }
            }
            // A value that is not in the list throws IndexOutOfBoundsException. Null is never
            // returned.
            throw new java.lang.IndexOutOfBoundsException(new java.lang.StringBuffer().append("illegal enumeration <").append(value).append(">").ToString());
        }
        /// <summary>
        /// ordinal lookup from its name
        /// </summary>
        /// <param name="name">name associated to the ordinal.</param>
        /// <param name="ordinals">a vector contains the enumeration of ordinals.</param>
        /// <returns> the corresponding ordinal.</returns>
        [com.ms.vjsharp.cor.JavaFlags(12)]
        public static Ordinal lookup(string name, java.util.Vector ordinals) {
            for (int a = 0; a < ordinals.size(); a++) {
                Ordinal b = (Ordinal)ordinals.elementAt(a);
                // The name match ignores case, so "red" and "RED" find the same entry. The first
                // match in list order is returned.
                if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(b.name, name)) {
                    return b;
                }
            }
            throw new java.lang.IndexOutOfBoundsException(new java.lang.StringBuffer().append("illegal enumeration <").append(name).append(">").ToString());
        }

        /// <summary>
        /// Returns the name of the ordinal.
        /// </summary>
        public override string ToString() {
            return name;
        }
        /// <summary>
        /// Compares two ordinals by their value.
        /// </summary>
        public virtual int compareTo(object o) {
            // Plain subtraction of the two values. Values far apart, for example int.MaxValue and
            // a negative number, overflow and flip the sign of the result.
            return value - ((Ordinal)o).value;
        }
        /// <summary>
        /// two nominals are equals if they are of same value
        /// </summary>
        /// <param name="obj">ordinal to evaluate with this one.</param>
        /// <returns>true only if implementation value of nominals are same.</returns>
        public override bool Equals(object obj) {
            // Requires exactly the same runtime class, not just a subclass, as well as an equal
            // value. Ordinals from different subclasses with the same value are not equal.
            return obj != null && com.ms.vjsharp.lang.ObjectImpl.getClass(this).Equals(com.ms.vjsharp.lang.ObjectImpl.getClass(obj)) && value == ((Ordinal)obj).value;
        }

        /// <summary>
        /// overrides the standard hashCode method for a unique hashCode
        /// </summary>
        /// <returns>the value the hashcode of the ordinal.</returns>
        public override int GetHashCode() {
            // Uses the value as the hash, which stays consistent with Equals because equal
            // ordinals share a value.
            return value;
        }
        /// <summary>
        /// Clones this ordinal.
        /// </summary>
        /// <returns>A shallow copy of this object.</returns>
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone() {
            // Calls the runtime clone first, so a subclass that does not support cloning fails
            // with CloneNotSupportedException. The result of that call is discarded, and a shallow
            // copy is made separately.
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }
    }
}
