/*
 * Builds and maintains a stack of image records for a connected series, driven by a planner model
 * that describes the stack geometry. Connecting a model on the model port fills it from a template
 * and loads its geometry into cached fields through the validate methods. Connecting a series
 * creates one image per slice, and both connections then push all tags to the images. Later model
 * edits reach ModelChangeListener through the sentry: validateChange turns them into a list of
 * changed tags, which updateImages applies to each image. Every image lives in dataView, and
 * ImagesChangeListener copies each one into virtualDataView or actualDataView according to its
 * slice-index aspect. Subclasses supply getGraphicTemplate and may add virtual images, which sit
 * before the real slices in dataView.
 */
namespace lornevia.imaging.planner {
    using lornevia.core;
    using lornevia.util;
    using lornevia.data;
    using lornevia.data.model;
    using com.ms.vjsharp.lang;
    using java.lang;
    using System = global::System;
    using java.util;
    using Vector = lornevia.toolkit.utility.Vector;
    

   /**
    * A planner is a portal application that takes some basic information about
    * a volume a produces new image records for the images in the volume.
    *
    */
   public abstract class BasePlanner : PortalImpl, Actor, AtomicUpdateable, ModelMutator, lornevia.data.model.Context {
      /**
       * STANDARD LOGGER method
       */
      public static lornevia.util.Logger logger() { 
         // Every planner, including subclasses, logs under this one category name.
         return lornevia.util.Logger.getLogger("lornevia.imaging.planner");
      }

      //----------------------------------------------------------------------------
      //- Ports
      //----------------------------------------------------------------------------

      public sealed class Ports {

         /// <summary>
         /// MODEL, SERIES and IMAGES are the same names that DEFN passes to the base constructor,
         /// so port(...) lookups with these constants find those definitions.
         /// </summary>
         public const string MODEL      = "#ModelPort";
         public const string SERIES     = "#SeriesPort";
         public const string IMAGES     = "#ImagesPort";
         public const string ATTACHABLE = "#AttachablePort";
      }

      //----------------------------------------------------------------------------
      //- Tags
      //----------------------------------------------------------------------------

      public sealed class Tags {

         /// <summary>
         /// Keys for per-context aspects read through image.aspects(this). SliceIndex holds the
         /// zero-based slice number, and ImageAuthor holds the planner that created the image.
         /// </summary>
         public const int SliceIndex  = 1074598112;
         public const int ImageAuthor = 1074598113;
      }

      //----------------------------------------------------------------------------
      //- Model
      //----------------------------------------------------------------------------

      /**
       * The XIS tags and names relevant for planners.
       */
      public sealed class Model {

         /// <summary>
         /// Tags on the planner model set: stackGeometry links to the StackGeometry child,
         /// imageClass is written on images by updateImage, and imageAuthor is written on images by
         /// createImage.
         /// </summary>
         public const string Name          = "planner:Planner";
         public const int stackGeometry    = 1074222624;
         public const int imageClass       = 1074222625;
         public const int imageAuthor      = 1074222626;

         /// <summary>
         /// A one-slot array, so the template can be created lazily while locking on a readonly
         /// object.
         /// </summary>
         private static readonly DataSet[] _template = { null };

         /// <summary>
         /// The template is loaded once under the lock. Every call returns the result of copy() on
         /// the cached set, never the cached set itself.
         /// </summary>
         public static DataSet template() {
            lock (_template) {
               if (_template[0] == null)
                  _template[0] = Preference.getTemplate(BasePlanner.Infoset.klass(), "Planner.model", "Planner.graft", "model.xml");
            }
            
            return (DataSet) _template[0].copy();
         }
         
         public sealed class StackGeometry {

            /// <summary>
            /// Tags inside the stack geometry set. The validate methods read them and may write
            /// clamped values back.
            /// </summary>
            public const string Name           = "planner:StackGeometry";
            public const int numberOfSlices     = 1074222634;
            public const int sliceSeparation    = 1074222635;
            public const int currentSlice       = 1074222636;
            public const int orientation        = 1074222637;
            public const int referenceSlice     = 1074222638;
         }
      }

      /***
      * This class represents the Infoset namespace.
      */
      public sealed class Infoset {

        /**
         * The namespace prefix
         */
        public const string prefix = "planner";

        /// <summary>
        /// The Class object of this namespace type, which Preference.getTemplate uses to locate the
        /// model and image templates.
        /// </summary>
        public static java.lang.Class klass() {
            return java.lang.Class.FromType(typeof(Infoset));
        }

        /// <summary>
        /// Has no effect; it returns at once.
        /// </summary>
        public static void init() {
            return ;
        }

      }
     /*Inner Class*/ 
      public class SliceComparator : Comparator {

         private BasePlanner planner;

         public SliceComparator(BasePlanner planner) {
            this.planner = planner;
         }
         
         /// <summary>
         /// Orders image nodes by the integer at tag 2097171, which createImage sets to slice index
         /// plus one. The same object compares as 0, and a null sorts after any node. For example,
         /// slices 0 and 3 hold 1 and 4, so 1 - 4 = -3 and slice 0 sorts first.
         /// </summary>
         public virtual int compare(object o1, object o2) {
            int res;
      
            if (o1 == o2) {
               res = 0;
            } else if (o1 == null) {
               res = 1;
            } else if (o2 == null) {
               res = -1;
            } else {
               DataNode d1 = (DataNode) o1;
               DataNode d2 = (DataNode) o2;
               // A node without the tag counts as int.MinValue.
               res = d1.getIntAt(2097171, 0, int.MinValue) -
                     d2.getIntAt(2097171, 0, int.MinValue);
            }
      
            return res;
         }
      }


