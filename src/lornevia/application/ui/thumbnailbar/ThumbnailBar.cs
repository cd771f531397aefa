/*
 * Declares an interface that adds listener registration, group and thumbnail selection, and
 * lookups of thumbnails and output data sets to the Actor, Portal and Viewable contracts, along
 * with nested holders of the string keys and integer tags used with it. Ports and Pins hold string
 * constants, and the policy and alignment classes under Model hold lowercase string values. Every
 * integer tag in Model and its nested classes is fetched during type initialization through
 * Infoset.tag, which looks the name up in the single infoset that Infoset.instance loads from an
 * XML resource. That infoset must therefore load and hold each name before any tag can be read.
 * Model.template hands out fresh DataSet objects built from one lazily made base.
 */
using System;

using com.ms.vjsharp.cor;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.ui.thumbnailbar.events;

namespace lornevia.application.ui.thumbnailbar {
    [JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    [JavaInterface()]
    public interface ThumbnailBar : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable {
        /// <summary>
        /// Pairs with removeListener, which takes the same ThumbnailBarListener type from the
        /// events namespace imported above.
        /// </summary>
        void addListener(ThumbnailBarListener listener);

        void removeListener(ThumbnailBarListener listener);

        void selectThumbnailGroup(ThumbnailGroup thumbnailGroup);

        void selectThumbnail(Thumbnail thumbnail);

        /// <summary>
        /// Both list getters return raw java.util.List values, so callers must cast each element
        /// they read.
        /// </summary>
        java.util.List getThumbnailGroups();

        /// <summary>
        /// Takes a whole output DataSet, while getOutputModelForPin goes the other way, from a pin
        /// string to a DataSet.
        /// </summary>
        java.util.List getThumbnailsFromOutput(DataSet outputModel);

        /// <summary>
        /// An untyped java.util.Comparator, so it compares plain Object values.
        /// </summary>
        java.util.Comparator getComparator();

        DataSet getOutputModelForPin(String pin);

        /// <summary>
        /// Every port key starts with '#'. Because they are const, their values are compiled into
        /// each caller, so changing one needs every assembly that uses it rebuilt.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Ports {
            public const String MODEL = "#ModelPort";

            public const String INPUT = "#InputPort";

            public const String OUTPUT = "#OutputPort";

            public const String THUMBNAIL = "#ThumbnailPort";

            public const String SELECTOR = "#CustomSelectorPort";

            public const String GROUP = "#CustomGroupPort";

            public const String SPY = "#SpyPort";

            /// <summary>
            /// The new modifier hides the protected Object.MemberwiseClone behind a public one.
            /// ObjectImpl.clone runs first, so any exception it raises, such as the declared
            /// CloneNotSupportedException, stops the call before base.MemberwiseClone makes the
            /// shallow copy.
            /// </summary>
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				return base.MemberwiseClone(); 
            } //MemberwiseClone


            /// <summary>
            /// Delegates to the J# runtime's jloToString, giving the Java Object form of the string
            /// instead of the CLR default.
            /// </summary>
            [JavaFlags(4227073)]
            public override System.String ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            } //ToString
        } //Ports


        /// <summary>
        /// Holds the single pin name constant. Unlike the port keys, 'spy' carries no '#' mark.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Pins {
            public const String SPY_PIN = "spy";

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				return base.MemberwiseClone(); 
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            } //ToString
        } //Pins


        /// <summary>
        /// Static fields are initialized in textual order when Model's type initializer runs, and
        /// each int field calls Infoset.tag. The first call, for locationInSource, starts Infoset's
        /// own initializer and loads the XML infoset; the other sixteen attribute tags and the four
        /// data tags then read the already loaded instance. If any lookup throws, the runtime
        /// reports a TypeInitializationException, and every later access to Model fails the same
        /// way.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Model {
            /// <summary>
            /// Static readonly rather than const, so callers read it at run time. Unlike the nested
            /// data set names, it has no 'thumbnailbar:' start.
            /// </summary>
            public static readonly String Name = "ThumbnailBarModel";

            /// <summary>
            /// Tags of the model's attributes, as the infoset names them.
            /// </summary>
            public static readonly int locationInSource = ThumbnailBar.Infoset.tag("locationInSource");

            public static readonly int leftClickPolicy = ThumbnailBar.Infoset.tag("leftClickPolicy");

            public static readonly int rightClickPolicy = ThumbnailBar.Infoset.tag("rightClickPolicy");

            public static readonly int allowGroupButton = ThumbnailBar.Infoset.tag("allowGroupButton");

            public static readonly int initialPolicy = ThumbnailBar.Infoset.tag("initialPolicy");

            public static readonly int groupPolicy = ThumbnailBar.Infoset.tag("groupPolicy");

            public static readonly int titlePolicy = ThumbnailBar.Infoset.tag("titlePolicy");

            public static readonly int highlightColor = ThumbnailBar.Infoset.tag("highlightColor");

            public static readonly int selectedColor = ThumbnailBar.Infoset.tag("selectedColor");

            public static readonly int tooltip = ThumbnailBar.Infoset.tag("tooltip");

            public static readonly int groupTitle = ThumbnailBar.Infoset.tag("groupTitle");

            public static readonly int titleAlignment = ThumbnailBar.Infoset.tag("titleAlignment");

            public static readonly int sopInstanceUid = ThumbnailBar.Infoset.tag("sopInstanceUid");

            public static readonly int multipleOutputsPerThumbnail = ThumbnailBar.Infoset.tag("multipleOutputsPerThumbnail");

            public static readonly int multipleSelection = ThumbnailBar.Infoset.tag("multipleSelection");

            public static readonly int applyAutoWindow = ThumbnailBar.Infoset.tag("applyAutoWindow");

            public static readonly int displayState = ThumbnailBar.Infoset.tag("displayState");

            /// <summary>
            /// Null until template() first runs. Only template touches it: it fills the field once
            /// and afterwards only reads it.
            /// </summary>
            private static DataSet nz;
            /// <summary>
            /// Tags of the model's outputs, display, thumbnails and output-to-SOP pairs.
            /// </summary>
            public static readonly int output = ThumbnailBar.Infoset.tag("output");

            public static readonly int display = ThumbnailBar.Infoset.tag("display");

            public static readonly int thumbnail = ThumbnailBar.Infoset.tag("thumbnail");

            public static readonly int output2sop = ThumbnailBar.Infoset.tag("output2sop");


            /// <summary>
            /// The infospace is consulted only on the first call; later calls skip it and reuse nz.
            /// Each call, the first included, returns a new DataSet constructed from nz and never
            /// nz itself, so callers cannot reach the stored instance.
            /// </summary>
            [JavaFlags(25)]
            public static DataSet template() {
				// Hands out a copy so each caller can change its own model without altering the
				// shared one in nz; its defaults are those of the infoset's empty data set.
				if (nz == null)
					nz = new DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new DataSet(nz);
            } //template


            /// <summary>
            /// Output has its own type initializer, so its four tags resolve when Output is first
            /// used, separately from Model's. Its Name is Infoset.prefix 'thumbnailbar' followed by
            /// ':Output'.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Output {
                /// <summary>
                /// The qualified name of an output's data set.
                /// </summary>
                public static readonly String Name = "thumbnailbar:Output";

                /// <summary>
                /// Tags of an output's attributes.
                /// </summary>
                public static readonly int inputPin = ThumbnailBar.Infoset.tag("inputPin");

                public static readonly int outputPin = ThumbnailBar.Infoset.tag("outputPin");

                /// <summary>
                /// thumbnailPin and inputPin here look up the same names, in the same infoset
                /// instance, as Thumbnail.thumbnailPin and Thumbnail.inputPin.
                /// </summary>
                public static readonly int thumbnailPin = ThumbnailBar.Infoset.tag("thumbnailPin");

                public static readonly int active = ThumbnailBar.Infoset.tag("active");

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //Output


            /// <summary>
            /// Holds one tag, sop, resolved when this class is first used. Its Name has the same
            /// 'thumbnailbar:' form as the other data set names.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Output2Sop {
                public static readonly String Name = "thumbnailbar:Output2Sop";

                public static readonly int sop = ThumbnailBar.Infoset.tag("sop");

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //Output2Sop


            /// <summary>
            /// Resolves only two tags, group and division, in its own type initializer.
            /// </summary>
            [JavaFlags(57)]
            public sealed class Display {
                public static readonly String Name = "thumbnailbar:Display";

                /// <summary>
                /// Tags of the display's attributes.
                /// </summary>
                public static readonly int group = ThumbnailBar.Infoset.tag("group");

                public static readonly int division = ThumbnailBar.Infoset.tag("division");

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //Display


            [JavaFlags(57)]
            public sealed class Thumbnail {
                /// <summary>
                /// The qualified name of a thumbnail's data set.
                /// </summary>
                public static readonly String Name = "thumbnailbar:Thumbnail";

                /// <summary>
                /// Tags of each thumbnail's attributes; groupNumber and numberInGroup place
                /// a thumbnail inside its group.
                /// </summary>
                public static readonly int thumbnailPin = ThumbnailBar.Infoset.tag("thumbnailPin");

                public static readonly int inputPin = ThumbnailBar.Infoset.tag("inputPin");

                public static readonly int groupNumber = ThumbnailBar.Infoset.tag("groupNumber");

                public static readonly int numberInGroup = ThumbnailBar.Infoset.tag("numberInGroup");

                public static readonly int selected = ThumbnailBar.Infoset.tag("selected");

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //Thumbnail


            /// <summary>
            /// The values are lowercase and differ in case from their member names, so BestFit's
            /// value is 'bestfit' and CustomFit's is 'customfit'.
            /// </summary>
            [JavaFlags(57)]
            public sealed class InitialPolicy {
                public const String First = "first";

                public const String Predefined = "predefined";

                public const String BestFit = "bestfit";

                public const String CustomFit = "customfit";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //InitialPolicy


            [JavaFlags(57)]
            public sealed class GroupPolicy {
                public const String Default = "default";

                public const String Custom = "custom";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //GroupPolicy


            [JavaFlags(57)]
            public sealed class TitlePolicy {
                public const String None = "none";

                public const String Normal = "normal";

                public const String Clickable = "clickable";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //TitlePolicy


            [JavaFlags(57)]
            public sealed class TitleAlignment {
                public const String Left = "left";

                public const String Center = "center";

                public const String Right = "right";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //TitleAlignment


            /// <summary>
            /// Three click values, separate from the leftClickPolicy and rightClickPolicy tags
            /// above; nothing in this class links the strings to those ints.
            /// </summary>
            [JavaFlags(57)]
            public sealed class ClickPolicy {
                public const String LoadThumbnail = "loadthumbnail";

                public const String LoadGroup = "loadgroup";

                public const String SetSpyData = "setspydata";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					return base.MemberwiseClone(); 
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                } //ToString
            } //ClickPolicy

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				return base.MemberwiseClone(); 
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            } //ToString
        } //Model


        /// <summary>
        /// Holds the loaded infoset and the tag lookup that every Model tag goes through. Its
        /// static field instance is set once, by the type initializer.
        /// </summary>
        [JavaFlags(57)]
        public sealed class Infoset {
            /// <summary>
            /// Passed to XmlInfoset.load as the prefix, and it matches the 'thumbnailbar:' start of
            /// each nested data set Name in Model.
            /// </summary>
            public const String prefix = "thumbnailbar";

            // Under the mirror bar's namespace (the one the 2D protocol names), so whichever bar comes first loads it for both.
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(lornevia.application.mirror.ui.thumbnailbar.ThumbnailBar.Infoset.klass(), prefix, "ThumbnailBarInfoset.xml");

            /// <summary>
            /// Wraps this class's CLR type as a java.lang.Class through the J# runtime's
            /// Class.FromType.
            /// </summary>
            [JavaFlags(8)]
            public static java.lang.Class klass() {
				return java.lang.Class.FromType(typeof(Infoset));
            } //klass


            [JavaFlags(8)]
            static public void  init() {
            } //init


            /// <summary>
            /// Resolves a name to its int tag in two steps: getAttributeDefinition(name) on the
            /// loaded infoset, then getTag on the returned definition. Reading instance here starts
            /// Infoset's type initializer if it has not yet run, so the XML load finishes before
            /// the first lookup.
            /// </summary>
            public static int  tag(System.String name) {
                return Infoset.instance.getAttributeDefinition(name).getTag();
            } //tag

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				return base.MemberwiseClone(); 
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            } //ToString
        } //Infoset

    } //ThumbnailBar
} //lornevia.application.ui.thumbnailbar
