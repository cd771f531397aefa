/*
 * Keeps a single catalog mapping product identifiers, taken from catalog file names, to their
 * Information objects, and tells registered listeners when products appear or disappear. The
 * constructor feeds every file from getCatalogFiles through catalogChanged, then registers with
 * ProductCatalogUpdate so later file changes arrive through the same method. Each change first
 * drops and announces any existing entry, then, unless the type is 2, reloads the product through
 * ProductInformation.getInformation and announces it again. Listener registration and event
 * dispatch all lock the catalog instance.
 */
using System;
using System.Runtime.CompilerServices;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;


namespace lornevia.c4.utilities
{
    [JavaInterfaces("1;lornevia/c4/utilities/CatalogUpdate+Listener;")]
    public partial class ProductCatalog : CatalogUpdate.Listener
    {
        static ProductCatalog instance = null;

        [JavaFlags(32)]
        [InnerAttribute]
        [JavaInterfaces("1;java/io/FilenameFilter;")]
        public class XmlFilenameFilter : java.io.FilenameFilter
        {
            /// <summary>
            /// Accepts names longer than four characters that end in .xml in any case: "a.XML"
            /// passes, while ".xml" and null fail.
            /// </summary>
            public virtual bool accept(java.io.File dir, String name)
            {
                int accepted;
                if (name == null || StringImpl.length(name) <= 4 || !StringImpl.equalsIgnoreCase(StringImpl.substring(name, StringImpl.length(name) - 4), ".xml"))
                    accepted = 0;
                else
                    accepted = 1;
                return accepted != 0;
            }

            public XmlFilenameFilter() {}

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual Object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }


            [JavaFlags(4227073)]
            public override String ToString() { return ObjectImpl.jloToString(this); }

        }	// end of inner class lornevia.c4.utilities.ProductCatalog.XmlFilenameFilter


        readonly java.util.List listeners = new java.util.ArrayList();
        /// <summary>
        /// One completed result, created once, that catalogChanged returns from every call.
        /// </summary>
        readonly AsyncResult voidResult;

        [JavaFlags(20)]
        public readonly java.util.Map productMap = new java.util.HashMap();

        static java.io.FilenameFilter xmlFilter;

        static readonly String sharedCatalog;

        static readonly String userCatalog;


        [JavaThrownExceptions("1;java/lang/InstantiationException;")]
        ProductCatalog()
        {
            voidResult = new CompletedResult(this, null);
            String[] catalogFiles;
            int i;
            catalogFiles = getCatalogFiles();
            // No listener can be registered yet, so this initial loading fills productMap without
            // delivering any events.
            for (i = 0; i < catalogFiles.Length; i ++)
                catalogChanged(null, 0, catalogFiles[i]);
            ProductCatalogUpdate.getInstance().addListener(this);
        }


        [JavaThrownExceptions("1;java/lang/InstantiationException;")]
        public static ProductCatalog getInstance()
        {
            if (instance == null)
            {
                instance = new ProductCatalog();
            }
            return instance;
        }

        public virtual Information[] getProductInformation()
        {
            // The empty typed array supplies the element type to toArray; the values come back in
            // the map's iteration order, which is unspecified.
            Information[] products = new Information[0];
            products = (Information[])productMap.values().toArray(products);
            return products;
        }

        public virtual Information getProductInformation(String productIdentifier)
        {
            Information information = null;
            // Returns null for an unknown identifier.
            if (productMap.containsKey(productIdentifier))
            {
                information = (Information)productMap.get(productIdentifier);
            }
            return information;
        }

        /// <summary>
        /// Strips directories, a trailing .xml in any case, and leading backslashes: C:\cat\Foo.xml
        /// becomes \Foo.xml after the separator step, since substring keeps the separator, then
        /// \Foo, then Foo.
        /// </summary>
        String getProductIdentifier(String name)
        {
            String identifier = name;
            if (StringImpl.lastIndexOf(identifier, (int)'/') >= 0)
                identifier = StringImpl.substring(identifier, StringImpl.lastIndexOf(identifier, (int)'/'));
            if (StringImpl.lastIndexOf(identifier, (int)'\\') >= 0)
                identifier = StringImpl.substring(identifier, StringImpl.lastIndexOf(identifier, (int)'\\'));
            if (StringImpl.endsWith(StringImpl.toLowerCase(identifier), ".xml"))
                identifier = StringImpl.substring(identifier, 0, StringImpl.length(identifier) - 4);
            while (StringImpl.startsWith(identifier, "\\"))
                identifier = StringImpl.substring(identifier, 1);
            return identifier;
        }

        /// <summary>
        /// Returns a new array holding array1's elements followed by array2's; neither input is
        /// changed.
        /// </summary>
        String[] concatenateStringArrays(String[] array1, String[] array2)
        {
            String[] result = new String[array1.Length + array2.Length];
            java.lang.System.arraycopy(array1, 0, result, 0, array1.Length);
            java.lang.System.arraycopy(array2, 0, result, array1.Length, array2.Length);
            return result;
        }

        public static String getSharedCatalogLocation()
        {
            return sharedCatalog;
        }

        public static String getUserCatalogLocation()
        {
            return userCatalog;
        }

        public virtual void addListener(Listener listener)
        {
            lock (this)
            {
                // A listener already present is not added twice, so it receives each event once.
                if (!listeners.contains(listener))
                    listeners.add(listener);

            }
        }

        public virtual void removeListener(Listener listener)
        {
            lock (this)
            {
                if (listeners.contains(listener))
                    listeners.remove(listener);

            }
        }

        /// <summary>
        /// Synchronized locks the same instance that addListener and removeListener lock, so the
        /// list cannot change during iteration; listener callbacks run while that lock is held.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        [JavaFlags(36)]
        public virtual void dispatchEvent(Boolean added, Information info)
        {
            java.util.Iterator iterator = this.listeners.iterator();
            while (iterator.hasNext())
            {
                Listener listener = (Listener)iterator.next();
                if (added)
                {
                    listener.productInstalled(this, info);
                }
                else
                {
                    listener.productRemoved(this, info);
                }
            }
        }

        public virtual AsyncResult catalogChanged(CatalogUpdate catalogUpdate, int type, String path)
        {
            String identifier = getProductIdentifier(path);
            // An update to an existing product therefore reports productRemoved and then
            // productInstalled, and if getInformation returns null the product stays removed.
            if (productMap.containsKey(identifier))
            {
                Information removed = (Information)productMap.remove(identifier);
                dispatchEvent(false, removed);
            }
            AsyncResult result;
            // Type 2 only removes; any other type, including the 0 the constructor passes, also
            // loads the product.
            if (type != 2)
            {
                Information information = ProductInformation.getInformation(identifier);
                if (information != null)
                {
                    productMap.put(identifier, information);
                    dispatchEvent(true, information);
                }
            }
            result = voidResult;
            return result;
        }

        [JavaFlags(4227077)]
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual Object MemberwiseClone()
        {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }


        [JavaFlags(4227073)]
        public override String ToString() { return ObjectImpl.jloToString(this); }

        [JavaFlags(1545)]	// public abstract interface Listener.
        [JavaInterface]
        public interface Listener
        {
            void productInstalled(ProductCatalog productCatalog, Information info);
            void productRemoved(ProductCatalog productCatalog, Information info);
        }	// end of interface lornevia.c4.utilities.ProductCatalog.Listener
    }
}