      /*Inner Class*/ 
      public class ModelPortListener : lornevia.core.Portal.Listener {

         private BasePlanner planner;

         public ModelPortListener(BasePlanner planner) {
            this.planner = planner;
         }
         
         /// <summary>
         /// The template completion runs before initModel, so initModel finds the template's
         /// content in the wired model; updateImages then pushes every tag to any images already
         /// created.
         /// </summary>
         public virtual void connected(Pin pin) {
            DataSet wire = (DataSet) pin.wire();

            // A pin with no wire is ignored, so no model state is touched.
            if (wire == null)
               return;

            wire.complete(BasePlanner.Model.template(), new int[] {1074221056});
            planner.initModel(wire);
            planner.updateImages();
         }

         /// <summary>
         /// Images are cleared before the model is reset, while the sentry still holds the old
         /// model.
         /// </summary>
         public virtual void disconnected(Pin pin) {
            planner.clearImages();
            planner.resetModel();
         }
      }

      
      /*Inner Class*/ 
      public class SeriesPortListener : lornevia.core.Portal.Listener {

        private BasePlanner planner;

        public SeriesPortListener(BasePlanner planner) {
           this.planner = planner;
        }
         public virtual void connected(Pin pin) {
            // The wire is stored before it is checked, so a rejected connection still leaves
            // series set when the exception is thrown.
            planner.series = (DataNode) pin.wire();

            if (planner.series == null || !planner.series.name().Equals(lornevia.data.dicom.Dicom.Series))
               throw new IllegalStateException("Illegal Series connection");

            // addSlices does nothing unless a model is also connected, so the order in which the
            // two ports connect decides when images appear.
            planner.addSlices();
            planner.updateImages();
         }
         
         public virtual void disconnected(Pin pin) {
            planner.clearImages();
            planner.series = null;
         }   
      }

     
/*Inner Class*/ 
      public class ImagesPortListener : lornevia.core.Portal.Listener {

       private BasePlanner planner;

       public ImagesPortListener(BasePlanner planner) {
          this.planner = planner;
       }
         public virtual void connected (Pin pin) {
            // This port accepts connection changes only while canConnect is true, which happens
            // only inside the constructor; any other connect or disconnect throws.
            if (!planner.canConnect)
               throw new IllegalStateException("Illegal connection on " + Ports.IMAGES + " port.");
         }
         public virtual void disconnected (Pin pin) {
            if (!planner.canConnect)
               throw new IllegalStateException("Illegal connection on " + Ports.IMAGES + " port.");
         }
      }


/*Inner Class*/ 
      public class ModelChangeListener : lornevia.data.model.StateChangeListener {

       private BasePlanner planner;

       public ModelChangeListener(BasePlanner planner) {
          this.planner = planner;
       }
         public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
            // Events from any other source are ignored. validateChange reduces the event to the
            // tags whose cached values changed, and updateImages applies only those.
            if (source != (object) planner.modelSentry)
               return;
              
            planner.updateImages(planner.validateChange(e));
         }
      }


      /*Inner Class*/ 
      public class ImagesChangeListener : lornevia.data.DataSource.ChangeListener {

       private BasePlanner planner;

       public ImagesChangeListener(BasePlanner planner) {
          this.planner = planner;
       }
         public virtual void occurred(lornevia.data.DataSource source, lornevia.data.DataSource.ChangeEvent @event) {
            // Mirrors changes in dataView into the two subset views, batching both so that one
            // event produces one update on each view.
            if ((object) source != (object) planner.dataView)
               return;

            planner.virtualDataView.beginUpdate();
            planner.actualDataView.beginUpdate();

            for (int i=0; i<@event.size(); i++) {
               lornevia.data.DataSource.Change c = @event.get(i);
               lornevia.data.model.DataNode node = c.node();
               
               if (node == null)
                  continue;
               
               lornevia.data.model.DataSet.ContextAspects aspects = node.aspects(planner);
               // If the aspect is absent, index stays int.MinValue; that matches neither branch
               // below, so the node goes to no view.
               int index = int.MinValue;

               if (aspects.contains(Tags.SliceIndex))
                  index = ((java.lang.Integer) aspects.get(Tags.SliceIndex)).intValue();

               lornevia.data.DataViewlet view = null;
               
               // -1 marks a virtual image and 0 or more marks a real slice; any other value is
               // skipped.
               if (index == -1)
                  view = planner.virtualDataView;  
                  
               if (index >= 0) 
                  view = planner.actualDataView;

               if (view == null)
                  continue;

               // Only Added and Removed transitions are mirrored; other transitions leave the
               // subset views unchanged.
               if (c.transition() == lornevia.data.model.StateTransition.Added) {
                  view.put(node, null);
               } else if (c.transition() == lornevia.data.model.StateTransition.Removed) {
                  view.remove(node);
               }
            }

            planner.virtualDataView.endUpdate();
            planner.actualDataView.endUpdate();
         }
      }

