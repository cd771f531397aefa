/*
 * Exposes the colour schemes from an XML configuration file as a read-only Map from scheme name to
 * colour values. The file location comes from a preference, with a fallback URN, and the data set
 * is read once, on first use, by getTables. Both inner classes reach that method through their
 * owner reference. SchemeMap answers each get with an XPath query for the named scheme.
 * SchemeNameSet lists the names from a cached query and hands size and membership to the map.
 * Every mutating collection method throws UnsupportedOperationException, as do containsAll,
 * containsValue, values and entrySet.
 */
using System;
using System.ComponentModel;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;

namespace lornevia.application.services.colourmgr {
    /// <summary>
    /// Provides the colour schemes defined in the colour configuration file.
    /// </summary>
    public class ColourMgr : ColourManager, Service {
           
        /// <summary>
        /// Read lazily by getTables and then kept, with null meaning not read yet. Because the
        /// inner classes call getTables for their queries, the first size, get or iteration
        /// triggers the file read.
        /// </summary>
        private DataSet tables = null;

        /// <summary>
        /// Name view of the schemes. SchemeMap.keySet returns this one instance, so every caller
        /// shares it and its cached name list.
        /// </summary>
        private readonly Set keySet;
	
        /// <summary>
        /// Read-only map from scheme name to colour values; SchemeMap.get shows how a name is
        /// matched.
        /// </summary>
        private readonly Map schemes;

        /// <summary>
        /// Preference key, read under the ColourMgr class, whose value replaces CONFIG_FILE_DEFAULT
        /// as the location of the colour file.
        /// </summary>
        public const String CONFIG_FILE_PREFERENCE = "ColourConfigFile";
		/// <summary>
		/// Fallback location used when the preference gives no value; like a preference value, it
		/// is made absolute by Locator before reading.
		/// </summary>
		public const String CONFIG_FILE_DEFAULT = "urn:lornevia.application.services.colourmgr.ColourMgr/resources/lornevia.application.colours.xml";

        /// <summary>
        /// One-element array shared by all instances: slot 0 caches the bound
        /// LocaleResourceManager, and the array object itself serves as the lock.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];

        private static LocaleResourceManager getLrmInstance()
        {
            // The outer check skips locking once the manager is bound. The inner check, under the
            // lock, stops two threads that both saw null from binding it twice.
            if (lrm[0] == null)
            {
                lock(lrm)
                {
                    if (lrm[0] == null)
                    {
                        // Looked up by name through ContextBroker; getTables passes its resource
                        // map to DataSetUtil.readModel.
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                    } // if
                } // lock
            } // if
            
            return lrm[0];
        }// LocaleResourceManager

//================================================================================================
//	Getters and setters
//================================================================================================

        /// <summary>
        /// Returns the Map containing all of the Schemes
        /// </summary>
        /// <returns>Map of colour schemes</returns>
        public Map getSchemes()
        {
            // Returns the live SchemeMap, not a snapshot: each get queries the colour tables, and
            // all mutating calls throw.
            return schemes;
        }

        /// <summary>
        /// Returns the DataSet containing the colour config
        /// </summary>
        private DataSet getTables()
        {
            if (tables == null)
            {
                // create colour-definition tables
                String url = Preference.getString(Class.FromType(typeof(ColourMgr)), CONFIG_FILE_PREFERENCE, CONFIG_FILE_DEFAULT);

                // Other members reach the tables only through this method, so the file is read on
                // the first query after construction and reused after that. If reading throws,
                // tables stays null and the next call tries again.
                tables = DataSetUtil.readModel(Locator.getAbsolutePath(url), getLrmInstance().getResourceMap());
            }
            return tables;
        }

//================================================================================================
//	Implementation
//================================================================================================
        public virtual void start()
        {
        }

        /// <summary>
        /// Both lifecycle methods are empty; the configuration is loaded on first query, not at
        /// start.
        /// </summary>
        public virtual void stop()
        {
        }

        /// <summary>
        /// Set view over the scheme names. Iteration and toArray use the names cached by keys(),
        /// while size, isEmpty and contains go through the owner's SchemeMap.
        /// </summary>
        [Inner]
        public class SchemeNameSet : Set
        {
            /// <summary>
            /// The cached name entries of all the colour schemes
            /// </summary>
            private DataEntity[] names;
            /// <summary>
            /// Manager whose tables and schemes this set reads; set once in the constructor.
            /// </summary>
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private  ColourMgr owner;
		
