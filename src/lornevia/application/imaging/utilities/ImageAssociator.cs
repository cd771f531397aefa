/*
 * Links images from pairs of data views according to association records kept in a model data set.
 * The model arrives on the model port, and each association names an input pin, an output pin and
 * a list of xpaths on the unlimited data port. When both named pins carry views, each xpath that
 * picks exactly one attribute in the input image is handed to replaceData with the output image.
 * The output image is then stored as an aspect of the input image. Listeners on both ports and on
 * the model's sentry start this linking and undo it as wires or model attributes change, and
 * pinsIn records which input pins are currently linked.
 */
using System;
using System.ComponentModel;
using java.lang;
using java.util;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using StringBuffer = java.lang.StringBuffer;

namespace lornevia.application.imaging.utilities
{
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Actor;")]
    public partial class ImageAssociator : lornevia.core.PortalImpl, Actor
    {
        /// <summary>
        /// Holds an aspect key constant; each instance keeps a reference to the ImageAssociator
        /// that created it.
        /// </summary>
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(33)]
        public class AspectTypes
        {
            /// <summary>
            /// Same numeric value as Model.association.
            /// </summary>
            public const int image = 1695093296;
            public AspectTypes(lornevia.application.imaging.utilities.ImageAssociator _enclosing)
            {
                enclosing = _enclosing;
                if (_enclosing == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            /// <summary>
            /// Calls ObjectImpl.clone on this instance before returning the shallow copy made by
            /// base.MemberwiseClone.
            /// </summary>
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ImageAssociator enclosing;
        }

        /// <summary>
        /// Integer keys for reading the model data set; association is the key of the sequence
        /// attribute that holds one DataSet per association.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Model
        {
            /// <summary>
            /// Keys read from each association DataSet: pinIn and pinOut are pin names on the DATA
            /// port, and xpath holds the xpath strings.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(57)]
            public sealed class Association
            {
                public const int pinIn = 1695093297;
                public const int pinOut = 1695093298;
                public const int xpath = 1695093299;

                [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
                [com.ms.vjsharp.cor.JavaFlags(4227077)]
                public object MemberwiseClone()
                {
                    com.ms.vjsharp.lang.ObjectImpl.clone(this);
                    return base.MemberwiseClone();
                }

                [com.ms.vjsharp.cor.JavaFlags(4227073)]
                public override string ToString()
                {
                    return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
                }
            }

            public const int association = 1695093296;

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Describes the model's vocabulary, loaded once from the ImageAssociatorInfoset.xml
        /// resource under the "imageassociator" prefix.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Infoset
        {
            public const string prefix = "imageassociator";

            /// <summary>
            /// Static initializer: the load runs when the Infoset class is initialized, and its
            /// result is shared by every ImageAssociator.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(Class.FromType(typeof(ImageAssociator)), prefix, "ImageAssociatorInfoset.xml");

            /// <summary>
            /// Empty body; the constructor calls it.
            /// </summary>
            public static void init()
            {
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Port names used with port(...); they must match the names in PORTS.
        /// </summary>
        public const string MODEL = "#ModelPort";
        public const string DATA = "#DataPort";

        /// <summary>
        /// The MODEL port accepts at most one DataSet wire, and the DATA port accepts any number of
        /// DataView wires.
        /// </summary>
        private static readonly lornevia.core.Port.Definition[] PORTS = new lornevia.core.Port.Definition[] {
            new lornevia.core.Port.Definition(MODEL, true, 1, new Class[] { Class.FromType(typeof(DataSet)) }),
            new lornevia.core.Port.Definition(DATA, false, lornevia.core.Port.Definition.Unlimited, new Class[] { Class.FromType(typeof(DataView)) }) };

        /// <summary>
        /// Listener that reacts when a model is wired to or unwired from the MODEL port.
        /// </summary>
        private Portal.Listener modelPortSink;

        /// <summary>
        /// Sentry that watches the connected model's data set; its qualifier accepts every
        /// candidate, and modelSink is notified of its state changes.
        /// </summary>
        private readonly DataSentry model;

        private readonly StateChangeListener modelSink;

        /// <summary>
        /// Listener that links or unlinks a single association when one of its pins on the DATA
        /// port is wired or unwired.
        /// </summary>
        private Portal.Listener dataPortSink;

        private Logger logger;

        /// <summary>
        /// Maps each linked input pin name to the xpath array used to link it. This lets
        /// disconnectAssociations undo links even when no model can be read.
        /// </summary>
        private Map pinsIn;

        /// <summary>
        /// Returns the wire of the MODEL port's first pin, or null when the port has no pins; the
        /// port definition allows at most one.
        /// </summary>
        public virtual DataSet getModel()
        {
            Port port = this.port(MODEL);
            DataSet model = (port.count() <= 0) ? null : ((DataSet)port.pin(0).wire());
            return model;
        }

        /// <summary>
        /// Swapping to the same reference does nothing. Otherwise the old model is disconnected
        /// before the new one is connected, and the MODEL port's listener reacts to these calls.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet oldModel = this.getModel();
            if (oldModel == model)
            {
                return;
            }
            else
            {
                if (oldModel != null)
                {
                    this.port(MODEL).disconnect(oldModel);
                }
                if (model != null)
                {
                    this.port(MODEL).connect(model);
                }
            }
        }

        /// <summary>
        /// The listeners and the sentry are all created before they are registered. The logger and
        /// pinsIn are assigned last, so no listener callback may be relied on during construction.
        /// </summary>
        public ImageAssociator() : base(PORTS)
        {
            this.modelPortSink = new ImageAssociator.ModelPortListener(this);
            this.model = new lornevia.data.model.DataDomainSentry(new ImageAssociator.AssociationQualifier(this));
            this.modelSink = new ImageAssociator.ModelStateListener(this);
            this.dataPortSink = new ImageAssociator.DataPortListener(this);
            this.port(MODEL).addListener(this.modelPortSink);
            this.port(DATA).addListener(this.dataPortSink);
            this.model.addListener(this.modelSink);
            lornevia.application.imaging.utilities.ImageAssociator.Infoset.init();
            this.logger = Log.getLogger(this);
            this.pinsIn = new HashMap();
        }

        /// <summary>
        /// Walks every association in the current model and tries to link each one; with no model,
        /// or no association attribute, nothing happens.
        /// </summary>
        private void connectAssociations()
        {
            DataSet model = this.getModel();
            if (model != null && model.contains(ImageAssociator.Model.association))
            {
                SequenceAttribute attr = (SequenceAttribute)model.@get(ImageAssociator.Model.association);
                Iterator it = attr.iterator();
                while (it.hasNext())
                {
                    DataSet association = (DataSet)it.next();
                    this.connectAssociation(association);
                }
            }
        }

        /// <summary>
        /// With no model, every input pin recorded in pinsIn is unlinked instead. The keys are
        /// copied into a new HashSet first because disconnectAssociation(String) removes entries
        /// from pinsIn while the loop runs.
        /// </summary>
        private void disconnectAssociations()
        {
            DataSet model = this.getModel();
            if (model == null)
            {
                HashSet set = new HashSet(this.pinsIn.keySet());
                Iterator it = set.iterator();
                while (it.hasNext())
                {
                    global::System.String pinIn = (string)it.next();
                    this.disconnectAssociation(pinIn);
                }
            }
            else if (model.contains(ImageAssociator.Model.association))
            {
                SequenceAttribute attr = (SequenceAttribute)model.@get(ImageAssociator.Model.association);
                Iterator it = attr.iterator();
                while (it.hasNext())
                {
                    DataSet association = (DataSet)it.next();
                    this.disconnectAssociation(association);
                }
            }
        }

        /// <summary>
        /// A null association is ignored.
        /// </summary>
        private void connectAssociation(DataSet association)
        {
            if (association == null)
            {
                return;
            }
            else
            {
                // Starts from an empty array, so a missing xpath attribute still links the images
                // and only skips the attribute copying.
                global::System.String[] xpaths = new global::System.String[0];
                if (association.contains(ImageAssociator.Model.Association.xpath))
                {
                    xpaths = (string[])association.@get(ImageAssociator.Model.Association.xpath).toArray();
                }
                if (xpaths == null || xpaths.Length == 0)
                {
                    logger.debug("No xpaths specified for image association.");
                }
                global::System.String pinIn = association.getStringAt(ImageAssociator.Model.Association.pinIn, 0, " ");
                global::System.String pinOut = association.getStringAt(ImageAssociator.Model.Association.pinOut, 0, " ");
                // Links only when both pin names exist on DATA and both pins carry non-null views;
                // otherwise the call has no effect and pinsIn is not changed.
                if ((port(DATA).contains(pinIn) && port(DATA).contains(pinOut)))
                {
                    DataView dvIn = ((DataView)port(DATA).pin(pinIn).wire());
                    if (dvIn != null)
                    {
                        DataView dvOut = ((DataView)port(DATA).pin(pinOut).wire());
                        if (dvOut != null)
                        {
                            this.associate(dvIn, dvOut, xpaths);
                            // Records the xpaths even when associate returned early because the
                            // input view had no image.
                            this.pinsIn.put(pinIn, xpaths);
                            logger.debug(new StringBuffer().append("Image from ").append(pinOut).append(" is added as an aspect to image ").
                                    append(pinIn).ToString());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlinks by the association's input pin name; a null association is ignored.
        /// </summary>
        private void disconnectAssociation(DataSet association)
        {
            if (association == null)
            {
                return;
            }
            else
            {
                global::System.String pinIn = association.getStringAt(ImageAssociator.Model.Association.pinIn, 0, " ");
                this.disconnectAssociation(pinIn);
            }
        }

        /// <summary>
        /// Removes the association aspect from the input view's image at DataPoint(0). The pinsIn
        /// entry is dropped only when that pin is wired and has an image; otherwise it stays.
        /// </summary>
        private void disconnectAssociation(global::System.String pinIn)
        {
            if (port(DATA).contains(pinIn))
            {
                DataView dvIn = ((DataView)port(DATA).pin(pinIn).wire());
                if (dvIn != null)
                {
                    DataNode image = dvIn.image(new DataPoint(0));
                    if (image != null)
                    {
                        image.aspects(image).remove(ImageAssociator.Model.association);
                        logger.debug(new StringBuffer().append("Image aspect of ").append(pinIn).append(" is removed").ToString());
                        pinsIn.remove(pinIn);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first association in model order whose pinIn or pinOut equals dvName. With
        /// associations {in=A, out=B} and {in=C, out=B}, wiring pin B finds only the first one, so
        /// only A is linked.
        /// </summary>
        private DataSet findAssociation(global::System.String dvName)
        {
            DataSet model = getModel();
            if (model != null && model.contains(ImageAssociator.Model.association))
            {
                SequenceAttribute attr = (SequenceAttribute)model.@get(ImageAssociator.Model.association);
                Iterator it = attr.iterator();
                while (it.hasNext())
                {
                    DataSet association = (DataSet)it.next();
                    global::System.String pinIn = association.getStringAt(ImageAssociator.Model.Association.pinIn, 0, " ");
                    global::System.String pinOut = association.getStringAt(ImageAssociator.Model.Association.pinOut, 0, " ");
                    // pinIn and pinOut from getStringAt must be non-null here, because Equals is
                    // called on them.
                    if (pinIn.Equals(dvName) || pinOut.Equals(dvName))
                    {
                        return association;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Works on the image at DataPoint(0) of each view; if the input view has no image, nothing
        /// is copied and no aspect is set.
        /// </summary>
        private void associate(DataView dvIn, DataView dvOut, global::System.String[] xpaths)
        {
            DataNode imgIn = dvIn.image(new DataPoint(0));
            if (imgIn == null)
            {
                return;
            }
            // The output image is not checked for null before it is passed to replaceData and
            // stored as the aspect.
            DataNode imgOut = dvOut.image(new DataPoint(0));
            if (xpaths != null && xpaths.Length > 0)
            {
                // Each xpath is tried on its own, so one bad xpath only logs a warning and the
                // remaining ones are still processed.
                for (int i = 0; i < xpaths.Length; i++)
                {
                    global::System.String xpath = xpaths[i];
                    DataEntity[] selection = imgIn.select(xpath);
                    // A null selection is skipped without a log entry.
                    if (selection != null)
                    {
                        // A selection of any size other than one is rejected. For example, an
                        // xpath that matches three entities logs "returned [3] attributes,
                        // ignoring."
                        if (selection.Length != 1)
                        {
                            logger.warning(new StringBuffer().append("The xpath [").append(xpath).append("] returned [").
                                    append(com.ms.vjsharp.lang.StringImpl.valueOf(selection.Length)).append("] attributes, ignoring.").ToString());
                        }
                        else if (!(selection[0] is DataAttribute))
                        {
                            logger.warning(new StringBuffer().append("The xpath [").append(xpath).append("] did not return an attribute.").ToString());
                        }
                        else
                        {
                            // The single selected attribute and its xpath are passed to
                            // replaceData together with the output image.
                            DataAttribute da = (DataAttribute)selection[0];
                            this.replaceData(imgOut, xpath, da);
                        }
                    }
                }
            }
            // Clears any earlier link, then stores the output image under the association key in
            // the input image's aspects.
            imgIn.aspects(imgIn).remove(ImageAssociator.Model.association);
            imgIn.aspects(imgIn).set(ImageAssociator.Model.association, imgOut);
        }

        /// <summary>
        /// True only when the input pin's image already has, as its association aspect, the very
        /// same node (reference equality) as the output pin's image at DataPoint(0).
        /// </summary>
        private bool sameOutPort(global::System.String pinIn, global::System.String pinOut)
        {
            if (port(DATA).contains(pinIn) && port(DATA).contains(pinOut))
            {
                DataView dvIn = ((DataView)port(DATA).pin(pinIn).wire());
                if (dvIn != null)
                {
                    DataNode image = (dvIn.image(new DataPoint(0)));
                    if (image != null)
                    {
                        DataNode outImage = ((DataNode)image.aspects(image).@get(ImageAssociator.Model.association));
                        if (outImage != null)
                        {
                            DataView dvOut = ((DataView)port(DATA).pin(pinOut).wire());
                            if (dvOut != null)
                            {
                                DataNode dvOutnode = dvOut.image(new DataPoint(0));
                                if (dvOutnode == outImage)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Compares the given xpaths with those recorded for pinIn, element by element and in
        /// order. Arrays of different length compare unequal, and the recorded array is read from
        /// pinsIn without a null check.
        /// </summary>
        private bool sameXpaths(global::System.String pinIn, string[] xpaths)
        {
            bool result = true;
            string[] pinsInXpaths = ((string[])pinsIn.get(pinIn));
            if (pinsInXpaths.Length == xpaths.Length)
            {
                for (int i = 0; i < xpaths.Length; i++)
                {
                    if (!pinsInXpaths[i].Equals(xpaths[i]))
                    {
                        result = false;
                        break;
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public override object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Keeps the model sentry and the association links in step with what is wired to the MODEL
        /// port.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class ModelPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                // A pin without a wire is ignored.
                DataSet model = (DataSet)pin.wire();
                if (model == null)
                {
                    return;
                }
                else
                {
                    // The sentry is pointed at the new model before the associations are linked.
                    enclosing.model.setDataSet(model);
                    enclosing.connectAssociations();
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // The links are removed while the model may still be readable, and only then is
                // the sentry detached. If getModel already returns null here, the pinsIn keys are
                // used instead.
                enclosing.disconnectAssociations();
                enclosing.model.setDataSet((DataSet)null);
            }

            public ModelPortListener(ImageAssociator _enclosing)
            {
                enclosing = _enclosing;
                if (_enclosing == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private ImageAssociator enclosing;
        }

        /// <summary>
        /// Qualifier for the model sentry: belongs returns true for every candidate and parent, so
        /// no data set is filtered out.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class AssociationQualifier : DataDomainSentry.Qualifier
        {
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }

            public AssociationQualifier(ImageAssociator _enclosing)
            {
                enclosing = _enclosing;
                if (_enclosing == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private ImageAssociator enclosing;
        }

        /// <summary>
        /// Reacts to changes seen by the model sentry by calling reconcile on the enclosing
        /// instance.
        /// </summary>
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class ModelStateListener : StateChangeListener
        {
            public virtual void occurred(object source, StateChangeEvent e)
            {
                // reconcile runs once for each AttributeStateChange in the event, so an event
                // holding three attribute changes calls it three times; other change types are
                // ignored.
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.@get(i) is AttributeStateChange)
                    {
                        enclosing.reconcile();
                    }
                }
            }

            public ModelStateListener(ImageAssociator _enclosing)
            {
                enclosing = _enclosing;
                if (_enclosing == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private ImageAssociator enclosing;
        }

        /// <summary>
        /// Relinks or unlinks the association that names a pin when that pin on the DATA port gains
        /// or loses its wire.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [com.ms.vjsharp.cor.InnerAttribute]
        public class DataPortListener : Portal.Listener
        {
            public virtual void connected(Pin pin)
            {
                // Only the first association naming the pin, as either input or output, is linked;
                // a pin that no association names is ignored.
                DataSet association = enclosing.findAssociation(pin.name());
                if (association != null)
                {
                    enclosing.connectAssociation(association);
                }
            }

            public virtual void disconnected(Pin pin)
            {
                // Unlinking always works through the association's input pin, even when the pin
                // that lost its wire is the output pin.
                DataSet association = enclosing.findAssociation(pin.name());
                if (association != null)
                {
                    enclosing.disconnectAssociation(association);
                }
            }

            public DataPortListener(ImageAssociator _enclosing)
            {
                enclosing = _enclosing;
                if (_enclosing == null)
                {
                    com.ms.vjsharp.lang.ObjectImpl.getClass(_enclosing);
                }
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }

            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [EditorBrowsable(EditorBrowsableState.Never)]
            private ImageAssociator enclosing;
        }
    }
}
