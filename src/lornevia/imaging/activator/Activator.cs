using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.imaging.viewer.events;

namespace lornevia.imaging.activator
{
	public abstract class Activator : ActivatorBase, lornevia.core.Actor, lornevia.core.Attachable, Activatable, lornevia.data.model.Context
	{
		private readonly java.util.HashSet modelPins = new java.util.HashSet();

		private readonly java.util.HashMap vwr2pool = new java.util.HashMap();

		private readonly DataDomainSentry model;

		public readonly CachedAnnotations cachedAnnotations;

		public bool activationReset = false;

		private readonly StateChangeListener reflector;

		private ActivationListener activator;

		private java.util.HashMap vwr2VisibleInsets;

		private java.util.HashMap images;

		private java.util.HashMap states;

		private static readonly DataEntity.TraverseHandler seeker = new ModuleSeeker();

		public abstract bool onModelChange(object source, AttributeStateChange asc);

		public abstract bool onModelChange(object source, AspectStateChange asc);

		public abstract DataSet template();

		public abstract Inset newInset(Viewer.Activation activation);

		public Activator()
		{
			cachedAnnotations = new CachedAnnotations(this);
			reflector = new ModelReflector(this);
			activator = new ActivationHandler(this);
			vwr2VisibleInsets = new java.util.HashMap(1);
			model = new DataDomainSentry(new ModelQualifier(this));
			model.addListener(reflector);
			Infoset.init();
		}

		/// <summary> Consults the model to determine pins to which the activator is to be applied.
		/// </summary>
		private void  consultModel()
		{
			modelPins.clear();
			
			DataSet dataset = model.getDataSet();
			if (dataset == null)
				return ;
			
			DataAttribute pins = dataset.get(Model.pins);
			if (pins != null)
			{
				
				System.String[] pinNames = (System.String[]) pins.toArray(new System.String[pins.size()]);
				modelPins.addAll(java.util.Arrays.asList(pinNames));
			}
		}
		
		/// <summary> Hook method to handle model setting. 
		/// *
		/// </summary>
		public virtual bool onModelSet()
		{
			return true;
		}
		
		/// <summary> {@inheritDoc}
		/// </summary>
		/// <seealso cref="lornevia.core.Rotator.getModel()">
		/// </seealso>
		public virtual DataSet getModel()
		{
			return model.getDataSet();
		}
		
		/// <summary> {@inheritDoc}
		/// </summary>
		/// <seealso cref="lornevia.core.Rotator.setModel(lornevia.data.model.DataSet)">
		/// </seealso>
		public virtual void  setModel(DataSet model)
		{
			// Setting the same data set again is a no-op, so listeners are not re-relayed and
			// insets are not rebuilt.
			if (model == this.model.getDataSet())
				return ;
			// nothing to do
			
			/*
			 * Force reset if currently applied to a model. If it is being applied to a model
			 * then it must have been attached with the old model. As such, it will be deleted
			 * without being detached.
			 * 
			 * Resetting it now is although it causes the viewer activations to be re-applied
			 * without needing to be.
			 * 
			 * If the sentry in this does not have a model, then it could not mean that the
			 * viewer activations have been indeed applied. In which case no activations will be
			 * deleted. Without any deletion there will be no new creations.
			 */
			if (getModel() != null)
				reset();
			
			if (model != null)
			{
				// embed object template into model at an appropriate point of hierarchy
				model.complete(template(), new int[] { 0x40075000 });
				
				// initializes pin attribute for the model because the activator is
				// applied to specific pins. The jump over the initial version stage
				// means that the attribute belongs to the model and should be
				// treated w/ a high security.
				if (!model.contains(Model.pins))
					model.set(Model.pins, (object) null);
			}
			
			this.model.setDataSet(model);
			
			// Pins are re-read after the sentry holds the new data set; with a null model this
			// leaves the pin set empty.
			consultModel();
			if (model != null)
			{
				// Relay and the update hook run only for a non-null model; with null, no insets
				// exist because of the reset above.
				this.model.relay(this);
				if (onModelSet())
					update();
			}
		}