      /*Inner Class*/ 
      public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier {

       private BasePlanner planner;

       public ModelQualifier(BasePlanner planner) {
          this.planner = planner;
       }
         public virtual bool belongs(DataSet candidate, DataSet parent) {
            // A data set belongs to the model domain purely by its name: planner, stack geometry,
            // base plane, curve or property set. The parent argument is not consulted.
            return candidate.name().Equals(Model.Name) ||
                   candidate.name().Equals(Model.StackGeometry.Name) ||
                   candidate.name().Equals("volume:BasePlane") ||
                   candidate.name().Equals("volume:Curve") ||
                   candidate.name().Equals(lornevia.data.Config.Property);
         }
      }



      //----------------------------------------------------------------------------
      //- Dynamic attributes
      //----------------------------------------------------------------------------

      private static readonly Port.Definition[] DEFN = {
           new Port.Definition("#ModelPort",     "lornevia.imaging.planner.Model", Port.SINGLE, Port.INPUT),
           new Port.Definition("#SeriesPort",    "lornevia.imaging.volume.BaseVolume",    Port.SINGLE, Port.INPUT),
           new Port.Definition("#ImagesPort",    "lornevia.data.DataViewlet",     Port.SINGLE, Port.OUTPUT)
      };

      /// <summary>
      /// Names under which the constructor connects the views to the images port: #All to dataView,
      /// #Virtual to virtualDataView and #True to actualDataView.
      /// </summary>
      public const string ALL_IMAGES = "#All";
      public const string TRUE_IMAGES = "#True";
      public const string VIRTUAL_IMAGES = "#Virtual";

      /// <summary>
      /// Parent of every created image. While it is null, createImage returns null and the update
      /// and slice methods return early.
      /// </summary>
      public DataNode        series           = null;
      /// <summary>
      /// Created on the first createImage call and then shared as the series set of every image's
      /// render set.
      /// </summary>
      private DataSet        render3DSeries = null;
      public Comparator dataViewComparator;

      /// <summary>
      /// dataView holds every image; the other two views receive subsets of it through
      /// ImagesChangeListener.
      /// </summary>
      public DataViewlet dataView;
      public DataViewlet virtualDataView;
      public DataViewlet actualDataView;

      /// <summary>
      /// Opens the images port for connection changes; only the constructor sets it to true, and
      /// only around its own three connects.
      /// </summary>
      private bool canConnect = false;

      /// <summary>
      /// Tracks the connected model. Most methods test its data set for null to know whether a
      /// model is wired.
      /// </summary>
      public DataDomainSentry modelSentry     = null;
      public DataSet          geometrySet     = null;
      public DataSet          basePlaneSet    = null;
      public DataSet          curveSet        = null;

      /// <summary>
      /// applyChange forwards to this object, so it must be assigned before applyChange is called.
      /// </summary>
      public ModelMutator           mutator         = null;

      private readonly Portal.Listener modelPortSink;
      private readonly Portal.Listener seriesPortSink;
      private readonly Portal.Listener imagesPortSink;
      private readonly StateChangeListener     modelChanged;
      public string                   name;

      /// <summary>
      /// Every tag an image update reacts to: the stack geometry, the base plane, the curve and
      /// the image size and spacing.
      /// </summary>
      private static readonly int[] allTags = {
           Model.StackGeometry.numberOfSlices, Model.StackGeometry.sliceSeparation, Model.StackGeometry.currentSlice,
           Model.StackGeometry.orientation, Model.StackGeometry.referenceSlice,
           537350402, 537350408, 537350422, 537350423, 537350424, 537350840, 537350688, 537350689, 537350690,
           2621456, 2621457, 2621488
      };


      // Geometry
      public Plane basePlane = null;
      /// <summary>
      /// Once a model is loaded, validateNumber keeps this between 1 and MAX_SLICES; resetModel
      /// sets it back to 0.
      /// </summary>
      public int numberOfSlices = 0;
      /// <summary>
      /// validateCurrent keeps this between 0 and numberOfSlices - 1 while currency is on.
      /// </summary>
      public int currentSlice = 0;
      public int referenceSlice = 0;
      /// <summary>
      /// Upper clamp for the slice count: a model asking for 2000 slices gets 1024, and that value
      /// is written back.
      /// </summary>
      private const int MAX_SLICES = 1024;
      public Vector sliceSeparation = Vector.Zero;
      /// <summary>
      /// Used by validateRows and validateColumns when the geometry set has no value for the tag.
      /// </summary>
      private int defaultRows = 200;
      public int columns = 0;
      private int defaultColumns = 200;
      public int rows = 0;
      public Vector pixelSpacing = Vector.Zero;
      /// <summary>
      /// Per-component fallback used by validatePixelSpacing when the geometry lacks a spacing
      /// value.
      /// </summary>
      public Vector defaultPixelSpacing = new Vector(1,1);
      /// <summary>
      /// Because this is false, the condition in createImage is always true, so every new image
      /// receives the planner's pixel spacing.
      /// </summary>
      public static readonly bool useInputPixelSpacing = false;
      /// <summary>
      /// Number of virtual images, which sort before the real slices in dataView; getImage and
      /// addSlices offset positions by this count.
      /// </summary>
      public int virtualImages=0;


