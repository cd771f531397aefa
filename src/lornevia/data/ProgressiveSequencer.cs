/*
 * Shows the images of a connected input view one at a time and streams their pixel data in a
 * chosen order. Connecting the input resets the cursor and posts the Advancer. Each Advancer run
 * copies the next input image into the inner viewlet and then posts the Resumer. The Resumer takes
 * the head of the normal queue, drops insets whose bulk is complete, and resumes a stream only
 * while the priority set is empty. Insets of attached viewers fill both queues on reset and leave
 * them on dispose, render posts the next advance, and the priority set is the one lock for both
 * queues.
 */
namespace lornevia.data {

using Postmaster = lornevia.toolkit.Postmaster ;
using Class = java.lang.Class ;
using System ;
using Runnable = java.lang.Runnable ;
using Collection = java.util.Collection ;
using Executor = java.util.concurrent.Executor ;
using Activator = lornevia.imaging.activator.Activator ;
using DcmInputChannel = lornevia.data.dicom.channels.DcmInputChannel ;
using DcmInputFileChannel = lornevia.data.dicom.channels.DcmInputFileChannel ;
using Actor = lornevia.core.Actor ;
using Attachable = lornevia.core.Attachable ;
using ContextBroker = lornevia.core.ContextBroker ;
using ImagingContext = lornevia.imaging.ImagingContext ;
using Portal = lornevia.core.Portal ;
using PortalImpl = lornevia.core.PortalImpl ;
using Port = lornevia.core.Port ;
using Pin = lornevia.core.Pin ;
using Platform = lornevia.util.Platform ;
using DataNode = lornevia.data.model.DataNode ;
using DataSet = lornevia.data.model.DataSet ;
using Infospace = lornevia.data.model.Infospace ;

    public partial class ProgressiveSequencer : DataView, Actor, Portal, Attachable, ProgressiveBulk.Relay {
      /// <summary>
      /// Name of the single input port, used by the port definition in the constructor and by the
      /// DataView constructor when it connects its view.
      /// </summary>
      public const String Input = "#Input";
      /// <summary>
      /// Holds only the images advanced so far, and every DataView query below is answered from it,
      /// so callers see the input grow one image at a time.
      /// </summary>
      private readonly DataViewlet inner ;
      private readonly PortalImpl portal ;
      /// <summary>
      /// Set when the input port connects and cleared when it disconnects; the Advancer tests it
      /// for null before reading from it.
      /// </summary>
      private DataView input ;
      /// <summary>
      /// Index along the first dimension of the input of the next image to advance; reset to 0 on
      /// each connect and raised only by the Advancer.
      /// </summary>
      private int cursor ;
      /// <summary>
      /// One shared instance, posted again for every render and on each connect.
      /// </summary>
      private readonly Runnable advancer ;
      /// <summary>
      /// One shared instance, posted again after every advance step.
      /// </summary>
      private readonly Runnable resumer ;
      /// <summary>
      /// Images of insets put on screen by a reset but not yet rendered; while it holds any, the
      /// Resumer streams nothing.
      /// </summary>
      private readonly java.util.HashSet priority ;
      /// <summary>
      /// Insets in the order of their reset updates; the Resumer works only on the head and removes
      /// it once its bulk is complete.
      /// </summary>
      private readonly java.util.LinkedList normal ;
      private readonly SequencerActivator activator ;

      /// <summary>
      /// Chains to the no-argument constructor, so the port and its InputListener exist before the
      /// view is connected.
      /// </summary>
      public ProgressiveSequencer(DataView view) : this() {
        port(Input).connect(view);
      }

      public ProgressiveSequencer() {
        advancer = new Advancer(this);
        resumer = new Resumer(this);
        priority = new java.util.HashSet();
        normal = new java.util.LinkedList();
        activator = new SequencerActivator(this);
        inner = new InnerViewlet(this);
        // Defines exactly one port, named Input, whose type list holds only DataView, which the
        // cast in InputListener.connected relies on.
        Port.Definition[] definitions = new Port.Definition[] {
          new Port.Definition(Input, true, 1, new Class[] { Class.FromType(typeof(DataView)) })
        };
        portal = new PortalImpl(this, definitions);
        // The listener turns connects and disconnects on the input port into starting the advance
        // chain and emptying both queues.
        portal.addListener(new InputListener(this));
      }