            /// <summary>
            /// Returns the name entries of all the colour schemes.
            /// </summary>
            /// <returns>Array containing all the keys</returns>
            private DataEntity[] keys()
            {
	
                // The XPath select runs only on the first call. Its result is kept in names for
                // the life of this set and returned by later calls.
                if (names == null)
                {
                    return names = ((owner.getTables()).select("//blueprint:ColourScheme/config:name"));
                }
                return names;
            }

            public virtual int size()
            {
                // Defers to SchemeMap.size, which counts colourScheme attributes in the tables,
                // not the cached name entries.
                return owner.schemes.size();
            }
	
            public virtual bool isEmpty()
            {
                return owner.schemes.isEmpty();
            }
	
            public virtual bool contains(Object o)
            {
                // Membership is decided by SchemeMap.containsKey, which runs a fresh lookup by
                // name on each call.
                return owner.schemes.containsKey(o);
            }
	
            /// <summary>
            /// Converts collection to array.
            /// </summary>
            /// <returns>An array containing all of the elements in this set
            /// </returns>
            public virtual Object[] toArray()
            {
                // The array is sized to the name count, so toArray(Object[]) fills it without
                // allocating another.
                return toArray(new Object[keys().Length]);
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool add(Object o)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool remove(Object o)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool addAll(Collection c)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual void clear()
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool removeAll(Collection c)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool retainAll(Collection c)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual bool containsAll(Collection c)
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual Iterator iterator()
            {
                return new SchemeNameIterator(this);
            }
	
            /// <summary>
            /// Converts collection to array.
            /// </summary>
            /// <param name="a">the array into which the elements of this set are to be stored.</param>
            /// <returns>An array whose runtime type is that of a, containing all of the elements in this set.</returns>
            /// <exception cref="ArrayStoreException">the runtime type of a is not a supertype of the runtime type of every element in this set.</exception>
            public virtual Object[] toArray(Object[] a)
            {
                // keys() is called in this test so that names is filled before its length is read
                // below.
                if (a.Length < keys().Length)
                {
                    int size = names.Length;

                    if (size >= 0)
                    {
                    }
                    else
                    {
                        throw (new NegativeArraySizeException());
                    }
                    // A too-short array is replaced by a plain Object array of exactly the name
                    // count. An array that is long enough is filled from index 0, and its other
                    // slots keep their values: with 3 names and an array of 5, slots 0 to 2 are
                    // set and slots 3 and 4 are untouched.
                    a = new Object[size];
                }

                Iterator i = iterator();

                int count = 0;
                // Names come from the iterator, so their order matches keys().
                while (i.hasNext())
                {
                    a[count] = i.next();
                    count++;
                }

                return a;
            }

            public SchemeNameSet(ColourMgr a_this)
            {
                owner = a_this;
                if (a_this == null)
                {
                    ObjectImpl.getClass(a_this);
                }
            }
	
            [Inner]
            public class SchemeNameIterator : Iterator
            {
                /// <summary>
                /// Index of the next name entry in owner.keys(); it starts at 0 and grows by one
                /// with each next().
                /// </summary>
                private int current = 0;
                [EditorBrowsable(EditorBrowsableState.Never)]
                [JavaFlags(32770)]
                private ColourMgr.SchemeNameSet owner;

                public virtual bool hasNext()
                {
                    // Compares against the cached name count: with 2 names, hasNext is true for
                    // current 0 and 1 and false at 2.
                    return (current < owner.keys().Length)?true:false;
                }
		
                public virtual System.Object next()
                {
                    // Returns element 0 of the name attribute as the scheme name and advances
                    // current. Callers must check hasNext first, because past the end the index
                    // falls outside the array.
                    return ((StringAttribute)owner.keys()[current++]).@get(0);
                }
		
                /// <summary>
                /// Unsupported
                /// </summary>
                public virtual void remove()
                {
                    throw new UnsupportedOperationException();
                }

                public SchemeNameIterator(ColourMgr.SchemeNameSet a_this)
                {
                    owner = a_this;
                    if (a_this == null)
                    {
                        ObjectImpl.getClass(a_this);
                    }
                    current = 0;
                }
                /**
                @throws java.lang.CloneNotSupportedException
                @java.lang.Override */
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public virtual object MemberwiseClone()
                {
                    ObjectImpl.clone(this);
                    return base.MemberwiseClone();

                }
                /**
                @java.lang.Override */
                [JavaFlags(4227073)]
                public override String ToString()
                {
                    return ObjectImpl.jloToString(this);

                }
            }
        }

