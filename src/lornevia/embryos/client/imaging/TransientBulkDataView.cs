/*
 * An abstract view that watches two ports, a model data set on MODEL and an input data view on
 * INPUT, and folds every change into one deferred rebuild. Connecting or disconnecting a pin goes
 * through InputSink. InputSink moves the change listener to the new input view or installs the new
 * model, then asks the absorber to postpone. Changes in the input view or in the model's
 * attributes ask the same absorber. Absorber coalesces those requests into one posted execute()
 * call. Subclasses supply bestMatch, next, cipher and the absorber, which the handlers dereference
 * without a null check, so it must be set before any pin connects.
 */
using System;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.net.client;
using lornevia.util;
using lornevia.imaging;
using lornevia.toolkit.utility;
using com.ms.vjsharp.lang;

namespace lornevia.embryos.client.imaging {
   public abstract class TransientBulkDataView : DataViewlet, Portal, Actor, TransientBulkCache.Master, Context {
      public DataView inputDv = null;
      public Absorber absorber = null;
      /// <summary>
      /// Holds the current model; getModel and setModel read and replace its data set, and
      /// ModelListener instances are attached to it.
      /// </summary>
      public DataSentry sentry = new DataSentry();
      /// <summary>
      /// Static, so one template is shared by every instance; setModel completes each non-null
      /// incoming model with it.
      /// </summary>
      public static new DataSet template;
      /// <summary>
      /// Set by getInputStats when the first slice of the input matches its tag test;
      /// maxRescaleSlope is then the largest value at tag 0x00281053 across all slices.
      /// </summary>
      public bool variableRescaleSlope = false;
      public double maxRescaleSlope = 0.0;

      public new const double EPSILON = 1e-6;

      public const  String MODEL = "#ModelPort";
      public const  String INPUT = "#InputPort";

      abstract public  DataSet bestMatch(DataSet image);

      abstract public  DataSet next(DataSet image, bool forward);

      public abstract String cipher(DataSet image);

      private readonly  PortalImpl portal;
      private readonly  Portal.Listener inputSink;

      private DataSource.ChangeListener dataViewListener;

      public TransientBulkDataView()
      {

         TransientBulkDataView i = this;

         // Declares the two ports: MODEL accepts a DataSet and INPUT accepts a DataView.
         portal = new PortalImpl(i, new Port.Definition[] {
            new Port.Definition(MODEL, true,
               1,
               new java.lang.Class[] {java.lang.Class.FromType(typeof(DataSet))} ),
            new Port.Definition(INPUT, true,
               1,
               new java.lang.Class[] {java.lang.Class.FromType(typeof(DataView))} ) } );

         inputSink = new InputSink(this);
         dataViewListener = new DataViewListener(this);

         // One shared InputSink listens on both ports, so it tells them apart by comparing
         // pin.port() with each port.
         port(MODEL).addListener(inputSink);
         port(INPUT).addListener(inputSink);
      }

      virtual public void subscribe(DataView dv, bool subscribe)
      {
         // Attaching also recomputes the input stats right away, so the rescale fields match the
         // new view before any change event arrives.
         if(subscribe) {
            dv.addListener(dataViewListener);
            getInputStats();
         }
         else {
            dv.removeListener(dataViewListener);
         }
      }

      virtual public void updateImage(DataNode image)
      {
         // Adds the cache-backed value only when the key is absent, so repeated calls keep the
         // first instance.
         if(!image.contains(2145386512))
            image.set(2145386512, (object)new TransientBulk(cache()));
      }

      public virtual DataSet createRenderSeries()
      {
         DataSet series = ContextBroker.infospace().createDataSet("volume:Series");

         Vector[] bounds = PlaneUtils.getInputBounds(inputDv);

         // Without bounds the method returns null, and the series created above is discarded.
         if(bounds == null)
            return null;

         // Aspect 5 is stored as six doubles: x, y, z of bounds[0], then x, y, z of bounds[1].
         series.aspects(volumeContext()).set(5,
            (object)new double[] {bounds[0].x(), bounds[0].y(), bounds[0].z(),
               bounds[1].x(), bounds[1].y(), bounds[1].z()});


         DataNode firstSlice = inputDv.image(new DataPoint(0));
         // Spacing comes from the first slice only, with {1.0, 1.0} passed as the default.
         double[] spacing = ImagingUtility.getPixelSpacing(firstSlice, new double[] {1.0, 1.0});

         series.aspects(volumeContext()).set(3, (object)spacing);

         series.aspects(volumeContext()).set(12, (object)new java.lang.Integer(0));
         series.aspects(volumeContext()).set(1, (object)inputDv);

         return series;
      }