      /// <summary>
      /// A one-slot cache for the image prototype, filled lazily under a lock in prototype().
      /// </summary>
      private static readonly DataSet[] _prototype = { null };

      // Properties

      private const string CURRENCY = "#sliceCurrency";
      /// <summary>
      /// Set from the #sliceCurrency property. While it is false, gotCurrent returns false and
      /// validateCurrent neither clamps nor reports a change.
      /// </summary>
      private bool currency = true;
      private const string PROBE_ENABLED = "#probeEnabled";
      /// <summary>
      /// Set from the #probeEnabled property and exposed through probingEnabled.
      /// </summary>
      private bool probeEnabled = true;

      private lornevia.data.DataSource.ChangeListener imagesChangedSink;

      //----------------------------------------------------------------------------
      //-
      //----------------------------------------------------------------------------

      public BasePlanner() : base(DEFN) {
         // All three views share one comparator, so an image holds the same relative order in each
         // of them.
         dataViewComparator = new SliceComparator(this);
         dataView        = new DataViewlet(dataViewComparator);
         virtualDataView = new DataViewlet(dataViewComparator);
         actualDataView  = new DataViewlet(dataViewComparator);
         modelPortSink   = new ModelPortListener(this);
         seriesPortSink  = new SeriesPortListener(this);
         imagesPortSink  = new ImagesPortListener(this);
         modelChanged    = new ModelChangeListener(this);
         imagesChangedSink = new ImagesChangeListener(this);

         // Keeps the text after the last dot, so "a.b.MyPlanner" becomes "MyPlanner"; a name
         // without a dot gives LastIndexOf -1 and is kept whole.
         string myClassName = ObjectImpl.getClass(this).getName();
         this.name = myClassName.Substring(myClassName.LastIndexOf('.') + 1);

         // Listeners are attached before any connection, so events raised by the connects below
         // reach them.
         port(Ports.MODEL).addListener(modelPortSink);
         port(Ports.SERIES).addListener(seriesPortSink);
         port(Ports.IMAGES).addListener(imagesPortSink);

         DataDomainSentry.Qualifier defaultQualifier = new ModelQualifier(this);

         modelSentry = new DataDomainSentry(defaultQualifier);
         modelSentry.addListener(modelChanged);

         // canConnect is opened only around these three connects, so ImagesPortListener accepts
         // them and rejects every later change.
         canConnect = true;
         port(Ports.IMAGES).connect(ALL_IMAGES, dataView);
         port(Ports.IMAGES).connect(VIRTUAL_IMAGES, virtualDataView);
         port(Ports.IMAGES).connect(TRUE_IMAGES, actualDataView);
         canConnect = false;

         // The change listener is added last, after the views are wired to the port.
         dataView.addListener(imagesChangedSink);
      }

      public virtual void applyChange(Vector[] points, DataSet @base, DataSet reference, DataSet graphic, string hint) {
         // Delegates the whole edit to mutator without checking it for null.
         mutator.applyChange(points, @base, reference, graphic, hint);
      }

      //-------------------------------------------------------------------------
      //- Model management
      //-------------------------------------------------------------------------

      public override DataSet getModel() {
         // Returns null while no model is connected.
         return modelSentry.getDataSet();
      }

      /// <summary>
      /// Model changes go through the model port, so ModelPortListener performs the cleanup and
      /// initialisation; passing the current model returns early with no disconnect and reconnect.
      /// </summary>
      public override void setModel(DataSet model) {
         DataSet curModel = this.getModel();

         if (model == curModel)
            return;

         if (curModel != null)
            port(Ports.MODEL).disconnect(curModel);

         if (model != null)
            port(Ports.MODEL).connect(model);
      }

      public virtual void beginUpdate() {
         // Batching requires a connected model; without one, both beginUpdate and endUpdate throw
         // IllegalStateException.
         if (modelSentry.getDataSet() == null)
            throw new IllegalStateException();

         modelSentry.beginUpdate();
      }

      public virtual void endUpdate() {
         if (modelSentry.getDataSet() == null)
            throw new IllegalStateException();

         modelSentry.endUpdate();
      }

      /**
       * Initialize when a model is connected
       */
      public virtual void initModel(DataSet model) {
         // Binds the sentry to the model, writes the planner name at tag 1074221056, and finds or
         // creates the stack geometry and its base plane, so the validators below always have sets
         // to read.
         if (model == null)
            return;

         modelSentry.setDataSet(model);

         model.setAt(1074221056, 0, name);

         if (model.contains(Model.stackGeometry))
            geometrySet = model.getDataSetAt(Model.stackGeometry, 0);

         if (geometrySet == null) {
            geometrySet = ContextBroker.infospace().createDataSet(Model.StackGeometry.Name);
            model.add(Model.stackGeometry, geometrySet);
         }

         if (geometrySet.contains(537350408))
            basePlaneSet = geometrySet.getDataSetAt(537350408, 0);

         // A new base plane holds the vectors (0,0,0), (0,0,1) and (0,1,0) under the three tags
         // that getPlaneFromSet reads.
         if (basePlaneSet == null) {
            basePlaneSet = ContextBroker.infospace().createDataSet("volume:BasePlane");
            basePlaneSet.add(537350422, new double[]{0,0,0});
            basePlaneSet.add(537350423, new double[]{0,0,1});
            basePlaneSet.add(537350424, new double[]{0,1,0});
            geometrySet.add(537350408, basePlaneSet);
         }


         // Properties load first so that currency is known when validateNumber calls
         // validateCurrent. Columns, rows and spacing are validated before the slice count because
         // validateNumber may call addSlices, and createImage reads those fields. The tag lists
         // are discarded here.
         updateProperties(new ArrayList());
         validateColumns();
         validateRows();
         validatePixelSpacing();
         validateNumber();
         validateCurrent();
         validateSliceSeparation();
      }