		/// <summary> {@inheritDoc}
		/// </summary>
		public virtual void  attached(Pin pin)
		{
			if (!(pin.port().actor is Viewer))
				return ;
			
			Viewer viewer = (Viewer) pin.port().actor;
			// The listener is added before reconfigure so activations raised while insets are
			// built still reach the handler.
			viewer.addListener(activator);
			// A fresh inset map is created for each attach; attaching the same viewer twice drops
			// the earlier map without removing its insets.
			vwr2pool.put(viewer, new java.util.HashMap());
			reconfigure(viewer);
		}
		
		/// <summary> {@inheritDoc}
		/// </summary>
		public virtual void  detached(Pin pin)
		{
			if (!(pin.port().actor is Viewer))
				return ;
			
			Viewer viewer = (Viewer) pin.port().actor;
			viewer.removeListener(activator);
			// Insets are removed while the viewer's map still exists, because reset looks the map
			// up by viewer.
			reset(viewer);
			vwr2pool.remove(viewer);
			cachedAnnotations.remove(viewer);
		}
		
		public virtual java.util.Set portals()
		{
			return java.util.Collections.unmodifiableSet(vwr2pool.keySet());
		}
		
		public virtual java.util.Set pins()
		{
			return java.util.Collections.unmodifiableSet(modelPins);
		}
		
		private java.util.HashMap insets(Viewer viewer)
		{
			return (java.util.HashMap) vwr2pool.get(viewer);
		}

		/// <summary> The inset applied for the activation in any attached viewer, or null.
		/// </summary>
		public virtual Inset inset(Viewer.Activation activation)
		{
			for (java.util.Iterator it = vwr2pool.values().iterator(); it.hasNext(); )
			{
				Inset o = (Inset) ((java.util.HashMap) it.next()).get(activation);
				if (o != null)
					return o;
			}
			return null;
		}

		/*
		 * (non-Javadoc)
		 * 
		 * @see lornevia.imaging.activator.Activatable#isActivatable(lornevia.imaging.viewer.Viewer.Activation)
		 */
		public virtual bool isAllowed(Viewer.Activation activation)
		{
			/*
			 * model.pins = none	enable to delegates on primary pins // we don't
			 * have ops interface yet = pin where the activation from to other pins =
			 * given name of the pin where the activation from false pin where the
			 * activation from = any() true to other pins = false
			 */

			bool isAllowed;
			if ( activation == null )
				isAllowed = false;
			else
			{
				if (!modelPins.isEmpty() || !activation.pin().Equals(activation.primaryPin()))
				{
					isAllowed = modelPins.contains(activation.pin().name());
				}
				else
				{
					isAllowed = true;
				}
			}
			return isAllowed;
		}
		
		/// <summary> Loops over each viewer to have insets reconfigured to keep up with the
		/// model.
		/// </summary>
		private void  reconfigure()
		{
			for (java.util.Iterator it = vwr2pool.keySet().iterator(); it.hasNext(); )
				reconfigure((Viewer) it.next());
		}
		
		/// <summary> Adjusts insets of the specified viewer to keep them up to date w/ the model.
		/// 
		/// @param viewer 
		/// </summary>
		public virtual void  reconfigure(Viewer viewer)
		{
			// Without a model there is no pin list to decide by, so insets are left as they are.
			if (model.getDataSet() == null)
				return ;
			
			java.util.HashMap insets = this.insets(viewer);
			
			// update the current set of insets based on current
			// viewer/model configuration

			for (java.util.Iterator it = viewer.activations(true); it.hasNext(); )
			{
				Viewer.Activation a = (Viewer.Activation) it.next();
				// Disallowed activations lose their inset; allowed ones get one only if none
				// exists yet, so existing insets are kept, not rebuilt.
				if (!isAllowed(a))
				{
					Inset o = (Inset) insets.remove(a);
					if (o != null)
						removeInset(o);
				}
				else if (!insets.containsKey(a))
				{
					Inset o = addInset(a);
					// A subclass may return null from newInset to skip an activation; nothing is
					// stored then.
					if (o != null)
					{
						insets.put(a, o);
						o.update(true);
					}
				}
			}
			
			// Runs even when nothing changed, so visibility follows the viewer's current
			// activations.
			updateVisible(viewer);
		}
		
