/*
 * Holds a multi-valued string attribute in the array cz, with _count live entries; capacity
 * (cz.Length) may be larger than the count. Values enter through set, setAt, add, insert or wrap,
 * each checking maxOccurs, and most of these paths raise a changed event. wrap adopts the caller's
 * array as storage, while the copy constructor copies only the live entries. compareTo orders
 * values one by one, ignoring trailing '^' for PN, and toDcmString joins them with backslashes.
 */
using System;
using java.lang;
using java.util;
using Object = System.Object;
using lornevia.data.dicom;

namespace lornevia.data.model
{
	public sealed class StringAttribute : DataAttribute {
		/// <summary>
		/// Shared zero-length array used when no storage is needed, so the constructors and alloc
		/// never leave cz null.
		/// </summary>
		private static readonly String[] empty = new String[0];
		private String[] cz;

		public StringAttribute(EntityDefinition definition)
            : base(definition)
        {
			cz = empty;
		}

		public StringAttribute(StringAttribute source)
            : base(source)
        {
			cz = empty;
			dbNull = source.dbNull;
			_count = source._count;
			// Only the first _count entries are copied; a source with count 0 keeps the shared
			// empty array.
			if (_count > 0) {
				cz = new String[_count];
				java.lang.System.arraycopy(source.cz, 0, cz, 0, _count);
			}
		}

		public override bool compatible(AttributeDefinition definition) {
			// Bitwise test, so a code combining flags, e.g. String|Array = 256|268435456, is still
			// compatible.
			return definition != null && (definition.getTypeCode() & TypeCode.String) != 0;
		}

		public override void alloc(int size) {
			// Discards existing values and sets the count to size, so every new slot holds null
			// until it is filled.
			cz = size > 0 ? new String[size] : empty;
			_count = size;
		}

		public override void realloc(int size) {
			// Capacity may shrink but never below the live count; e.g. count 3 with capacity 10
			// and realloc(4) yields a 4-slot array holding the 3 values.
			if (size < _count) {
				throw new IllegalArgumentException();
			}
			if (size != cz.Length) {
				var c = new String[size];
				java.lang.System.arraycopy(cz, 0, c, 0, _count);
				cz = c;
			}
		}

		public override void wipe(int fromIndex, int toIndex) {
			// Clears slots to null without changing _count.
			Arrays.fill(cz, fromIndex, toIndex, null);
		}

		public override void wipe(Object array, int fromIndex, int toIndex) {
			Arrays.fill((String[]) array, fromIndex, toIndex, null);
		}

		public override int capacity() {
			return cz.Length;
		}

		public override Object inner() {
			return cz;
		}

		public override void @set(Object val) {
			if (val == null) {
				setDBNull(true);
			}
			else {
				if (val.GetType().IsArray) {
					var c = (String[]) val;
					// The size is checked before alloc(0), so an oversized array throws with the
					// old values still in place.
					if (c.Length > maxOccurs()) {
						throw new IndexOutOfBoundsException();
					}
					alloc(0);
					@add(c);
				}
				else {
					alloc(0);
					@add(val);
				}
			}
		}

		public override Object getAt(int i) {
			return @get(i);
		}

		public override void setAt(int i, Object value) {
			if (value == null) {
				@set(i, null);
			}
			else {
				if (value.GetType().IsArray) {
					throw new ArrayStoreException();
				}
				assertSetIndex(i);
				// Non-string values are stored as their ToString text.
				cz[i] = value.ToString();
				dbNull = false;
				raiseChangedEvent();
			}
		}

		public String @get(int i) {
			// Reads at or past _count are rejected even when capacity holds slots beyond it.
			if (i >= _count) {
				throw new IndexOutOfBoundsException();
			}
			return cz[i];
		}

		public void @set(int i, String value) {
			assertSetIndex(i);
			cz[i] = value;
			dbNull = false;
			raiseChangedEvent();
		}

		/// <summary>
		/// Accepts y, true, yes and on in any case, and only the exact text "1"; null is false.
		/// </summary>
		public static bool isTrue(String s) {
			return s != null && (s.Equals("y", StringComparison.InvariantCultureIgnoreCase) ||
			                     s.Equals("true", StringComparison.InvariantCultureIgnoreCase) ||
			                     s.Equals("yes", StringComparison.InvariantCultureIgnoreCase) ||
			                     s.Equals("on", StringComparison.InvariantCultureIgnoreCase) ||
			                     s.Equals("1"));
		}

		public bool isTrue(int index) {
			return isTrue(@get(index));
		}

		public bool isTrue() {
			// True only when there is exactly one value and it reads as true.
			return size() == 1 && isTrue(0);
		}

		public override void @add(Object val) {
			if (val == null) {
				// A null value appends a null element rather than marking the whole attribute
				// DB-null.
				if (_count == maxOccurs()) {
					throw new IndexOutOfBoundsException();
				}
				ensureCapacity(_count + 1);
				@set(_count++, null);
				return;
			}
			int d;
			if (val.GetType().IsArray) {
				var c = (String[]) val;
				if (c.Length > 0) {
					// E.g. count 2 plus a 3-element array gives 5, which must not exceed
					// maxOccurs; an empty array still clears dbNull and raises the event.
					d = _count + c.Length;
					if (d > maxOccurs()) {
						throw new IndexOutOfBoundsException();
					}
					ensureCapacity(d);
					java.lang.System.arraycopy(c, 0, cz, _count, c.Length);
					_count = d;
				}
				dbNull = false;
				raiseChangedEvent();
				return;
			}
			if (_count == maxOccurs()) {
				throw new IndexOutOfBoundsException();
			}
			ensureCapacity(_count + 1);
			// _count is incremented before set runs, so the written index is already inside the
			// live range when assertSetIndex checks it.
			@set(_count++, val.ToString());
		}

