/*
 * Turns a connected input view and series into reformatted images by wiring a ParallelPlanner, an
 * MPRImageGenerator and a CrossReference behind eight named ports. Port listeners record the
 * connected model, input and series, pass them on to the planner and the generator, and then call
 * reconfigure. reconfigure runs setup once a model, an input and a series are all present and the
 * model's active value starts with Y; if the component is already configured, it tears the
 * planner's model down instead. setup pushes FOV, pixel spacing, render mode and thickness from
 * the model into the planner. After that, ModelChangeListener handles each attribute change by
 * updating the planner and invalidating the generator's output. The generator's output is mirrored
 * onto OutputPort, which rejects connections from anywhere else, and viewers attached through
 * Attachable get the cross reference connected to them.
 */
using System;
using java.lang;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.dicom;
using lornevia.imaging.planner;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.core.exceptions;
using lornevia.data;

namespace lornevia.application.imaging.utilities {
	
    [JavaInterfaces("2;lornevia/core/Actor;lornevia/core/Attachable;")]
    public partial class BatchReformat : PortalImpl, Actor, Attachable {
        
        /// <summary>
        /// Port names. The constructor and the listeners also use these same strings as literals,
        /// such as "#ModelPort" and "#OutputPort", so renaming a port means changing both the
        /// constant and every literal.
        /// </summary>
        public const string MODEL = "#ModelPort";
        
        public const string INPUT = "#InputPort";
        
        public const string SERIES = "#SeriesPort";
        
        public const string PRESENTATIONSERIES = "#PRSeriesPort";
        
        public const string OUTPUT = "#OutputPort";
        
        public const string PLAN = "#PlanPort";
        
        public const string PLANNER = "#PlannerPort";
        
        public const string ATTACHABLE_PORT = "#AttachablePort";

        /// <summary>
        /// The planner's own model: the basePlanner child of the connected model, found or created
        /// in ModelPortListener.connected and set back to null on disconnect. setup, updateFOV and
        /// refreshFOV read its sub-data set and write to it.
        /// </summary>
        private DataSet basePlannerModel;
        
        /// <summary>
        /// Each port listener is built once in the constructor and keeps this instance as its
        /// owner. outputPortSink is the one that allowOutputPortAccess removes and re-adds.
        /// </summary>
        private Portal.Listener modelPortSink;
        
        private Portal.Listener inputPortSink;
        
        private Portal.Listener seriesPortSink;
        
        private Portal.Listener prSeriesPortSink;
        
        private Portal.Listener outputPortSink;
        
        /// <summary>
        /// Forwards whatever the image generator puts on its output port onto this component's
        /// OutputPort.
        /// </summary>
        private readonly Portal.Listener imageGeneratorOutputPortSink;
        
        /// <summary>
        /// Registered on the model sentry only between a model connect and the matching disconnect.
        /// </summary>
        private readonly StateChangeListener modelSink;
        
        /// <summary> For application logging purposes.</summary>
        private Logger logger;
        
        /// <summary> State Fields</summary>
        private bool configured;
        
        /// <summary>
        /// Sentry that wraps the connected model data set. Change events from it reach
        /// ModelChangeListener.
        /// </summary>
        private DataSentry model;
        
        /// <summary>
        /// Wire on InputPort, or null. It is one of the three things setup needs before it will
        /// run.
        /// </summary>
        private DataView input;
        
        /// <summary>
        /// The series exactly as connected. The generator receives this object, while the planner
        /// receives a copy with a new SeriesInstanceUid.
        /// </summary>
        private DataNode series;
        
        private DataView output;
        
        /// <summary>
        /// Viewers that currently have the cross reference connected. Checking this list stops
        /// addViewer and removeViewer from connecting or disconnecting the same viewer twice.
        /// </summary>
        private java.util.List viewers;

        /// <summary>
        /// Created once as a ParallelPlanner, so the ParallelPlanner branch in setup is taken.
        /// </summary>
        private BasePlanner basePlanner;
        
        private lornevia.imaging.viewer.CrossReference crossReference;
        
        private lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator imageGenerator;
        
        /// <summary> Port Specification</summary>
        private static Port.Definition[] portDefinitions =
                         new Port.Definition[] {
                             new Port.Definition(MODEL, false, 1, new Class[] {Class.FromType(typeof(DataSet))}),
                             new Port.Definition(INPUT, false, 1, new Class[] {Class.FromType(typeof(DataView))}),
                             new Port.Definition(SERIES, false, 1, new Class[] {Class.FromType(typeof(DataNode))}),
                             new Port.Definition(PRESENTATIONSERIES, false, 1, new Class[] {Class.FromType(typeof(DataNode))}),
                             new Port.Definition(OUTPUT, true, int.MaxValue, new Class[] {Class.FromType(typeof(DataView))}),
                             new Port.Definition(PLAN, true, int.MaxValue, new Class[] {Class.FromType(typeof(DataView))}),
	                         new Port.Definition(PLANNER, true, int.MaxValue, new Class[] {Class.FromType(typeof(BasePlanner))}),
	                         new Port.Definition(ATTACHABLE_PORT, true, int.MaxValue, new Class[] {Class.FromType(typeof(Attachable))}),
                         };
        
