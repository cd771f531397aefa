/*
 * Turns the current image, volume and tissue into coloured overlay images for planar reformats,
 * and publishes the input images and their overlays as two viewlets on the output port. Input
 * images arrive one by one through OverlayActivationSet, and those that pass overlayable are kept
 * in original. Volume-currency events and several data sentries track the current image, image
 * geometry, volume and tissue. Whenever canActivate (model, input view, viewer and a valid active
 * set) stops agreeing with the activated flag, activate or deactivate builds or tears down one
 * OverlayImage per kept image. Each OverlayImage is stored in overlayImages under the SopReference
 * aspect of its source image, and listeners push colour, opacity, volume and tissue changes into
 * every stored overlay.
 */
using System;
using lornevia.data.model;
using lornevia.data;
using lornevia.imaging.viewer;
using lornevia.imaging.volume;
using lornevia.core;
using java.util;
using lornevia.data.dicom;

namespace lornevia.imaging.overlay
{
    public partial class TissueOverlay : PortalImpl, Actor, lornevia.util.AtomicUpdateable, VolumeCurrencyAttachable, Context
    {
        /// <summary>
        /// Attribute tags read from the volume, tissue, geometry and image datasets. They are also
        /// used to filter attribute change events, so that only changes that can alter canActivate
        /// or overlayable lead to re-evaluation.
        /// </summary>
        private const int RenderMethod = 537350416;
        private const int RenderCutawayPlane = 537350761;
        private const int TissueCutawayPlane = 537350789;
        private const int ClassificationLUTSequence = 537350793;
        private const int ClassificationLUTData = 537350792;
        private const int PixelSpacing = 537350407;
        private const int PhotometricInterpretation = 537350473;
        private const int ImageType = 524296;
        /// <summary>
        /// Aspect keys read through context(). TissueListener compares aspect tags against the
        /// literal 2, which is the same value as ClassificationAspect.
        /// </summary>
        private const int ClassificationAspect = 2;
        private const int StackTransformAspect = 21;
        private const int VOILUTFunction = 536940663;
        private const int WindowCenter = 2625616;
        private const int WindowWidth = 2625617;
        private const int VOILUTSequence = 2634000;
        private const int OverlayList = 1074221063;
        private const int OverlayName = 1074221056;