        /// <summary>
        /// Read-only Map with scheme names as keys and colour arrays as values. It stores nothing
        /// itself; each supported call reads the owner's tables.
        /// </summary>
        [Inner]
        public class SchemeMap : Map
        {
            [EditorBrowsable(EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private ColourMgr owner;

            public virtual int size()
            {
                // Counts colourScheme entries in the owner's tables, loading them first if needed.
                return owner.getTables().sizeOf(DataDictionary.Attributes.colourScheme, 0);
            }
	
            public virtual bool isEmpty()
            {
                return size() == 0?true:false;
            }
	
            public virtual Set keySet()
            {
                // Returns the shared SchemeNameSet, so repeated calls reuse its cached names.
                return owner.keySet;
            }
	
            public virtual bool containsKey(Object key)
            {
                // A key counts as present only when its lookup finds at least one value entry, so
                // a scheme with no config:value reads as absent.
                return (@get(key) != null)?true:false;
            }

            public virtual Object @get(Object key)
            {
                // The key is turned into text by concatenation, so a non-string key is matched by
                // its string form.
                String name = "" + key;
                // The name is placed in the query as an XPath string literal, which cannot escape
                // its own delimiter. Single quotes are used unless the name contains one, and then
                // double quotes are used: for Bob's, the query compares the name with "Bob's".
                String quote = (name.IndexOf('\'') < 0) ? "'" : "\"";
                if (quote == "\"" && name.IndexOf('"') >= 0)
                {
                    // A name that holds both quote kinds cannot be written as one literal, so it
                    // is reported as not found. For example, a'b"c returns null.
                    return null;
                }

                DataEntity[] colourList = ((owner.getTables()).select("//blueprint:ColourScheme[config:name=" + quote + name + quote + "]/config:value"));
				
                if (colourList.Length > 0)
                {
                    // If several schemes share the name, only the first match is used.
                    DataAttribute da = (DataAttribute)colourList[0];
					
                    da.trimToSize();
					
                    // Callers receive the attribute's inner array, not the DataAttribute.
                    return da.getInnerArray();
					
                }
                else
                {
                    return null;
                }
            }
	
            public virtual bool containsValue(Object value)
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual Object put(Object key, Object value)
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual Object remove(Object key)
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual void putAll(Map t)
            {
                throw new UnsupportedOperationException();
            }
	
            /// <summary>
            /// Unsupported
            /// </summary>
            public virtual void clear()
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual Collection values()
            {
                throw new UnsupportedOperationException();
            }
	
            public virtual Set entrySet()
            {
                throw new UnsupportedOperationException();
            }

            public SchemeMap(ColourMgr _X_this)
            {
                owner = _X_this;
                if (_X_this == null)
                {
                    ObjectImpl.getClass(_X_this);
                }
            }
            /**
            @throws java.lang.CloneNotSupportedException
            @java.lang.Override */
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();

            }
            /**
            @java.lang.Override */
            [JavaFlags(4227073)]
            public override String ToString()
            {
                return ObjectImpl.jloToString(this);

            }
        }
        /// <summary>
        /// Builds the two views with this manager as owner. Nothing is read here, because tables
        /// stays null until the first query.
        /// </summary>
        public ColourMgr() {
            this.tables = null;
            this.keySet = new ColourMgr.SchemeNameSet(this);
            this.schemes = new ColourMgr.SchemeMap(this);
        }
        /**
        @throws java.lang.CloneNotSupportedException
        @java.lang.Override */
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            // base.MemberwiseClone makes a shallow copy. The copy shares keySet, schemes and any
            // loaded tables with this instance, and those views still have this instance as owner.
            ObjectImpl.clone(this);
            return base.MemberwiseClone();

        }
        /**
        @java.lang.Override */
        [JavaFlags(4227073)]
        public override String ToString()
        {
            return ObjectImpl.jloToString(this);

        }
    }
}