      public virtual bool current(DataSet image)
      {
         // The view itself is the container checked, so a data set counts as current once it is
         // one of this viewlet's nodes.
         return contains((DataNode)(object)image);
      }

      virtual public void getInputStats()
      {

         // With an empty input, the method returns before touching variableRescaleSlope or
         // maxRescaleSlope.
         if(inputDv.length(0) == 0)
            return;

         // The flag is cleared before the test, so a first slice that fails the test leaves it
         // false; maxRescaleSlope is written only when the test passes.
         variableRescaleSlope = false;

         DataNode firstSlice = inputDv.image(new DataPoint(0));

         // Only the first slice's value at 0x00080016 is compared; later slices are not checked
         // against it.
         if(firstSlice.getStringAt(0x00080016, 0, "").Equals("1.2.840.10008.5.1.4.1.1.128")) {

            // Three conditions must all hold: a nonzero int at 0x00280103, the int 16 at
            // 0x00280100, and a value at 0x00281052 within EPSILON of zero. A missing 0x00281052
            // defaults to 1.0 and fails the test.
            if(((DataSet)firstSlice).getIntAt(0x00280103, 0, 0) != 0 &&
                  ((DataSet)firstSlice).getIntAt(0x00280100, 0, 0) == 16 &&
                  java.lang.Math.abs(firstSlice.getDoubleAt(0x00281052, 0, 1.0)) < EPSILON) {

               variableRescaleSlope = true;
               // Takes the maximum over every slice, with a missing value read as 0.0; slopes of
               // 0.5, 2.0 and 1.2 give 2.0.
               maxRescaleSlope = firstSlice.getDoubleAt(0x00281053, 0, 0.0);

               for(int i = 1; i < inputDv.length(0); i++) {
                  double slopeValue = inputDv.image(new DataPoint(i)).getDoubleAt(0x00281053, 0, 0.0);
                  if(slopeValue > maxRescaleSlope) {
                     maxRescaleSlope = slopeValue;
                  }
               }
            }
         }
      }

      public virtual java.util.Iterator ports()
      {
         return portal.ports();
      }

      public virtual Port port(String name)
      {
         return portal.port(name);
      }

      public virtual void addPort(Port.Definition defn)
      {
         portal.addPort(defn);
      }

      public virtual bool containsPort(String role)
      {
         return portal.containsPort(role);
      }

      /// <summary>
      /// Clears only the portal; clearDataView reaches the base class's clear.
      /// </summary>
      public override void clear()
      {
         portal.clear();
      }

      public virtual void addListener(Portal.Listener listener)
      {
         portal.addListener(listener);
      }

      public virtual void removeListener(Portal.Listener listener)
      {
         portal.removeListener(listener);
      }

      public virtual DataSet getModel()
      {
         return sentry.getDataSet();
      }

      public virtual void setModel(DataSet val)
      {
         // The old data set is detached before the new one is completed and set.
         if(sentry.getDataSet() != null)
            sentry.setDataSet(null);

         if(val != null && template != null)
            val.complete(template);

         sentry.setDataSet(val);
         // A new ModelListener is added on each call after the data set is assigned.
         sentry.addListener(new ModelListener(this));
      }

      public virtual void clearDataView()
      {
         base.clear();
      }

      /// <summary>
      /// Coalesces update requests: postpone posts this runnable once, and run calls invoke, which
      /// runs execute.
      /// </summary>
      abstract public class Absorber : java.lang.Runnable {
         readonly private TransientBulkDataView view;
         private Postable postmaster = null;
         private bool busy = false;

         public abstract void execute();

         public virtual void invoke()
         {
            // busy is cleared before execute runs, so a change that arrives during execute can
            // post again.
            busy = false;
            execute();
         }

