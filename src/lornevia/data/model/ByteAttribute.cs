/*
 * Stores a variable-length list of byte values in a signed sbyte buffer, with _count tracking how
 * many leading slots are in use and capacity covering the rest. Writes narrow ints to 8 bits, and
 * reads, comparisons and text output mask them back to 0..255. Whole-value set, add and insert all
 * go through maxOccurs checks and ensureCapacity, then mark the attribute as not database-null and
 * raise the changed event. wrap adopts a caller's array directly instead of copying it.
 */
namespace lornevia.data.model
{
   using System;
   using Platform = lornevia.util.Platform;

   /// <summary>
   /// Attribute holding byte values; getters return them unsigned, 0 to 255.
   /// </summary>
   public sealed class ByteAttribute : DataAttribute
   {
      /// <summary>
      /// Shared zero-length buffer used whenever an attribute holds nothing, so empty attributes
      /// allocate no array of their own.
      /// </summary>
      private static readonly sbyte[] empty = new sbyte[0];

      private sbyte[] bs;
      /// <summary>
      /// Set to 0xff in both constructors and never changed here; it is ANDed with each stored byte
      /// wherever a value is read, compared or formatted.
      /// </summary>
      private int mask;

      public ByteAttribute(EntityDefinition definition) : base(definition)
      {
         bs = empty;
         mask = 0xff;
      }

      /// <summary>
      /// Copies via toArray, so the copy owns its own buffer.
      /// </summary>
      public ByteAttribute(ByteAttribute source) : base(source)
      {
         bs = empty;
         mask = 0xff;
         dbNull = source.dbNull;
         // When the source count is 0, the copy keeps the shared empty buffer even if the source
         // had spare capacity.
         _count = source._count;
         if (_count > 0)
         {
            bs = (sbyte[])source.toArray();
         }
      }
      public override bool compatible(AttributeDefinition definition)
      {
         // Bit 1 of the definition's type code matches this class's typeCode of 1; a null
         // definition is incompatible.
         return definition != null && (definition.getTypeCode() & 1) != 0;
      }

      public override void alloc(int size)
      {
         // Count becomes size, so alloc(3) yields three zero bytes and alloc(0) empties the
         // attribute.
         bs = size > 0 ? new sbyte[size] : empty;
         _count = size;
      }

      public override void realloc(int size)
      {
         // Capacity may shrink only down to count; with count 4, realloc(2) throws.
         if (size < _count)
         {
            throw new java.lang.IllegalArgumentException();
         }

         if (size != bs.Length)
         {
            sbyte[] temp = new sbyte[size];
            // Only the first count bytes are kept and the rest of the new buffer is zero; when
            // size equals the current length the buffer is left alone.
            Array.Copy(bs, temp, _count);
            bs = temp;
         }
      }

      public override void wipe(int fromIndex, int toIndex)
      {
          // Zeroes slots fromIndex up to but not including toIndex and leaves count unchanged.
          java.util.Arrays.fill(bs, fromIndex, toIndex, 0);
      }

      public override void wipe(object array, int fromIndex, int toIndex)
      {
          java.util.Arrays.fill((sbyte[])array, fromIndex, toIndex, 0);
      }

      public override int capacity()
      {
         return bs.Length;
      }

      public override object inner()
      {
         return bs;
      }

      /// <summary>
      /// A byte array replaces all values; any other non-null value becomes a single element after
      /// conversion to int.
      /// </summary>
      public override void set(object val)
      {
         if (val == null)
         {
             setDBNull(true);
         }
         else
         {
            // The array length is checked against maxOccurs before alloc(0), so an oversized array
            // throws and the old values stay in place.
            if (Platform.Convert.isByteArray(val))
            {
               sbyte[] array = (sbyte[])val;
               if (array.Length <= maxOccurs())
               {
                  alloc(0);
                  add(array);
               }
               else
               {
                  throw new java.lang.IndexOutOfBoundsException();
               }
               return;
            }
            alloc(0);
            add(val);
         }
      }

      public override object getAt(int i)
      {
         // Boxes the unsigned value, so a stored -1 comes back as Integer 255.
         return new java.lang.Integer(get(i));
      }

      public override void setAt(int i, object value)
      {
         set(i, Platform.Convert.toInt32(value));
      }

      public int get(int i)
      {
         if (i >= _count)
         {
            throw new java.lang.IndexOutOfBoundsException();
         }
         // The mask turns signed storage into 0..255, e.g. stored -1 reads as 255.
         return bs[i] & mask;
      }

      /// <summary>
      /// Only the low 8 bits are kept, so 256 is stored as 0.
      /// </summary>
      public void set(int i, int value)
      {
         assertSetIndex(i);
         bs[i] = (sbyte)value;
         dbNull = false;
         raiseChangedEvent();
      }

      /// <summary>
      /// Fails once count reaches maxOccurs, before growing the buffer.
      /// </summary>
      public void add(int value)
      {
         if (_count == maxOccurs())
         {
            throw new java.lang.IndexOutOfBoundsException();
         }
         // _count++ passes the old count as the index but increments before set runs, so the new
         // slot already lies inside count when set is entered.
         ensureCapacity(_count + 1);
         set(_count++, value);
      }

      public override void add(object val)
      {
         // Unlike set(object), where null means database-null, a null here is rejected.
         if (val == null)
         {
            throw new java.lang.IllegalArgumentException();
         }

         if (Platform.Convert.isByteArray(val))
         {
            sbyte[] array = (sbyte[])val;
            if (array.Length > 0)
            {
               int num = _count + array.Length;
               if (num > maxOccurs())
               {
                  throw new java.lang.IndexOutOfBoundsException();
               }
               ensureCapacity(num);
               Platform.Convert.arraycopy(array, 0, bs, _count, array.Length);
               _count = num;
            }
            // Reached even for an empty array, so adding no bytes still clears dbNull and raises
            // the changed event.
            dbNull = false;
            raiseChangedEvent();
         }
         else
         {
            // Scalars go through add(int), which enforces maxOccurs and raises one changed event
            // per value.
            add(Platform.Convert.toInt32(val));
         }
      }