        /// <summary>
        /// Calls ObjectImpl.clone on this first and discards its result, then returns the shallow
        /// copy made by the base MemberwiseClone.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [JavaFlags(4227077)]
        public System.Object MemberwiseClone()
        {
            ObjectImpl.clone((System.Object)this);
            return base.MemberwiseClone();
        }
		
        public BatchReformat() : base(portDefinitions)
        {
            this.basePlannerModel = null;
            // All listeners are created before any port is hooked up, because the addListener
            // calls below pass these fields in.
            this.modelPortSink = new BatchReformat.ModelPortListener(this);
            this.inputPortSink = new BatchReformat.InputPortListener(this);
            this.seriesPortSink = new BatchReformat.SeriesPortListener(this);
            this.prSeriesPortSink = new BatchReformat.PresentationSeriesPortListener(this);
            this.outputPortSink = new BatchReformat.OutputPortListener(this);
            this.imageGeneratorOutputPortSink = new BatchReformat.ImageGeneratorOutputPortListener(this);
            this.modelSink = new BatchReformat.ModelChangeListener(this);
            lornevia.application.imaging.interactors.InteractorResources.register();
            this.logger = Log.getLogger((System.Object)this);
            this.logger.info((System.Object)"BatchReformat instantiation started.");
            this.configured = false;
            // The qualifier answers true for every candidate, so the sentry never rejects a data
            // set on qualification.
            this.model = new DataDomainSentry(new BatchReformat.ModelQualifier(this));
            this.input = null;
            this.series = null;
            this.output = null;
            this.viewers = new java.util.ArrayList();
            this.basePlanner = new ParallelPlanner();
            this.crossReference = new lornevia.imaging.viewer.CrossReference();
            this.imageGenerator = new lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator();
            // From here on, connecting or disconnecting OutputPort from outside throws, because
            // its listener refuses both.
            this.port("#ModelPort").addListener(this.modelPortSink);
            this.port("#InputPort").addListener(this.inputPortSink);
            this.port("#SeriesPort").addListener(this.seriesPortSink);
            this.port("#PRSeriesPort").addListener(this.prSeriesPortSink);
            this.port("#OutputPort").addListener(this.outputPortSink);
            // The generator's LivePort takes the planner's #True image view as its input.
            this.imageGenerator.port("#LivePort").connect((System.Object) ((PortalImpl) this.basePlanner).port((System.String) "#ImagesPort").pin((System.String) "#True").wire());
            // PlanPort exposes that same live view to outside consumers under the name "PLAN".
            this.port("#PlanPort").connect((System.String) "PLAN", (System.Object) this.imageGenerator.port("#LivePort").pin(0).wire());
            this.imageGenerator.port("#OutputPort").addListener(this.imageGeneratorOutputPortSink);
            lornevia.imaging.viewer.Viewer.Infoset.init();
            ((PortalImpl) this.crossReference).port((System.String) "#InputPort").connect((System.String) "INPUT", (System.Object) ((PortalImpl) this.basePlanner).port((System.String) "#ImagesPort").pin((System.String) "#All").wire());
            // PlannerPort hands out the planner object itself.
            this.port("#PlannerPort").connect((System.String) "PLANNER", (System.Object) this.basePlanner);
            BatchReformat.Infoset.init();
            this.logger.info((System.Object)"BatchReformat instantiation completed.");
        }
        
        /// <summary>
        /// Flips state on each call: unconfigured means attempt setup, configured means teardown.
        /// While configured, a port change tears the planner model down, and the next call, for
        /// example from the next port change, attempts setup again.
        /// </summary>
        private void reconfigure()
        {
            if (!this.configured)
            {
                this.setup();
            }
            else
            {
                this.teardown();
            }
        }
        
        ///<summary>Determines whether the active attribute is set to "Y". This is a separate method to ensure consistency in the reading of the flag</summary>
        ///<returns> true if active = "Y", false otherwise</returns>
        private bool isBatchDefined() {
            // Defaults to "N" when active is missing. Both sides are upper-cased, so "yes" and "Y"
            // give true, while "no" or "" give false.
            bool SetupOutput = (System.Convert.ToString(this.getModel().getStringAt(BatchReformat.Model.active, 0, "N").ToUpper())).StartsWith(("Y").ToUpper());
            return SetupOutput;
        }