		/// <summary> Updates applied insets to synchronize them w/ the model.
		/// </summary>
		public virtual void  update()
		{
			if (model.getDataSet() == null)
				return ;
			
			for (java.util.Iterator it = vwr2pool.keySet().iterator(); it.hasNext(); )
				update((Viewer) it.next());
		}
		
		/// <summary> Updates insets of a viewer to synchronize them w/ the model.
		/// 
		/// @param viewer 
		/// </summary>
		public virtual void  update(Viewer viewer)
		{
			java.util.HashMap insets = this.insets(viewer);
			for (java.util.Iterator it1 = insets.values().iterator(); it1.hasNext(); )
			{
				Inset o = (Inset) it1.next();
				o.update(true);
			}
		}
		
		/// <summary> Removes all applied insets of all attached viewers.
		/// </summary>
		private void  reset()
		{
			for (java.util.Iterator it = vwr2pool.keySet().iterator(); it.hasNext(); )
				reset((Viewer) it.next());
		}
		
		/// <summary> Removes all applied insets of specified viewer.
		/// *
		/// </summary>
		public virtual void  reset(Viewer viewer)
		{
			java.util.HashMap insets = this.insets(viewer);

			for (java.util.Iterator it = insets.values().iterator(); it.hasNext(); )
			{
				Inset inset = (Inset) it.next();
				removeInset(inset);
				// The iterator removes the entry so the map ends empty while the viewer stays
				// registered.
				it.remove();
			}

			// The visible list is dropped too; getVisible for this viewer then returns an empty list
			// until updateVisible runs again.
			vwr2VisibleInsets.remove(viewer);
		}
		
		/// <summary> Stores currently visible insets with the order to be shown.
		/// *
		/// </summary>
		public virtual void  updateVisible(Viewer viewer)
		{
			java.util.ArrayList visible = (java.util.ArrayList) vwr2VisibleInsets.get(viewer);
			if (visible == null)
				vwr2VisibleInsets.put(viewer, visible = new java.util.ArrayList(1));
			
			// All insets shown last time are hidden first; only those found again below are shown,
			// so stale insets never stay visible.
			for (java.util.Iterator it1 = visible.iterator(); it1.hasNext(); )
			{
				Inset inset = (Inset) it1.next();
				inset.visible = false;
			}
			
			visible.clear();
			
			for (java.util.Iterator it = viewer.activations(false); it.hasNext(); )
			{
				Viewer.Activation a = ((Viewer.Activation) it.next());
				if (!isAllowed(a))
					continue;
				java.util.Map insets = this.insets(viewer);
				Inset inset = (Inset) insets.get(a);
				if (inset != null)
				{
					inset.visible = true;
					// Dirty insets get a deferred refresh when they become visible again, not
					// while hidden.
					if (inset.dirty)
					{
						inset.dirty = false;
						inset.update(false);
					}
					// The list keeps the order the viewer reports its activations in, which
					// getVisible exposes as drawing order.
					visible.add(inset);
				}
			}
		}
		
		/// <summary> Gets a visibility-sorted collection of insets of a viewer.
		/// 
		/// @param viewer
		/// @return 
		/// </summary>
		public virtual java.util.Collection getVisible(Viewer viewer)
		{
			java.util.ArrayList list = (java.util.ArrayList) vwr2VisibleInsets.get(viewer);
			return java.util.Collections.unmodifiableList(list != null ? list : new java.util.ArrayList(0));
		}
		
		/// <summary> {@inheritDoc}*
		/// </summary>
		public virtual DataDomainSentry.Qualifier imageQualifier()
		{
			return null;
		}
		
		/// <summary> {@inheritDoc}*
		/// </summary>
		public virtual DataDomainSentry.Qualifier presentationQualifier()
		{
			return null;
		}
		
