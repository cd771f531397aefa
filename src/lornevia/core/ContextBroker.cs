/*
 * Keeps a process-wide registry that maps string monikers to shared objects, to classes and to
 * class names, all guarded by the one lock on knownObjects. bindToObject returns the object bound
 * to a moniker, constructing and storing it on first request and then resolving any Reference
 * chain, so a lazily built service such as the license provider can sit behind a Reference.
 * getClass turns a moniker into a Class through a preference lookup and Platform.getClass, caching
 * both the name and the class. getConstructor and construct pick a public constructor by argument
 * count and runtime argument types, matching primitive parameters through their wrapper classes.
 */
using System;
using java.lang;
using java.io;
using java.util;
using java.lang.reflect;
using lornevia.util;
using lornevia.data.model;
using lornevia.toolkit;
using lornevia.toolkit.licensing;
using lornevia.core;

namespace lornevia.core
{
    public sealed partial class ContextBroker : Object
    {
        /// <summary>
        /// Pairs a primitive Class with its wrapper Class so that reflective matching can accept
        /// boxed arguments for primitive parameters.
        /// </summary>
        private class Primitive : Object
        {
            public Primitive(Class primitive, Class wrapper)
            {
                this.wrapper = wrapper;
                this.primitive = primitive;
            }

            public Primitive(int i, short s, sbyte b, float f, double d, bool y, long l):this(Class.FromType(typeof(Primitive)), Class.FromType(typeof(Primitive)))
            {
            }

            public readonly Class wrapper;
            public readonly Class primitive;


            /// <summary>
            /// Reflection hands arguments over boxed, so a primitive param is tested against its
            /// wrapper instead: for param int.class and candidate Integer this checks
            /// Integer.isAssignableFrom(Integer), which is true. Primitives with no entry in
            /// PRIMITIVES, such as char, fall through to param.isAssignableFrom(candidate).
            /// </summary>
            public static bool isAssignableFrom(Class param, Class candidate)
            {
                if (param.isPrimitive())
                    for (int i = 0; i < PRIMITIVES.Length; i++)
                        if (PRIMITIVES[i].primitive == param)
                            return PRIMITIVES[i].wrapper.isAssignableFrom(candidate);
                return param.isAssignableFrom(candidate);
            }

            /// <summary>
            /// Seven primitive and wrapper pairs, scanned linearly by isAssignableFrom; char and
            /// void have no entry.
            /// </summary>
            private static readonly Primitive[] PRIMITIVES =
            {
                new Primitive(java.lang.Integer.TYPE, Class.FromType(typeof(java.lang.Integer))),
                new Primitive(java.lang.Short.TYPE, Class.FromType(typeof(java.lang.Short))),
                new Primitive(java.lang.Byte.TYPE, Class.FromType(typeof(java.lang.Byte))),
                new Primitive(java.lang.Float.TYPE, Class.FromType(typeof(java.lang.Float))),
                new Primitive(java.lang.Double.TYPE, Class.FromType(typeof(java.lang.Double))),
                new Primitive(java.lang.Boolean.TYPE, Class.FromType(typeof(java.lang.Boolean))),
                new Primitive(java.lang.Long.TYPE, Class.FromType(typeof(java.lang.Long))),
            };

            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Lets a registry entry stand in for the real object; bindToObject keeps calling
        /// getReference until the result is not a Reference.
        /// </summary>
        public interface Reference
        {
            Object getReference();
        }

