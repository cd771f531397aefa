/*
 * Defines the data drop portal contract and adds a Windows Forms subclass that lets viewers accept
 * drag-and-drop of data sources. The interface holds name constants: port names, plus model
 * attribute tags resolved at class load from an infoset read from "DataDropInfoset.xml" under the
 * "datadrop" prefix. The model template is loaded once, cached in a one-slot array, and a copy is
 * handed out on each call. DataDropCLR subscribes its DragEnter and DragDrop handlers when a
 * FormsViewer is added and unsubscribes them when it is removed. A drag is accepted only for a
 * DataSource whose thumbnail pin has no connected output and which validData allows; the drop
 * itself goes to updateOutputThumbnailPin.
 */
using System;
using System.Windows.Forms;
using com.ms.vjsharp.lang;
using com.ms.vjsharp.cor;
using System.Drawing.Printing;


using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging;
using lornevia.imaging.viewer;
using lornevia.imaging.protocol;
using lornevia.application.imaging;
using lornevia.application.mirror.ui;
using lornevia.util;

namespace lornevia.application.telleren.ui.datadrop
{
   /// <summary>
   /// The portal contract, with its port names and model vocabulary kept as nested classes so
   /// callers refer to them by constant instead of by literal.
   /// </summary>
   [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal;")]
   [com.ms.vjsharp.cor.JavaInterface()]
   public interface DataDrop : Portal
   {
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Ports
        {
            /// <summary>
            /// Port names are fixed string keys, each beginning with "#".
            /// </summary>
            public const String MODEL = "#ModelPort";
            public const String THUMBNAILBAR = "#ThumbnailBarPort";
            public const String VIEWER = "#ViewerPort";
            public const String COMPOSER = "#ComposerPort";
            public Ports()
            {
            }
            /// <summary>
            /// Hides Object.MemberwiseClone with a public version that calls ObjectImpl.clone(this)
            /// first and then returns the runtime's shallow field copy.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public Object MemberwiseClone()
            { ObjectImpl.clone(this); return base.MemberwiseClone(); }
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override String ToString()
            { return ObjectImpl.jloToString(this); }
        }
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Model
        {
            private const int name = 1074221056;
            /// <summary>
            /// Each tag is found by name in Infoset.instance, so the first use of Model runs
            /// Infoset's static initializer, which loads the infoset XML before any lookup.
            /// </summary>
            public static readonly int viewer = DataDrop.Model.Infoset.tag("viewer");
            public static readonly int dataDropUpdated = DataDrop.Model.Infoset.tag("dataDropUpdated");
            /// <summary>
            /// A one-element array serves as both the lazily filled cache slot and the lock object.
            /// </summary>
            private static readonly DataSet[] _template = new DataSet[1];
            [com.ms.vjsharp.cor.JavaFlags(25)]
            public static DataSet template()
            { lock(_template) { if (_template[0] == null) _template[0] = Preference.getTemplate(DataDrop.Model.Infoset.klass(), "DataDrop.template", "DataDrop.graft", "datadrop.xml") as DataSet; } return (DataSet)_template[0].copy(); }
            public Model()
            {
            }
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public Object MemberwiseClone()
            { ObjectImpl.clone(this); return base.MemberwiseClone(); }
            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override String ToString()
            { return ObjectImpl.jloToString(this); }
            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Viewer
            {
                /// <summary>
                /// prefix() returns "datadrop", so Name evaluates to "datadrop:Viewer".
                /// </summary>
                public static readonly String Name = DataDrop.Model.Infoset.prefix() + ":Viewer";
                public static readonly int viewerPin = DataDrop.Model.Infoset.tag("viewerPin");
                public static readonly int outputPin = DataDrop.Model.Infoset.tag("outputPin");
                public static readonly int dataPin = DataDrop.Model.Infoset.tag("dataPin");
                public Viewer()
                {
                }
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public Object MemberwiseClone()
                { ObjectImpl.clone(this); return base.MemberwiseClone(); }
                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override String ToString()
                { return ObjectImpl.jloToString(this); }
            }
            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Infoset
            {
                /// <summary>
                /// Its initializer calls klass() and prefix(); the tag() calls above rely on this
                /// field being set first.
                /// </summary>
                public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "DataDropInfoset.xml");
                [com.ms.vjsharp.cor.JavaFlags(25)]
                public static String prefix()
                {
                    return "datadrop";
                }
                [com.ms.vjsharp.cor.JavaFlags(8)]
                public static java.lang.Class klass()
                {
                    return java.lang.Class.FromType(typeof(DataDrop.Model.Infoset));
                }
                [com.ms.vjsharp.cor.JavaFlags(10)]
                public static int tag(String name)
                {
                    // The tag is read from the attribute definition whose name matches the
                    // argument, such as "viewerPin".
                    return instance.getAttributeDefinition(name).getTag();
                }
                public Infoset()
                {
                }
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                public Object MemberwiseClone()
                { ObjectImpl.clone(this); return base.MemberwiseClone(); }
                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override String ToString()
                { return ObjectImpl.jloToString(this); }
            }
        }
   }