      /**
       * Cleanup when a model is disconnected
       */
      public virtual void resetModel() {
         // With no model connected there is nothing to reset.
         if (modelSentry.getDataSet() == null) 
            return;

         // Zeroing the count means the next validateNumber sees growth from 0 and creates every
         // slice again; columns, rows, spacing and currentSlice keep their cached values.
         numberOfSlices = 0;
         modelSentry.setDataSet(null);
         geometrySet = null;
         basePlaneSet = null;
      }

      //----------------------------------------------------------------------------
      //- Data images
      //----------------------------------------------------------------------------

      private void clearImages() {
         // The subclass hook clears virtual images first, then images are removed from the end,
         // each detached from its parent by deleteImage, inside one batch.
         dataView.beginUpdate();
         clearVirtualImages();
         while (dataView.length(0) > 0)
            dataView.remove(deleteImage(dataView.length(0)-1));
         dataView.endUpdate();
      }

      /// <summary>
      /// Same lazy, locked loading as Model.template, using the image template names.
      /// </summary>
      private static DataNode prototype() {
         lock (_prototype) {
            if (_prototype[0] == null)
               _prototype[0] = Preference.getTemplate(BasePlanner.Infoset.klass(), "Planner.Image.model", "Planner.Image.graft", "image.xml");
         }

         return (DataNode) _prototype[0].copy();
      }


      /// <summary>
      /// Returns null when no series is wired. Otherwise it copies the prototype and fills in any
      /// missing render set, geometry and base plane, then sets the slice aspect, tag 2097171 to
      /// index + 1 (slice 0 gets 1), a new UID, the size, the spacing and the author, and attaches
      /// the image to the series. All edits are made inside one begin/end update on the image.
      /// </summary>
      public virtual DataNode createImage(int index) {
         if (series == null)
            return null;

         DataNode image = prototype();
         image.beginUpdate();

         DataSet im3d = getImageRender3D(image);
         if (im3d == null) {
            im3d = ContextBroker.infospace().createDataSet("volume:Render3D");
            image.add(537350401, im3d);
         }

         DataSet imageGeometry = getImageGeometry(image);
         if (imageGeometry == null) {
            imageGeometry = ContextBroker.infospace().createDataSet("volume:Geometry");
            im3d.add(537350402, imageGeometry);
         }

         DataSet imageBasePlane = getImageBasePlane(image);

         if (imageBasePlane == null) {
            imageBasePlane = ContextBroker.infospace().createDataSet("volume:BasePlane");
            imageBasePlane.add(537350422, new double[]{0,0,0});
            imageBasePlane.add(537350423, new double[]{0,0,1});
            imageBasePlane.add(537350424, new double[]{0,1,0});
            imageGeometry.add(537350408, imageBasePlane);
         }

         // The volume set is created if absent, and its id at 537350471 is set to "0" in every
         // case.
         DataSet volumeSeries = im3d.getDataSetAt(537350403, 0, null);

         if (volumeSeries == null) {
            volumeSeries = ContextBroker.infospace().createDataSet("volume:Volume");
            im3d.setAt(537350403, 0, volumeSeries);
         }

         volumeSeries.setAt(537350471, 0, "0");

         if (this.render3DSeries == null) {
            this.render3DSeries = ContextBroker.infospace().createDataSet("volume:Series");
            this.render3DSeries.setAt(537350471, 0, "0"); // we are only creating one stack, so just give it any id for its series and stack
         }

         im3d.setAt(537350400, 0, this.render3DSeries);

         DataSet.ContextAspects aspects = image.aspects(this);

         // The aspect keeps the zero-based index for ImagesChangeListener, while tag 2097171 holds
         // index + 1 for SliceComparator.
         aspects.set(Tags.SliceIndex, new java.lang.Integer(index));
         image.set(2097171, new java.lang.Integer(index + 1));

         // An object must be bound under "#UIDGenerator", because the cast result is used without
         // a null check.
         string imageUID = ((UIDGenerator) ContextBroker.bindToObject("#UIDGenerator")).getNextUID();
         image.set(524312, imageUID);

         image.setAt(2621457, 0, columns);
         image.setAt(2621456, 0, rows);
         
         if (geometrySet.contains(2621488) || !useInputPixelSpacing) {
            image.setAt(2621488, 0, pixelSpacing.x());
            image.setAt(2621488, 1, pixelSpacing.y());
         }

         image.set(Model.imageAuthor, "Planner");

         aspects.set(Tags.ImageAuthor, this);
         // The image joins the series only after all its fields are set.
         image.setParent(series);

         image.endUpdate();

         return image;
      }


      public virtual DataNode deleteImage(int index) {
         // Unlike getImage, the position here counts virtual images too. The image is detached and
         // returned, so the caller can remove it from the view; the result is null when that
         // position is empty.
         DataNode image = dataView.image(new DataPoint(index));

         if (image != null)
            image.setParent(null);

         return image;
      }