      public virtual DataSet getModel() {
        return activator.getModel();
      }

      public virtual void setModel(DataSet model) {
            activator.setModel(model);
      }

      public virtual java.util.Iterator ports() {
        return ((Portal)this.portal).ports();
      }

      public virtual Port port(String name) {
        return ((Portal)this.portal).port(name);
      }

      public virtual void addPort(Port.Definition defn) {
        ((Portal)this.portal).addPort(defn);
      }

      public virtual bool containsPort(String role) {
        return ((Portal)this.portal).containsPort(role);
      }

      public virtual void clear() {
        ((Portal)this.portal).clear();
      }

      public virtual void addListener(Portal.Listener listener) {
        ((Portal)this.portal).addListener(listener);
      }

      public virtual void removeListener(Portal.Listener listener) {
        ((Portal)this.portal).removeListener(listener);
      }
      
      public override Collection members()
      {
        // Returns the same collection as content(), taken from the inner viewlet rather than from
        // the input.
        var view = this.inner.content();
        return view;
      }

      public override int rank()
      {
        var n = this.inner.rank();
        return n;
      }

      public override int length(int n)
      {
        return this.inner.length(n);
      }

      public override DataNode image(DataPoint dataPoint)
      {
        return this.inner.image(dataPoint);
      }

      public override DataNode image(String sopInstance)
      {
        var dataNode = this.inner.image(sopInstance);
        return dataNode;
      }
      public override DataNode presentation(DataPoint dataPoint)
      {
        return this.inner.presentation(dataPoint);
      }

      public override DataNode presentation(DataNode dataNode)
      {
        return this.inner.presentation(dataNode);
      }
      
      public override bool contains(DataNode dataNode)
      {
        return this.inner.contains(dataNode);
      }

      public override Infospace infospace()
      {
        // The infospace comes from ContextBroker and not from the inner viewlet or the input.
        var infospace = ContextBroker.infospace();
        return infospace;
      }

      public override DataNode sopInstance(SopReference sopReference)
      {
        var dataNode = this.inner.sopInstance(sopReference);
        return dataNode;
      }

      public override Collection content()
      {
        var collection = this.inner.content();
        return collection;
      }

      public override void addListener(DataSource.ChangeListener changeListener)
      {
        this.inner.addListener(changeListener);
      }

      public override void removeListener(DataSource.ChangeListener changeListener)
      {
        this.inner.removeListener(changeListener);
      }
      
      public override bool hasListener(DataSource.ChangeListener changeListener)
      {
        var bl = this.inner.hasListener(changeListener);
        return bl;
      }

      public override void beginUpdate()
      {
        this.inner.beginUpdate();
      }

      public override void endUpdate()
      {
        this.inner.endUpdate();
      }
     
      /// <summary>
      /// The activator is hooked into any Viewer that attaches, so that viewer activations create
      /// insets through it.
      /// </summary>
      public virtual void attached(Pin pin) {
        // Only Viewer actors are wired to the activator; a pin from any other actor is ignored on
        // attach and on detach.
        if (pin.port().actor is lornevia.imaging.viewer.Viewer) {
          lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer)pin.port().actor;
                // Connects under the activator's ToString() text as the name, while detached
                // disconnects by the activator object itself.
                v.port("#ActivatorPort").connect(activator.ToString(), activator);
        }
      }
      
      public virtual void detached(Pin pin) {
        if (pin.port().actor is lornevia.imaging.viewer.Viewer) {
          lornevia.imaging.viewer.Viewer v = (lornevia.imaging.viewer.Viewer)pin.port().actor;
                v.port("#ActivatorPort").disconnect(activator);
        }
      }
      
