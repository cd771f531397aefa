using System;

using com.ms.vjsharp.cor;

using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.ui.thumbnailbar.events;

namespace lornevia.application.ui.thumbnailbar {
    /// <summary>
    /// Lists the three Java super-interfaces for the J# runtime. The leading count must equal the
    /// number of names that follow.
    /// </summary>
    [JavaInterfaces("3;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Viewable;")]
    [JavaInterface()]
    public interface ThumbnailBar : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Viewable {
        /// <summary>
        /// Registers a listener for thumbnail bar events.
        /// </summary>
        void addListener(ThumbnailBarListener listener);

        /// <summary>
        /// Unregisters a listener added with addListener.
        /// </summary>
        void removeListener(ThumbnailBarListener listener);

        /// <summary>
        /// Selects every thumbnail in the given group.
        /// </summary>
        void selectThumbnailGroup(ThumbnailGroup thumbnailGroup);

        /// <summary>
        /// Selects a single thumbnail.
        /// </summary>
        void selectThumbnail(Thumbnail thumbnail);

        /// <summary>
        /// Returns the current thumbnail groups as a Java list.
        /// </summary>
        java.util.List getThumbnailGroups();

        /// <summary>
        /// Returns the thumbnails tied to the given output data set; with
        /// multipleOutputsPerThumbnail, several outputs may map to one thumbnail.
        /// </summary>
        java.util.List getThumbnailsFromOutput(DataSet outputModel);

        /// <summary>
        /// Comparator used to order thumbnails.
        /// </summary>
        java.util.Comparator getComparator();

        /// <summary>
        /// Returns the output model bound to the named pin.
        /// </summary>
        DataSet getOutputModelForPin(String pin);

        [JavaFlags(57)]
        public sealed class Ports {
            /// <summary>
            /// Names of the connection points; the strings are the keys used to address each port.
            /// </summary>
            public const String MODEL = "#ModelPort";

            public const String INPUT = "#InputPort";

            public const String OUTPUT = "#OutputPort";

            public const String THUMBNAIL = "#ThumbnailPort";

            public const String SELECTOR = "#CustomSelectorPort";

            public const String GROUP = "#CustomGroupPort";

            public const String SPY = "#SpyPort";

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				// The J# clone check runs before the shallow copy, so the declared
				// CloneNotSupportedException surfaces here and not after a copy is made.
				System.Object tempObject; 
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				tempObject = base.MemberwiseClone(); 
				return tempObject;
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				System.String thisString;
				// Uses the Java-style Object.toString of the J# runtime so the text matches what
				// Java callers expect.
				thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return thisString;
            } //ToString
        } //Ports