      private void updateImages(List tags) {
         // Needs both a series and a model. The tags go to the real slices 0 through
         // numberOfSlices - 1 first, then to the virtual-image hook.
         if (series == null || modelSentry.getDataSet() == null)
            return;

         for (int i=0; i<numberOfSlices; i++) {
            updateImage(i, tags);
         }

         updateVirtualImages(tags);
      }
      /**
       * Updates the virtual image tags, giving the implementing class the opportunity
       * to denote how a virtual image should be rendered...
       * @param tags
       */
      
      public virtual void updateVirtualImages(List tags) {}
      
      private void updateImages() {
         // A full refresh that passes every tag in allTags.
         updateImages(tagList(allTags));
      }

      public virtual void updateImage(int index, List tags) {
         // Acts only on the tags it handles. Slice count, current slice and reference slice
         // changes recompute the graphic class, and columns and pixel spacing are copied from the
         // cached fields; other tags leave the image unchanged.
         DataNode image = getImage(index);

         if (image == null)
            return;

         if (tags.contains(new java.lang.Integer(Model.StackGeometry.numberOfSlices)) ||
             tags.contains(new java.lang.Integer(Model.StackGeometry.currentSlice)) ||
             tags.contains(new java.lang.Integer(Model.StackGeometry.referenceSlice))) {
            string className = ((string) image.getAt(Model.imageClass, 0, ""));
            string newClass = getGraphicTemplate(index);
            // The class is written only when it differs ignoring case, so an unchanged template
            // causes no write on the image.
            if (!newClass.Equals(className, System.StringComparison.OrdinalIgnoreCase))
               image.set(Model.imageClass, newClass);
         }

         if (tags.contains(new java.lang.Integer(2621457)))
            image.setAt(2621457, 0, columns);

         if (tags.contains(new java.lang.Integer(2621488)))
            image.set(2621488, new double[]{pixelSpacing.x(), pixelSpacing.y()});
      }

      //----------------------------------------------------------------------------
      //- Data update
      //----------------------------------------------------------------------------

      public static List tagList(int[] tags) {
         // Each int is boxed as java.lang.Integer so that List.contains in updateImage matches the
         // values.
         ArrayList taglist = new ArrayList();
         for (int i=0; i<tags.Length; i++) {
            taglist.add(new java.lang.Integer(tags[i]));
         }
         return taglist;
      }

      public virtual List validateChange(lornevia.data.model.StateChangeEvent e) {
         // Turns a sentry event into the list of tags whose cached values changed. Each attribute
         // change is dispatched by which set the sentry reports as its origin, and each validator
         // adds its tag only when it reports a change. For example, raising the slice count from
         // 10 to 12 makes validateNumber add two images and return true, so the tag is queued.
         DataSet source = modelSentry.origin();
         List tags = new ArrayList();

         for (int i=0; i<e.size(); i++) {
            if (!(e.get(i) is lornevia.data.model.AttributeStateChange))
               continue;

            int id = ((lornevia.data.model.AttributeStateChange) e.get(i)).tag();

            // For a property set, the changed tag is ignored and the whole property is re-read
            // once per attribute change.
            if (source.name().Equals(lornevia.data.Config.Property)) {
               updateProperty(source, tags);
               continue;
            }
            
            if (source == modelSentry.getDataSet()) {
               // A replaced stack geometry returns at once, either with every tag or with the tags
               // gathered so far, and skips any remaining changes in the event.
               if (id == Model.stackGeometry) {
                  if (validateGeometrySet())
                     tags = tagList(allTags);
                  return tags;
               } else if (id == 1074221063) {
                  updateProperties(tags);
               }

            } else if (source == geometrySet) {
               if (id == Model.StackGeometry.sliceSeparation) {
                  if (validateSliceSeparation())
                     tags.add(new java.lang.Integer(id));
               } else if (id == 537350408) {
                  // A new base plane set queues its own tag and all three plane vector tags.
                  if (validateBasePlaneSet()) {
                     tags.add(new java.lang.Integer(id));
                     tags.add(new java.lang.Integer(537350422));
                     tags.add(new java.lang.Integer(537350423));
                     tags.add(new java.lang.Integer(537350424));
                  }
               } else if (id == Model.StackGeometry.currentSlice) {
                  if (validateCurrent())
                     tags.add(new java.lang.Integer(id));
               } else if (id == Model.StackGeometry.numberOfSlices) {
                  if (validateNumber())
                     tags.add(new java.lang.Integer(id));
               } else if (id == 2621457) {
                  if (validateColumns())
                     tags.add(new java.lang.Integer(id));
               } else if (id == 2621488) {
                  if (validatePixelSpacing())
                     tags.add(new java.lang.Integer(id));
               }

            } else if (source == basePlaneSet) {
               // Any of the three plane vectors changing queues all three.
               if (id == 537350422 ||
                   id == 537350423 ||
                   id == 537350424) {
                  if (validateBasePlane()) {
                     tags.add(new java.lang.Integer(537350422));
                     tags.add(new java.lang.Integer(537350423));
                     tags.add(new java.lang.Integer(537350424));
                  }
               }
            }
         }

         return tags;
      }