        private void setup()
        {
            // Every condition is rechecked here, so calling setup early, for example with no
            // series yet, is harmless and leaves configured false.
            if (!this.configured && (object)this.getModel() != null && (object)this.input != null && (object)this.series != null && (this.isBatchDefined()))
            {
                // The FOV is converted to rows and columns before the planner receives its model.
                this.updateFOV();
                // The first image of the input is the reference for pixel spacing.
                DataNode dataNode = this.input.image(new DataPoint(0));
                DataAttribute dataAttribute = dataNode.get(Dicom.PixelSpacing);
                if (dataAttribute != null)
                {
                    // Pixel spacing is copied into the planner's sub-data set only when both the
                    // image attribute and that sub-data set exist.
                    DataSet dataSetAt = this.basePlannerModel.getDataSetAt(1074222624, 0, (DataSet)null);
                    if (dataSetAt != null)
                    {
                        dataSetAt.set(dataAttribute);
                    }
                }
                if (this.basePlanner is ParallelPlanner)
                {
                    // Uses the first Property named #normalExpanse. If none exists, a new Property
                    // is created and added under Config.property.
                    DataEntity[] dataEntitys = this.basePlannerModel.select("./config:Property[config:name='#normalExpanse'][1]");
                    DataSet dataSet = null;
                    if (dataEntitys != null && dataEntitys.Length > 0)
                    {
                        dataSet = (DataSet)dataEntitys[0];
                    }
                    if (dataSet == null)
                    {
                        dataSet = ContextBroker.infospace().createDataSet("Property");
                        this.basePlannerModel.add(lornevia.data.Config.property, dataSet);
                    }
                    // The flag is written as "Y" whether the property was found or newly created.
                    dataSet.setAt(1074221060, 0, "Y");
                }
                // The planner gets its model only after all the edits above have been made to it.
                this.basePlanner.setModel(this.basePlannerModel);
                // Render mode and thickness are written onto the planner's #True images. If that
                // pin carries no view, both calls do nothing.
                this.updateRenderMode();
                this.updateThickness();
                // configured is set last, so if any earlier step throws it stays false and a later
                // reconfigure or active change tries setup again.
                this.configured = true;
            }
        }
        
        private void teardown()
        {
            // Only the planner's model is cleared; the connected model, the input and the series
            // stay as they are.
            if (this.configured)
            {
                this.configured = false;
                this.basePlanner.setModel((DataSet)null);
                this.configured = false;
            }
        }
        
        /// <param name="viewer">the viewer to attach the cross reference to</param>
        private void addViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            // The list check keeps a viewer attached twice from getting a second cross reference
            // connection.
            if (!this.viewers.contains((System.Object)viewer))
            {
                this.viewers.add((System.Object)viewer);
                // Viewers lacking an #AttachablePort are given one with the same definition as
                // this component's ATTACHABLE_PORT.
                if (!viewer.containsPort("#AttachablePort"))
                {
                    java.lang.Class[] class3 = new java.lang.Class[1];
                    class3[0] = java.lang.Class.FromType(typeof(Attachable));
                    viewer.addPort(new Port.Definition("#AttachablePort", true, int.MaxValue, class3));
                }
                ((Portal) viewer).port("#AttachablePort").connect("xref", (System.Object) this.crossReference);
            }
        }
        
        /// <param name="viewer">the viewer to detach the cross reference from</param>
        private void removeViewer(lornevia.imaging.viewer.Viewer viewer)
        {
            // Viewers that were never added are ignored, so detaching an unknown viewer does
            // nothing.
            if (this.viewers.contains((System.Object)viewer))
            {
                this.viewers.remove((System.Object)viewer);
                ((Portal) viewer).port("#AttachablePort").disconnect((System.Object) this.crossReference);
            }
        }
        
        /// <param name="allow">true to let the output port be changed</param>
        private void allowOutputPortAccess(bool allow)
        {
            // true removes the guard listener whose handlers throw, so OutputPort can be rewired;
            // false puts the guard back. Callers bracket each OutputPort change with true and then
            // false.
            if (allow)
            {
                this.port("#OutputPort").removeListener(this.outputPortSink);
            }
            else
            {
                this.port("#OutputPort").addListener(this.outputPortSink);
            }
        }
        
        #region Attachable Members
        
        /// <summary>
        /// Only viewers are handled; an attachment from any other kind of actor is ignored.
        /// </summary>
        public virtual void attached(Pin pin)
        {
            Portal a = pin.port().actor;
            if (a is lornevia.imaging.viewer.Viewer)
            {
                this.addViewer((lornevia.imaging.viewer.Viewer) a);
            }
        }
        
        /// <summary>
        /// Mirror of attached: only a viewer has the cross reference removed.
        /// </summary>
        public virtual void detached(Pin pin)
        {
            Portal a = pin.port().actor;
            if (a is lornevia.imaging.viewer.Viewer)
            {
                this.removeViewer((lornevia.imaging.viewer.Viewer) a);
            }
        }
        
        #endregion
        
        /// <summary>
        /// Returns the wire on the first pin of ModelPort, or null when nothing is connected.
        /// </summary>
        public virtual DataSet getModel()
        {
            Port a = this.port("#ModelPort");
            return a.count() <= 0?null:((DataSet) a.pin(0).wire());
        }
        
        /// <summary>
        /// Does nothing when the same instance is already connected. Otherwise it disconnects the
        /// old model and connects the new one, and ModelPortListener reacts to each of those steps.
        /// </summary>
        public virtual void setModel(DataSet model)
        {
            DataSet currentModel = this.getModel();
            if ((object)currentModel == (object)model)
            {
                return ;
            }
            // The old model is disconnected before the new one is wired in.
            if ((object)currentModel != null)
            {
                Port port = this.port("#ModelPort");
                port.disconnect((System.Object) currentModel);
            }
            if ((object)model != null)
            {
                Port port1 = this.port("#ModelPort");
                port1.connect((System.Object) model);
            }
        }
        
