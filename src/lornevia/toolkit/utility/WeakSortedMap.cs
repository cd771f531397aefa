namespace lornevia.toolkit.utility
{
  #region Imports

  using System;
  using System.Runtime.CompilerServices;
  using com.ms.vjsharp.cor;
  using com.ms.vjsharp.lang;
  using com.ms.vjsharp.util;
  using Class = java.lang.Class;
  using ClassCastException = java.lang.ClassCastException;
  using Comparable = java.lang.Comparable;
  using Object = System.Object;
  using String = System.String;
  using UnsupportedOperationException = java.lang.UnsupportedOperationException;
  #endregion

  /// <summary>
  /// A Map that without holding strong references to the keys of the map (which
  /// are also values). Note that Strings, Numbers, and Characters are
  /// all {@link Comparable}.
  /// </summary>
  [JavaInterfaces("1;java/util/Map;")]
  public abstract class WeakSortedMap : java.util.Map
  {
    /// <summary>
    /// Utility class used to do a reference equality.
    /// </summary>
    [JavaInterfaces("1;java/lang/Comparable;")]
    [JavaFlags(42)]
    private class WeakReferenceWrapper : java.lang.@ref.WeakReference, Comparable
    {
      /// <summary>
      /// Construct a weak reference
      /// </summary>
      /// <param name="reference"> </param>
      public WeakReferenceWrapper(Object/*JavaToDotNetGenerics*/ reference)
        : base(reference)
      {
      }

      /// <summary>
      /// Return true if the given reference is the same as this reference.
      /// </summary>
      /// <param name="reference"> </param>
      /// <returns></returns>
      public virtual bool equals(WeakReferenceWrapper/*JavaToDotNetGenerics*//*JavaToDotNetGenerics*/ reference)
      {
        // Compares the referents with Equals, not by identity. This throws if this key has already
        // been collected.
        return get().Equals(reference.get());
      }


      /// <summary>
      /// compare to other object, be it a weak reference wrapper or otherwise.
      /// </summary>
      /// <param name="reference"> </param>
      /// <returns></returns>
      public virtual int compareTo(Object/*JavaToDotNetGenerics*/ reference)
      {
        // The argument must be a WeakReferenceWrapper, or the cast throws. A collected referent
        // reads as null.
        Object/*JavaToDotNetGenerics*/ otherObject = ((WeakReferenceWrapper/*JavaToDotNetGenerics*//*JavaToDotNetGenerics*/)reference).get();
        // A live key orders after a collected one, and two collected keys compare equal. Sorting
        // therefore never has to dereference a null.
        if (get() != null && otherObject != null)
        {
          // A live referent must implement Comparable, or the cast throws.
          return Utilities.callCompareTo(((Comparable)get()), otherObject);
        }
        else if ((get() != null))
        {
          return 1;
        }
        else if ((otherObject != null))
        {
          return -1;
        }
        else
        {
          return 0;
        }
      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(4227077)]
      public new Object MemberwiseClone()
      {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }

      [JavaFlags(4227073)]
      public override String ToString()
      {
        return ObjectImpl.jloToString(this);
      }
    }

    /// <summary>
    /// Utility class to provide an Entry
    /// </summary>
    [JavaInterfaces("1;java/util/Map+Entry;")]
    [JavaFlags(42)]
    private class WeakEntry : java.util.Map.Entry
    {
      /// <summary>
      /// the key associated with the entry
      /// </summary>
      private WeakReferenceWrapper/*JavaToDotNetGenerics*//*JavaToDotNetGenerics*/ key;

      /// <summary>
      /// the value associated with the entry.
      /// </summary>
      private Object/*JavaToDotNetGenerics*/ value;

      /// <summary>
      /// Construct a entry for the key value pair.
      /// </summary>
      /// <param name="key"> </param>
      /// <param name="value"> </param>
      public WeakEntry(Object/*JavaToDotNetGenerics*/ key, Object/*JavaToDotNetGenerics*/ value)
      {
        // Only the key is held weakly. The value stays strongly reachable for as long as the entry
        // sits in the list.
        this.key = new WeakReferenceWrapper(key);
        this.value = value;
      }

      /// <summary>
      /// Contruct a null key/null value pair.
      /// </summary>
      public WeakEntry()
      {
        key = null;
        value = null;
      }

      /// <summary>
      /// Return true if the entry has the same key and value.
      /// </summary>
      /// <param name="o"> </param>
      /// <returns></returns>
      public override bool Equals(Object o)
      {
        WeakEntry test = (WeakEntry)o;
        // Throws if either entry has a null key wrapper, as the no-argument constructor leaves it.
        // Comparing with an object that is not a WeakEntry throws on the cast rather than
        // returning false.
        if (test == null || !(Object.Equals(test.getKey(), getKey()) && Object.Equals(test.value, value)))
        {
          return false;
        }
        else
        {
          return true;
        }
      }

      /// <summary>
      /// Provide the key object iff it was not garbage collected.
      /// </summary>
      /// <returns></returns>
      public virtual Object/*JavaToDotNetGenerics*/ getKey()
      {
        // Returns null once the key has been collected. It throws on an entry made by the
        // no-argument constructor.
        return key.get();
      }

      /// <summary>
      /// Return the value.
      /// </summary>
      /// <returns></returns>
      public virtual Object/*JavaToDotNetGenerics*/ getValue()
      {
        return value;
      }

      public override int GetHashCode()
      {
        // A collected key or a null value counts as 0 in the hash, so the hash of an entry can
        // change once its key is collected.
        int keyHash = getKey() == null ? 0 : hashCode(getKey());
        int valueHash = getValue() == null ? 0 : hashCode(getValue());
        return keyHash ^ valueHash;
      }

      /// <summary>
      /// Return the Java hash code of an object, using the string hash for strings.
      /// </summary>
      /// <param name="o"> </param>
      /// <returns></returns>
      private static int hashCode(Object o)
      {
        // Strings use the Java string hash so that hashes match the Java collections this map is
        // used with.
        return o is String ? StringImpl.hashCode((String)o) : ObjectImpl.hashCode(o);
      }

      /// <summary>
      /// Set the value of the entry. Return the old value.
      /// </summary>
      /// <param name="value"> </param>
      /// <returns></returns>
      public virtual Object/*JavaToDotNetGenerics*/ setValue(Object/*JavaToDotNetGenerics*/ value)
      {
        Object/*JavaToDotNetGenerics*/ oldValue = this.value;
        this.value = value;
        return oldValue;
      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(4227077)]
      public virtual Object MemberwiseClone()
      {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }

      [JavaFlags(4227073)]
      public override String ToString()
      {
        return ObjectImpl.jloToString(this);
      }
    }

    /// <summary>
    /// Provide a generic implementation of a {@link java.util.Collection} for a
    /// PrivateContainerBase.
    /// </summary>
    [JavaInterfaces("1;java/util/Collection;")]
    [JavaFlags(1066)]
    private abstract class PrivateContainerBase : java.util.Collection
    {
      /// <summary>
      /// The instance of the map where this private container came from.
      /// </summary>
      [JavaFlags(4)]
      public WeakSortedMap owner;

      /// <summary>
      /// Construct a base container
      /// </summary>
      /// <param name="owner"> the WeakSortedMap that owns the instance. </param>
      public PrivateContainerBase(WeakSortedMap owner)
      {
        this.owner = owner;
      }


      /// <summary>
      /// Not supported on any of these collections.
      /// </summary>
      /// <param name="value"> </param>
      /// <returns></returns>
      public virtual bool add(Object/*JavaToDotNetGenerics*/ value)
      {
        throw new UnsupportedOperationException("add not supported");
      }


      /// <summary>
      /// Not supported on any of these collections.
      /// </summary>
      /// <param name="c"> </param>
      /// <returns></returns>
      public virtual bool addAll(java.util.Collection c)
      {
        throw new UnsupportedOperationException("addAll not supported");
      }


      /// <summary>
      /// Clear the container of all entries.
      /// </summary>
      public virtual void clear()
      {
        // Clearing any view clears the whole owning map.
        owner.clear();
      }

      /// <summary>
      /// Use contains to test if each element of the passed collection is in the
      /// container.
      /// </summary>
      /// <param name="c"> </param>
      /// <returns></returns>
      public virtual bool containsAll(java.util.Collection c)
      {
        java.util.Iterator i = c.iterator();
        bool value = true;
        // Stops at the first element that is missing. An empty collection gives true.
        while (i.hasNext() && value != false)
        {
          value = contains(i.next());
        }

        return value;
      }

      public override bool Equals(Object o)
      {
        // A view is equal to a view of the same kind whose owning map is equal to this owner.
        return o is PrivateContainerBase && GetType() == o.GetType() && owner.Equals(((PrivateContainerBase)o).owner);
      }

      public override int GetHashCode()
      {
        return owner.GetHashCode();
      }

      /// <summary>
      /// Return true if the container is empty.
      /// </summary>
      /// <returns></returns>
      public virtual bool isEmpty()
      {
        return owner.isEmpty();
      }

      /// <summary>
      /// Unsupported on the Key and Values containers.
      /// </summary>
      /// <param name="key"> </param>
      /// <returns></returns>
      public virtual bool remove(Object/*JavaToDotNetGenerics*/ key)
      {
        throw new UnsupportedOperationException("remove not supported");
      }

      /// <summary>
      /// Not supported on Key and Values containers
      /// </summary>
      /// <param name="c"> </param>
      /// <returns></returns>
      public virtual bool removeAll(java.util.Collection c)
      {
        throw new UnsupportedOperationException("removeAll not supported");
      }

      /// <summary>
      /// Not supported on Key or Values container
      /// </summary>
      /// <param name="c"> </param>
      /// <returns></returns>
      public virtual bool retainAll(java.util.Collection c)
      {
        throw new UnsupportedOperationException("retainAll not supported");
      }

      /// <summary>
      /// Return the size of the container
      /// </summary>
      /// <returns></returns>
      public virtual int size()
      {
        return owner.size();
      }

      /// <summary>
      /// Turn the container into an object[] of elements.
      /// </summary>
      /// <returns></returns>
      public virtual Object/*JavaToDotNetGenerics*/[] toArray()
      {
        // Passing an array of exactly size() elements means the copy goes into it and no new array
        // is allocated.
        return toArray(new Object/*JavaToDotNetGenerics*/[size()]);
      }

      /// <summary>
      /// Turn the container into an array of elements.
      /// </summary>
      /// <param name="typeArray"> </param>
      /// <returns></returns>
      public virtual Object[] toArray(Object/*JavaToDotNetGenerics*/[] typeArray)
      {
        Class runtimeClass = ObjectImpl.getClass(typeArray);
        Class componentClass = runtimeClass.getComponentType();

        Object/*JavaToDotNetGenerics*/[] newArray;
        // Reuses the caller's array when it is large enough. Otherwise a new array of the same
        // component type is made by reflection.
        if (typeArray.Length >= size())
        {
          newArray = typeArray;
        }
        else
        {
          newArray = (Object/*JavaToDotNetGenerics*/[])(java.lang.reflect.Array.newInstance(componentClass, size()));
        }

        int index = 0;
        java.util.Iterator i = iterator();
        // If the map grows between the size check and this loop, the write past the end of the
        // array throws.
        while (i.hasNext())
        {
          newArray[index] = i.next();
          index++;
        }

        // Nulls the slots after the last element, as the Java contract for toArray requires when
        // the caller's array is larger.
        for (index = size(); index < newArray.Length; index++)
        {
          newArray[index] = null;
        }

        return newArray;
      }

      [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
      [JavaFlags(4227077)]
      public virtual Object MemberwiseClone()
      {
        ObjectImpl.clone(this);
        return base.MemberwiseClone();
      }

      [JavaFlags(4227073)]
      public override String ToString()
      {
        return ObjectImpl.jloToString(this);
      }

      /// <summary>
      /// Return true if the Object is contained in the container.
      /// </summary>
      /// <param name="p0"> </param>
      /// <returns></returns>
      public abstract bool contains(Object/*JavaToDotNetGenerics*/ p0);

      /// <summary>
      /// Get a iterator from the container.
      /// </summary>
      /// <returns></returns>
      public abstract java.util.Iterator iterator();

      /// <summary>
      /// Provide a generic implementation of an {@link java.util.Iterator} for each
      /// PrivateContainerBase that handles defining the owner.
      /// </summary>
      [JavaInterfaces("1;java/util/Iterator;")]
      [JavaFlags(44)]
      public class PrivateIterator : java.util.Iterator
      {
        /// <summary>
        /// The iterator to ask for the next entry from.
        /// </summary>
        private java.util.Iterator iter;

        /// <summary>
        /// The container that owns this iterator.
        /// </summary>
        [JavaFlags(4)]
        public PrivateContainerBase owner;

        /// <summary>
        /// Stash the last entry returned by the private iterator.
        /// </summary>
        private Object/*JavaToDotNetGenerics*/ lastReturnedNext;

        /// <summary>
        /// Construct the PrivateIterator for the internal WeakSortedMap using a
        /// specified {@link Iterator}..
        /// </summary>
        /// <param name="iter"> </param>
        /// <param name="owner"> </param>
        public PrivateIterator(java.util.Iterator iter, PrivateContainerBase owner)
        {
          this.owner = owner;
          this.iter = iter;
        }

        /// <summary>
        /// Return true if the there is another element.
        /// </summary>
        /// <returns></returns>
        public virtual bool hasNext()
        {
          return iter.hasNext();
        }

        /// <summary>
        /// Return the next element.
        /// </summary>
        /// <returns></returns>
        public virtual Object/*JavaToDotNetGenerics*/ next()
        {
          lastReturnedNext = iter.next();
          return lastReturnedNext;
        }

        /// <summary>
        /// Remove the last entry enumerated.
        /// </summary>
        public virtual void remove()
        {
          // The hook runs only once per next(). A second remove() skips it and leaves the
          // underlying iterator to throw.
          if (lastReturnedNext != null)
          {
            // The hook must run before the entry is unlinked, while it can still be inspected.
            owner.owner.preRemove((java.util.Map.Entry)lastReturnedNext);
            lastReturnedNext = null;
          }

          // For key and value iterators, the wrapped iterator still walks the map entries, so this
          // removes the whole entry.
          iter.remove();
        }

        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual Object MemberwiseClone()
        {
          ObjectImpl.clone(this);
          return base.MemberwiseClone();
        }

        [JavaFlags(4227073)]
        public override String ToString()
        {
          return ObjectImpl.jloToString(this);
        }
      }
    }

    /// <summary>
    /// Provide {@link java.util.Collection} access to the key/value {@link Map}
    /// pairs.
    /// </summary>
    [JavaInterfaces("1;java/util/Set;")]
    [JavaFlags(42)]
    private class ListSet : PrivateContainerBase, java.util.Set
    {
      /// <summary>
      /// Constructor Do nothing but save the owneer.
      /// </summary>
      /// <param name="owner"> </param>
      public ListSet(WeakSortedMap/*JavaToDotNetGenerics*/ owner)
        : base(owner)
      {
      }


      /// <summary>
      /// Add the specified object to the container.
      /// </summary>
      /// <param name="entry"> </param>
      /// <returns></returns>
      public override bool add(Object/*JavaToDotNetGenerics*/ entry)
      {
        // A non-entry object throws InvalidCastException from the cast before the null check is
        // reached. The null check fires only for a null argument.
        java.util.Map.Entry mapEntry = (java.util.Map.Entry)entry;
        if (mapEntry == null)
        {
          throw new ClassCastException("object to add must implement Map.Entry");
        }
        else if (owner.containsKey(mapEntry.getKey()))
        {
          // update
          return true;
        }
        else
        {
          // add
          owner.put(mapEntry.getKey(), mapEntry.getValue());
          // Returns false after a real insert, which is the reverse of the Collection.add
          // convention.
          return false;
        }
      }


      /// <summary>
      /// Return true if the container contains the object.
      /// </summary>
      /// <param name="entry"> </param>
      /// <returns></returns>
      public override bool contains(Object/*JavaToDotNetGenerics*/ entry)
      {
        java.util.Map.Entry mapEntry = (java.util.Map.Entry)entry;
        if (mapEntry == null)
        {
          throw new ClassCastException("object to add must implement Map.Entry");
        }
        else
        {
          // Membership is decided by the key alone. The value of the entry is ignored.
          return owner.containsKey(mapEntry.getKey());
        }
      }


      /// <summary>
      /// Provide an iterator to the elements in the container.
      /// </summary>
      /// <returns></returns>
      public override java.util.Iterator iterator()
      {
        return new PrivateIterator(owner.iterator(), this);
      }


      /// <summary>
      /// If the specified object exists in the collection, remove it and return
      /// true.
      /// </summary>
      /// <param name="entry"> </param>
      /// <returns></returns>
      public override bool remove(Object/*JavaToDotNetGenerics*/ entry)
      {
        java.util.Map.Entry mapEntry = (java.util.Map.Entry)entry;
        if (mapEntry == null)
        {
          throw new ClassCastException("object to add must implement Map.Entry");
        }
        else if (!owner.containsKey(mapEntry.getKey()))
        {
          return false;
        }
        else
        {
          // remove
          owner.remove(mapEntry.getKey());
          return true;
        }
      }
    }

    /// <summary>
    /// Provide {@link java.util.Collection} access to the key/value {@link Map}
    /// keys.
    /// </summary>
    [JavaInterfaces("1;java/util/Set;")]
    [JavaFlags(42)]
    private class KeySet : PrivateContainerBase, java.util.Set
    {
      /// <summary>
      /// Iterator to enumerate the keys.
      /// </summary>
      [JavaFlags(42)]
      private class KeyIterator : PrivateIterator
      {
        /// <summary>
        /// Construct a KeyIterator to pass back the keys.
        /// </summary>
        /// <param name="source"> </param>
        /// <param name="owner"> </param>
        public KeyIterator(java.util.Iterator source, PrivateContainerBase owner)
          : base(source, owner)
        {
        }

        /// <summary>
        /// Return the next entry's key.
        /// </summary>
        /// <returns></returns>
        public override Object/*JavaToDotNetGenerics*/ next()
        {
          return ((java.util.Map.Entry)base.next()).getKey();
        }
      }

      /// <summary>
      /// Save the ownership of the collection by the {@linkWeakSortedMap}.
      /// </summary>
      /// <param name="owner"> </param>
      public KeySet(WeakSortedMap/*JavaToDotNetGenerics*/ owner)
        : base(owner)
      {
      }


      /// <summary>
      /// Add the key to the container. If the key exists, do an update.
      /// </summary>
      /// <param name="key"> </param>
      /// <returns></returns>
      public override bool add(Object/*JavaToDotNetGenerics*/ key)
      {
        // Returns true when the key already exists and false when it was newly added, the reverse
        // of the usual convention.
        if (owner.containsKey(key))
        {
          // update
          return true;
        }
        else
        {
          // add
          owner.put(key);
          return false;
        }
      }


      /// <summary>
      /// Return true of the container has the key.
      /// </summary>
      /// <param name="key"> </param>
      /// <returns></returns>
      public override bool contains(Object/*JavaToDotNetGenerics*/ key)
      {
        return owner.containsKey(key);
      }


      /// <summary>
      /// Provide an enumeration over the keys.
      /// </summary>
      /// <returns></returns>
      public override java.util.Iterator iterator()
      {
        return new KeyIterator(owner.iterator(), this);
      }


      /// <summary>
      /// If the key exists, remove it and return true.
      /// </summary>
      /// <param name="key"> </param>
      /// <returns></returns>
      public override bool remove(Object/*JavaToDotNetGenerics*/ key)
      {
        if (!owner.containsKey(key))
        {
          return false;
        }
        else
        {
          // remove
          owner.remove(key);
          return true;
        }
      }
    }

    /// <summary>
    /// Provide a {@link Collection} access to the values of the key/value
    /// {@link Map} pairs.
    /// </summary>
    [JavaInterfaces("1;java/util/Collection;")]
    [JavaFlags(42)]
    private class ValueCollection : PrivateContainerBase, java.util.Collection
    {
      /// <summary>
      /// Iterator for Values.
      /// </summary>
      [JavaFlags(42)]
      private class ValueIterator : PrivateIterator
      {
        /// <summary>
        /// Construct a ValueIterator
        /// </summary>
        /// <param name="source"> </param>
        /// <param name="owner"> </param>
        public ValueIterator(java.util.Iterator source, PrivateContainerBase owner)
          : base(source, owner)
        {
        }


        /// <summary>
        /// Return the value of the next entry.
        /// </summary>
        /// <returns></returns>
        public override Object/*JavaToDotNetGenerics*/ next()
        {
          return ((java.util.Map.Entry)base.next()).getValue();
        }
      }

      /// <summary>
      /// Construct the {@link Collection} of values. Save the owner.
      /// </summary>
      /// <param name="owner"> </param>
      public ValueCollection(WeakSortedMap/*JavaToDotNetGenerics*/ owner)
        : base(owner)
      {
      }


      /// <summary>
      /// Return true if the object is in the container.
      /// </summary>
      /// <param name="value"> </param>
      /// <returns></returns>
      public override bool contains(Object/*JavaToDotNetGenerics*/ value)
      {
        return owner.containsValue(value);
      }


      /// <summary>
      /// Return an {@link Iterator}. over the elements.
      /// </summary>
      /// <returns></returns>
      public override java.util.Iterator iterator()
      {
        return new ValueIterator(owner.iterator(), this);
      }
    }

    /// <summary>
    /// key value list.
    /// </summary>
    private readonly java.util.LinkedList keyValueList;


    /// <summary>
    /// Not supported.
    /// </summary>
    /// <param name="t"> </param>
    public virtual void putAll(java.util.Map t)
    {
      throw new UnsupportedOperationException("putAll not supported");
    }


    /// <summary>
    /// clear the key value list of all elements.
    /// </summary>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual void clear()
    {
      java.util.Iterator iter = keyValueList.iterator();
      while (iter.hasNext())
      {
        preRemove((java.util.Map.Entry)iter.next());
      }

      keyValueList.clear();
    }


    /// <summary>
    /// return true if the key value exist.
    /// </summary>
    /// <param name="key"> </param>
    /// <returns></returns>
    public virtual bool containsKey(Object/*JavaToDotNetGenerics*/ key)
    {
      if (key == null)
      {
        throw new java.lang.NullPointerException("key cannot be null");
      }

      java.util.Iterator iter = keyValueList.iterator();
      bool keyExists = false;

      while (iter.hasNext() && !keyExists)
      {
        WeakEntry entry = (WeakEntry)iter.next();
        // Collected keys read as null and never match. The lookup is a linear scan, so it costs
        // O(n).
        keyExists = key.Equals(entry.getKey());
      }

      return keyExists;
    }


    /// <summary>
    /// return true if the value exists.
    /// </summary>
    /// <param name="value"> </param>
    /// <returns></returns>
    public virtual bool containsValue(Object/*JavaToDotNetGenerics*/ value)
    {
      java.util.Iterator iter = keyValueList.iterator();
      bool keyExists = false;

      while (iter.hasNext() && !keyExists)
      {
        WeakEntry entry = (WeakEntry)iter.next();
        // A null value argument throws here. It does not match null values stored in the map.
        keyExists = value.Equals(entry.getValue());
      }

      return keyExists;
    }


    /// <summary>
    /// Return a {@link Set} of the entries.
    /// </summary>
    /// <returns></returns>
    public virtual java.util.Set entrySet()
    {
      // Each call returns a new live view over this map. No copy of the entries is made.
      return new ListSet(this);
    }


    /// <summary>
    /// Return true if the object is equal to this.
    /// </summary>
    /// <param name="o"> </param>
    /// <returns></returns>
    public override bool Equals(Object o)
    {
      // Casting a non-map object throws rather than returning false. Equality compares the backing
      // lists entry by entry.
      WeakSortedMap test = (WeakSortedMap)o;
      bool retVal;
      if (test == null || !(keyValueList.Equals(test.keyValueList)))
      {
        retVal = false;
      }
      else
      {
        retVal = true;
      }

      return retVal;
    }


    /// <summary>
    /// Return the value for the key, if it exists.
    /// </summary>
    /// <param name="key"> </param>
    /// <returns></returns>
    public virtual Object/*JavaToDotNetGenerics*/ get(Object/*JavaToDotNetGenerics*/ key)
    {
      if (key == null)
      {
        throw new java.lang.NullPointerException("key cannot be null");
      }

      java.util.Iterator iter = keyValueList.iterator();
      Object/*JavaToDotNetGenerics*/ value = null;
      // Because the loop stops as soon as a value is found, an entry whose stored value is null
      // can never stop the search. A key mapped to null therefore looks the same as an absent key.
      while (iter.hasNext() && value == null)
      {
        WeakEntry entry = (WeakEntry)iter.next();
        if (entry.getKey() != null && entry.getKey().Equals(key))
        {
          value = entry.getValue();
        }
      }

      return value;
    }

    public override int GetHashCode()
    {
      return keyValueList.GetHashCode();
    }

    /// <summary>
    /// return true if the key value list is empty.
    /// </summary>
    /// <returns></returns>
    public virtual bool isEmpty()
    {
      return keyValueList.isEmpty();
    }


    /// <summary>
    /// Return a keyset of the keys..
    /// </summary>
    /// <returns></returns>
    public virtual java.util.Set keySet()
    {
      return new KeySet(this);
    }

    /// <summary>
    /// Remotei the entry associated with the key and return it.
    /// </summary>
    /// <param name="key"> </param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual Object/*JavaToDotNetGenerics*/ remove(Object/*JavaToDotNetGenerics*/ key)
    {
      if (key == null)
      {
        throw new java.lang.NullPointerException("key cannot be null");
      }

      java.util.Iterator iter = keyValueList.iterator();
      Object/*JavaToDotNetGenerics*/ value = null;
      bool valueFound = false;
      while (iter.hasNext() && !valueFound)
      {
        WeakEntry entry = (WeakEntry)iter.next();
        // Entries whose key has been collected are skipped. They are not purged here, so they keep
        // counting toward size().
        if (entry.getKey() != null && entry.getKey().Equals(key))
        {
          value = entry.getValue();
          // The hook runs before the entry is unlinked, which lets subclasses inspect it first.
          preRemove(entry);
          iter.remove();
          valueFound = true;
        }
      }

      return value;
    }


    /// <summary>
    /// Return the number of entries in the map.
    /// </summary>
    /// <returns></returns>
    public virtual int size()
    {
      return keyValueList.size();
    }

    /// <summary>
    /// Return a values collection..
    /// </summary>
    /// <returns></returns>
    public virtual java.util.Collection values()
    {
      return new ValueCollection(this);
    }

    /// <summary>
    /// Insert the key value into the container, if it does not exists.
    /// </summary>
    /// <param name="key"> </param>
    /// <param name="value"> </param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual Object/*JavaToDotNetGenerics*/ put(Object/*JavaToDotNetGenerics*/ key, Object/*JavaToDotNetGenerics*/ value)
    {
      if (key == null)
      {
        throw new java.lang.NullPointerException("key cannot be null");
      }

      bool keyUpdated = false;
      java.util.Iterator iter = keyValueList.iterator();
      while (iter.hasNext() && !keyUpdated)
      {
        WeakEntry entry = (WeakEntry)iter.next();
        // Only live keys are matched. An entry whose key was collected stays in the list, and the
        // same key added again gets a new entry.
        if (entry.getKey() != null && entry.getKey().Equals(key))
        {
          entry.setValue(value);
          keyUpdated = true;
        }
      }

      // key wasnt found
      if (!keyUpdated)
      {
        // New keys are appended, so the order of the list is the order of insertion, not sorted
        // order.
        keyValueList.add(new WeakEntry(key, value));
      }

      // Returns the new value rather than the previous one, unlike Map.put.
      return value;
    }

    /// <summary>
    /// Add the key to the list without a value.
    /// </summary>
    /// <param name="key"> </param>
    /// <returns></returns>
    public virtual Object/*JavaToDotNetGenerics*/ put(Object/*JavaToDotNetGenerics*/ key)
    {
      return put(key, null);
    }

    /// <summary>
    /// Remove the key at an index.
    /// </summary>
    /// <param name="index"> </param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual Object/*JavaToDotNetGenerics*/ removeAt(int index)
    {
      // An index outside 0..size()-1 throws from the list. The returned key is null if it has
      // already been collected.
      WeakEntry entry = (WeakEntry)keyValueList.get(index);
      preRemove(entry);
      keyValueList.remove(index);
      return entry.getKey();
    }

    /// <summary>
    /// Return the value at an index.
    /// </summary>
    /// <param name="index"> </param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual Object/*JavaToDotNetGenerics*/ getValueAt(int index)
    {
      WeakEntry entry = (WeakEntry)keyValueList.get(index);
      return entry.getValue();
    }

    /// <summary>
    /// Return the key at the index.
    /// </summary>
    /// <param name="index"> </param>
    /// <returns></returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public virtual Object/*JavaToDotNetGenerics*/ getKeyAt(int index)
    {
      WeakEntry entry = (WeakEntry)keyValueList.get(index);
      return entry.getKey();
    }

    /// <summary>
    /// Return a private iterator for the key value paris.
    /// </summary>
    /// <returns></returns>
    private java.util.Iterator iterator()
    {
      return keyValueList.iterator();
    }

    /// <summary>
    /// Does nothing specific for this type of map.
    /// </summary>
    /// <param name="entry"> </param>
    [JavaFlags(4)]
    public virtual void preRemove(java.util.Map.Entry entry)
    {
    }


    /// <summary>
    /// Construct the WeakSoredMap with the current LinkedList implementation.
    /// </summary>
    public WeakSortedMap()
    {
      keyValueList = new java.util.LinkedList();
    }


    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
    [JavaFlags(4227077)]
    public virtual Object MemberwiseClone()
    {
      ObjectImpl.clone(this);
      return base.MemberwiseClone();
    }

    [JavaFlags(4227073)]
    public override String ToString()
    {
      return ObjectImpl.jloToString(this);
    }
  }

}