      private ImagingContext context() {
        // Looked up on each call; the Resumer passes it to resume the chosen bulk.
        return (ImagingContext)ContextBroker.bindToObject("#ImagingContext");
      }
      
      public virtual bool render(DataNode host, ProgressiveBulk bulk)
      {
        // The priority set doubles as the lock for both queues, so every reader and writer of
        // priority or normal must hold it.
        lock (priority) {
          // An image rendered while still queued as on-screen loses its priority once it has been
          // drawn, and its stream is suspended so that the resumer can pick the next one.
          if (priority.remove(host)) {
            bulk.suspend();
          }
          
          // Each render schedules one more advance step, so the input is fed in one image per
          // render instead of all at once.
          postmaster().post(advancer);
          // This returns false only when something has already been rendered and the bulk is not
          // yet complete, for example rendered 3 with available 0.5; an unrendered or complete
          // bulk returns true.
          return ! (bulk.rendered() > 0 && bulk.available() != 1);
        }
      }


      [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/Exception;")]
      
      public virtual DcmInputChannel channel(String uri)
      {
        // Each call opens a new file channel for the URI, and the Java exception declared above
        // can reach the caller.
        var DcmInputFileChannel = new DcmInputFileChannel(uri);
        return DcmInputFileChannel;
      }
      
      public virtual Postmaster postmaster()
      {
        // Every post in this class, of both the Advancer and the Resumer, goes through this
        // postmaster.
        var postmaster = Platform.postmaster();
        return postmaster;
      }
      
      public virtual Executor executor()
      {
        var executor = Platform.executor();
        return executor;
      }

      [com.ms.vjsharp.cor.JavaFlags(4227077)]
      public virtual object MemberwiseClone()
      {
        object copy = base.MemberwiseClone();
        com.ms.vjsharp.lang.ObjectImpl.clone(this);
        return copy;
      }
      [com.ms.vjsharp.cor.JavaFlags(42)]
      private partial class SequencerActivator : Activator {
        /// <summary>
        /// SequencerActivator handles only attribute changes, which return true; aspect changes return
        /// false.
        /// </summary>
        private static String _templateString ;
        
        /// <summary>
        /// Parsed once in the constructor; template() hands out copies of it.
        /// </summary>
        private DataSet _template ;
        
        /// <summary>
        /// Gives the insets access to the sequencer's queues and its lock.
        /// </summary>
        private ProgressiveSequencer _outer ;
        
        public SequencerActivator(ProgressiveSequencer outer) {
          _outer = outer;
          // The model template is kept as XML text and read once per activator.
          _template = (DataSet)lornevia.data.model.DataReader.read(new java.io.StringReader(_templateString), ContextBroker.infospace());
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool onModelChange(object source,
          lornevia.data.model.AttributeStateChange asc)
        {
          return true;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override bool onModelChange(object source,
          lornevia.data.model.AspectStateChange asc)
        {
          return false;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override DataSet template(){
          // Every caller gets its own copy of the template, so changes to it never reach the
          // stored one.
          return ((DataSet)_template.copy());
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override Activator.Inset newInset(lornevia.imaging.viewer.Viewer.Activation activation){
          // Each viewer activation gets its own Inset bound to this activator.
          return new Inset(this, activation);
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
          object copy = base.MemberwiseClone();
          com.ms.vjsharp.lang.ObjectImpl.clone(this);
          return copy;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
        
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaFlags(33)]
        public class Inset : Activator.Inset {
          /// <summary>
          /// Set only when update runs with reset, and bulk() reads the pixel data from this field,
          /// so bulk() needs a reset to have run first.
          /// </summary>
          private DataNode image ;
          
          [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
          
          [com.ms.vjsharp.cor.JavaFlags(32770)]
          private SequencerActivator owner ;
          [com.ms.vjsharp.cor.JavaFlags(4)]
          
          public Inset(SequencerActivator owner, lornevia.imaging.viewer.Viewer.Activation activation) : base(activation) {
            this.owner = owner;
            
            if (owner == null) 
              com.ms.vjsharp.lang.ObjectImpl.getClass(owner);
          }
          
          public virtual ProgressiveBulk bulk(){
            // Takes the pixel data bulk at index 0 of the stored image and casts it to
            // ProgressiveBulk, which the Resumer and dispose then resume or suspend.
            return ((ProgressiveBulk)image.getBulkAt(lornevia.data.dicom.Dicom.pixelData, 0));
          }
          
          /// <summary>
          /// This writes "Y" or "N" into every item of the sequence attribute; without data or
          /// without that sequence it does nothing.
          /// </summary>
          public virtual void visible(bool on){
            if (this.data == null) 
              return;
            // The sequence is read from the inset's own data, which update completes from the
            // model before it calls this.
            lornevia.data.model.SequenceAttribute seq = ((lornevia.data.model.SequenceAttribute)this.data.get(lornevia.data.dicom.Dicom.graphicAnnotationSequence));
            if (seq != null) {
              java.util.Iterator it = seq.iterator();
              while (it.hasNext()) {
                lornevia.data.model.DataSet o = (lornevia.data.model.DataSet)it.next();
                o.set(lornevia.data.dicom.Dicom.graphicAnnotationVisibility, on ? "Y" : "N");
              }
            }
          }
          
          [com.ms.vjsharp.cor.JavaFlags(4)]
          
          public override void update(bool reset){
            // Only a reset re-reads the image, completes the inset data from the model and queues
            // it both as on-screen priority and for normal streaming.
            if (reset) {
              image = image();
              // The inset data is filled from the activator's model before the annotations are
              // made visible below.
              this.data.complete(owner.getModel());
              // Showing the annotations and adding to both queues happen under one lock, so the
              // Resumer never sees this inset in normal while its image is missing from priority.
              lock (owner._outer.priority) {
                visible(true);
                owner._outer.priority.add(image());
                owner._outer.normal.addLast(this);
              }
            }
          }
          
          [com.ms.vjsharp.cor.JavaFlags(4)]
          public override void dispose(bool lazy){
            // The base dispose runs first, then the inset leaves both queues under the shared
            // lock.
            base.dispose(lazy);
            lock (owner._outer.priority) {
              owner._outer.priority.remove(image());
              owner._outer.normal.remove(this);
            }
            // Suspending happens outside the lock; like render, it stops the stream but leaves the
            // choice of the next one to the Resumer.
            bulk().suspend();
          }
          [com.ms.vjsharp.cor.JavaFlags(4227077)]
          public virtual object MemberwiseClone()
          {
            object copy = base.MemberwiseClone();
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return copy;
          }
          
          [com.ms.vjsharp.cor.JavaFlags(4227073)]
          public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
          
        }
      }
      [com.ms.vjsharp.cor.JavaFlags(32)]
      [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
      [com.ms.vjsharp.cor.InnerAttribute]
      public class Advancer : Runnable {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private ProgressiveSequencer outer ;
        public virtual void run()
        {
          // The cursor moves forward by one image per run and stops at length(0) of the first
          // dimension; with no input connected only the resume step still runs.
          if (outer.input != null && outer.cursor < outer.input.length(0)) {
            DataView dataView = outer.input;
            // Post-increment reads the image at the old cursor, for example cursor 2 reads
            // DataPoint(2) and leaves cursor at 3.
            DataNode dataNode = dataView.image(new DataPoint(outer.cursor++));
            // Once put, the image is visible through the sequencer's DataView methods.
            outer.inner.put(dataNode, null);
          }
          // The resumer is posted after the advance, so the newly added image is already in the
          // inner view before the streaming work is picked.
          outer.postmaster().post(outer.resumer);
        }
        
        public Advancer(ProgressiveSequencer a){
          this.outer = a;
          if (a == null) 
            com.ms.vjsharp.lang.ObjectImpl.getClass(a);
        }
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone(){
          object copy = base.MemberwiseClone();
          com.ms.vjsharp.lang.ObjectImpl.clone(this);
          return copy;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
      }
      [com.ms.vjsharp.cor.JavaFlags(32)]
      [com.ms.vjsharp.cor.InnerAttribute]
      [com.ms.vjsharp.cor.JavaInterfaces("1;java/lang/Runnable;")]
      public class Resumer : Runnable {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private ProgressiveSequencer outer ;
        public virtual void run()
        {
          // Stays null when the priority set is non-empty or the normal queue runs empty, in which
          // case nothing is resumed.
          ProgressiveBulk progressiveBulk = null;
          lock (outer.priority) {
            // Normal-queue insets are streamed only while no on-screen image is waiting in the
            // priority set.
            while (outer.priority.size() == 0 && outer.normal.size() > 0) {
              // peek, don't remove from this.
              var inset = (SequencerActivator.Inset)(outer.normal.getFirst());
              // The head inset is the only candidate, so streaming follows the order in which
              // resets queued the insets.
              progressiveBulk = inset.bulk();
              // A fraction available of 1 marks a complete bulk, the same value render treats as
              // complete, while 0.5 would keep the inset at the head.
              if (progressiveBulk.available() == 1) {
                // Inset complete, make it invisible, move on.
                outer.normal.remove(inset);
                inset.visible(false);
                progressiveBulk = null;
                continue;
              }
              // The incomplete head stays queued, so every later Resumer run picks the same inset
              // again until its bulk reaches 1.
              break;
            }
          }
          // Resuming happens outside the lock so that a slow resume cannot block render, update or
          // dispose.
          if (progressiveBulk != null)
            progressiveBulk.resume(outer.context());
        }
        
        public Resumer(ProgressiveSequencer a){
          this.outer = a;
          if (a == null) 
            com.ms.vjsharp.lang.ObjectImpl.getClass(a);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone(){
          object copy = base.MemberwiseClone();
          com.ms.vjsharp.lang.ObjectImpl.clone(this);
          return copy;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
      }
      [com.ms.vjsharp.cor.InnerAttribute]
      [com.ms.vjsharp.cor.JavaFlags(32)]
      public class InnerViewlet : DataViewlet {
        
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private ProgressiveSequencer outer ;
        
        [com.ms.vjsharp.cor.JavaFlags(4)]
        public override DataSource eventOwner(){
          // Gives the sequencer as the event owner for the inner viewlet that holds the advanced
          // images.
          return outer;
        }
        
        public InnerViewlet(ProgressiveSequencer a){
          this.outer = a;
          if (a == null) 
            com.ms.vjsharp.lang.ObjectImpl.getClass(a);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone(){
          object copy = base.MemberwiseClone();
          com.ms.vjsharp.lang.ObjectImpl.clone(this);
          return copy;
        }
      }
      
      [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
      [com.ms.vjsharp.cor.InnerAttribute]
      [com.ms.vjsharp.cor.JavaFlags(32)]
      public class InputListener : Portal.Listener {
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
       private ProgressiveSequencer outer  ;

        public virtual void connected(Pin pin){
          // A new connection restarts the walk from the first image and starts the advance chain.
          this.outer.cursor = 0;
          // The cast relies on the port definition, which accepts only DataView.
          this.outer.input = (DataView)pin.wire();
          // Only one advance is posted here; every later image is advanced because a render posted
          // the Advancer again.
          this.outer.postmaster().post(this.outer.advancer);
        }
        
        public virtual void disconnected(Pin pin){
          // The queues are cleared under the shared lock, and insets that still dispose later find
          // nothing to remove.
          this.outer.inner.clear();
          this.outer.input = null;
          lock (this.outer.priority) {
            this.outer.normal.clear();
            this.outer.priority.clear();
          }
        }

        public InputListener(ProgressiveSequencer a){
          this.outer = a;
          if (a == null) 
            com.ms.vjsharp.lang.ObjectImpl.getClass(a);
        }
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone(){
          object copy = base.MemberwiseClone();
          com.ms.vjsharp.lang.ObjectImpl.clone(this);
          return copy;
        }
        
        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override String ToString() { return com.ms.vjsharp.lang.ObjectImpl.jloToString(this); }
      }
    }
}