        /// <summary>Sets up an XRef line from a viewer.</summary>
        /// <param name="viewer">the viewer to set up the line XRef from.</param>
        /// <param name="definitionView">the view whose images define the line.</param>
        public virtual void setupXRef(lornevia.imaging.viewer.Viewer viewer, System.String definitionView)
        {
            // Both the requested view and each image's view pass through the same checkView before
            // comparison. A DYNAMIC request adds no line definitions.
            definitionView = lornevia.application.imaging.utilities.XRefReformat.checkView(definitionView);
            if (definitionView.Equals("DYNAMIC"))
            {
                return;
            }
            
            // Throws when the connected model has no crossReference child. Normally
            // ModelPortListener.connected creates one.
            DataSet xRefModel = this.getModel().getDataSetAt(BatchReformat.Model.crossReference, 0, (DataSet) null);
            if (xRefModel == null)
            {
                throw new RuntimeException("CrossReference: No model defined.");
            }
            // Clears the existing definitions before the pin checks, so an early return below
            // leaves the list empty.
            xRefModel.set(1074221088, (System.Object) null);
            
            // Only the viewer's first data pin is examined.
            Pin dataPort = viewer.port("#DataPort").pin(0);
            if (dataPort == null)
            {
                return;
            }
            
            System.String dataPortName = dataPort.name();
            DataView dataPortWire = (DataView) dataPort.wire();
            if (dataPortWire == null)
            {
                return;
            }
            // Each image whose checked view equals definitionView adds one activation. Missing
            // images and DYNAMIC images are skipped.
            for (int i = 0; i < dataPortWire.length(0); i++) 
            {
                DataNode image = dataPortWire.image(new DataPoint(i));
                if (image == null)
                {
                    continue;
                }
                System.String imageDefinitionView = lornevia.application.imaging.utilities.XRefReformat.checkView(image.getStringAt(lornevia.application.imaging.utilities.XRefReformat.Model.viewType, 0, ""));
                if (imageDefinitionView.Equals("DYNAMIC")) {
                    continue;
                }
                if (imageDefinitionView.Equals(definitionView))
                {
                    // An activation records the viewer's pin name, the image's index i in that
                    // view, a LINE intersection, and the name "INPUT".
                    DataSet xrd = ContextBroker.infospace().createDataSet(lornevia.data.Config.Activation);
                    xrd.set(1074221066, (System.Object) dataPortName);
                    xrd.setAt(1074221067, 0, i);
                    xrd.set(1074221840, (System.Object) lornevia.imaging.viewer.CrossReference.Model.Activation.IntersectionType.LINE);
                    // "INPUT" is the name under which the constructor connected the cross
                    // reference's #InputPort to the planner's #All images.
                    xrd.set(1074221841, (System.Object) "INPUT");
                    DataAttribute definitions = xRefModel.get(1074221088);
                    // Appends at the current end of the list. For example, with matches at
                    // positions 1 and 3, entry 0 holds index 1 and entry 1 holds index 3.
                    int index = ((definitions != null) ? definitions.size() : 0);
                    xRefModel.setAt(1074221088, index, (System.Object) xrd);
                }
            }
        }

