/*
 * Declares the contract of a tag browser: an actor and portal with two named ports, the integer
 * tags of its model settings, and a shared model template. Each Model tag is fetched once, during
 * type initialization, by Infoset.getTag, which looks the name up in the infoset loaded from
 * TagBrowserInfoset.xml. template() loads the template on first use and then hands every caller
 * its own copy.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.util;

namespace lornevia.application.mirror.ui.tagbrowser
{
    //{{TagBrowser
    /** The interface of the component for browsing though a header/footer */
    public interface TagBrowser : lornevia.core.Actor, Portal
    {
        /** The names of the named ports */
        public sealed class Ports
        {
            public const String MODEL = "#ModelPort";
            public const String SOURCE = "#SourcePort";
        }

        /** The names of the model attributes */
        public sealed class Model
        {
            /// <summary>
            /// Attribute tags, used as keys when reading and writing a model's settings.
            /// </summary>
            public static readonly int grouping = TagBrowser.Infoset.getTag("grouping");
            public static readonly int sorting = TagBrowser.Infoset.getTag("sorting");
            public static readonly int fontFamily = TagBrowser.Infoset.getTag("fontFamily");
            public static readonly int fontSize = TagBrowser.Infoset.getTag("fontSize");
            public static readonly int collapseSubGroups = TagBrowser.Infoset.getTag("collapseSubGroups");
            public static readonly int filter = TagBrowser.Infoset.getTag("filter");
            public static readonly int view = TagBrowser.Infoset.getTag("view");

            public sealed class Sorting
            {
                public const String NONE = "NONE";
                public const String NAME = "NAME";
                public const String TAG = "TAG";
                public const String VALUE = "VALUE";
            }
            public sealed class View
            {
                public const String FLAT = "flat";
                public const String TREE = "tree";
            }

            /// <summary>
            /// A one-element array, because the readonly field cannot be reassigned; the array is
            /// both the cache slot and the lock object, and its slot starts null.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[1];

            public static DataSet template()
            {
                // Every call takes the lock, so the template loads at most once even when threads
                // race.
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = LocaleResourceManager.getTemplate(
                            TagBrowser.Infoset.klass(),
                            "TagBrowser.template",
                            "TagBrowser.graft",
                            "tagbrowser.xml"
                        );
                    }
                }
                // A copy is returned so that callers can change their model without altering the
                // cached template.
                return (DataSet)_template[0].copy();
            }
        }

        public sealed class Infoset
        {
            /// <summary>
            /// Loaded by the static initializer, so it exists before any getTag call; the Model tag
            /// fields depend on it.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "TagBrowserInfoset.xml");

            /** The tag prefix */
            public static String prefix()
            {
                return "tagbrowser";
            }

            /** Get the Class definition for this Infoset subclass. */
            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(TagBrowser.Infoset));
            }

            /** Lookup the attribute's tag. */
            public static int getTag(String name)
            {
                // The tag is the numeric key that the infoset definition gives the named
                // attribute; Model keeps these keys so that lookups by name happen once.
                return instance.getAttributeDefinition(name).getTag();
            }
        }
    }
    //}}
}
