/*
 * Holds a multi-valued attribute of doubles in an array that may be longer than the number of
 * values in use: _count marks the used prefix and capacity() gives the array length. alloc,
 * realloc and ensureCapacity manage the array, while the set, add, insert and wrap methods fill it
 * and raise the changed event. Values render as space-separated text for XML and as
 * backslash-separated text for DICOM, through a formatter held in one static field shared by every
 * instance. compareTo uses this class's element-wise order only when the base comparison returns
 * int.MaxValue.
 */
using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.util;
using Double=java.lang.Double;

namespace lornevia.data.model {
	public sealed class DoubleAttribute : DataAttribute {
		[InnerAttribute(), JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/DoubleAttribute+Formatter;")]
		public class DefaultFormatter : Formatter {
			public virtual string toString(double value) {
				return Double.toString(value);
			}

			public DefaultFormatter() {
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;"), JavaFlags(4227077)]
			public virtual object MemberwiseClone() {
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[JavaFlags(4227073)]
			public override string ToString() {
				return ObjectImpl.jloToString(this);
			}
		}

		[JavaFlags(1548), JavaInterface]
		public interface Formatter {
			string toString(double value);
		}

		/// <summary>
		/// Shared zero-length array used whenever no storage is allocated, so values is never null
		/// after construction.
		/// </summary>
		private static readonly double[] empty = new double[0];

		private double[] values;

		/// <summary>
		/// Static, so replacing it through setDcmFormatter changes the toDcmString output of every
		/// DoubleAttribute.
		/// </summary>
		private static Formatter _formatter = new DefaultFormatter();

		public DoubleAttribute(EntityDefinition definition) : base(definition) {
			values = empty;
		}

		/// <summary>
		/// Copy constructor that allocates exactly _count slots and copies the used prefix, so the
		/// copy does not share storage with the source; with a count of zero it keeps the shared
		/// empty array.
		/// </summary>
		public DoubleAttribute(DoubleAttribute source) : base(source) {
			values = empty;
			dbNull = source.dbNull;
			_count = source._count;
			if (_count > 0) {
				DoubleAttribute target = this;
				int length = _count;
				if (length >= 0) {
				}
				else {
					throw new java.lang.NegativeArraySizeException();
				}
				target.values = new double[length];
				java.lang.System.arraycopy(source.values, 0, values, 0, _count);
			}
		}

		[JavaFlags(4)]
		public override bool compatible(AttributeDefinition definition) {
			int flag;
			bool result;
			if (definition == null) {
				result = false;
			}
			else {
				if ((definition.getTypeCode() & 128) == 0) {
					flag = 0;
				}
				else {
					flag = 1;
				}
				result = flag != 0;
			}
			return result;
		}

		[JavaFlags(4)]
		public override void alloc(int size) {
			DoubleAttribute target = this;
			if (size > 0) {
				int length = size;
				if (length >= 0) {
				}
				else {
					throw new java.lang.NegativeArraySizeException();
				}
				target.values = new double[length];
			}
			else {
				target.values = empty;
			}
			_count = size;
		}

		[JavaFlags(4)]
		public override void realloc(int size) {
			if (size < _count) {
				throw new java.lang.IllegalArgumentException();
			}
			if (size == values.Length) {
				return;
			}
			int length = size;
			if (length >= 0) {
			}
			else {
				throw new java.lang.NegativeArraySizeException();
			}
			double[] buffer = new double[length];
			java.lang.System.arraycopy(values, 0, buffer, 0, _count);
			values = buffer;
		}

		[JavaFlags(4)]
		public override void wipe(int fromIndex, int toIndex) {
			// Zeroes slots from fromIndex up to but not including toIndex, without changing
			// _count.
			Arrays.fill(values, fromIndex, toIndex, 0d);
		}

		[JavaFlags(4)]
		public override void wipe(object array, int fromIndex, int toIndex) {
			Arrays.fill((double[]) array, fromIndex, toIndex, 0d);
		}

		[JavaFlags(4)]
		public override int capacity() {
			return values.Length;
		}

		[JavaFlags(4)]
		public override object inner() {
			return values;
		}

		/// <summary>
		/// Null marks the attribute DB-null. A double[] replaces the contents, but its length is
		/// checked against maxOccurs before alloc(0) runs, so an array that is too long leaves the
		/// old values intact. Any other value replaces the contents with that single value.
		/// </summary>
		public override void set(object val) {
			if (val == null) {
				setDBNull(true);
				return;
			}
			if (val is double[]) {
				double[] array = (double[]) val;
				if (array.Length > maxOccurs()) {
					throw new IndexOutOfBoundsException();
				}
				alloc(0);
				add(array);
				return;
			}
			alloc(0);
			add(val);
		}

		public override object getAt(int i) {
			return new Double(get(i));
		}

		public override void setAt(int i, object value) {
			set(i, Platform.Convert.toDouble(value));
		}

		/// <summary>
		/// Reads only within the used prefix; an index at or past _count throws even when capacity
		/// is larger.
		/// </summary>
		public double get(int i) {
			if (i >= _count) {
				throw new IndexOutOfBoundsException();
			}
			return values[i];
		}

		/// <summary>
		/// Clears DB-null and raises the changed event on each write, so add and insert get both
		/// through this method.
		/// </summary>
		public void set(int i, double value) {
			assertSetIndex(i);
			values[i] = value;
			dbNull = false;
			raiseChangedEvent();
		}

		/// <summary>
		/// The count is raised before set runs, so index, the old count, is the new last slot; e.g.
		/// with two values the new one lands at index 2 and _count becomes 3. The maxOccurs check
		/// comes before any growth.
		/// </summary>
		public void add(double value) {
			if (_count == maxOccurs()) {
				throw new IndexOutOfBoundsException();
			}
			ensureCapacity(_count + 1);
			DoubleAttribute target = this;
			DoubleAttribute counter = this;
			int oldCount = _count;
			int index = oldCount;
			counter._count = oldCount + 1;
			target.set(index, value);
		}

		/// <summary>
		/// A double[] is appended in one block: with 2 values and a 3-element array, newCount is 5,
		/// it is checked against maxOccurs, then the array is copied into slots 2 to 4. An empty
		/// array still clears DB-null and raises the event; other values are converted and added
		/// one at a time.
		/// </summary>
		public override void add(object val) {
			if (val == null) {
				throw new java.lang.IllegalArgumentException();
			}
			if (val is double[]) {
				double[] array = (double[]) val;
				if (array.Length > 0) {
					int newCount = _count + array.Length;
					if (newCount > maxOccurs()) {
						throw new IndexOutOfBoundsException();
					}
					ensureCapacity(newCount);
					java.lang.System.arraycopy(array, 0, values, _count, array.Length);
					_count = newCount;
				}
				dbNull = false;
				raiseChangedEvent();
				return;
			}
			add(Platform.Convert.toDouble(val));
		}

		/// <summary>
		/// Shifts the tail right by one before writing: with count 3 and index 1, slots 1 and 2
		/// move to 2 and 3, then set writes slot 1.
		/// </summary>
		public void insert(int index, double value) {
			int newCount = _count + 1;
			if (newCount > maxOccurs()) {
				throw new IndexOutOfBoundsException();
			}
			ensureCapacity(newCount);
			java.lang.System.arraycopy(values, index, values, index + 1, _count - index);
			_count = newCount;
			dbNull = false;
			set(index, value);
		}

		public override void insert(int index, object value) {
			// Array values are passed on with their length to the three-argument insert; anything
			// else is converted to a double.
			if (ObjectImpl.getClass(value).isArray()) {
				insert(index, value, java.lang.reflect.Array.getLength(value));
				return;
			}
			insert(index, Platform.Convert.toDouble(value));
		}

		public int indexOf(double value) {
			int index;
			int result;
			// Compares with ==, so NaN never matches and 0.0 matches -0.0; returns the first match
			// or -1.
			for (index = 0; index < _count; index++) {
				if (get(index) == value) {
					result = index;
					return result;
				}
			}
			result = -1;
			return result;
		}

		public int lastIndexOf(double value) {
			int index;
			int result;
			// Scans from the last used slot down, returning the highest matching index or -1.
			for (index = _count - 1; index >= 0; index += -1) {
				if (get(index) == value) {
					result = index;
					return result;
				}
			}
			result = -1;
			return result;
		}

		public override int indexOf(object value) {
			int result;
			if (value == null) {
				result = -1;
			}
			else {
				result = indexOf(Platform.Convert.toDouble(value));
			}
			return result;
		}

		public override int lastIndexOf(object value) {
			int result;
			if (value == null) {
				result = -1;
			}
			else {
				result = lastIndexOf(Platform.Convert.toDouble(value));
			}
			return result;
		}

		public override int typeCode() {
			return 128;
		}

		public override object MemberwiseClone() {
			return new DoubleAttribute(this);
		}

		public override int compareTo(object value) {
			// The base result is returned unless it equals int.MaxValue; only then are both
			// objects compared as DoubleAttribute values.
			int baseResult = base.compareTo(value);
			if (baseResult != 2147483647) {
				return baseResult;
			}
			var other = (DoubleAttribute) value;
			int limit = _count;
			if (limit > other._count) {
				limit = other._count;
			}
			// Compares over the shorter count and returns the sign of the first differing pair,
			// e.g. [1,2] against [1,3] gives -1.
			for (int index = 0; index < limit; index++) {
				double diff = values[index] - other.values[index];
				if (diff != 0d) {
					return (!(diff > 0d)) ? -1 : 1;
				}
			}
			// When the common prefix matches, the shorter list orders first: [1,2] against [1,2,0]
			// gives -1, and equal counts give 0.
			int countOrder;
			if (_count < other._count) {
				countOrder = -1;
			}
			else {
				int equality;
				if (_count == other._count) {
					equality = 0;
				}
				else {
					equality = 1;
				}
				countOrder = (sbyte) equality;
			}
			return countOrder;
		}

		public override string toXmlString() {
			int index;
			StringBuffer text;
			string result;
			// An empty attribute renders as an empty string; otherwise each value is followed by a
			// space and the final space is trimmed, e.g. [1.5, 2.0] gives "1.5 2.0".
			if (_count == 0) {
				result = "";
			}
			else {
				text = new StringBuffer();
				for (index = 0; index < _count; index++) {
					text.append(Double.toString(values[index]));
					text.append(' ');
				}
				text.setLength(text.length() - 1);
				result = text.ToString();
			}
			return result;
		}

		public override string toDcmString() {
			int index;
			StringBuffer text;
			string result;
			// Same shape as toXmlString but uses the static formatter and a backslash separator,
			// the DICOM multi-value delimiter, e.g. "1.5\2.0" with the default formatter.
			if (_count == 0) {
				result = "";
			}
			else {
				text = new StringBuffer();
				for (index = 0; index < _count; index++) {
					text.append(_formatter.toString(values[index]));
					text.append('\\');
				}
				text.setLength(text.length() - 1);
				result = text.ToString();
			}
			return result;
		}

		public override DataAttribute wrap(object o) {
			return wrap((double[]) o);
		}

		public override DataAttribute wrap(object o, int count) {
			return wrap((double[]) o, count);
		}

		public DoubleAttribute wrap(double[] value) {
			return wrap(value, value == null ? 0 : value.Length);
		}

		/// <summary>
		/// Adopts the caller's array as storage without copying, so later writes to that array show
		/// through this attribute; count must lie within both the array length and maxOccurs. A
		/// null array only marks DB-null and keeps the old values and count, and the changed event
		/// is raised in either case.
		/// </summary>
		public DoubleAttribute wrap(double[] value, int count) {
			if (value == null) {
				setDBNull(true);
			}
			else {
				if (count < 0 || count > value.Length || count > maxOccurs()) {
					throw new IndexOutOfBoundsException();
				}
				values = value;
				_count = count;
				dbNull = false;
			}
			raiseChangedEvent();
			return this;
		}

		[JavaFlags(12)]
		public static Formatter getDcmFormatter() {
			return _formatter;
		}

		[JavaFlags(12)]
		public static void setDcmFormatter(Formatter formatter) {
			// Null is ignored, so the static formatter cannot be cleared.
			if (formatter == null || _formatter == formatter) {
				return;
			}
			_formatter = formatter;
		}
	}
}