		public override void insert(int index, Object val) {
			String[] retValue;
			int sz;
			if (val is String) {
				sz = _count + 1;
				if (sz > maxOccurs()) {
					throw new IndexOutOfBoundsException();
				}
				ensureCapacity(sz);
				// Shifts the tail one slot right to open the gap at index before the new count is
				// set.
				java.lang.System.arraycopy(cz, index, cz, index + 1, _count - index);
				_count = sz;
				dbNull = false;
				@set(index, ((String) val));
			}
			else {
                // A null val passes this cast and is rejected on the next line.
                retValue = (String[])val; // obj is string[]
                if (retValue == null)
                {
                    throw new IllegalArgumentException();
                }
                insert(index, retValue, retValue.Length);
			}
		}

		public override int typeCode() {
			return TypeCode.String;
		}

		public override Object MemberwiseClone() {
			return new StringAttribute(this);
		}

		public override int compareTo(Object value) {
			int a = base.compareTo(value);
			// Only the Int32.MaxValue result from the base comparison falls through to comparing
			// values.
			if (a != Int32.MaxValue) {
				return a;
			}
			var stringAttribute = (StringAttribute) value;
			// Compares the common prefix, then the count; e.g. ["A","B"] against ["A"] returns 1.
			var num = _count;
			if (num > stringAttribute._count) {
				num = stringAttribute._count;
			}
			for (int i = 0; i < num; i++) {
				String a2 = cz[i];
				String a3 = stringAttribute.cz[i];
				if (a2 == null && a3 == null) {
					continue;
				}
			    if (a2 == null) {
			        return -1;
			    }
			    if (a3 == null) {
			        return 1;
			    }
			    // For PN, trailing '^' is stripped from both sides, so "A^B^^" equals "A^B" and
			    // "^^" becomes "".
			    if (valueRepresentation() == ValueRepresentation.PN) {
					int j;
					for (j = a3.Length - 1; j >= 0; j--) {
						if (a3[j] != '^') {
							break;
						}
					}
					if (j < 0) {
						a3 = "";
					}
					else if (j < a3.Length - 1) {
						a3 = a3.Substring(0, j + 1);
					}
					for (j = a2.Length - 1; j >= 0; j--) {
						if (a2[j] != '^') {
							break;
						}
					}
					if (j < 0) {
						a2 = "";
					}
					else if (j < a2.Length - 1) {
						a2 = a2.Substring(0, j + 1);
					}
				}
				// Ordinal comparison, so case matters and letters order by character code.
				int r = System.String.CompareOrdinal(a2, a3);
				if (r != 0) {
					return r;
				}
			}
			if (_count < stringAttribute._count) {
				return -1;
			}
			return _count == stringAttribute._count ? 0 : 1;
		}

		public override String toXmlString() {
			return toDcmString();
		}

		public override String toDcmString() {
			String result;
			int i;
			if (_count == 0) {
				result = "";
			}
			else {
				var stringBuilder = new StringBuffer();
				for (i = 0; i < _count; i++) {
					stringBuilder.append(cz[i]);
					// A backslash follows every value and the final one is cut off, so ["A","B"]
					// gives A\B.
					stringBuilder.append('\\');
				}
				stringBuilder.setLength(stringBuilder.length() - 1);
				result = stringBuilder.ToString();
			}
			return result;
		}

		public static String toXmlString(String[] strarr, int count) {
			string result;
			if (strarr == null) {
				result = "";
			}
			else {
				// The count is clamped to the array length, and a null array gives "".
				if (count > strarr.Length) {
					count = strarr.Length;
				}
				if (count == 0) {
					result = "";
				}
				else {
					var stringBuilder = new StringBuffer();
					for (int i = 0; i < count; i++) {
						String text = strarr[i];
						stringBuilder.append(text);
						stringBuilder.append('\\');
					}
					stringBuilder.setLength(stringBuilder.length() - 1);
					result = stringBuilder.ToString();
				}
			}
			return result;
		}

		public override DataAttribute wrap(Object o) {
			return wrap((String[]) o);
		}

		public override DataAttribute wrap(Object o, int count) {
			return wrap((String[]) o, count);
		}

		public StringAttribute wrap(String[] value) {
			return wrap(value, value == null ? 0 : value.Length);
		}

		public StringAttribute wrap(String[] value, int count) {
			if (value == null) {
				// A null array leaves cz and _count unchanged and hands DB-null handling to
				// setDBNull.
				setDBNull(true);
			}
			else {
				if (count < 0 || count > value.Length || count > maxOccurs()) {
					throw new IndexOutOfBoundsException();
				}
				// The caller's array becomes the storage, so later writes through either reference
				// are seen by both.
				cz = value;
				_count = count;
				dbNull = false;
			}
			raiseChangedEvent();
			return this;
		}
	}
}