		private Inset addInset(Viewer.Activation activation)
		{
			Inset inset = newInset(activation);
			if (inset != null)
			{
				DataDomainSentry.Qualifier qualifier = presentationQualifier();
				// Sentries are created only when a subclass supplies a qualifier; the base class
				// returns null for both, so no node listening happens by default.
				if (qualifier != null)
				{
					DataNode node = inset.presentation();
					if (states == null)
						states = new java.util.HashMap();
					
					// One sentry per node is shared by all insets on that node, so each node is
					// listened to only once.
					Sentry sentry = (Sentry) states.get(node);
					if (sentry == null)
					{
						states.put(node, sentry = new StateSentry(this, node, qualifier));
					}
					sentry.add(inset);
				}

				qualifier = imageQualifier();
				if (qualifier != null)
				{
					DataNode node = inset.image();
					if (images == null)
						images = new java.util.HashMap();
					
					Sentry sentry = (Sentry) images.get(node);
					if (sentry == null)
					{
						sentry = new ImageSentry(this, node, qualifier);
						images.put(node, sentry);
					}
					sentry.add(inset);
				}
			}
			return inset;
		}

		/// <summary> Removes an instance of Inset.
		/// * 
		/// @param inset 
		/// </summary>
		private Inset removeInset(Inset inset)
		{
			bool found = false;
			if (states != null)
			{
				Sentry sentry = null;
				
				DataNode node = inset.presentation(); 
				if (node != null)
				{
					// The lookup by current node may miss when the inset's view has since moved to
					// another node, so a full scan follows.
					sentry = (Sentry) states.get(node);
					if (sentry != null && !sentry.insets.contains(inset))
						sentry = null;
				}
				
				if (sentry == null)
				{
					for (java.util.Iterator it = states.entrySet().iterator(); it.hasNext(); )
					{
						java.util.Map.Entry entry = (java.util.Map.Entry) it.next();
						if (((Sentry) entry.getValue()).insets.contains(inset))
						{
							sentry = (Sentry) entry.getValue();
							node = (DataNode) entry.getKey();
							found = true;
							break;
						}
					}
				}
				
				if (sentry != null)
				{
					// The node entry is dropped once its sentry has no insets left, which also
					// detaches its listener.
					if (sentry.remove(inset))
						states.remove(node);
				}
			}
			
			/*
			 * Checking up the inset in other tables is necessary because the same inset can be
			 * associated with multiple nodes.
			 */
			if (images != null)
			{
				Sentry sentry = null;
				
				DataNode node = inset.image();
				if (node != null)
				{
					sentry = (Sentry) images.get(node);
					if (sentry != null && !sentry.insets.contains(inset))
						sentry = null;
				}
				
				if (sentry == null)
				{
					// sentry.remove() could be used to replace the inner loop
					for (java.util.Iterator it = images.entrySet().iterator(); it.hasNext(); )
					{
						java.util.Map.Entry entry = (java.util.Map.Entry) it.next();
						if (((Sentry) entry.getValue()).insets.contains(inset))
						{
							sentry = (Sentry) entry.getValue();
							node = (DataNode) entry.getKey();
							found = true;
							break;
						}
					}
				}
				
				if (sentry != null)
				{
					if (sentry.remove(inset))
						images.remove(node);
				}
			}
			
			if (!found && inset.dataView().presentation(inset.image()) != null
				&& inset.viewer().port("#DataPort").containsWire(inset.dataView()))
				found = false;
			else
				found = true;

			// Non-lazy dispose detaches the inset's data from its activation.
			inset.dispose(false);
			return inset;
		}

		public static DataSet seek(DataSet root, System.String module, int tag, System.String name)
		{
			return (DataSet) root.traverse(seeker, new Target(module, tag, name));
		}

		/// <summary> Replays an activation event that arrived while another one was being handled.
		/// </summary>
		private class DeferredActivationEvent : java.lang.Runnable
		{
			public ActivationEvent e;

			private Activator enclosingInstance;

			public DeferredActivationEvent(Activator enclosingInstance, ActivationEvent e)
			{
				this.enclosingInstance = enclosingInstance;
				this.e = e;
			}

			public virtual void run()
			{
				enclosingInstance.activator.occurred(e);
			}
		}

		/// <summary> Subclasses must override to respond presentation node state changes.
		/// </summary>
		private abstract class Sentry : StateChangeListener
		{
			private DataDomainSentry sentry;

			public java.util.HashSet insets = new java.util.HashSet();

			public abstract void occurred(object p0, StateChangeEvent p1);

			public Sentry(DataNode node, DataDomainSentry.Qualifier qualifier)
			{
				sentry = new DataDomainSentry(node, qualifier);
			}

