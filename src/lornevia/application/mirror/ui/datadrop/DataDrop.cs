/*
 * Declares the data-drop portal contract and its model: string port names, integer attribute tags
 * and a shared template data set. Tags are resolved by name through an infoset loaded from an XML
 * resource. The template is loaded from preferences the first time template() is called and handed
 * out as copies after that.
 */
using System;
using lornevia.core;
using lornevia.util;
using lornevia.data.model;

namespace lornevia.application.mirror.ui.datadrop
{
    public interface DataDrop : Portal
    {
        // Drag drop ports
        public sealed class Ports
        {
            public const String MODEL = "#ModelPort";
            public const String THUMBNAILBAR = "#ThumbnailBarPort";
            public const String VIEWER = "#ViewerPort";
        }

        // Datadrop model
        public sealed class Model
        {
            private const int name = 1074221056;

            public static readonly int viewer = DataDrop.Model.Infoset.tag("viewer");

            private static readonly DataSet[] _template = new DataSet[] { null };

            public static DataSet template()
            {
                // The null check and the load both run under a lock on the one-slot array, so
                // concurrent first calls load the template only once.
                lock (_template)
                {
                    if (_template[0] == null)
                    {
                        _template[0] = Preference.getTemplate(DataDrop.Model.Infoset.klass(), "DataDrop.template", "DataDrop.graft", "datadrop.xml");
                    }
                }

                // Callers get the result of copy() rather than the cached instance, so the shared
                // template itself is never returned.
                return (DataSet)_template[0].copy();
            }

            public sealed class Viewer
            {
                public static readonly String Name = "Name:StringAttribute";
                public static readonly int viewerPin = DataDrop.Model.Infoset.tag("viewerPin");
                public static readonly int outputPin = DataDrop.Model.Infoset.tag("outputPin");
            }

            // Infoset
            public sealed class Infoset
            {
                /// <summary>
                /// The infoset of this prefix, read from DataDropInfoset.xml beside the class; tag()
                /// resolves attribute names against it.
                /// </summary>
                public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "DataDropInfoset.xml");

                public static String prefix()
                {
                    return "datadrop";
                }
                public static java.lang.Class klass()
                {
                    return java.lang.Class.FromType(typeof(DataDrop.Model.Infoset));
                }
                /// <summary>
                /// Looks the name up in the loaded infoset and returns the tag of its attribute
                /// definition; the static tag fields above get their values this way when their
                /// classes initialize.
                /// </summary>
                public static int tag(String name)
                {
                    return instance.getAttributeDefinition(name).getTag();
                }
            }
        }
    }
}
