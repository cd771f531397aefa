/*
 * Declares the contract for a menu actor that is also a port holder and a viewable, adding only
 * listener registration and a model port name. The nested Infoset loads an XML attribute
 * vocabulary under the "mainmenu" prefix and turns attribute names into integer tags. Model and
 * Model.Item read those tags into static fields, so every name they look up must exist in that
 * infoset. Model.template builds one empty data set on first use and hands callers copies of it.
 */
namespace lornevia.application.ui.mainmenu
{
    public interface MainMenu : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable
    {
        /// <summary>
        /// Port name constant shared by implementers and clients of this interface.
        /// </summary>
        const string MODEL = "#ModelPort";
        void addListener(lornevia.application.ui.mainmenu.events.MainMenuListener listener);
        void removeListener(lornevia.application.ui.mainmenu.events.MainMenuListener listener);

        public sealed class Infoset
        {
            public const string prefix = "mainmenu";

            /// <summary>
            /// Loaded during Infoset's type initialization; the static tag fields in Model and Item
            /// reach it through tag().
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "MainMenuInfoset.xml");

            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(MainMenu.Infoset));
            }

            public static void init()
            {
            }

            public static int tag(string name)
            {
                // The name must be defined in the loaded infoset, because the returned definition
                // is dereferenced directly.
                return Infoset.instance.getAttributeDefinition(name).getTag();
            }
        }

        public sealed class Model
        {
            public static readonly int visible = Infoset.tag("visible");
            public static readonly int chosen = Infoset.tag("chosen");
            public static readonly int item = Infoset.tag("item");
            private static lornevia.data.model.DataSet templateDataSet;

            public static lornevia.data.model.DataSet template()
            {
                // Its defaults are those of the infoset's empty data set.
                if (Model.templateDataSet == null)
                    Model.templateDataSet = new lornevia.data.model.DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
                // Each call returns copy() of the cached template rather than the cached object
                // itself.
                return (lornevia.data.model.DataSet) Model.templateDataSet.copy();
            }

            public sealed class Item
            {
                public const string Name = "mainmenu:Item";
                /// <summary>
                /// Unlike the other Item tags, name and index are fixed constants and label comes
                /// from Config, so they do not depend on the infoset.
                /// </summary>
                public const int name = 0x40075000;
                public const int label = lornevia.data.Config.label;
                public const int index = 0x40075001;
                public static readonly int disabled = Infoset.tag("disabled");
                public static readonly int @checked = Infoset.tag("checked");
                public static readonly int text = Infoset.tag("text");
                public static readonly int style = Infoset.tag("style");
                public static readonly int image = Infoset.tag("image");
                public static readonly int shortcut = Infoset.tag("shortcut");
            }
        }
    }
}
