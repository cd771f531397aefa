using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.data.dicom;
using lornevia.util;

namespace lornevia.data.model {
	/// <summary>
	/// Attribute holding a counted list of float values; values are read and set as doubles and
	/// narrowed to float on store.
	/// </summary>
	public sealed class FloatAttribute : DataAttribute {
		/// <summary>
		/// Shared zero-length backing used for zero capacity, so an empty attribute allocates
		/// nothing.
		/// </summary>
		private static readonly float[] empty = new float[0];

		private float[] values;

		public FloatAttribute(EntityDefinition definition) : base(definition) {
			values = empty;
		}

		/// <summary>
		/// Allocates exactly _count slots and copies only the valid prefix, so spare capacity is
		/// not carried over; e.g. a source with count 2 and capacity 8 gives a copy with capacity
		/// 2.
		/// </summary>
		public FloatAttribute(FloatAttribute source) : base(source) {
			values = empty;
			dbNull = source.dbNull;
			_count = source._count;
			if (_count > 0) {
				FloatAttribute target = this;
				int length = _count;
				if (length >= 0) {
				}
				else {
					throw new java.lang.NegativeArraySizeException();
				}
				target.values = new float[length];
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
				// Accepts any definition whose type code has bit 64 set, the value typeCode
				// returns.
				if ((definition.getTypeCode() & 64) == 0) {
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
			FloatAttribute target = this;
			// Makes all size slots valid, each holding 0f; with size 0 the shared empty array is
			// used and the list becomes empty, which is how set(object) drops existing values.
			if (size > 0) {
				int length = size;
				if (length >= 0) {
				}
				else {
					throw new java.lang.NegativeArraySizeException();
				}
				target.values = new float[length];
			}
			else {
				target.values = empty;
			}
			_count = size;
		}

		[JavaFlags(4)]
		public override void realloc(int size) {
			// Only spare capacity changes: a size below the count would drop valid values and is
			// refused, and a size equal to the current capacity returns without copying; e.g.
			// count 3, capacity 4 and realloc(8) copy slots 0–2 into a new 8-slot array.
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
			float[] buffer = new float[length];
			java.lang.System.arraycopy(values, 0, buffer, 0, _count);
			values = buffer;
		}

		[JavaFlags(4)]
		public override void wipe(int fromIndex, int toIndex) {
			// Zeroes slots from fromIndex up to but not including toIndex, leaving the count
			// unchanged.
			Arrays.fill(values, fromIndex, toIndex, 0f);
		}

		[JavaFlags(4)]
		public override void wipe(object array, int fromIndex, int toIndex) {
			// The caller's array must be a float[], or the cast throws before anything is filled.
			Arrays.fill((float[]) array, fromIndex, toIndex, 0f);
		}

		[JavaFlags(4)]
		public override int capacity() {
			return values.Length;
		}

		[JavaFlags(4)]
		public override object inner() {
			// Returns the live backing array rather than a copy; slots at and beyond the count are
			// not valid values.
			return values;
		}

		public override void set(object val) {
			if (val == null) {
				setDBNull(true);
				return;
			}
			// The length is checked before the existing values are dropped, so a too-long array
			// leaves the attribute unchanged.
			if (val is float[]) {
				float[] array = (float[]) val;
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
			// Values are boxed as Double, not Float, widening the stored float.
			return new java.lang.Double(get(i));
		}

		public override void setAt(int i, object value) {
			set(i, Platform.Convert.toDouble(value));
		}

		public double get(int i) {
			// A negative index passes this check and fails on the array access instead.
			if (i >= _count) {
				throw new IndexOutOfBoundsException();
			}
			return values[i];
		}

		public void set(int i, double value) {
			assertSetIndex(i);
			// Narrowing cast loses precision; e.g. 0.1 is stored as the nearest float and reads
			// back as 0.10000000149011612.
			values[i] = (float) value;
			dbNull = false;
			raiseChangedEvent();
		}

		public void add(double value) {
			if (_count == maxOccurs()) {
				throw new IndexOutOfBoundsException();
			}
			// Count is raised before set so the new slot passes set's index check.
			ensureCapacity(_count + 1);
			FloatAttribute target = this;
			FloatAttribute counter = this;
			int oldCount = _count;
			int index = oldCount;
			counter._count = oldCount + 1;
			target.set(index, value);
		}

		public override void add(object val) {
			if (val == null) {
				throw new java.lang.IllegalArgumentException();
			}
			// A float array is copied in one step with one change event and needs no narrowing; an
			// empty array still clears DB null and raises the event.
			if (val is float[]) {
				float[] array = (float[]) val;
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

		public void insert(int index, double value) {
			int newCount = _count + 1;
			if (newCount > maxOccurs()) {
				throw new IndexOutOfBoundsException();
			}
			ensureCapacity(newCount);
			// Shifts the tail right by one; e.g. count 2 and index 0 move slots 0–1 to 1–2, then
			// set writes slot 0.
			java.lang.System.arraycopy(values, index, values, index + 1, _count - index);
			_count = newCount;
			dbNull = false;
			set(index, value);
		}

		public override void insert(int index, object value) {
			// Arrays go to the three-argument insert with their reflected length; other values are
			// converted to double and inserted singly.
			if (ObjectImpl.getClass(value).isArray()) {
				insert(index, value, java.lang.reflect.Array.getLength(value));
				return;
			}
			insert(index, Platform.Convert.toDouble(value));
		}

		public int indexOf(double value) {
			int index;
			int result;
			for (index = 0; index < _count; index++) {
				// The stored float is widened before comparing, so a double not representable as
				// float is never found.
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
			return 64;
		}

		public override object MemberwiseClone() {
			return new FloatAttribute(this);
		}

		public override int compareTo(object value) {
			int baseResult = base.compareTo(value);
			if (baseResult != 2147483647) {
				return baseResult;
			}
			// The base comparison returns 2147483647 when undecided; then values are ordered
			// element-wise, shorter list first on an equal prefix.
			var other = (FloatAttribute) value;
			int limit = _count;
			if (limit > other._count) {
				limit = other._count;
			}
			for (int index = 0; index < limit; index++) {
				// A NaN difference is not greater than zero, so it yields -1; e.g. 1.5f against
				// 2.0f gives -0.5 and also -1.
				float diff = values[index] - other.values[index];
				if (diff != 0f) {
					return (!(diff > 0f)) ? -1 : 1;
				}
			}
			// With an equal prefix the counts decide; e.g. {1, 2} against {1, 2, 3} gives -1.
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
			if (_count == 0) {
				result = "";
			}
			else {
				text = new StringBuffer();
				for (index = 0; index < _count; index++) {
					// Float.toString prints the float itself, so a stored 0.1f appears as 0.1 even
					// though getAt returns it widened.
					text.append(Float.toString(values[index]));
					text.append(' ');
				}
				// Removes the trailing space; e.g. 1.0 and 2.5 give "1.0 2.5".
				text.setLength(text.length() - 1);
				result = text.ToString();
			}
			return result;
		}

		public override string toDcmString() {
			int index;
			StringBuffer text;
			string result;
			if (_count == 0) {
				result = "";
			}
			else {
				text = new StringBuffer();
				for (index = 0; index < _count; index++) {
					// Unlike the double attribute, DICOM text uses Float.toString directly, not a
					// shared formatter.
					text.append(Float.toString(values[index]));
					text.append('\\');
				}
				text.setLength(text.length() - 1);
				result = text.ToString();
			}
			return result;
		}

		/// <summary>
		/// A value of another array type fails on the cast, while null passes it and marks the
		/// attribute as DB null.
		/// </summary>
		public override DataAttribute wrap(object o) {
			return wrap((float[]) o);
		}

		public override DataAttribute wrap(object o, int count) {
			return wrap((float[]) o, count);
		}

		public FloatAttribute wrap(float[] value) {
			return wrap(value, value == null ? 0 : value.Length);
		}

		/// <summary>
		/// Adopts the caller's array without copying; count must lie within the array and
		/// maxOccurs.
		/// </summary>
		public FloatAttribute wrap(float[] value, int count) {
			// On null the current array and count stay in place; only the DB-null flag is set
			// before the change event.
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
	}
}