      public void insert(int index, int value)
      {
         // Index must be within 0..count. For count 3 and insert(1, 9), bytes 1..2 shift to 2..3,
         // count becomes 4, then 9 is written at 1.
         int num = _count + 1;
         if (num > maxOccurs())
         {
            throw new java.lang.IndexOutOfBoundsException();
         }
         ensureCapacity(num);
         Array.Copy(bs, index, bs, index + 1, _count - index);
         _count = num;
         dbNull = false;
         set(index, value);
      }

      /// <summary>
      /// Arrays go to the base ranged insert; scalars are converted to int.
      /// </summary>
      public override void insert(int index, object value)
      {
         if (value.GetType().IsArray)
         {
            insert(index, value, ((Array)value).Length);
         }
         else
         {
            insert(index, Platform.Convert.toInt32(value));
         }
      }
      /// <summary>
      /// Compares against the unsigned value, so searching for -1 never matches.
      /// </summary>
      public int indexOf(int value)
      {
         for (int i = 0; i < _count; i++)
         {
            if (get(i) == value)
            {
               return i;
            }
         }
         return -1;
      }

      public int lastIndexOf(int value)
      {
         // Scans from the end, so for {7,3,7} lastIndexOf(7) returns 2.
         for (int i = _count - 1; i >= 0; i--)
         {
            if (get(i) == value)
            {
               return i;
            }
         }
         return -1;
      }
      /// <summary>
      /// Null never matches and returns -1.
      /// </summary>
      public override int indexOf(object value)
      {
         return (value == null) ? (-1) : indexOf(Platform.Convert.toInt32(value));
      }

      public override int lastIndexOf(object value)
      {
         return (value == null) ? (-1) : lastIndexOf(Platform.Convert.toInt32(value));
      }

      public override int typeCode()
      {
         return 1;
      }

      public override object MemberwiseClone()
      {
         return new ByteAttribute(this);
      }

      /// <summary>
      /// Compares bytes unsigned then by length; e.g. {1,2} against {1} gives 1.
      /// </summary>
      public override int compareTo(object value)
      {
         // The base returns int.MaxValue to ask for a content comparison; any other result is
         // final.
         int num = base.compareTo(value);
         if (num != int.MaxValue)
         {
            return num;
         }

         ByteAttribute ba = (ByteAttribute)value;
         int num2 = _count;
         if (num2 > ba._count)
         {
            num2 = ba._count;
         }

         for (int i = 0; i < num2; i++)
         {
            // The difference of unsigned values ranges from -255 to 255; for 200 against 1 it
            // gives 199, where signed storage would have put 200 (stored as -56) below 1.
            int num3 = (bs[i] & mask) - (ba.bs[i] & mask);
            if (num3 != 0)
            {
               return num3;
            }
         }

         // When the shared prefix is equal, the longer attribute is greater.
         return (_count >= ba._count) ? ((_count == ba._count) ? 0 : 1) : (-1);
      }
      /// <summary>
      /// Values are space-separated; the trailing separator is trimmed, e.g. "1 255".
      /// </summary>
      public override string toXmlString()
      {
         // Returning early matters, because trimming an empty builder would set Length to -1.
         if (_count == 0)
         {
            return "";
         }

         System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
         for (int i = 0; i < _count; i++)
         {
            stringBuilder.Append((bs[i] & mask).ToString());
            stringBuilder.Append(' ');
         }
         // Drops the final separator: {1,255} builds "1 255 " and returns "1 255".
         stringBuilder.Length = stringBuilder.Length - 1;
         return stringBuilder.ToString();
      }

      /// <summary>
      /// Same as XML output but backslash-separated, the DICOM multi-value delimiter.
      /// </summary>
      public override string toDcmString()
      {
         if (_count == 0)
         {
            return "";
         }

         System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
         for (int i = 0; i < _count; i++)
         {
            stringBuilder.Append((bs[i] & mask).ToString());
            stringBuilder.Append('\\');
         }
         // Drops the final backslash: {1,255} returns "1\255".
         stringBuilder.Length = stringBuilder.Length - 1;
         return stringBuilder.ToString();
      }

      public override DataAttribute wrap(object o)
      {
         return wrap((sbyte[])o);
      }

      public override DataAttribute wrap(object o, int count)
      {
         return wrap((sbyte[])o, count);
      }

      public ByteAttribute wrap(sbyte[] value)
      {
         // A null array passes count 0, which then takes the database-null branch.
         return wrap(value, (value == null) ? 0 : value.Length);
      }

      /// <summary>
      /// Adopts the array without copying; a null array only marks database-null and keeps the old
      /// buffer.
      /// </summary>
      public ByteAttribute wrap(sbyte[] value, int count)
      {
         if (value == null)
         {
            setDBNull(true);
         }
         else
         {
            // Count may be below the array length, leaving trailing bytes unused; a 10-byte array
            // with count 12 throws.
            if (count < 0 || count > value.Length || count > maxOccurs())
            {
               throw new java.lang.IndexOutOfBoundsException();
            }
            // The caller's array becomes the buffer, so later writes through either reference are
            // seen by both.
            bs = value;
            _count = count;
            dbNull = false;
         }
         // Raised on both branches, including the null case.
         raiseChangedEvent();
         return this;
      }
   }
}