      public virtual bool validateGeometrySet() {
         // Re-reads the geometry link from the model. If the model has no geometry, the previous
         // set stays cached.
         DataSet oldGeom = this.geometrySet;
         DataSet geom = modelSentry.getDataSet();

         if (geom.contains(Model.stackGeometry))
            geometrySet = geom.getDataSetAt(Model.stackGeometry, 0);

         // This returns false only when the geometry set is unchanged or absent and every
         // validator also reports no change. Every validator runs, so a new geometry set's
         // values are all reloaded.
         if ((geometrySet == oldGeom || geometrySet == null) &
             !this.validateNumber() &
             !this.validateBasePlaneSet() &
             !this.validateColumns() &
             !this.validateRows() &
             !this.validateSliceSeparation())
            return false;

         return true;
      }

      private bool validateBasePlaneSet() {
         // Returns true only when the geometry now points to a different, non-null base plane set.
         // If the geometry lacks the tag, the cached set is kept.
         DataSet oldBasePlaneSet = basePlaneSet;

         if (geometrySet == null) return false;

         if (geometrySet.contains(537350408))
            basePlaneSet = geometrySet.getDataSetAt(537350408, 0);

         return basePlaneSet != oldBasePlaneSet && basePlaneSet != null;
      }


      private bool validateBasePlane() {
         Plane oldBasePlane;

         // While basePlane is still null, a change is reported without building a plane; otherwise
         // the plane is rebuilt from basePlaneSet and compared with the old one.
         if (basePlane == null) return true;

         oldBasePlane = basePlane;
         basePlane = getBasePlane();

         return !basePlane.equals(oldBasePlane);
      }

      public virtual bool validateNumber() {
         int oldNumberOfslices = numberOfSlices;
         // A missing value reads as -1 and is clamped to 1, so a stack always has at least one
         // slice.
         int lastNumberOfslices = geometrySet.getIntAt(Model.StackGeometry.numberOfSlices, 0, -1);

         if (lastNumberOfslices < 1)
            numberOfSlices = 1;
         else if (lastNumberOfslices > MAX_SLICES) 
            numberOfSlices = MAX_SLICES;
         else
            numberOfSlices = lastNumberOfslices;

         // The clamped count is written back only when it differs, so the model ends up holding
         // the value actually in use.
         if (numberOfSlices != lastNumberOfslices)
            geometrySet.setAt(Model.StackGeometry.numberOfSlices, 0, numberOfSlices);

         // The image count follows the new slice count: images are created for growth and trimmed
         // from the end for shrinkage.
         if (numberOfSlices > oldNumberOfslices)
            addSlices();
         else if (numberOfSlices < oldNumberOfslices)
            removeSlices();

         // validateCurrent is evaluated first, so the current slice is re-clamped to the new count
         // even when the count itself changed.
         return
            validateCurrent() ||
            numberOfSlices != oldNumberOfslices;
      }
      
      private bool validateCurrent() {
         int last, old;

         // With currency off, the current slice is neither read nor clamped.
         if (!gotCurrent()) return false;
            
         old = currentSlice;
         last = geometrySet.getIntAt(Model.StackGeometry.currentSlice, 0, -1);
         
         // For example, with 5 slices a stored 7 becomes 4 and a missing value (-1) becomes 0;
         // each clamped value is written back.
         if (last < 0)
            currentSlice = 0;
         else if (last >= numberOfSlices)
            currentSlice = numberOfSlices-1;
         else
            currentSlice = last;

         if (currentSlice != last)
            geometrySet.setAt(Model.StackGeometry.currentSlice, 0, currentSlice);

         return currentSlice != old;
      }



      public virtual bool validateSliceSeparation() {
         // Missing components default to 0. The old value is copied before the field is replaced
         // so the two can be compared.
         Vector old = new Vector(sliceSeparation);

         sliceSeparation = new Vector(
            geometrySet.getDoubleAt(Model.StackGeometry.sliceSeparation, 0, (double) 0),
            geometrySet.getDoubleAt(Model.StackGeometry.sliceSeparation, 1, (double) 0));
         
         return !sliceSeparation.equals(old);
      }


      private bool validateColumns() {
         int oldColumns = columns;

         // Falls back to defaultColumns (200) when the geometry has no value.
         columns = geometrySet.getIntAt(2621457, 0, defaultColumns);
         
         return (columns != oldColumns);
      }

      public virtual bool validateRows() {
         int oldRows = rows;

         // Falls back to defaultRows (200) when the geometry has no value.
         rows = geometrySet.getIntAt(2621456, 0, defaultRows);

         return (rows != oldRows);
      }

      public virtual bool validatePixelSpacing() {
         Vector old = pixelSpacing;
         // Each component falls back separately: a geometry holding only the first value keeps 1
         // for the second.
         double[] ps = new double[]{defaultPixelSpacing.x(),defaultPixelSpacing.y()};

         if (geometrySet.contains(2621488)) {
            ps[0] = geometrySet.getDoubleAt(2621488, 0, ps[0]);
            ps[1] = geometrySet.getDoubleAt(2621488, 1, ps[1]);
         }

         pixelSpacing = new Vector(ps[0], ps[1]);
         return !pixelSpacing.equals(old);
      }


