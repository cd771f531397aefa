/*
 * Stores the values of a multi-valued Bulk attribute in the array br. The first _count slots are
 * in use, while br.Length is the capacity. Values enter through set, add, insert and wrap, which
 * check maxOccurs, clear the DB-null flag and raise a change event. wrap adopts the caller's array
 * as storage without copying. typeCode() returns 1024, the same bit compatible() tests on a
 * definition.
 */
namespace lornevia.data.model
{
   public sealed class BulkAttribute : DataAttribute
   {
      /// <summary>
      /// Shared zero-length array used whenever nothing is allocated, so empty attributes need no
      /// new array.
      /// </summary>
      private static readonly Bulk[] empty = new Bulk[0];

      private Bulk[] br;

      public BulkAttribute(EntityDefinition definition) : base(definition)
      {
         br = empty;
      }

      /// <summary>
      /// Copies only the first _count references into an array sized to the count; the Bulk objects
      /// themselves are shared with the source.
      /// </summary>
      public BulkAttribute(BulkAttribute source) : base(source)
      {
         br = empty;
         dbNull = source.dbNull;
         _count = source._count;
         if (_count > 0)
         {
            br = new Bulk[_count];
            System.Array.Copy(source.br, 0, br, 0, _count);
         }
      }

      public override bool compatible(AttributeDefinition definition)
      {
         // Accepts a definition whose type code has bit 1024 set; a null definition is rejected.
         return definition == null ? false : (definition.getTypeCode() & 1024) != 0;
      }

      public override void alloc(int size)
      {
         br = size > 0 ? new Bulk[size] : empty;
         _count = size;
      }

      public override void realloc(int size)
      {
         // Refuses to shrink below the count, so no stored value is lost; an unchanged length
         // skips the copy.
         if (size < _count)
         {
            throw new java.lang.IllegalArgumentException();
         }

         if (size != br.Length)
         {
            Bulk[] temp = new Bulk[size];
            System.Array.Copy(br, 0, temp, 0, _count);
            br = temp;
         }
      }

      public override void wipe(int fromIndex, int toIndex)
      {
          java.util.Arrays.fill(br, fromIndex, toIndex, null);
      }

      public override void wipe(object array, int fromIndex, int toIndex)
      {
          java.util.Arrays.fill((Bulk[])array, fromIndex, toIndex, null);
      }

      public override int capacity()
      {
         return br.Length;
      }

      public override object inner()
      {
         return br;
      }

      public override void set(object val)
      {
         // Replaces all values. A null value marks DB null, a single Bulk becomes the only value,
         // and an array longer than maxOccurs throws before anything is cleared.
         if (val == null)
         {
            setDBNull(true);
         }
         else if (val is Bulk)
         {
            alloc(0);
            add(val);
         }
         else
         {
            Bulk[] array = (Bulk[])val;
            if (array.Length <= maxOccurs())
            {
               alloc(0);
               add(array);
            }
            else
            {
               throw new java.lang.IndexOutOfBoundsException();
            }
         }
      }

      public override object getAt(int i)
      {
         return get(i);
      }

      public override void setAt(int i, object value)
      {
         set(i, (Bulk)value);
      }

      public Bulk get(int i)
      {
         // Only the upper bound is checked here; a negative index fails in the array access
         // itself.
         if (i >= _count)
         {
            throw new java.lang.IndexOutOfBoundsException();
         }
         return br[i];
      }
      public void set(int i, Bulk value)
      {
         assertSetIndex(i);
         br[i] = value;
         dbNull = false;
         raiseChangedEvent();
      }

      public override void add(object val)
      {
         if (val is Bulk)
         {
            // A single Bulk throws once the count reaches maxOccurs. Otherwise it is stored at the
            // old count, and set() raises the event.
            if (_count == maxOccurs())
            {
               throw new java.lang.IndexOutOfBoundsException();
            }
            ensureCapacity(_count + 1);
            set(_count++, (Bulk)val);
         }
         else
         {
            Bulk[] array = (Bulk[])val;
            if (array == null)
            {
               throw new java.lang.IllegalArgumentException();
            }
            // An empty array appends nothing, yet still clears DB null and raises the event.
            if (array.Length > 0)
            {
               // For example, a count of 2 plus a 3-element array gives 5, which must not exceed
               // maxOccurs.
               int num = _count + array.Length;
               if (num > maxOccurs())
               {
                  throw new java.lang.IndexOutOfBoundsException();
               }
               ensureCapacity(num);
               System.Array.Copy(array, 0, br, _count, array.Length);
               _count = num;
            }
            dbNull = false;
            raiseChangedEvent();
         }
      }

      public override void insert(int index, object val)
      {
         if (val is Bulk)
         {
            int num = _count + 1;
            if (num > maxOccurs())
            {
               throw new java.lang.IndexOutOfBoundsException();
            }
            ensureCapacity(num);
            // Shifts the tail right by one to free the slot; with count 3 and index 1, br[1..2]
            // moves to br[2..3].
            System.Array.Copy(br, index, br, index + 1, _count - index);
            _count = num;
            dbNull = false;
            set(index, (Bulk)val);
         }
         else
         {
            Bulk[] array = (Bulk[])val;
            if (array == null)
            {
               throw new java.lang.IllegalArgumentException();
            }
            insert(index, array, array.Length);
         }
      }

      public override int typeCode()
      {
         return 1024;
      }

      public override object MemberwiseClone()
      {
         return new BulkAttribute(this);
      }


      public override int compareTo(object value)
      {
         // A base result of int.MaxValue means undecided; anything else is returned directly.
         int num = base.compareTo(value);
         if (num != int.MaxValue)
         {
            return num;
         }

         BulkAttribute ba = (BulkAttribute)value;
         int num2 = _count;
         if (num2 > ba._count)
         {
            num2 = ba._count;
         }

         for (int i = 0; i < num2; i++)
         {
            // Elements are compared by reference, and any mismatch in the shared prefix returns
            // int.MaxValue. With equal prefixes the shorter attribute sorts first, so counts 2 and
            // 3 give -1.
            if ((object)br[i] != (object)ba.br[i])
            {
               return int.MaxValue;
            }
         }

         return (_count >= ba._count) ? ((_count == ba._count) ? 0 : 1) : (-1);
      }
      public override string toXmlString()
      {
         return "{bulk}";
      }

      public override string toDcmString()
      {
         return "{bulk}";
      }

      public override DataAttribute wrap(object o)
      {
         return wrap((Bulk[])o);
      }

      public override DataAttribute wrap(object o, int count)
      {
         return wrap((Bulk[])o, count);
      }

      public BulkAttribute wrap(Bulk[] value)
      {
         return wrap(value, (value == null) ? 0 : value.Length);
      }

      public BulkAttribute wrap(Bulk[] value, int count)
      {
         if (value == null)
         {
            setDBNull(true);
         }
         else
         {
            // The array becomes the storage itself, so later changes to it show through. count
            // must lie between 0 and the array's length and must not exceed maxOccurs. A null
            // array marks DB null, and the event is raised in both cases.
            if (count < 0 || count > value.Length || count > maxOccurs())
            {
               throw new java.lang.IndexOutOfBoundsException();
            }
            br = value;
            _count = count;
            dbNull = false;
         }
         raiseChangedEvent();
         return this;
      }
   }
}