        public class LicenseReference : Object, Reference
        {
            /// <summary>
            /// Builds the Provider once, on first call, with double-checked locking on the shared
            /// _licreference instance; later calls return the same licprovider.
            /// </summary>
            public virtual Object getReference()
            {
                if (licprovider == null)
                    lock (_licreference)
                    {
                        if (licprovider == null)
                            licprovider = new Provider((Postmaster) postmaster());
                    }
                return licprovider;
            }

            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        public class PostmasterReference : Object, Reference
        {
            /// <summary>
            /// Resolves to whatever postmaster() returns at each call rather than holding a fixed
            /// instance.
            /// </summary>
            public virtual Object getReference()
            {
                return postmaster();
            }

            public virtual System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            public override String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Monikers for bindToObject and getClass; getClass reads a moniker's class name from the
        /// preference key "ContextBroker@" plus the moniker, defaulting to the moniker itself.
        /// </summary>
        public const String DEFAULT_INFOSPACE = "#Dicom.Infospace";
        public const String IMAGING_CONTEXT = "#ImagingContext";
        public const String VOLUME_CONTEXT = "#VolumeContext";
        public const String SAVED_VOLUME_CONTEXT = "#SavedVolumeContext";
        public const String BULKLESS_VOLUME_CONTEXT = "#BulklessVolumeContext";
        public const String MEASURABLE_VOLUME_CONTEXT = "#MeasurableVolumeContext";
        public const String VOLUME_MEASURER_UTILITY_CONTEXT = "#VolumeMeasurerUtilityContext";

        public const String REMOTE_CONTEXT = "#RemoteContext";
        /// <summary>
        /// The same string as IMAGING_CONTEXT, so both monikers share one registry entry.
        /// </summary>
        public const String DEFAULT_CONTEXT = IMAGING_CONTEXT;
        public const String TOOLKIT = "#Toolkit";
        public const String HARDCOPY_TOOLKIT = "#Toolkit.Hardcopy";
        public const String SOFTCOPY_TOOLKIT = "#Toolkit.Softcopy";
        public const String POSTMASTER = "#Postmaster";
        public const String WINDOW_TOOLKIT = "#Window.Toolkit";
        public const String RESOURCE_MANAGER = "#ResourceManager";
        public const String LOCALE_RESOURCE_MANAGER = "#LocaleResourceManager";
        public const String HARDCOPY_JOBQUEUE = "#Hardcopy.Queue";
        public const String HARDCOPY_CONFIGURATION = "#Hardcopy.Configuration";
        public const String FILE_CUSTODIAN = "#File.Custodian";
        public const String UID_GENERATOR = "#UIDGenerator";
        public const String SWT_WINDOW_TOOLKIT = "Swt.Window.Toolkit";
        public const String AWT_WINDOW_TOOLKIT = "Awt.Window.Toolkit";
        public const String FORMS_WINDOW_TOOLKIT = "Forms.Window.Toolkit";
        public const String BULK_SUPPLIER = "#BulkSupplier";
        public const String LICENSE_PROVIDER = "#LicenseProvider";
        public const String SOFTCOPY_PRESENTATION_PROVIDER = "#SoftcopyPresentation.Provider";
        /// <summary>
        /// knownObjects holds bound instances or References, knownClasses holds resolved or
        /// superseded classes, and knownNames holds class names read from preferences; the methods
        /// here read and write all three under the lock on knownObjects.
        /// </summary>
        private static readonly HashMap knownObjects = new HashMap();
        private static readonly HashMap knownClasses = new HashMap();
        private static readonly HashMap knownNames = new HashMap();
        private static readonly Logger _log = Logger.getLogger(typeof(ContextBroker));
        private static readonly Object[] emptyArgs = new Object[0];
        private static volatile Postable _postable = default(Postable);
        private static Provider licprovider = null;
        /// <summary>
        /// The single LicenseReference instance; it also serves as the lock that guards creation of
        /// licprovider.
        /// </summary>
        private static readonly Reference _licreference = new LicenseReference();

        /// <summary>
        /// A moniker whose entry is a Reference counts as bound even before the Reference has
        /// produced its object.
        /// </summary>
        public static bool isBound(String moniker)
        {
            lock (knownObjects)
            {
                return knownObjects.get(moniker) != null ? true : false;
            }
        }

        /// <summary>
        /// True only for classes cached by getClass or installed by supersede; it takes the
        /// knownObjects lock because that lock guards knownClasses too.
        /// </summary>
        public static bool hasClass(String moniker)
        {
            lock (knownObjects)
            {
                return knownClasses.get(moniker) != null ? true : false;
            }
        }

        public static Object bindToObject(String moniker)
        {
            return bindToObject(moniker, (Object[]) null);
        }

        /// <summary>
        /// On a miss the new object is stored under the moniker before Reference unwrapping, so the
        /// map keeps a stored Reference itself and resolves it again on every call. args matter
        /// only on the constructing call; later calls with different args get the existing
        /// instance. A null from construct leaves nothing bound, so the next call tries again.
        /// </summary>
        public static Object bindToObject(String moniker, Object[] args)
        {
            if (moniker == null)
                throw new IllegalArgumentException();
            Object obj;
            lock (knownObjects)
            {
                obj = knownObjects.get(moniker);
                if (obj == null)
                {
                    obj = construct(moniker, args);
                    if (obj != null)
                        knownObjects.put(moniker, obj);
                }
                // Follows chains: a Reference whose getReference returns another Reference is
                // unwrapped until a plain object or null results, all while the lock is held.
                while (obj is Reference)
                    obj = ((Reference) obj).getReference();
            }
            return obj;
        }

        /// <summary>
        /// A null obj unbinds the instance under alias but leaves any class in knownClasses. A
        /// Class obj replaces what getClass returns for the alias without touching a bound
        /// instance; any other obj replaces the bound instance, so the next bindToObject returns it
        /// without constructing.
        /// </summary>
        public static void supersede(string alias, Object obj)
        {
            if (alias == null)
                throw new IllegalArgumentException();
            lock (knownObjects)
            {
                if (obj == null)
                {
                    if (knownObjects.containsKey(alias))
                        knownObjects.remove(alias);
                    return;
                }
                if (obj is Class)
                    knownClasses.put(alias, obj);
                else
                    knownObjects.put(alias, obj);
            }
        }

        /// <exception cref="java.lang.ClassNotFoundException" />
        public static Class getClass(string alias)
        {
            if (alias == null)
                throw new IllegalArgumentException();
            lock (knownObjects)
            {
            	Class klass;
                Object knownClass;
                knownClass = knownClasses.get(alias);
                if (knownClass != null)
                	return (Class)knownClass;
                // For alias "#Postmaster" the preference key is "ContextBroker@#Postmaster"; with
                // no preference set, the alias itself is used as the class name.
                String name = (String)knownNames.get(alias);
                if (name == null)
                {
                    String key = new StringBuffer().append("ContextBroker@").append(alias).ToString();
                    name = Preference.getString(Class.FromType(typeof(ContextBroker)), key, alias);
                    // A reference comparison: the name goes into knownNames only when
                    // Preference.getString returns a different instance from the alias passed as
                    // default.
                    if (name != (object)alias)
                        knownNames.put(alias, name);
                }
                // If Platform.getClass throws, nothing is added to knownClasses and the next call
                // repeats the lookup, though a name already put in knownNames is reused.
                klass = Platform.getClass(name);
                knownClasses.put(alias, klass);
                return klass;
            }
        }

        /// <summary>
        /// Returns the first public constructor, in getConstructors order, whose parameter count
        /// equals args.Length and where every non-null argument fits its parameter type; null
        /// arguments match any type, and a null args array means zero arguments. Example: args
        /// {Integer 5, null} match (int, String) because Integer fits int through its wrapper and
        /// the null is skipped. Returns null when nothing fits.
        /// </summary>
        public static Constructor getConstructor(Class klass, Object[] args)
        {
            if (klass == null)
                throw new IllegalArgumentException();
            if (args == null)
                args = emptyArgs;
            Constructor[] constructors = klass.getConstructors();
            for (int i = 0; i < constructors.Length; i++)
            {
                Constructor constructor = constructors[i];
                Class[] parameterTypes = constructor.getParameterTypes();
                if (parameterTypes.Length != args.Length)
                    continue;
                bool matches = true;
                for (int j = 0; j < parameterTypes.Length; j++)
                {
                    if (args[j] == null)
                        continue;
                    if (Primitive.isAssignableFrom(parameterTypes[j], com.ms.vjsharp.lang.ObjectImpl.getClass(args[j])) == false)
                    {
                        matches = false;
                        break;
                    }
                }
                if (matches)
                    return constructor;
            }
            return null;
        }

        /// <exception cref="java.lang.InstantiationException" />
        /// <exception cref="java.lang.IllegalAccessException" />
        /// <exception cref="java.lang.reflect.InvocationTargetException" />
        public static Object construct(Class klass, Object[] args)
        {
            // Expects getConstructor to find a match, and invokes the chosen constructor with args
            // as given.
            return getConstructor(klass, args).newInstance(args);
        }

        /// <summary>
        /// Caches the bound infospace in a volatile field without locking; concurrent first callers
        /// each call bindToObject, which hands back the entry held for DEFAULT_INFOSPACE.
        /// </summary>
        public static Infospace infospace()
        {
            if (_infospace == null)
                _infospace = (Infospace) bindToObject(DEFAULT_INFOSPACE);
            return _infospace;
        }

        private static volatile Infospace _infospace = null;

        private static Logger logger()
        {
            return _log;
        }

        public ContextBroker()
        {
        }

        /// <summary>
        /// Calls ObjectImpl.clone before the shallow copy, as the nested types here also do.
        /// </summary>
        public new System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        public override String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
}