        /// <summary>
        /// Converts the model's FOV into a column and row count for the planner, using the pixel
        /// spacing of the first input image. It does nothing without an input wire, a first image,
        /// or the planner sub-data set.
        /// </summary>
        private void updateFOV()
        {
            Pin inputPin = this.port("#InputPort").pin(0);
            DataView inputView = null;
            if ((object)inputPin != null)
            {
                inputView = (DataView)inputPin.wire();
            }
            if ((object)inputView != null)
            {
                DataNode imageWrap = inputView.image(new DataPoint(0));
                if ((object)imageWrap != null)
                {
                    DataSet model = this.getModel();
                    System.Double[] psd = (System.Double[])imageWrap.get(Dicom.PixelSpacing).getInnerArray();
                    System.Int32[] fovArray = (System.Int32[])model.get(BatchReformat.Model.fov).getInnerArray();
                    // A single FOV value is used for both axes, so [200] becomes [200, 200].
                    if (fovArray.Length == 1)
                    {
                        System.Int32[] i2 = new System.Int32[2];
                        i2[0] = fovArray[0];
                        i2[1] = fovArray[0];
                        fovArray = i2;
                    }
                    // Only two-value spacing and FOV are converted; any other length writes
                    // nothing.
                    if (psd.Length == 2 && fovArray.Length == 2)
                    {
                        System.Int32[] i2 = new System.Int32[2];
                        // The count is the rounded FOV divided by spacing. Example: FOV [200, 200]
                        // with spacing [0.5, 0.5] gives 400 columns and 400 rows.
                        i2[0] = (int) java.lang.Math.round(fovArray[0] / psd[0]);
                        i2[1] = (int) java.lang.Math.round(fovArray[1] / psd[1]);
                        int[] calc = i2;
                        // Columns come from index 0 and rows from index 1. The update is bracketed
                        // by beginUpdate and endUpdate around the two writes.
                        DataSet bpModel = this.basePlannerModel.getDataSetAt(1074222624, 0, (DataSet)null);
                        if ((object)bpModel != null)
                        {
                            bpModel.beginUpdate();
                            bpModel.setAt(Dicom.Columns, 0, calc[0]);
                            bpModel.setAt(Dicom.Rows, 0, calc[1]);
                            bpModel.endUpdate();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The reverse of updateFOV: it takes the planner's rows and columns and derives fov =
        /// round(count x spacing). With 400 columns at 0.5 this gives 200. It always stores a
        /// two-value FOV. Like updateFOV it does nothing when pin 0 is absent.
        /// </summary>
        private void refreshFOV() {
            Pin inputPin = this.port("#InputPort").pin(0);
            DataView inputView = ((object)inputPin != null) ? ((DataView) inputPin.wire()) : null;
            if ((object)inputView != null) {

                DataNode imageWrap = inputView.image(new DataPoint(0));
                if ((object)imageWrap != null) {
                    DataSet model = this.getModel();
                    System.Double[] psd = (System.Double[])imageWrap.get(Dicom.PixelSpacing).getInnerArray();

                    DataSet bpModel = this.basePlannerModel.getDataSetAt(1074222624, 0, (DataSet)null);
                    if ((object)bpModel != null)
                    {
                        // A missing count reads as 0, which yields an FOV of 0 on that axis.
                        int rows = bpModel.getIntAt(Dicom.Rows, 0, 0);
                        int cols = bpModel.getIntAt(Dicom.Columns, 0, 0);
                        System.Int32[] i2 = new System.Int32[2];
                        i2[0] = (int) java.lang.Math.round(cols * psd[0]);
                        i2[1] = (int) java.lang.Math.round(rows * psd[1]);
                        model.set(BatchReformat.Model.fov, (System.Object) i2);
                    }
                }
            }
        }

        /// <summary>Updates the render mode on the model based on the configuration at the top Model.
        /// This code follows the logic set by the MPR image generator.</summary>
        private void updateRenderMode()
        {
            // Case-sensitive mapping: "Maximum" becomes MAXIP and "Minimum" becomes MINIP.
            // Anything else, including "Average", "maximum" or an unknown value, becomes AVERAGE.
            System.String renderMode = "AVERAGE";
            System.String brmRenderMode = (this.getModel().getStringAt(BatchReformat.Model.renderMode, 0, "Average"));
            if (brmRenderMode.Equals((System.Object) "Maximum"))
            {
                renderMode = "MAXIP";
            }
            else if (brmRenderMode.Equals((System.Object) "Minimum"))
            {
                renderMode = "MINIP";
            }
            // Acts on the images currently on the planner's #True pin. An image lacking either
            // nested data set is skipped.
            DataView choice = (DataView) ((PortalImpl) this.basePlanner).port("#ImagesPort").pin("#True").wire();
            if ((object)choice != null)
            {
                java.util.Iterator ie = choice.content().iterator();
                while (ie.hasNext())
                {
                    DataNode image = (DataNode)ie.next();
                    DataSet imageSpatial = ((DataSet)image).getDataSetAt(537350401, 0, (DataSet)null);
                    if ((object)imageSpatial != null)
                    {
                        DataSet imageProjection = imageSpatial.getDataSetAt(537350403, 0, (DataSet)null);
                        if ((object)imageProjection != null)
                        {
                            imageProjection.setAt(537350416, 0, (System.Object) renderMode);
                        }
                    }
                }
            }
        }

        private void updateThickness()
        {
            // A missing thickness is written as 0.0.
            double thickness = this.getModel().getDoubleAt(BatchReformat.Model.thickness, 0, 0.0);
            DataView choice = ((DataView) ((PortalImpl) this.basePlanner).port("#ImagesPort").pin("#True").wire());
            if ((object)choice != null)
            {
                java.util.Iterator ie = choice.content().iterator();
                while (ie.hasNext())
                {
                    DataNode image = (DataNode)ie.next();
                    DataSet imageSpatial = ((DataSet)image).getDataSetAt(537350401, 0, (DataSet)null);
                    if ((object)imageSpatial != null)
                    {
                        // This reads a different nested data set from the one updateRenderMode
                        // uses.
                        DataSet imageProjection = imageSpatial.getDataSetAt(537350402, 0, (DataSet)null);
                        if ((object)imageProjection != null)
                        {
                            imageProjection.setAt(537350407, 0, thickness);
                        }
                    }
                }
            }
        }

        /// <summary>The cross reference's own template, which completes the cross reference model.</summary>
        private DataSet getXRefTemplate()
        {
            // Template used to fill in missing fields of the cross reference model.
            return lornevia.imaging.viewer.CrossReference.Model.template();
        }

        #region system.Object Members
        
        [JavaFlags(32)]
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ModelPortListener:Portal.Listener {
            /// <summary>
            /// Fills in defaults, then finds or creates the planner, cross reference and generator
            /// child data sets and hands each to its component. Only after that does it start
            /// listening for changes and attempt setup.
            /// </summary>
            public virtual void connected(Pin pin)
            {
                owner.logger.info((System.Object)"Model set.");
                DataSet ThisDataSet = (DataSet) pin.wire();
                // Attributes missing from the connected data set are filled in from the
                // BatchReformat template.
                ThisDataSet.complete(lornevia.application.imaging.utilities.BatchReformat.Model.template());
                owner.model.setDataSet(ThisDataSet);
                // A missing or negative FOV becomes the single value 200, which updateFOV later
                // expands to both axes.
                int fov = ThisDataSet.getIntAt(lornevia.application.imaging.utilities.BatchReformat.Model.fov, 0, -1);
                if (fov < 0)
                {
                    ThisDataSet.setAt(lornevia.application.imaging.utilities.BatchReformat.Model.fov, 0, 200);
                }
                // An empty render mode becomes "Average", and a missing or negative thickness
                // becomes 0.0.
                System.String rm = ThisDataSet.getStringAt(lornevia.application.imaging.utilities.BatchReformat.Model.renderMode, 0, "");
                if (rm.Equals(""))
                {
                    ThisDataSet.setAt(lornevia.application.imaging.utilities.BatchReformat.Model.renderMode, 0, (System.Object) "Average");
                }
                double th = ThisDataSet.getDoubleAt(lornevia.application.imaging.utilities.BatchReformat.Model.thickness, 0, -1.0);
                if (th < 0)
                {
                    ThisDataSet.setAt(lornevia.application.imaging.utilities.BatchReformat.Model.thickness, 0, 0.0);
                }
                // A basePlanner child that is already present is reused; otherwise a new
                // planner:Planner data set is created and stored in the model.
                owner.basePlannerModel = owner.getModel().getDataSetAt(lornevia.application.imaging.utilities.BatchReformat.Model.basePlanner, 0, (DataSet) null);
                if ((object)owner.basePlannerModel == null)
                {
                    owner.basePlannerModel = ContextBroker.infospace().createDataSet("planner:Planner");
                    owner.getModel().setAt(lornevia.application.imaging.utilities.BatchReformat.Model.basePlanner, 0, (System.Object) owner.basePlannerModel);
                }
                
                DataSet dataSet = owner.basePlannerModel;
                DataSet dataSet1 = lornevia.imaging.planner.BasePlanner.Model.template();
                int[] i = new int[] {1074221056};
                // The planner model is completed from the BasePlanner template, restricted to the
                // tag list passed in.
                dataSet.complete(dataSet1, i);
                // The cross reference child is found or created the same way, then completed from
                // the cross reference template before the cross reference receives it.
                DataSet xRefModel = owner.model.getDataSet().getDataSetAt(lornevia.application.imaging.utilities.BatchReformat.Model.crossReference, 0, (DataSet) null);
                if ((object)xRefModel == null)
                {
                    xRefModel = ContextBroker.infospace().createDataSet(lornevia.imaging.viewer.CrossReference.Model.Name);
                    owner.getModel().setAt(lornevia.application.imaging.utilities.BatchReformat.Model.crossReference, 0, (System.Object) xRefModel);
                }
                xRefModel.complete(owner.getXRefTemplate());
                owner.crossReference.setModel(xRefModel);
                
                DataSet imageGeneratorModel = owner.getModel().getDataSetAt(lornevia.application.imaging.utilities.BatchReformat.Model.imageGenerator, 0, (DataSet) null);
                if ((object)imageGeneratorModel == null)
                {
                    imageGeneratorModel = ContextBroker.infospace().createDataSet("batchreformat:ImageGenerator");
                    owner.getModel().setAt(lornevia.application.imaging.utilities.BatchReformat.Model.imageGenerator, 0, (System.Object) imageGeneratorModel);
                }
                // The generator's currentSlice starts from the value in the planner's sub-data
                // set, defaulting to 0. ModelChangeListener keeps it in step with later changes.
                imageGeneratorModel.setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.currentSlice, 0, (System.Convert.ToInt32((owner.basePlannerModel.getDataSetAt(1074222624, 0, (DataSet) null)).getIntAt(1074222636, 0, 0))));
                owner.imageGenerator.setModel(imageGeneratorModel);
                // The change listener is registered only after the defaults above have been
                // written.
                owner.model.addListener(owner.modelSink);
                // Normally a fresh connect finds configured false, so this attempts setup.
                owner.reconfigure();
            }
            public virtual void disconnected(Pin pin)
            {
                owner.logger.info((System.Object)"Model unset.");
                // The listener is removed first, so clearing the models below is not handled as a
                // set of attribute changes.
                owner.model.removeListener(owner.modelSink);
                owner.crossReference.setModel((DataSet) null);
                owner.imageGenerator.setModel(null);
                owner.model.setDataSet((DataSet) null);
                owner.basePlannerModel = null;
                // If setup had run, this tears down and clears the planner's model.
                owner.reconfigure();
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public ModelPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [JavaFlags(32)]
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class InputPortListener:Portal.Listener {
            public virtual void connected(Pin pin)
            {
                owner.logger.info((System.Object)"Input set.");
                // The generator receives the same input view that is stored here.
                owner.input = (DataView) pin.wire();
                owner.imageGenerator.port("#InputPort").connect((System.Object) owner.input);
                owner.reconfigure();
            }
            public virtual void disconnected(Pin pin)
            {
                owner.logger.info((System.Object)"Input unset.");
                owner.imageGenerator.port("#InputPort").clear();
                owner.input = null;
                owner.reconfigure();
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public InputPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [JavaFlags(32)]
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class SeriesPortListener:Portal.Listener {
            public virtual void connected(Pin pin)
            {
                owner.logger.info((System.Object)"Series set.");
                owner.series = (DataNode) pin.wire();
                // The planner works on a copy carrying a freshly generated SeriesInstanceUid under
                // the original parent, so the planner's series has a new UID under the original
                // parent. The generator still gets the original series.
                DataNode series = (DataNode)owner.series.copy();
                series.beginUpdate();
                ((DataSet) series).set(Dicom.SeriesInstanceUid, (System.Object) new DicomUIDGenerator().getNextUID());
                series.setParent(owner.series.getParent());
                series.endUpdate();
                ((PortalImpl) owner.basePlanner).port(SERIES).connect((System.Object) series);
                owner.imageGenerator.port("#SeriesPort").connect((System.Object) owner.series);
                owner.reconfigure();
            }
            public virtual void disconnected(Pin pin)
            {
                owner.logger.info((System.Object)"Series unset.");
                // Both downstream series ports are cleared before the stored series is dropped and
                // reconfigure runs.
                owner.imageGenerator.port("#SeriesPort").clear();
                owner.basePlanner.port("#SeriesPort").clear();
                owner.series = null;
                owner.reconfigure();
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public SeriesPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32)]
        public class PresentationSeriesPortListener:Portal.Listener {
            public virtual void connected(Pin pin)
            {
                owner.logger.info((System.Object)"Series set.");
                // Only forwarded to the generator; a presentation series does not take part in
                // setup, so reconfigure is not called.
                owner.imageGenerator.port("#PRSeriesPort").connect((System.Object) (DataNode) pin.wire());
            }
            public virtual void disconnected(Pin pin)
            {
                owner.logger.info((System.Object)"Series unset.");
                owner.imageGenerator.port("#PRSeriesPort").clear();
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public PresentationSeriesPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32)]
        public class OutputPortListener:Portal.Listener {
            public virtual void connected(Pin pin)
            {
                // Any outside attempt to wire OutputPort fails. ImageGeneratorOutputPortListener
                // removes this listener around its own changes.
                throw new AppIllegalStateException("Setting output not allowed.");
            }
            public virtual void disconnected(Pin pin)
            {
                throw new AppIllegalStateException("Unsetting output not allowed.");
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public OutputPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [Inner, JavaInterfaces("1;lornevia/core/Portal+Listener;"), JavaFlags(32)]
        public class ImageGeneratorOutputPortListener:Portal.Listener {
            public virtual void connected(Pin pin)
            {
                // A null output wire is ignored.
                DataView outputWire = (DataView) pin.wire();
                if ((object)outputWire != null)
                {
                    // The guard is lifted only around the single connect, so OutputPort always
                    // carries the generator's current output.
                    owner.allowOutputPortAccess(true);
                    owner.port("#OutputPort").connect((System.Object) outputWire);
                    owner.allowOutputPortAccess(false);
                }
            }
            public virtual void disconnected(Pin pin)
            {
                // Clears OutputPort under the same bracketing when the generator's output goes
                // away.
                owner.allowOutputPortAccess(true);
                owner.port("#OutputPort").clear();
                owner.allowOutputPortAccess(false);
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public ImageGeneratorOutputPortListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [JavaFlags(32)]
        [Inner, JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        public class ModelChangeListener:StateChangeListener {
            ///<summary>Reconfigures the algorithm when model changes have been detected</summary>
            ///<param name="source">The sentry to which the change occurred</param>
            ///<param name="e">The event describing the nature of the stateChangeEvent</param>
            public virtual void occurred(System.Object source, StateChangeEvent e)
            {
                // Every AttributeStateChange in the event is handled in order; other kinds of
                // change are ignored.
                for (int i = 0; i < e.size(); i++)
                {
                    if (e.get(i) is AttributeStateChange)
                    {
                        int tag = ((AttributeStateChange)e.get(i)).tag();
                        if (tag == BatchReformat.Model.active)
                        {
                            // setup runs when active turns on while unconfigured. When active
                            // turns off while configured, the output is invalidated before
                            // teardown.
                            if (owner.isBatchDefined() && !owner.configured)
                            {
                                owner.setup();
                            }
                            else if (!owner.isBatchDefined() && owner.configured)
                            {
                                owner.imageGenerator.invalidateOutput();
                                owner.teardown();
                            }
                        }
                        else if (tag == BatchReformat.Model.fov)
                        {
                            // A new FOV is converted into the planner's column and row counts.
                            owner.updateFOV();
                        }
                        else if (tag == BatchReformat.Model.renderMode)
                        {
                            owner.updateRenderMode();
                            owner.imageGenerator.invalidateOutput();
                        }
                        else if (tag == BatchReformat.Model.thickness)
                        {
                            owner.updateThickness();
                            owner.imageGenerator.invalidateOutput();
                        }
                        else if (tag == 1074222636)
                        {
                            // Copies the planner's slice value into the generator's currentSlice,
                            // as ModelPortListener did at connect.
                            owner.imageGenerator.getModel().setAt(lornevia.application.imaging.utilities.mprimagegenerator.MPRImageGenerator.Model.currentSlice, 0, (System.Convert.ToInt32((owner.basePlanner.getModel().getDataSetAt(1074222624, 0, (DataSet)null).getIntAt(1074222636, 0, 0)) )));
                        }
                        else if (tag == BatchReformat.Model.imageGenerator)
                        {
                            // A change to the imageGenerator child is ignored.
                            continue;
                        }
                        else if (tag == 1074222634)
                        {
                            owner.imageGenerator.invalidateOutput();
                        }
                        else if (tag == 2621456 || tag == 2621457)
                        {
                            // For these two tags the output is invalidated and the FOV is
                            // recomputed from the planner's counts, which is the reverse of
                            // updateFOV.
                            owner.imageGenerator.invalidateOutput();
                            owner.refreshFOV();
                        }
                        else if (tag == 1074222637 || tag == 1074222638 || tag == 1074222635 || tag == 537350422 || tag == 537350423 || tag == 537350424)
                        {
                            // These tags only invalidate the generator's output.
                            owner.imageGenerator.invalidateOutput();
                        }
                    }
                }
            }
            
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [JavaFlags(32770)]
            private BatchReformat owner;
            
            public ModelChangeListener(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }
        
        [Inner, JavaFlags(32), JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class ModelQualifier:DataDomainSentry.Qualifier {
            ///<summary>Classifies whether a data set belongs to the parent based on the representation</summary>
            ///<param name="candidate">The candidate dataSet (not used in this client)</param>
            ///<param name="parent">The parent dataset (not used in this client)</param>
            ///<returns> A boolean indication of belonging - always true for this client</returns>
            public virtual bool belongs(DataSet candidate, DataSet parent)
            {
                return true;
            }
            
            [JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private BatchReformat owner;
            
            public ModelQualifier(BatchReformat a)
            {
                this.owner = a;
                if ((object)a == null)
                {
                    ObjectImpl.getClass((System.Object) a);
                }
            }
        }

        #endregion

        [JavaFlags(57)]
        public sealed class RenderMode
        {
            /// <summary>
            /// The model's renderMode values that updateRenderMode compares against.
            /// </summary>
            public const string AVERAGE = "Average";
            
            public const string MAXIP = "Maximum";
            
            public const string MINIP = "Minimum";
            
            public RenderMode() {}
			
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                ObjectImpl.clone((System.Object)this);
                return base.MemberwiseClone();
            }
			
            [JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString((System.Object) this);
            }
        }
        
        [JavaFlags(57)]
        public sealed partial class Model
        {
            /// <summary>
            /// Each tag number is looked up by attribute name in the BatchReformat infoset when the
            /// class is initialised.
            /// </summary>
            public static readonly int active = tag("active");
            
            public static readonly int fov = tag("fov");
            
            public static readonly int renderMode = tag("renderMode");
            
            public static readonly int thickness = tag("thickness");
            
            public static readonly int basePlanner = tag("basePlanner");
            
            public static readonly int imageGenerator = tag("imageGenerator");
            
            public static readonly int crossReference = tag("crossReference");
            
            private static DataSet master;

            private static int tag(System.String name)
            {
                return Infoset.instance.getAttributeDefinition(name).getTag();
            }

            /// <summary>A copy of the empty BatchReformat data set that completes a connected model, made once.</summary>
            public static DataSet template()
            {
                // The lock keeps concurrent callers from each creating a master.
                lock (typeof(Model))
                {
                    if (master == null)
                    {
                        master = ContextBroker.infospace().createDataSet(Infoset.prefix + ":BatchReformat");
                    }
                }
                // Every caller gets its own copy, so completing one model never changes the shared
                // master.
                return (DataSet)master.copy();
            }
			
            public Model() {}
			
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public object MemberwiseClone()
            {
                ObjectImpl.clone((System.Object)this);
                return base.MemberwiseClone();
            }
			
            [JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString((System.Object) this);
            }
        }
        
        [JavaFlags(57)]
        public sealed class Infoset
        {
            public const System.String prefix = "batchreformat";
            
            /// <summary>
            /// Loaded from BatchReformatInfoset.xml under the batchreformat prefix, the same prefix
            /// that names the BatchReformat data set created in Model.template.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(Class.FromType(typeof(BatchReformat)), prefix, "BatchReformatInfoset.xml");
			
            public static void  init()
            {
            }
            
            public Infoset()
            {
            }
            
            [JavaFlags(4227077), JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public object MemberwiseClone()
            {
                ObjectImpl.clone((System.Object)this);
                return base.MemberwiseClone();
            }
            
            [JavaFlags(4227073)]
            public override System.String ToString()
            {
                return ObjectImpl.jloToString((System.Object) this);
            }
        }
    }
}