			public virtual void add(Inset inset)
			{
				// The listener is added only for the first inset, and removed when the last one
				// leaves, so a sentry is registered at most once.
				if (insets.size() == 0)
					sentry.addListener(this);
				insets.add(inset);
			}

			public virtual bool remove(Inset inset)
			{
				insets.remove(inset);
				if (insets.size() == 0)
					sentry.removeListener(this);
				// True tells the owner to drop this sentry from its node map.
				return insets.size() == 0;
			}

			public virtual java.util.Iterator iterator()
			{
				return insets.iterator();
			}
		}

		/// <summary> Sub class must override to respond image node state changes.
		/// </summary>
		private class ImageSentry : Sentry
		{
			private Activator enclosingInstance;

			public ImageSentry(Activator enclosingInstance, DataNode node, DataDomainSentry.Qualifier qualifier)
				: base(node, qualifier)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public override void  occurred(object source, StateChangeEvent e)
			{
				for (java.util.Iterator it = iterator(); it.hasNext(); )
				{
					Inset inset = (Inset) it.next();
					inset.transactImageChanged(source, e);
				}
			}
		}

		private class StateSentry : Sentry
		{
			private Activator enclosingInstance;

			public StateSentry(Activator enclosingInstance, DataNode node, DataDomainSentry.Qualifier qualifier)
				: base(node, qualifier)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public override void  occurred(object source, StateChangeEvent e)
			{
				for (java.util.Iterator it = iterator(); it.hasNext(); )
				{
					Inset inset = (Inset) it.next();
					inset.transactPresentationChanged(source, e);
				}
			}
		}

		/// <summary> Represents an area where annotation(s) can be drawn over the viewer.
		/// 
		/// </summary>
		public abstract class Inset : InsetBase
		{
			public readonly Viewer.Activation activation;
			
			public DataSet data;

			public bool dirty;
			
			/// <summary> Defines the visibility of the inset.
			/// </summary>
			public bool visible;

			private readonly ChangeContext changeContext;
			
			/// <summary> {@inheritDoc}*
			/// </summary>
			public abstract void  update(bool reset);
			
			/// <summary> {@inheritDoc}
			/// 
			/// @param activation
			/// @param attach
			/// </summary>
			public Inset(Viewer.Activation activation)
				: this(activation, true)
			{
			}
			
			/// <summary> {@inheritDoc}
			/// 
			/// @param activation
			/// @param attach
			/// </summary>
			public Inset(Viewer.Activation activation, bool attach)
			{
				changeContext = new ChangeContext(this, null, null);
				this.activation = activation;
				
				if (attach)
				{
					data = ContextBroker.infospace().createDataSet(Viewer.Model.InsetAnnotation.Name);
					// Marks the new annotation data set before it is attached to the activation;
					// the tag and value are used as they stand.
					data.setAt(0x40075180, 0, 0);
					
					activation.attach(data, true);
				}
			}
			
			/// <summary> {@inheritDoc}*
			/// </summary>
			public virtual void  dispose()
			{
				dispose(false);
			}
			
			/// <summary> {@inheritDoc}
			/// </summary>
			/// <seealso cref="lornevia.imaging.activator.Activator.Inset.dispose()">
			/// </seealso>
			public virtual void  dispose(bool lazy)
			{
				if (data != null)
					activation.detach(data, !lazy);
			}
			
			/// <summary> Gets the change context of the calling thread.
			/// 
			/// @return
			/// </summary>
			public virtual ChangeContext getChangeContext()
			{
				// Null outside a transact call, so hooks called from elsewhere see no change
				// context.
				return this.changeContext.currentSource == null && changeContext.currentStateChangeEvent == null?null:changeContext;
			}
			
			/// <summary> Hook method for handling changes of presentation data node.
			/// * 
			/// @param source
			/// </summary>
			public virtual void  presentationChanged(object source, StateChangeEvent e)
			{
			}
			