      //----------------------------------------------------------------------------
      //- Dynamic reclamation/addition of slices
      //----------------------------------------------------------------------------
      public virtual void removeSlices() {
         // Trims dataView from the end down to numberOfSlices plus the virtual images. Since the
         // comparator orders by slice number, the highest slices go first; for example, 15 images
         // with 10 slices and 2 virtual images lose 3.
         if (series == null || modelSentry.getDataSet() == null)
            return;

         dataView.beginUpdate();

         int totalslices = numberOfSlices + virtualImages;
         while (dataView.length(0) > totalslices) {
            dataView.remove(deleteImage(dataView.length(0)-1));
         }

         dataView.endUpdate();
      }
      
      /// <summary>
      /// updateImage calls Equals on the result, so implementations must not return null.
      /// </summary>
      public abstract string getGraphicTemplate(int slice);

      /// <summary>
      /// Hook called by clearImages before the real images are removed; it has no effect here.
      /// </summary>
      public virtual void clearVirtualImages() {}

      public virtual void addSlices() {
         // Needs both a series and a model. The virtual images are created first so that
         // virtualImages is current before the start index is computed.
         if (series == null || modelSentry.getDataSet() == null)
            return;

         dataView.beginUpdate();
         createVirtualImages();
         // Counts the real images already present. With 2 virtual images and 5 images in the view,
         // creation starts at slice 3 and runs through numberOfSlices - 1.
         int index = dataView.length(0)-virtualImages;
         for (int i=index; i<numberOfSlices; i++)
            dataView.put(createImage(i), null);
         
         dataView.endUpdate();
      }
      
      /**
       * Creates the virtual images if supported.. (e.g. center section planes)
       */
      public virtual void createVirtualImages() {}

      /**
       * Called when a properties data set changes. Queues any grid changes according
       * to the new view controls settings.
       */
      public virtual void updateProperty(DataSet property, List tags) {
         // A missing setting counts as "Y". Only the first letter matters, ignoring case, so "yes"
         // is true and "no" or an empty value is false.
         string
            propID = property.getStringAt(1074221056, 0, ""),
            setting = property.getStringAt(1074221060, 0, "Y");
         bool
            val = setting.ToUpper().StartsWith("Y", System.StringComparison.Ordinal);

         // A currency change queues the current-slice tag so images are refreshed; a probe change
         // only sets the flag and queues nothing.
         if (propID.Equals(CURRENCY) ) {
            if (val != currency) {
               currency = val;
               tags.add(new java.lang.Integer(Model.StackGeometry.currentSlice));
            }
         } else if (propID.Equals(PROBE_ENABLED)) { 
            probeEnabled = val;
         }
     }

      /**
       * Updates properties to reflect the Property node (DataSet) in the model.
       * Updated properties are added to the tags list.
       */
      private void updateProperties(List tags) {
         // Requires a connected model and returns early when it has no property attribute.
         DataAttribute a = modelSentry.getDataSet().get(1074221063);

         if (a == null) return;

         DataSet[] properties = (DataSet[]) a.toArray();

         if (properties == null) return;
            
         // Each property set is applied in turn, and each queues its own tags.
         for (int i=0; i<properties.Length; i++) {
            updateProperty(properties[i], tags);
         }
      }

      /**
       * Returns false if current is not nessesary to calculate. View may
       * consider view limits instead of current slice.
       */
      public virtual bool gotCurrent() {
         // Follows the #sliceCurrency property and is true until that property says otherwise.
         return currency;
      }

      public virtual bool probingEnabled() {
         return probeEnabled;
      }
      
      //----------------------------------------------------------------------------
      //- Access methods
      //----------------------------------------------------------------------------

      public virtual DataNode getImage(int index) {
         // Adds virtualImages to the index, so getImage(0) is the first real slice and not a
         // virtual image.
         return dataView.image(new DataPoint(index + virtualImages));
      }

      private DataSet getImageRender3D(DataSet image) {
         DataSet im3d = null;

         // Each of these accessors returns null as soon as one link in the chain from image to
         // render set, geometry and base plane is missing.
         if (image != null)
            im3d = image.getDataSetAt(537350401, 0, null);

         return im3d;
      }

      public virtual DataSet getImageGeometry(DataSet image) {
         DataSet im3d = getImageRender3D(image);
         DataSet geometry = null;

         if (im3d != null)
            geometry = im3d.getDataSetAt(537350402, 0, null);

         return geometry;
      }

      public virtual DataSet getImageBasePlane(DataSet image) {
         DataSet geometry = getImageGeometry(image);
         DataSet baseplane = null;

         if (geometry != null)
            baseplane = geometry.getDataSetAt(537350408, 0, null);

         return baseplane;
      }

      public virtual Plane getPlaneFromSet(DataSet plane) {
         // All three vector tags must be present in the set; the vectors are passed in the order
         // 537350422, 537350423, 537350424.
         return new Plane(
            new Vector(((double[]) plane.get(537350422).toArray())),
            new Vector(((double[]) plane.get(537350423).toArray())),
            new Vector(((double[]) plane.get(537350424).toArray()))
         );
      }

      public virtual Plane getBasePlane() {
         // Uses the cached base plane set of the model's stack geometry.
         return getPlaneFromSet(basePlaneSet);
      }

      public virtual Plane getBasePlane(DataSet image) {
         // Uses the base plane stored inside the given image rather than the model's.
         return getPlaneFromSet(getImageBasePlane(image));
      }
   }
}