         public virtual void postpone()
         {
            // While a post is pending, further requests are dropped; three events before the run
            // lead to a single execute.
            if(busy)
               return;

            busy = true;
            if(postmaster == null)
               postmaster = (Postable)TransientBulkDataView.imaging().get("#Postmaster");

            postmaster.post(this);
         }

         public void run()
         {
            invoke();
         }

         public Absorber(TransientBulkDataView d) {
            view=d;
            if(d==null)
               ObjectImpl.getClass((object)d);
         }

         public virtual Object MemberwiseClone()
         {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         public override String ToString()
         {
            return ObjectImpl.jloToString(this);
         }
      }

      public class InputSink : Portal.Listener {

         readonly TransientBulkDataView view;

         public virtual void connected(Pin pin)
         {
            if(pin.port() == view.port(INPUT)) {
               // Reconnecting the same view leaves subscriptions as they are; a different view is
               // unsubscribed before the new one is subscribed.
               if(view.inputDv != ((DataView)pin.wire())) {
                  if(view.inputDv != null)
                     view.subscribe(view.inputDv, false);

                  view.inputDv = (DataView)pin.wire();

                  view.subscribe(view.inputDv, true);
               }
            }
            else if(pin.port() == view.port(MODEL)) {
               view.setModel((DataSet)pin.wire());
            }

            // Requests a rebuild after a connection on either port.
            view.absorber.postpone();
         }

         public virtual void disconnected(Pin pin)
         {
            if(pin.port() == view.port(INPUT)) {
               if(view.inputDv != null)
                  view.subscribe(view.inputDv, false);

               // After the listener is removed, inputDv is left null until another view connects.
               view.inputDv = null;
            }
            else if(pin.port() == view.port(MODEL)) {
               view.setModel(null);
            }

            // Requests a rebuild after a disconnection on either port, including one that cleared
            // the model.
            view.absorber.postpone();
         }

         public InputSink(TransientBulkDataView d) {
            view=d;
            if(d==null)
               ObjectImpl.getClass((object)d);
         }

         public virtual Object MemberwiseClone()
         {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         public override String ToString()
         {
            return ObjectImpl.jloToString(this);
         }
      }

      public  class DataViewListener : DataSource.ChangeListener {

         readonly  TransientBulkDataView view;

         public virtual void occurred(DataSource sender, DataSource.ChangeEvent @event)
         {
            view.absorber.postpone();
            // Each change in the input view requests a rebuild and also recomputes the rescale
            // fields.
            view.getInputStats();
         }

         public DataViewListener(TransientBulkDataView d) {
            view=d;
            if(d==null)
               ObjectImpl.getClass((object)d);
         }

         public virtual Object MemberwiseClone()
         {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         public override String ToString()
         {
            return ObjectImpl.jloToString(this);
         }
      }

      public class ModelListener : StateChangeListener {

         readonly  TransientBulkDataView view;

         public virtual void occurred(Object source, StateChangeEvent @event)
         {
            // The first AttributeStateChange in the event requests one rebuild; events with none
            // of them are ignored.
            for(int i = 0; i < @event.size(); i++) {
               if(@event.get(i) is AttributeStateChange) {
                  view.absorber.postpone();
                  break;
               }
            }
         }

         public ModelListener(TransientBulkDataView d) {
            view=d;
            if(d==null)
               ObjectImpl.getClass((object)d);
         }

         public virtual Object MemberwiseClone()
         {
            ObjectImpl.clone(this);
            return base.MemberwiseClone();
         }

         public override String ToString()
         {
            return ObjectImpl.jloToString(this);
         }
      }

      public static TransientBulk.Cache cache()
         {
            // The cache is bound under the name of the TransientBulk.Cache type.
            return (TransientBulk.Cache)ContextBroker.bindToObject(java.lang.Class.FromType(typeof(TransientBulk.Cache)).getName());
         }

      public static Context volumeContext()
         {
            // The volume context is bound under "#VolumeContext"; createRenderSeries writes all of
            // its series aspects through it.
            return (Context)ContextBroker.bindToObject("#VolumeContext");
         }

      public static ImagingContext imaging()
         {
            // The imaging context is bound under "#ImagingContext"; Absorber.postpone looks up its
            // postmaster through it.
            return (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
         }

      public new virtual Object MemberwiseClone()
      {
         ObjectImpl.clone(this);
         return base.MemberwiseClone();
      }
   }
}