			/// <summary> Used internally by
			/// {@link Activator.Inset#transactPresentationChanged(DataNode, DataAction)} to
			/// manage access to
			/// {@link lornevia.imaging.activator.Activator.Inset.getChangeContext()}.
			/// 
			/// @param source
			/// @param e
			/// </summary>
			public virtual void  transactPresentationChanged(object source, StateChangeEvent e)
			{
				//minimize the call stack memory footprint when not needed
				setChangeContext(source, e);
				// If the hook throws, the context is not cleared and getChangeContext keeps
				// returning the stale event.
				presentationChanged(source, e);
				setChangeContext(null, null);
			}
			
			/// <summary> Hook method to handle changes of image data node.
			/// </summary>
			public virtual void  imageChanged(object source, StateChangeEvent e)
			{
			}			 
			/// <summary> Used internally by {@link Activator.Inset#transactImageChanged(DataNode, DataAction)}
			/// to manage access to {@link lornevia.imaging.activator.Activator.Inset.getChangeContext()}.
			/// *
			/// @param source
			/// @param e
			/// </summary>
            public virtual void transactImageChanged(object source, StateChangeEvent e)
			{
				//minimize the call stack memory footprint when not needed
				setChangeContext(source, e);
				imageChanged(source, e);
				setChangeContext(null, null);
			}
			
			private void  setChangeContext(object source, StateChangeEvent e)
			{
				changeContext.currentSource = source;
				changeContext.currentStateChangeEvent = e;
			}

			public Viewer viewer()
			{
				return (Viewer) pin().port().actor;
			}

			public ContextAspectFactory context()
			{
				return (ContextAspectFactory) this.viewer().context();
			}

			public Pin pin()
			{
				return activation.pin();
			}

			public DataPoint point()
			{
				return activation.point();
			}

			public DataView dataView()
			{
				return (DataView) activation.pin().wire();
			}

			public sealed override DataNode image()
			{
				DataView view = dataView();
				return view != null ? view.image(point()) : null;
			}

			public sealed override DataNode presentation()
			{
				DataView view = dataView();
				return view != null ? view.presentation(point()) : null;
			}

			public java.awt.geom.Dimension2D getVirtualSize()
			{
				return activation.getVirtualSize();
			}

			public java.awt.Dimension getSize()
			{
				return activation.cell().getSize();
			}
			
			/// <summary> Encapsulates the context passed to the presentation changed callback.
			/// </summary>
			public class ChangeContext
			{
				/// <summary> Specifies the change context source</summary>
				public object currentSource;
				
				/// <summary> Specifies the change context state change event</summary>
				public StateChangeEvent currentStateChangeEvent;

				private Inset enclosingInstance;
				
				/// <summary>
				/// Initializes a new instance of the ChangeContext class.
				/// </summary>
				public ChangeContext(Inset enclosingInstance, object source, StateChangeEvent e)
				{
					this.enclosingInstance = enclosingInstance;
					currentSource = source;
					currentStateChangeEvent = e;
				}
				
				/// <summary>
				/// Gets the source.
				/// </summary>
				public virtual object getSource()
				{
					return currentSource;
				}
				
				/// <summary>
				/// Gets the state change event.
				/// </summary>
				public virtual StateChangeEvent getStateChangeEvent()
				{
					return currentStateChangeEvent;
				}
				
				/// <summary>
				/// Gets the source data source.
				/// </summary>
				public virtual DataSet getSourceDataSet()
				{
					DataSet o;
					if (currentSource is DataDomainSentry)
						o = ((DataSentry) currentSource).origin();
					else if (currentSource is DataSet)
						o = (DataSet) currentSource;
					else if (currentSource is DataSentry)
						o = ((DataSentry) currentSource).getDataSet();
					else
						o = null;
					return o;
				}
			}
		}
		
		/// <summary> This class is internally used to keep the name of the module whose
		/// attribute information to be referred to.
		/// *
		/// </summary>
		private class Target
		{
			public readonly int tag;
			public readonly System.String module;
			public readonly System.String name;
			
			public Target(System.String module, int tag, System.String name)
			{
				this.module = module;
				this.tag = tag;
				this.name = name;
			}
		}

        /// <summary> This class is used to cache viewer annotations that can be shared between
        /// all active insets.
        /// 
        /// </summary>
        public class CachedAnnotations
        {
            private java.util.HashMap vwr2Annotations;

            private Activator enclosingInstance;