    public class DataDropCLR : DataDropCore
    {
        public DataDropCLR() : base() { }

        [JavaFlags(4)]
        public override void addViewer(Viewer viewer)
        {
            base.addViewer(viewer);

            if (viewer is FormsViewer)
            {
                FormsViewer formsViewer = (FormsViewer)viewer;
                // Without AllowDrop the control raises no drag events, so the handlers below would
                // never run.
                formsViewer.AllowDrop = true;
                formsViewer.DragEnter += new DragEventHandler(viewerDragEnter);
                formsViewer.DragDrop += new DragEventHandler(viewerDragDrop);
            }
        }

        [JavaFlags(4)]
        public override void removeViewer(Viewer viewer)
        {
            base.removeViewer(viewer);

            if (viewer is FormsViewer)
            {
                FormsViewer formsViewer = (FormsViewer)viewer;
                // A new delegate for the same target and method compares equal, so this removes
                // the handler that addViewer attached.
                formsViewer.DragEnter -= new DragEventHandler(viewerDragEnter);
                formsViewer.DragDrop -= new DragEventHandler(viewerDragDrop);
            }
        }

        public virtual void viewerDragEnter(Object sender, DragEventArgs e)
        {
            // Checks for the named "DataSource" format before reading the object, so drags of
            // other data leave Effect untouched.
            if (e.Data.GetDataPresent("DataSource"))
            {
                IDataObject iData = e.Data;
                Object obj = iData.GetData("DataSource");
                if (obj is DataSource)
                {
                    DataSource ds = (DataSource)obj;

                    if (!(sender is FormsViewer))
                        return;
                    FormsViewer viewer = (FormsViewer)sender;

                    String pin = getThumbnailPin(ds);
                     // If the source's thumbnail pin already has a connected output, the handler
                     // returns without setting Effect, so this viewer does not offer Copy for it.
                     if (isOutputConnected(pin))
                        return;

                    if (validData(viewer, ds))
                    {
                        // Copy is the only effect this handler sets, and only after both the pin
                        // check and validData pass.
                        e.Effect = DragDropEffects.Copy;
                        return;
                    }
                    return;
                }
               
            }
        }

        public virtual void viewerDragDrop(Object sender, DragEventArgs e)
        {
            IDataObject iData = e.Data;
            // There is no GetDataPresent check here; when the format is absent the result fails
            // the is-test and control goes to the else branch.
            Object obj = iData.GetData("DataSource");
            if(obj is DataSource) {
                DataSource ds = (DataSource)obj;

                if (!(sender is FormsViewer))
                    return;
                FormsViewer viewer = (FormsViewer)sender;

                // The drop is passed to the base class to bind the source to the viewer's output
                // thumbnail pin.
                updateOutputThumbnailPin(viewer, ds);
            }
            else
            {
                LocaleResourceManager localeRes = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                String message = localeRes.getStringResource(typeof(DataDropCLR).Module.Assembly, "lornevia.application.mirror.ui.datadrop.resources.UIdatadropRes", "DataErrorMsg");
            }
        }
        
        /// <summary>
        /// Exposes the inherited currentComposer field for read access.
        /// </summary>
        public virtual Composer getCurrentComposer()
        {
            return currentComposer;
        }

        /// <summary>
        /// Exposes the inherited currentDataView field for read access.
        /// </summary>
        public virtual DataView getCurrentDataView()
        {
            return currentDataView;
        }

    }
}