        [JavaFlags(57)]
        public sealed class Pins {
            /// <summary>
            /// Pin name used with the spy port and the SetSpyData click policy.
            /// </summary>
            public const String SPY_PIN = "spy";

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				System.Object tempObject; 
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				tempObject = base.MemberwiseClone(); 
				return tempObject;
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				System.String thisString;
				thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return thisString;
            } //ToString
        } //Pins


        [JavaFlags(57)]
        public sealed class Model {
            public static readonly String Name = "ThumbnailBarModel";

            /// <summary>
            /// Index constants into the model's attributes. Reordering or inserting attributes in
            /// nz shifts every index after the change, so keep the two lists in step.
            /// </summary>
            public static readonly int locationInSource = 0;

            public static readonly int leftClickPolicy = 1;

            public static readonly int rightClickPolicy = 2;

            public static readonly int allowGroupButton = 3;

            public static readonly int initialPolicy = 4;

            public static readonly int groupPolicy = 5;

            public static readonly int titlePolicy = 6;

            public static readonly int highlightColor = 7;

            public static readonly int selectedColor = 8;

            public static readonly int tooltip = 9;

            public static readonly int groupTitle = 10;

            public static readonly int titleAlignment = 11;

            public static readonly int sopInstanceUid = 12;

            public static readonly int multipleOutputsPerThumbnail = 13;

            public static readonly int multipleSelection = 14;

            public static readonly int applyAutoWindow = 15;

            public static readonly int displayState = 16;

            private static DataSet nz;
            /// <summary>
            /// Port keys are the .NET string hash codes of the port names, computed at type
            /// initialisation. Compare them only within the running process and do not persist
            /// them, since String.GetHashCode is not guaranteed stable across runtimes.
            /// </summary>
            public static readonly int output = ThumbnailBar.Model.Output.Name.GetHashCode();

            public static readonly int display = ThumbnailBar.Model.Display.Name.GetHashCode();

            public static readonly int thumbnail = ThumbnailBar.Model.Thumbnail.Name.GetHashCode();

            public static readonly int output2sop = ThumbnailBar.Model.Output2Sop.Name.GetHashCode();


            [JavaFlags(25)]
            public static DataSet template() {
				// Hands out a copy so each caller can change its own model without altering the
				// shared one in nz; its defaults are those of the infoset's empty data set.
				if (nz == null)
					nz = new DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);
				return new DataSet(nz);
            } //template


            [JavaFlags(57)]
            public sealed class Output {
                /// <summary>
                /// Same string as Ports.OUTPUT; both must change together so lookups by either name
                /// still match.
                /// </summary>
                public static readonly String Name = "#OutputPort";

                /// <summary>
                /// Attribute indexes for entries on the output port, counted from 0 within this
                /// port.
                /// </summary>
                public static readonly int inputPin = 0;

                public static readonly int outputPin = 1;

                public static readonly int thumbnailPin = 2;

                public static readonly int active = 3;

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //Output


            [JavaFlags(57)]
            public sealed class Output2Sop {
                public static readonly String Name = "#Output2SopPort";

                public static readonly int sop = ThumbnailBar.Model.Output.Name.GetHashCode();

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //Output2Sop


            [JavaFlags(57)]
            public sealed class Display {
                public static readonly String Name = "#DisplayPort";

                /// <summary>
                /// Attribute indexes for entries on the display port.
                /// </summary>
                public static readonly int group = 0;

                public static readonly int division = 1;

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //Display


            [JavaFlags(57)]
            public sealed class Thumbnail {
                /// <summary>
                /// Same string as Ports.THUMBNAIL; keep the two in step.
                /// </summary>
                public static readonly String Name = "#ThumbnailPort";

                /// <summary>
                /// Attribute indexes for each thumbnail entry; groupNumber and numberInGroup place
                /// a thumbnail inside its group.
                /// </summary>
                public static readonly int thumbnailPin = 0;

                public static readonly int inputPin = 1;

                public static readonly int groupNumber = 2;

                public static readonly int numberInGroup = 3;

                public static readonly int selected = 4;

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //Thumbnail


            /// <summary>
            /// Accepted values for initialPolicy, which decides the first layout; the model
            /// defaults to BestFit.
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
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //InitialPolicy


            /// <summary>
            /// Accepted values for groupPolicy; the model default is null, so neither value is set
            /// initially.
            /// </summary>
            [JavaFlags(57)]
            public sealed class GroupPolicy {
                public const String Default = "default";

                public const String Custom = "custom";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //GroupPolicy


            /// <summary>
            /// Accepted values for titlePolicy; the model defaults to None.
            /// </summary>
            [JavaFlags(57)]
            public sealed class TitlePolicy {
                public const String None = "none";

                public const String Normal = "normal";

                public const String Clickable = "clickable";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //TitlePolicy


            /// <summary>
            /// Accepted values for titleAlignment; the model default is null.
            /// </summary>
            [JavaFlags(57)]
            public sealed class TitleAlignment {
                public const String Left = "left";

                public const String Center = "center";

                public const String Right = "right";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //TitleAlignment


            /// <summary>
            /// Accepted values for leftClickPolicy and rightClickPolicy; both default to null in
            /// the model.
            /// </summary>
            [JavaFlags(57)]
            public sealed class ClickPolicy {
                public const String LoadThumbnail = "loadthumbnail";

                public const String LoadGroup = "loadgroup";

                public const String SetSpyData = "setspydata";

                [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [JavaFlags(4227077)]
                public new System.Object MemberwiseClone() {
					System.Object tempObject; 
					com.ms.vjsharp.lang.ObjectImpl.clone(this); 
					tempObject = base.MemberwiseClone(); 
					return tempObject;
                } //MemberwiseClone


                [JavaFlags(4227073)]
                public override System.String ToString() {
					System.String thisString;
					thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
					return thisString;
                } //ToString
            } //ClickPolicy

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				System.Object tempObject; 
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				tempObject = base.MemberwiseClone(); 
				return tempObject;
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				System.String thisString;
				thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return thisString;
            } //ToString
        } //Model


        [JavaFlags(57)]
        public sealed class Infoset {
            /// <summary>
            /// Prefix for this infoset's attribute names.
            /// </summary>
            public const String prefix = "thumbnailbar";

            public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);

            [JavaFlags(8)]
            public static java.lang.Class klass() {
				return java.lang.Class.FromType(typeof(Infoset));
            } //klass


            [JavaFlags(8)]
            static public void  init() {
            } //init


            public static int  tag(System.String name) {
                // Looks up the tag of the named attribute definition in the infoset instance.
                return Infoset.instance.getAttributeDefinition(name).getTag();
            } //tag

            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public new System.Object MemberwiseClone() {
				System.Object tempObject; 
				com.ms.vjsharp.lang.ObjectImpl.clone(this); 
				tempObject = base.MemberwiseClone(); 
				return tempObject;
            } //MemberwiseClone


            [JavaFlags(4227073)]
            public override System.String ToString() {
				System.String thisString;
				thisString = com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
				return thisString;
            } //ToString
        } //Infoset

    } //ThumbnailBar
} //lornevia.application.ui.thumbnailbar