            private java.util.HashMap annotations(Viewer viewer)
            {
                // A map is created on first lookup per viewer, so even get and isShared leave an
                // empty entry behind.
                if (!vwr2Annotations.containsKey(viewer))
                    vwr2Annotations.put(viewer, new java.util.HashMap());
                return (java.util.HashMap)vwr2Annotations.get(viewer);
            }

            /// <summary> Gets an instance of a cached annotation.
            /// 
            /// </summary>
            public virtual DataSet get(Viewer viewer, object key)
            {
                return annotations(viewer).containsKey(key)
                    ? ((CachedAnnotation) annotations(viewer).get(key)).data
                    : null;
            }

            /// <summary> Adds an instance of cached annotation.
            /// 
            /// *
            /// </summary>
            public virtual void add(Viewer viewer, object key, DataSet data)
            {
                // Null keys are never cached; adding an existing key only raises its count and
                // keeps the first data set.
                if (key == null)
                    return;
                else if (!annotations(viewer).containsKey(key))
                    annotations(viewer).put(key, new CachedAnnotation(this, data));
                else
                {
                    CachedAnnotation o = (CachedAnnotation) annotations(viewer).get(key);
                    ++o.count;
                }
            }

            /// <summary> Removes a Cached annotation from this.
            /// *
            /// 
            /// </summary>
            public virtual void remove(Viewer viewer, object key)
            {
                if (key == null || !annotations(viewer).containsKey(key))
                    return ;
                CachedAnnotation annotation = (CachedAnnotation) annotations(viewer).get(key);
                --annotation.count;
                // The entry is removed when its count reaches zero, e.g. after two adds and two
                // removes.
                if (annotation.count <= 0)
                    annotations(viewer).remove(key);
            }

            /// <summary>
            /// Removes all cached annotations associated with the specified viewer.
            /// 
            /// </summary>
            public virtual void remove(Viewer viewer)
            {
                annotations(viewer).clear();
                this.vwr2Annotations.remove(viewer);
            }

            /// <summary> This method is used when point of the cached annotation has been
            /// changed.</summary>
            public virtual void reposition(Viewer viewer, object oldKey, object newKey)
            {
                if (oldKey == null || newKey == null)
                    return ;
                // The entry keeps its count and data under the new key; any entry already under
                // newKey is replaced.
                object annotation = annotations(viewer).remove(oldKey);
                if (annotation != null)
                    annotations(viewer).put(newKey, annotation);
            }

            /// <summary> Checks whether or not the annotation is shared between multiple
            /// activations.</summary>
            public virtual bool isShared(Viewer viewer, object key)
            {
                CachedAnnotation annotation = (CachedAnnotation) annotations(viewer).get(key);
                // Shared means more than one add for the key, e.g. count 2 after two activations
                // added it.
                return annotation != null && annotation.count > 1;
            }

            /// <summary> Clears all cached annotation instances.</summary>
            public virtual void clearAll()
            {
                this.vwr2Annotations.clear();
            }

            public CachedAnnotations(Activator enclosingInstance)
            {
                this.enclosingInstance = enclosingInstance;
                vwr2Annotations = new java.util.HashMap(2);
            }

            /// <summary> Encapsulates a cached annotation.
            /// 
            /// </summary>
            private class CachedAnnotation
            {
                public int count;

                public DataSet data;

                private CachedAnnotations enclosingInstance;

                public CachedAnnotation(CachedAnnotations enclosingInstance, DataSet data)
                {
                    this.enclosingInstance = enclosingInstance;
                    this.data = data;
                    count = 1;
                }
            }
        }
	
		/// <summary> Encapsulate information concerning structural design of the activator
		/// model.
		/// 
		/// </summary>
		public sealed class Infoset
		{
			public static lornevia.data.model.Infoset instance = ContextBroker.infospace().getInfosetByPrefix(prefix());

			public static System.String prefix()
			{
				return "activator";
			}
			
			static public void  init()
			{
			}

			public static int tag(System.String name)
			{
				return instance.getAttributeDefinition(name).getTag();
			}
		}
	
		/// <summary> Encapsulates model structure for the activator.
		/// 
		/// </summary>
		public sealed class Model
		{
			public const int pins = 0x65092011;
		}