        /// <summary>
        /// original holds the input images admitted by overlayable, and processed holds the node of
        /// each live OverlayImage. The constructor connects them to output pins "0" and "1".
        /// </summary>
        private readonly DataViewlet original;
        private readonly DataViewlet processed;
        /// <summary>
        /// Holds the model dataset from the #Model port. While it is null, canActivate is false and
        /// beginUpdate/endUpdate throw.
        /// </summary>
        private DataSentry modelSentry;
        private StateChangeListener modelListener;
        private Viewer viewer;
        /// <summary>
        /// These sentries hold the current image, its geometry, the volume and the tissue, as set
        /// by occurred or cleared by detached. The constructor gives listeners to the geometry,
        /// volume and tissue sentries.
        /// </summary>
        private DataSentry activeImage;
        private DataSentry activeImageGeometry;
        private DataSentry activeVolume;
        private DataSentry activeTissue;
        private readonly StateChangeListener imageListener;
        private readonly StateChangeListener geometryListener;
        private readonly StateChangeListener volumeListener;
        private readonly StateChangeListener tissueListener;
        private readonly Portal.Listener modelPortSink;
        /// <summary>
        /// Adopted from the single #Input pin on the first OverlayActivationSet.activate call. It
        /// is cleared once no input pins remain, and canActivate requires it.
        /// </summary>
        private DataView inputDataView;
        /// <summary>
        /// Maps the SopReference stored as an aspect on each original image to its OverlayImage.
        /// activateImage adds entries and deactivateImage removes them, so the map is empty
        /// whenever activated is false.
        /// </summary>
        private Hashtable overlayImages;
        private ActivationSet activationSet;
        private StateChangeListener imageChangeListener;
        private readonly Portal.Listener outputPortSink;
        /// <summary>
        /// Starts in user mode with DEFAULT_COLOUR. updateModel later changes both from the model's
        /// colourMode and userColour attributes.
        /// </summary>
        private bool userColourMode;
        private java.awt.Color userColour;
        /// <summary>
        /// Set at the end of activate and cleared at the start of deactivate. The listeners compare
        /// it with canActivate to decide which of the two to call.
        /// </summary>
        private bool activated;
        private const string DEFAULT_COLOUR = "red";
        private OverlayColour colour;
        private OverlayOpacity opacity;
        private readonly OverlayOpacity.Listener opacityListener;
        /// <summary>
        /// The #Model port takes a DataSet, the #Input port takes a DataView, and the #Output port
        /// carries DataViewlets.
        /// </summary>
        private static readonly Port.Definition[] DEFN = new Port.Definition[] {
            new Port.Definition(Ports.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }),
            new Port.Definition(Ports.INPUT, false, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataView)) }),
            new Port.Definition(Ports.OUTPUT, false, 2, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataViewlet)) }) };
        private ContextAspectFactory myContext;
        /// <summary>
        /// Registered in context() by the constructor through factory(). It creates an
        /// OverlayAspect for the moniker "OverlayImage".
        /// </summary>
        public static readonly ContextAspect.Factory aspectFactory = new OverlayAspectFactory();

        public class Operation
        {
            public const String Name = "TissueOverlay";
            public const String Path = "PixelMarshaller";
            public Operation() { }
        }

        public sealed class Ports
        {
            public const String MODEL = "#Model";
            public const String INPUT = "#Input";
            public const String OUTPUT = "#Output";
            public Ports() { }
        }
        public sealed class Infoset
        {
            public static void init() { }
            public const String prefix = "overlay";
            public Infoset() { }
        }
        public sealed class Model
        {
            /// <summary>
            /// Returns a copy, so a caller such as ModelPortSink can remove attributes from it
            /// without altering the shared _template.
            /// </summary>
            public static DataSet template()
            {
                return (DataSet)_template.copy();
            }
            public const String Name = "overlay:Overlay";
            public const int colourMode = 1074222640;
            public const int userColour = 1074222641;
            public const int topOpacity = 1074222642;
            public const int opacityWeightMode = 1074222643;
            public const int overlay = 1074222644;
            private static readonly DataSet _template = ContextBroker.infospace().createDataSet(Name);
            public Model() { }
        }
        public sealed class OverlayContext
        {
            public sealed class Image
            {
                /// <summary>
                /// The aspect tag under which OverlayActivationSet stores a SopReference on each
                /// admitted image. activateImage and deactivateImage look images up in
                /// overlayImages by that reference.
                /// </summary>
                public static int sopReference;
                public Image() { }
            }
            public OverlayContext() { }
        }

        // Constructor
        public TissueOverlay() : this((ContextAspectFactory)(Object)null) { }
        /// <summary>
        /// Binds the named context through ContextBroker before delegating to the main constructor.
        /// </summary>
        public TissueOverlay(string context) : this((ContextAspectFactory)(Object)ContextBroker.bindToObject(context)) { }
        /// <summary>
        /// The order matters. opacity and colour must exist before setColour, and the two internal
        /// viewlets are connected to #Output before OutputPortSink is added, so its throwing
        /// handlers do not fire for them. Listeners are attached last, after all the state they
        /// read exists.
        /// </summary>
        public TissueOverlay(ContextAspectFactory context) : base(DEFN)
        {
            this.original = new DataViewlet();
            this.processed = new DataViewlet();
            this.modelSentry = new DataSentry();
            this.modelListener = new ModelListener(this);
            this.activeImage = new DataSentry();
            this.activeImageGeometry = new DataSentry();
            this.activeVolume = new DataSentry();
            this.activeTissue = new DataSentry();
            this.imageListener = new ImageListener(this);
            this.geometryListener = new GeometryListener(this);
            this.volumeListener = new VolumeListener(this);
            this.tissueListener = new TissueListener(this);
            this.modelPortSink = new ModelPortSink(this);
            this.inputDataView = null;
            this.overlayImages = new Hashtable();
            this.activationSet = new OverlayActivationSet(this, port("#Input"));
            this.imageChangeListener = new ImageChangeListener(this);
            this.outputPortSink = new OutputPortSink(this);
            this.userColourMode = true;
            this.userColour = ImagingUtility.toColor(DEFAULT_COLOUR);
            this.colour = null;
            this.opacity = null;
            this.opacityListener = new OpacityListener(this);


            // The parameterless constructor arrives here with null and falls back to the
            // "#VolumeContext" binding.
            if (context == null)
                context = (ContextAspectFactory)(Object)ContextBroker.bindToObject("#VolumeContext");

            this.myContext = context;

            this.context().add(factory());

            opacity = new OverlayOpacity(context);
            colour = new OverlayColour(context);

            // At this point userColourMode is true, so this pushes the default user colour into
            // colour.
            setColour();

            port("#Model").addListener(modelPortSink);
            port("#Output").connect("0", original);
            port("#Output").connect("1", processed);
            port("#Output").addListener(outputPortSink);
            modelSentry.addListener(modelListener);
            activeImageGeometry.addListener(geometryListener);
            activeVolume.addListener(volumeListener);
            activeTissue.addListener(tissueListener);
            opacity.addListener(opacityListener);
        }

        /// <summary>
        /// All four conditions must hold. For example, with a model, an input view and a viewer but
        /// the tissue cleared, validActiveSet fails and the overlay stays or becomes inactive.
        /// </summary>
        private bool canActivate()
        {
            if (modelSentry.getDataSet() == (DataSet)null)
                return false;
            if (inputDataView == (DataView)null)
                return false;
            if (!validActiveSet())
                return false;
            return viewer != (Viewer)null;
        }

        public virtual DataSet getModel()
        {
            DataSet model = modelSentry.getDataSet();

            return model;
        }
        /// <summary>
        /// Passing the current model does nothing. Otherwise the old model is disconnected from
        /// #Model before the new one is connected, and ModelPortSink turns these into resetModel
        /// and initModel, in that order.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet@oldModel = getModel();

            if (model == oldModel)
                return;
            if (@oldModel != (DataSet)null)
                port("#Model").disconnect(@oldModel);
            if (model != (DataSet)null)
                port("#Model").connect(model);
        }

        /// <summary>
        /// Delegates batching of model changes to the sentry. Calls must be paired with endUpdate,
        /// and both throw IllegalStateException while no model is connected.
        /// </summary>
        public  virtual void beginUpdate()
        {
            if (modelSentry.getDataSet() == (DataSet)null)
                throw new java.lang.IllegalStateException();
            modelSentry.beginUpdate();
        }

        public  virtual void endUpdate()
        {
            if (modelSentry.getDataSet() == (DataSet)null)
                throw new java.lang.IllegalStateException();
            modelSentry.endUpdate();
        }

        /// <summary>
        /// Only the first Viewer that attaches is adopted; later Viewer pins are ignored while one
        /// is held. Adopting a viewer can complete the canActivate conditions, so activation is
        /// tried here.
        /// </summary>
        public virtual void attached(Pin pin)
        {
            if (pin.port().actor is Viewer && viewer == (Viewer)null)
            {
                viewer = (Viewer)pin.port().actor;
                colour.setViewer(viewer);

                if (canActivate())
                    activate();
            }
        }

        /// <summary>
        /// A pin from a Viewer other than the adopted one returns at once. Any other detach first
        /// tears down the overlays. For the adopted viewer it then clears the viewer, and for a
        /// non-Viewer actor it clears all four active sentries and pushes null volume and tissue to
        /// the opacity and the overlays.
        /// </summary>
        public virtual void detached(Pin pin)
        {
            if (pin.port().actor is Viewer && pin.port().actor != (Actor)viewer)
                return;

            if (isActivated())
                deactivate();

            if (pin.port().actor is Viewer && pin.port().actor == (Actor)viewer)
            {
                if (viewer == (Viewer)pin.port().actor)
                {
                    colour.setViewer(null);
                    viewer = null;
                }
            }
            else
            {
                activeVolume.setDataSet(null);
                activeImageGeometry.setDataSet(null);
                activeImage.setDataSet(null);
                activeTissue.setDataSet(null);
                setVolumeAndTissue();
            }
        }

        /// <summary>
        /// Handles each change in the event only when its dataset differs from the one the matching
        /// sentry already holds. An image change also selects the image's first volume:Geometry
        /// node as the geometry, or clears the geometry when the image is null. Colour, volume and
        /// tissue are refreshed once after the loop, and activation is then toggled if it disagrees
        /// with canActivate. For example, if the overlay is active and the tissue becomes null,
        /// deactivate runs.
        /// </summary>
        public virtual void occurred(Object sender, VolumeCurrencyChangeEvent e)
        {
            DataSet dataSet = null;
            for (int index = 0; index < e.size(); ++index)
            {
                CurrencyChange @object = e.get(index).change();
                dataSet = e.get(index).getDataSet();
                if (@object == CurrencyChange.Image && dataSet != activeImage.getDataSet())
                {
                    validateImage(dataSet);
                    activeImage.setDataSet(dataSet);
                    if (dataSet != null)
                        activeImageGeometry.setDataSet((DataSet)dataSet.select(".//volume:Geometry[1]")[0]);
                    else
                        activeImageGeometry.setDataSet(null);
                }
                else if (@object == CurrencyChange.Volume && dataSet != activeVolume.getDataSet())
                {
                    validateVolume(dataSet);
                    activeVolume.setDataSet(dataSet);
                }
                else if (@object == CurrencyChange.Tissue && dataSet != activeTissue.getDataSet())
                {
                    validateTissue(dataSet);
                    activeTissue.setDataSet(dataSet);
                }
            }

            setColour();
            setVolumeAndTissue();

            if (isActivated() != canActivate())
            {
                if (!isActivated())
                    activate();
                else
                    deactivate();
            }
        }

        public static ContextAspect.Factory factory()
        {
            return TissueOverlay.aspectFactory;
        }
        /// <summary>
        /// Only planar reformats (MPR) are overlaid: the render type is "REFORMAT" and the image
        /// type is not the curved one ("OTHER" as third value).
        /// </summary>
        private bool overlayable(DataNode image)
        {
            // Without this dataset the image is not overlayable.
            DataSet render3D = image.getDataSetAt(537350401, 0, null);
            if (render3D == (DataSet)null)
                return false;
            // Compared ignoring case; a missing attribute defaults to "" and so fails the test.
            if (!String.Equals(render3D.getStringAt(PhotometricInterpretation, 0, ""), "REFORMAT", StringComparison.OrdinalIgnoreCase))
                return false;
            return !String.Equals(image.getStringAt(ImageType, 2, ""), Image.curvedImageType[2], StringComparison.OrdinalIgnoreCase);
        }

        private void validateImage(DataSet image)
        {
        }

        private void validateVolume(DataSet volume)
        {
        }

        private void validateTissue(DataSet tissue)
        {
        }

        /// <summary>
        /// Requires all four active datasets to be present. A volume without a render method
        /// defaults to "UNSHADED" and passes, while MAXIP and MINIP fail in any letter case. Any
        /// cutaway-plane value on the volume or tissue fails, a tissue holding both classification
        /// LUT attributes fails, and the tissue must carry the classification aspect in context().
        /// </summary>
        private bool validActiveSet()
        {
            DataSet image = activeImage.getDataSet();
            DataSet imageGeometry = activeImageGeometry.getDataSet();
            DataSet volume = activeVolume.getDataSet();
            DataSet tissue = activeTissue.getDataSet();

            if (image == (DataSet)null || imageGeometry == (DataSet)null || (volume == (DataSet)null || tissue == (DataSet)null))
                return false;

            String renderMethod = volume.getStringAt(RenderMethod, 0, "UNSHADED");

            if (String.Equals(renderMethod, "MAXIP", StringComparison.OrdinalIgnoreCase) || String.Equals(renderMethod, "MINIP", StringComparison.OrdinalIgnoreCase))
                return false;
            if (volume.contains(RenderCutawayPlane) && volume.sizeOf(RenderCutawayPlane) > 0)
                return false;
            if (tissue.contains(TissueCutawayPlane) && tissue.sizeOf(TissueCutawayPlane) > 0)
                return false;

            if (tissue.contains(ClassificationLUTSequence) && tissue.contains(ClassificationLUTData))
                return false;
            if (!tissue.aspects(context()).contains(ClassificationAspect))
                return false;

            // The geometry pixel spacing must be strictly smaller than the first stack pixel size
            // of the image's StackTransform aspect. For example, a spacing of 0.5 against 0.8
            // passes and 0.8 against 0.8 fails; a missing spacing reads as 0 and passes whenever
            // the stack size is positive.
            StackTransform imageTransform = (StackTransform)activeImage.getDataSet().aspects(context()).get(StackTransformAspect);
            if (imageGeometry.getDoubleAt(PixelSpacing, 0, 0d) >= imageTransform.stackPixelSize()[0])
                return false;

            return true;
        }

        /// <summary>
        /// Null is ignored, which also guarantees that updateModel below has a model to read. The
        /// model reaches the sentry, activation set and opacity before canActivate is checked,
        /// because canActivate needs the sentry's dataset.
        /// </summary>
        private void initModel(DataSet model)
        {
            if (model == (DataSet)null)
                return;

            modelSentry.setDataSet(model);

            activationSet.setDataSet(model);
            opacity.setModel(model);

            if (canActivate())
                activate();

            updateModel();
        }

        /// <summary>
        /// Deactivates before clearing the model, so the overlays are torn down while the state
        /// they came from is still in place. Afterwards canActivate fails until a new model
        /// arrives.
        /// </summary>
        private void resetModel()
        {
            if (modelSentry.getDataSet() == (DataSet)null)
                return;

            if (isActivated())
                deactivate();

            modelSentry.setDataSet(null);

            activationSet.setDataSet(null);
            opacity.setModel(null);
        }

        /// <summary>
        /// A missing colourMode reads as "tissue", and only "user" (ignoring case) selects user
        /// mode. When the mode disagrees with userColourMode the flag is flipped. For example, with
        /// the flag true and a mode of "tissue", the comparison yields false, which differs from
        /// true, so the flag becomes false.
        /// </summary>
        private void updateModel()
        {
            bool @new = true;

            DataSet model = modelSentry.getDataSet();

            bool attributesChanged = false;

            String mode = model.getStringAt(Model.colourMode, 0, "tissue");
            if (String.Equals(mode, "user", StringComparison.OrdinalIgnoreCase) != userColourMode)
            {
                userColourMode ^= @new;
                attributesChanged = true;
            }

            if (userColourMode)
            {
                // An unrecognised or missing colour name falls back to DEFAULT_COLOUR. setColour
                // runs only when the mode or the colour changed.
                java.awt.Color colour = lornevia.toolkit.utility.Color.fromName(model.getStringAt(Model.userColour, 0, DEFAULT_COLOUR));

                if (colour == (java.awt.Color)null)
                    colour = ImagingUtility.toColor(DEFAULT_COLOUR);

                if (colour != userColour)
                {
                    userColour = colour;
                    attributesChanged = true;
                }
            }

            if (attributesChanged)
                setColour();
        }

        private bool isActivated()
        {
            return activated;
        }

        /// <summary>
        /// Creates an overlay for every image now in original, indexed along dimension 0. Callers
        /// check that it is not already activated, so no overlay is created twice.
        /// </summary>
        private void activate()
        {
            for (int k = 0; k < original.length(0); k++)
            {
                DataNode image = original.image(new DataPoint(new int[] { k }));

                activateImage(image);
            }

            activated = true;
        }

        /// <summary>
        /// Relies on the SopReference aspect that OverlayActivationSet sets before any image
        /// reaches this method. The overlay starts with the current opacity map, volume and tissue,
        /// and its presentation in processed gets the fixed grey-level window from setGrayLevel.
        /// </summary>
        private void activateImage(DataNode originalImage)
        {
            OverlayImage overlayImage = new OverlayImage(originalImage, this);

            overlayImage.setOpacity(opacity.getOpacityMap());

            SopReference sopReference = (SopReference)originalImage.aspects(this).get(OverlayContext.Image.sopReference);

            overlayImage.setVolumeAndTissue(activeVolume.getDataSet(), activeTissue.getDataSet());

            overlayImages.put(sopReference, overlayImage);

            processed.put(overlayImage.getDataNode(), null);
            setGrayLevel(processed.presentation(overlayImage.getDataNode()));
        }

        /// <summary>
        /// Clears the flag first, then tears down the overlay of every image in original.
        /// </summary>
        private void deactivate()
        {
            activated = false;

            for (int k = 0; k < original.length(0); k++)
            {
                DataNode image = original.image(new DataPoint(new int[] { k }));

                deactivateImage(image);
            }
        }

        /// <summary>
        /// Expects overlayImages to hold an entry for this image's SopReference. The overlay is
        /// removed from processed and loses its volume and tissue before it is disposed.
        /// </summary>
        private void deactivateImage(DataNode originalImage)
        {
            SopReference sopReference = (SopReference)originalImage.aspects(this).get(OverlayContext.Image.sopReference);
            OverlayImage overlayImage = (OverlayImage)overlayImages.remove(sopReference);

            processed.remove(overlayImage.getDataNode());

            overlayImage.setVolumeAndTissue(null, null);
            overlayImage.dispose();
        }

        /// <summary>
        /// In tissue mode the colour comes from the current tissue's classification; that tissue
        /// may be null.
        /// </summary>
        private void setColour()
        {
            if (userColourMode)
                colour.setUserColour(userColour);
            else
                colour.setClassification(activeTissue.getDataSet());
        }

        /// <summary>
        /// Copies the keys to an array first, then gives every overlay the current volume and
        /// tissue. The opacity object is updated before the overlays.
        /// </summary>
        private void setVolumeAndTissue()
        {
            opacity.setVolumeAndTissue(activeVolume.getDataSet(), activeTissue.getDataSet());

            SopReference[] kindsOfThings = (SopReference[])overlayImages.keySet().toArray(new SopReference[0]);

            for (int i = 0; i < kindsOfThings.Length; i++)
                ((OverlayImage)overlayImages.get(kindsOfThings[i])).setVolumeAndTissue(activeVolume.getDataSet(), activeTissue.getDataSet());
        }

        /// <summary>
        /// The window centre of 128 and width of 256 span 0 to 256 (128 ± 128). The resulting VOI
        /// LUT is stored on the overlay's presentation.
        /// </summary>
        private void setGrayLevel(DataSet presentation)
        {
            DataSet voiLUT = ContextBroker.infospace().createDataSet(Dicom.VOIGLTrafo);

            voiLUT.setAt(WindowCenter, 0, 128.0);
            voiLUT.setAt(WindowWidth, 0, 256.0);
            voiLUT.setAt(VOILUTFunction, 0, "LINEARVOI");

            presentation.set(VOILUTSequence, voiLUT);
        }

        public virtual ContextAspectFactory context()
        {
            ContextAspectFactory component = this.myContext;

            return component;
        }

        /// <summary>
        /// Any change to the model re-reads its colour settings.
        /// </summary>
        public class ModelListener : StateChangeListener
        {
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                this.owner.updateModel();
            }

            private TissueOverlay owner;

            public ModelListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        public class ImageListener : StateChangeListener
        {
            public virtual void occurred(Object source, StateChangeEvent e)
            {
            }

            private TissueOverlay owner;

            public ImageListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Only a PixelSpacing attribute change can alter validActiveSet here. The first such
        /// change toggles activation if needed and ends the scan.
        /// </summary>
        public class GeometryListener : StateChangeListener
        {
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); ++i)
                {
                    StateChange sc = e.get(i);
                    if (sc is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)sc;
                        if (asc.tag() == PixelSpacing)
                        {
                            if (this.owner.canActivate() != this.owner.isActivated())
                            {
                                if (this.owner.isActivated())
                                    this.owner.deactivate();
                                else
                                    this.owner.activate();
                            }

                            break;
                        }
                    }
                }
            }

            private TissueOverlay owner;

            public GeometryListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// A render method or render cutaway change re-evaluates activation once. Every event,
        /// matching or not, then pushes the current volume and tissue to the opacity and the
        /// overlays.
        /// </summary>
        public class VolumeListener : StateChangeListener
        {
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                for (int i = 0; i < e.size(); ++i)
                {
                    StateChange sc = e.get(i);
                    if (sc is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)sc;
                        if (asc.tag() == RenderMethod || asc.tag() == RenderCutawayPlane)
                        {
                            if (this.owner.canActivate() != this.owner.isActivated())
                            {
                                if (this.owner.isActivated())
                                    this.owner.deactivate();
                                else
                                    this.owner.activate();
                            }

                            break;
                        }
                    }
                }

                this.owner.setVolumeAndTissue();
            }

            private TissueOverlay owner;

            public VolumeListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// sizeChange is set by a cutaway or classification LUT attribute change, or by an aspect
        /// change with tag 2 in the owner's context. These are the tissue inputs that
        /// validActiveSet reads. Colour and volume/tissue are refreshed after every event.
        /// </summary>
        public class TissueListener : StateChangeListener
        {
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                bool sizeChange = false;

                for (int i = 0; i < e.size(); ++i)
                {
                    StateChange sc = e.get(i);
                    if (sc is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)sc;
                        if (asc.tag() == TissueCutawayPlane || asc.tag() == ClassificationLUTSequence || asc.tag() == ClassificationLUTData)
                        {
                            sizeChange = true;

                            break;
                        }
                    }

                    if (sc is AspectStateChange)
                    {
                        AspectStateChange asc = (AspectStateChange)sc;
                        if (asc.context() == owner.context() && asc.tag() == 2)
                        {
                            sizeChange = true;

                            break;
                        }
                    }
                }

                if (sizeChange)
                {
                    if (this.owner.canActivate() != this.owner.isActivated())
                    {
                        if (this.owner.isActivated())
                            this.owner.deactivate();
                        else
                            this.owner.activate();
                    }
                }

                this.owner.setColour();
                this.owner.setVolumeAndTissue();
            }

            private TissueOverlay owner;

            public TissueListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        public class ModelPortSink : Portal.Listener
        {
            /// <summary>
            /// Merges the template's overlay list into the incoming model before initModel.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                DataSet input = (DataSet)pin.wire();

                if (input == (DataSet)null)
                    return;

                DataSet@template = Model.template();

                // Input entries are kept, and a template entry is appended only when no input
                // entry has the same OverlayName ignoring case. For example, an input with "A" and
                // a template with "a" and "B" gives "A", "B".
                if (input.contains(OverlayList) && template.contains(OverlayList))
                {
                    DataSet[] templateData = (DataSet[])template.get(OverlayList).toArray();
                    ArrayList overlayCollection = new ArrayList(Arrays.asList((Object[])(DataSet[])input.get(OverlayList).toArray()));
                    for (int i = 0; i < templateData.Length; ++i)
                    {
                        String templateName = templateData[i].getStringAt(OverlayName, 0);
                        // inputContains stays true only when no input overlay has the template
                        // name, and only then is the template entry appended.
                        bool inputContains = true;
                        for (int j = 0; j < overlayCollection.size(); ++j)
                        {
                            String overlayname = ((DataSet)overlayCollection.get(j)).getStringAt(OverlayName, 0);
                            if (String.Equals(templateName, overlayname, StringComparison.OrdinalIgnoreCase))
                            {
                                inputContains = false;
                                break;
                            }
                        }
                        if (inputContains)
                            overlayCollection.add(templateData[i]);
                    }
                    ArrayList overlayArray = overlayCollection;
                    input.set(OverlayList, (DataSet[])overlayArray.toArray(new DataSet[0]));
                    template.remove(OverlayList);
                }
                // Passes a fresh template copy to complete before the model is handed to
                // initModel.
                input.complete(Model.template());

                this.owner.initModel(input);
            }

            /// <summary>
            /// Any disconnect of the model resets the overlay state.
            /// </summary>
            public virtual void disconnected(Pin pin)
            {
                this.owner.resetModel();
            }

            private TissueOverlay owner;

            public ModelPortSink(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        /// <summary>
        /// Bound to the #Input port. activate is called for each image site arriving there, and
        /// deactivate for each one leaving.
        /// </summary>
        public class OverlayActivationSet : ActivationSet
        {
            private TissueOverlay owner;

            public OverlayActivationSet(TissueOverlay owner, Port port)
                : base(port)
            {
                this.owner = owner;
            }

            /// <summary>
            /// The first call adopts the input view, which requires exactly one #Input pin that is
            /// this site's pin and whose wire matches the port's pin of the same name. Later calls
            /// must come from the same view.
            /// </summary>
            public override Object activate(ActivationSet.Site site)
            {
                DataNode image = site.image;

                if (image == (DataNode)null)
                    throw new java.lang.IllegalArgumentException();

                if (this.owner.inputDataView == (DataView)null)
                {
                    java.util.List pins = this.owner.port("#Input").pins();

                    if (pins.size() != 1 || (Pin)pins.get(0) != site.pin || site.pin.wire() != this.owner.port("#Input").pin(site.pin.name()).wire())
                        throw new java.lang.IllegalArgumentException();

                    this.owner.inputDataView = (DataView)site.pin.wire();
                }
                else if (this.owner.inputDataView != (DataView)site.pin.wire())
                    throw new java.lang.IllegalArgumentException();

                // Activation runs before the new image is added to original, so the image then
                // gets exactly one overlay through activateImage.
                if (!this.owner.isActivated() && this.owner.canActivate())
                    this.owner.activate();

                if (this.owner.overlayable(image))
                {
                    // Adding the same image twice throws. The SopReference aspect is set before
                    // activateImage reads it.
                    if (this.owner.original.contains(image))
                        throw new java.lang.IllegalArgumentException();

                    image.aspects(this.owner).set(OverlayContext.Image.sopReference, new SopReference(image));

                    this.owner.original.put(image, null);

                    if (this.owner.isActivated())
                        this.owner.activateImage(image);
                }

                // The change listener is added to every image, overlayable or not, and the image
                // is returned as the cookie.
                image.addListener(this.owner.imageChangeListener);

                return image;
            }

            /// <summary>
            /// Once no input pins remain, the view is cleared, which makes canActivate false and
            /// deactivates everything. In that case the isActivated test further down skips
            /// deactivateImage, because deactivate has already handled this image.
            /// </summary>
            public override void deactivate(ActivationSet.Site site, Object cookie)
            {
                DataNode image = site.image;

                if (image == (DataNode)null || cookie == (Object)null)
                    throw new java.lang.IllegalArgumentException();

                if (this.owner.inputDataView != (DataView)null)
                {
                    if (this.owner.inputDataView != site.pin.wire())
                        throw new java.lang.IllegalArgumentException();

                    java.util.List pins = this.owner.port("#Input").pins();

                    if (pins.size() == 0)
                        this.owner.inputDataView = null;
                    else if (pins.size() != 1 || this.owner.inputDataView != site.pin.wire())
                        throw new java.lang.IllegalArgumentException();
                }

                if (this.owner.isActivated() && !this.owner.canActivate())
                    this.owner.deactivate();

                image.removeListener(this.owner.imageChangeListener);

                if (this.owner.original.contains(image))
                {
                    if (this.owner.isActivated())
                        this.owner.deactivateImage(image);

                    this.owner.original.remove(image);
                    image.aspects(this.owner).remove(OverlayContext.Image.sopReference);
                }
            }
        }

        public class OpacityListener : OverlayOpacity.Listener
        {
            /// <summary>
            /// Gives every live overlay the new opacity map.
            /// </summary>
            public virtual void updateOpacity(Object source, OpacityChangeEvent e)
            {
                SopReference[] kindsOfThings = (SopReference[])this.owner.overlayImages.keySet().toArray(new SopReference[0]);

                for (int i = 0; i < kindsOfThings.Length; i++)
                    ((OverlayImage)this.owner.overlayImages.get(kindsOfThings[i])).setOpacity(e.getMap());
            }

            private TissueOverlay owner;

            public OpacityListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        public class ImageChangeListener : StateChangeListener
        {
            /// <summary>
            /// When ImageType or the PhotometricInterpretation-tagged attribute changes and a kept
            /// image no longer passes overlayable, its overlay is torn down and it leaves original.
            /// The listener is removed as well, so later changes to that image are not seen here.
            /// Images that become overlayable are not added by this listener.
            /// </summary>
            public virtual void occurred(Object source, StateChangeEvent e)
            {
                DataNode image = (DataNode)source;

                for (int i = 0; i < e.size(); ++i)
                {
                    StateChange sc = e.get(i);
                    if (sc is AttributeStateChange)
                    {
                        AttributeStateChange asc = (AttributeStateChange)sc;
                        if (asc.tag() == ImageType || asc.tag() == PhotometricInterpretation)
                        {
                            if (!this.owner.overlayable(image) && this.owner.original.contains(image))
                            {
                                if (this.owner.isActivated())
                                    this.owner.deactivateImage(image);

                                image.removeListener(this.owner.imageChangeListener);

                                this.owner.original.remove(image);
                                image.aspects(this.owner).remove(OverlayContext.Image.sopReference);
                            }
                        }
                    }
                }
            }

            private TissueOverlay owner;

            public ImageChangeListener(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        public class OutputPortSink : Portal.Listener
        {
            /// <summary>
            /// Any outside connect or disconnect on #Output throws. The two internal viewlet
            /// connections happen before this listener is added.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                throw new java.lang.IllegalStateException("Illegal connection on " + TissueOverlay.Ports.OUTPUT + " port.");
            }

            public virtual void disconnected(Pin pin)
            {
                throw new java.lang.IllegalStateException("Illegal connection on " + TissueOverlay.Ports.OUTPUT + " port.");
            }

            private TissueOverlay owner;

            public OutputPortSink(TissueOverlay owner)
            {
                this.owner = owner;
            }
        }

        public class OverlayAspectFactory : ContextAspect.Factory
        {
            /// <summary>
            /// Returns an OverlayAspect only for the moniker "OverlayImage" with a non-null
            /// factory, and null in every other case.
            /// </summary>
            public virtual ContextAspect instantiate(string moniker, DataSet host, ContextAspectFactory _factory)
            {
                ContextAspect component;
                if (_factory == null)
                {
                    component = null;
                }
                else if (moniker == ("OverlayImage"))
                {
                    component = new OverlayAspect(host, _factory);
                }
                else
                {
                    component = null;
                }


                return component;
            }
        }
    }
}
