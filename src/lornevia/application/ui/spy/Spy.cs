/*
 * Declares the Spy contract, an Actor, Portal and Viewable that accepts SpyListener registrations,
 * together with nested classes that hold its constants. Ports names the model port. Model and its
 * nested DataSet and Bookmark classes expose integer attribute tags, each looked up by name in the
 * Spy infoset when the class's static fields are initialized. Infoset loads that infoset from
 * SpyInfoset.xml under the "spy" prefix and keeps it in a static field, so reading any tag field
 * first requires Infoset.instance to be initialized.
 */
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using lornevia.application.ui.spy.events;
using lornevia.core;
using lornevia.data.model;

namespace lornevia.application.ui.spy
{
    [JavaInterface]
    [JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    public interface Spy : Actor, Portal, Viewable
    {
        /// <summary>
        /// Registers a listener for this Spy's events; removeListener takes a listener back off.
        /// </summary>
        void addListener(SpyListener listener);

        void removeListener(SpyListener listener);

        [JavaFlags(57)]
        public sealed class Ports
        {
            public const string MODEL = "#ModelPort";
            public Ports()
            {
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
               ObjectImpl.clone(this);
               return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }

        [JavaFlags(57)]
        public  sealed class Model
        {
			/// <summary>
			/// A copy of the model template that connected models are completed from; its defaults
			/// are those of the infoset's empty data set.
			/// </summary>
			public static lornevia.data.model.DataSet template()
			{
				// The template is built once from the infospace's nullDataSet and cached; every
				// call then returns a new DataSet constructed from the cached one.
				if (modelData == null)
					modelData = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new lornevia.data.model.DataSet(modelData);
			}

            /// <summary>
            /// Cache for template(), created on first use without any locking.
            /// </summary>
            private static lornevia.data.model.DataSet modelData;
            public static readonly string Name;
            /// <summary>
            /// Each tag is resolved by attribute name through getTag while Model's static fields
            /// are initialized.
            /// </summary>
            public static readonly int showBrowser = getTag("showBrowser");
            public static readonly int current = getTag("current");
            public static readonly int dataset = getTag("dataset");
            public static readonly int dump = getTag("dump");
            public static readonly int dumpFile = getTag("dumpFile");

            /// <summary>
            /// Nested DataSet and Bookmark call this unqualified, so every tag in Spy comes from
            /// the same infoset instance.
            /// </summary>
            private static int getTag(string name)
            {
                return Spy.Infoset.instance.getAttributeDefinition(name).getTag();
            }

            public Model()
            {
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }

            [JavaFlags(57)]
            public sealed class DataSet
            {
                public static readonly string Name;
                /// <summary>
                /// Names are looked up across the whole infoset, so DataSet.current and
                /// Model.current both ask for "current" and get the same tag.
                /// </summary>
                public static readonly int name = getTag("name");
                public static readonly int primary = getTag("primary");
                public static readonly int current = getTag("current");
                public static readonly int bookmark = getTag("bookmark");

                public DataSet()
                {
                }

                [JavaFlags(4227077)]
                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public object MemberwiseClone()
                {
                   ObjectImpl.clone(this);
                   return base.MemberwiseClone();
                }

                [JavaFlags(4227073)]
                public override string ToString()
                {
                    return ObjectImpl.jloToString(this);
                }

                [JavaFlags(57)]
                public sealed class Bookmark
                {
                    public static readonly string Name;
                    /// <summary>
                    /// This looks up the same "name" attribute as DataSet.name, so the two fields
                    /// hold the same tag.
                    /// </summary>
                    public static readonly int name = getTag("name");
                    public static readonly int xpath = getTag("xpath");

                    public Bookmark()
                    {
                    }

                    [JavaFlags(4227077)]
                    [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                    public object MemberwiseClone()
                    {
                       ObjectImpl.clone(this);
                       return base.MemberwiseClone();
                    }

                    [JavaFlags(4227073)]
                    public override string ToString()
                    {
                        return ObjectImpl.jloToString(this);
                    }
                }
            }
        }

        [JavaFlags(57)]
        public sealed class Infoset
        {
            public const string prefix = "spy";
            /// <summary>
            /// infosetFile is a const, so its value is available to this initializer even though it
            /// is declared after it.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, infosetFile);
            private const string infosetFile = "SpyInfoset.xml";

            [JavaFlags(8)]
            public static java.lang.Class klass()
            {
                // Class handle passed to XmlInfoset.load together with the prefix and the file
                // name.
                return java.lang.Class.FromType(typeof(Spy.Infoset));
            }

            public static void init()
            {
            }

            public Infoset()
            {
            }

            [JavaFlags(4227077)]
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
               ObjectImpl.clone(this);
               return base.MemberwiseClone();
            }

            [JavaFlags(4227073)]
            public override string ToString()
            {
                return ObjectImpl.jloToString(this);
            }
        }
    }
}