		/// <summary> Finds the data set of a module whose named attribute matches a target.
		/// </summary>
		public class ModuleSeeker : DataEntity.TraverseHandler
		{
			public virtual object handle(DataEntity candidate, object relay, java.util.List path)
			{
				Target target = (Target) relay;
				if (candidate.name().Equals(target.module))
				{
					// Modules without the tag read as an empty string, so they match only an empty
					// target name.
					System.String name = ((DataSet) candidate).getStringAt(target.tag, 0, "");
					if (name.Equals(target.name))
						return candidate;
				}
				return null;
			}
		}

		/// <summary> Listens to the model to keep pins and insets up to date.
		/// </summary>
		public class ModelReflector : StateChangeListener
		{
			private Activator enclosingInstance;

			public ModelReflector(Activator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(object source, StateChangeEvent @event)
			{
				// First pass: only detects a change of the pin list and re-reads it, so the hooks
				// below see the current pins.
				bool pinsChanged = false;
				for (int i = 0; i < @event.size(); i++)
				{
					StateChange sc = @event.get(i);
					if (sc is AttributeStateChange)
					{
						AttributeStateChange asc = (AttributeStateChange) sc;
						// The pin list is re-read only when the change comes from the model data
						// set itself, not from a nested data set that shares the pins tag.
						if (enclosingInstance.model.origin() == enclosingInstance.model.getDataSet()
							&& asc.tag() == Model.pins)
						{
							enclosingInstance.consultModel();
							pinsChanged = true;
						}
					}
				}
				// Every change is passed to both abstract hooks before any reconfigure or update
				// runs, so a batch of changes causes at most one pass of each.
				bool updated = false;
				for (int i = 0; i < @event.size(); i++)
				{
					StateChange sc = @event.get(i);
					if (sc is AttributeStateChange)
						updated |= enclosingInstance.onModelChange(source, (AttributeStateChange) sc);
					else if (sc is AspectStateChange)
						updated |= enclosingInstance.onModelChange(source, (AspectStateChange) sc);
				}

				// Reconfigure runs before update, so insets added for newly listed pins are
				// already built when all insets are refreshed.
				if (pinsChanged)
					enclosingInstance.reconfigure();
				if (updated)
					enclosingInstance.update();
			}
		}

		/// <summary> Applies viewer activations to insets.
		/// </summary>
		public class ActivationHandler : ActivationListener
		{
			private bool busy;

			private Activator enclosingInstance;

			public ActivationHandler(Activator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual void occurred(ActivationEvent e)
			{
				// Re-entrant events are posted back to the viewer's postmaster with a value of 50
				// rather than handled now, so the inset maps are never changed while an earlier
				// event is still walking them.
				if (busy)
				{
					ContextAspectFactory factory = (ContextAspectFactory) e.viewer().context();
					lornevia.toolkit.Postmaster pm = (lornevia.toolkit.Postmaster) factory.get("#Postmaster");
					pm.post(new DeferredActivationEvent(enclosingInstance, e), 50);
				}
				else
				{
					// The flag is cleared only at the end of the normal path; if a step below
					// throws, it stays set and every later event for this handler is deferred
					// again.
					busy = true;
					if (e.isReset())
					{
						// The flag is raised around the reset so code reached from removing insets
						// can tell a viewer-driven reset apart from other removals.
						enclosingInstance.activationReset = true;
						enclosingInstance.reset(e.viewer());
						enclosingInstance.activationReset = false;
					}
					for (java.util.Iterator it = e.activations().iterator(); it.hasNext(); )
					{
						Viewer.Activation a = (Viewer.Activation) it.next();
						java.util.Map insets = enclosingInstance.insets(e.viewer());
						Inset inset = (Inset) insets.get(a);
						if (inset != null)
							inset.update(false);
						else if (enclosingInstance.isAllowed(a))
						{
							inset = enclosingInstance.addInset(a);
							if (inset != null)
							{
								insets.put(a, inset);
								inset.update(true);
							}
						}
					}
					enclosingInstance.updateVisible(e.viewer());
					busy = false;
				}
			}
		}

		/// <summary> Accepts every data set into the model domain.
		/// </summary>
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			private Activator enclosingInstance;

			public ModelQualifier(Activator enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}

			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}
		}
	}
}
