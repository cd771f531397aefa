/*
 * Keeps a group of connected viewers playing in step by merging every slave's frame timestamps
 * into one sorted union of states driven by a single Multiplexor. PortalSink adds or removes
 * slaves when pins connect, then asks for a rebuild. The rebuild is posted through the context's
 * postmaster, and the finished flag lets only one Reconfigurer be pending at a time. reconfigure
 * rebuilds unionStates, gates each multiplexor state at its timestamp, and writes back to each
 * slave, under aspect key 2, the union states it owns. Model, slave-cine and control-indexer
 * listeners feed attribute changes into playback settings, rebuilds or scroll repositioning.
 */
using System;
using lornevia.core;
using lornevia.data.model;
using lornevia.toolkit.imaging;
using java.lang;
using java.util;
using Runnable = java.lang.Runnable;
using String = System.String;
using com.ms.vjsharp.util;

namespace lornevia.imaging.viewer
{
	
	
	public partial class CineSynchronizer:PortalImpl, Actor, Context
	{
		/// <summary>
		/// Holds the data set on the data port; modelChangeListener is attached in the constructor
		/// and setModel swaps the watched data set.
		/// </summary>
		private DataSentry model;
		/// <summary>
		/// True when model attribute 1074221455 is nonzero; playPause combines it with paused.
		/// </summary>
		private bool active = false;
		/// <summary>
		/// Set to true for the whole of reconfigure, so the multiplexor sits in manual mode while
		/// its states are rebuilt.
		/// </summary>
		private bool paused = false;
		/// <summary>
		/// One DataSentry per connected renderer data set; a slave's index in this list is the
		/// number stored in unionStates.
		/// </summary>
		private java.util.ArrayList slaves = new java.util.ArrayList();
		private readonly ContextAspectFactory context;
		private readonly Multiplexor mx;
		private bool allowSkip = false;
		/// <summary>
		/// Maps each distinct timestamp to the list of slave indices that have a frame at it;
		/// TreeMap keeps keys ascending, so a key's iteration position is its multiplexor state
		/// number.
		/// </summary>
		private readonly java.util.TreeMap unionStates = new java.util.TreeMap();
		/// <summary>
		/// State number to a list of ExStateCompletion entries; reconfigure replaces it and
		/// republishes it under PROP_COMPLETION, so the association always refers to the current
		/// map.
		/// </summary>
		private java.util.TreeMap exCompletion = new java.util.TreeMap();
		/// <summary>
		/// True only when the model's gap attribute equals GapPolicy.extend; published to the
		/// multiplexor under PROP_FILLGAPS.
		/// </summary>
		private bool fillGaps = false;
		private readonly StateChangeListener modelChangeListener;
        public const System.String PROP_COMPLETION = "lornevia.imaging.viewer.CineSynchronizer.ExCompletionList";
        public const System.String PROP_FILLGAPS = "lornevia.imaging.viewer.CineSynchronizer.FillGaps";
        public const System.String PROP_CONTROL_INDEXER = "lornevia.imaging.viewer.CineSynchronizer.ControlIndexer";
        private static readonly lornevia.util.Logger logger = lornevia.util.Logger.getLogger(Class.FromType(typeof(CineSynchronizer)));
        private StateChangeListener onSlaveChanged;
		/// <summary>
		/// True only while reconfigure writes aspect 2 on a slave.
		/// </summary>
		private bool slaveChangesInterrupted = false;
		private StateChangeListener onSlaveCineChanged;
		/// <summary>
		/// Taken from model aspect 13; when set, getTimeStamps uses it instead of the cine's stamp
		/// attribute.
		/// </summary>
		private TimeStamper timeStamper = null;
		/// <summary>
		/// Name of the pin whose slave drives scrolling; setSlave compares it with the connecting
		/// pin's name.
		/// </summary>
		private System.String scrollPin = "";
		private Portal.Listener portalSink;
		private DataSet scrollSlave = null;
		/// <summary>
		/// False from the moment a Reconfigurer is posted until reconfigure ends; asynchReconfigure
		/// returns early while it is false, so repeated requests collapse into one.
		/// </summary>
		private bool finished = true;
		/// <summary>
		/// Looked up lazily by postmaster() and reused afterwards.
		/// </summary>
		private lornevia.toolkit.Postmaster cachedPostmaster;
		/// <summary>
		/// Watches the data set whose attribute 1074221330 is the frame index ScrollAbsorber
		/// follows.
		/// </summary>
		private DataDomainSentry controlIndexer;
		private StateChangeListener onScrollerChanged;
		
		/// <summary>
		/// Port role names, model attribute tags and the template used to complete model data sets.
		/// </summary>
		public sealed class Model
		{
			public Model()
			{
			} 
			
			public const System.String DATA = "#DataPort";
			public const System.String PORT_SLAVE = "#SlavePort";
			public const int gap = 1074221600;
			public const int scrollPin = 1074221601;
			/// <summary>
			/// Loaded once, when the type is initialised; if it is null, template() also returns
			/// null.
			/// </summary>
			public static readonly DataSet synchTemplate = lornevia.util.LocaleResourceManager.getTemplate(Class.FromType(typeof(CineSynchronizer)), "CineSynchronizer.model", "CineSynchronizer.graft", "cinesynchronizer.xml");
			
			/// <summary>
			/// Values of the Model.gap attribute; only extend turns fillGaps on, and the listener's
			/// default is blank.
			/// </summary>
			public class GapPolicy
			{
				public const int extend = 0;
				public const int blank = 1;
				public GapPolicy()
				{
				}
			}


            public static DataSet template()
            {
                // Returns a copy, so callers can edit the result without altering the shared
                // template.
                return synchTemplate == null ? null : (DataSet)(synchTemplate.copy());
            }
		}
		
		/// <summary>
		/// Supplies timestamps for one slave data set; getTimeStamps treats a null result as an
		/// empty list.
		/// </summary>
		public interface TimeStamper
		{
			int[] get(DataSet model);
		}
		
		/// <summary> Returns the data set connected to the data port, or null if there is none.
        /// </summary>
        public virtual DataSet getModel()
        {
            return this.model.getDataSet();
        }
		
        /// <summary>Connects the data set to this CineSynchronizer. Any existing connection to a data set is replaced.
        /// </summary>
		public virtual void  setModel(DataSet model)
		{
			// The incoming data set is completed against synchTemplate before setDataSet, so this
			// happens before the sentry reports anything from it.
			if (model != null)
			{
				model.complete(Model.synchTemplate);
			}
			
			this.model.setDataSet(model);
            if (model != null)
            {
                // Publishes the multiplexor on the model in this context. relay then lets
                // modelChangeListener see the current attributes; Relayed transitions force the
                // allowSkip branch to apply even when the value has not changed.
                model.aspects(context).set(1074598155, mx);
                this.model.relay(context);
            }
		}
        
		
		/// <summary>
		/// Looks up "#Postmaster" once and caches it; asynchReconfigure and ScrollAbsorber.postpone
		/// post their runnables through it.
		/// </summary>
		private lornevia.toolkit.Postmaster postmaster()
		{
			if (cachedPostmaster == null)
			{
				cachedPostmaster = (lornevia.toolkit.Postmaster) context.get("#Postmaster");
			}
			
			return cachedPostmaster;
		}
		
		/// <summary>
		/// The data port takes at most one DataSet; the slave port accepts any number of Actor
		/// objects.
		/// </summary>
		private static readonly Port.Definition[] DEFN = new Port.Definition[] { new Port.Definition(Model.DATA, true, 1, new Class[] { Class.FromType(typeof(DataSet)) }), new Port.Definition(Model.PORT_SLAVE, false, Port.Definition.Unlimited, new Class[] { Class.FromType(typeof(Actor)) }) };
		
		/// <summary>
		/// ensureDefinedState casts the actor stored under slave aspect 1074221059 to this
		/// interface, so connected actors must implement it.
		/// </summary>
		public interface Slave
		{
			RenderSource getRenderSource();
		}
		
		public CineSynchronizer():this("#ImagingContext")
		{
		}
		
		/// <summary> Constructs a new instance bound to the shared Context of the given name.
        /// </summary>
		public CineSynchronizer(System.String context):base(DEFN)
		{
			// Listener objects are built before the sentries and port listener that use them are
			// wired up.
			modelChangeListener = new CineSynchronizer.ModelChangeListener(this);
			onSlaveChanged = new CineSynchronizer.SlaveChangeListener(this);
			onSlaveCineChanged = new CineSynchronizer.SlaveCineChangeListener(this);
			portalSink = new CineSynchronizer.PortalSink(this);
			onScrollerChanged = new CineSynchronizer.ScrollerChangeListener(this);
			scrollAbsorber = new CineSynchronizer.ScrollAbsorber(this);
			model = new DataDomainSentry(new CineSynchronizer.ModelQualifier(this));
			model.addListener(modelChangeListener);
			controlIndexer = new DataDomainSentry(new CineSynchronizer.ControlIndexerQualifier(this));
			// The context is bound before the toolkit lookup below, which reads "#Toolkit" from
			// it.
			this.context = (ContextAspectFactory) ContextBroker.bindToObject(context);
			addListener(portalSink);
			ImagingConnection connection = (ImagingConnection) this.context.get("#Toolkit");
			mx = Multiplexor.newInstance(connection);
			// The first empty completion map is published at construction; reconfigure replaces it
			// later.
			mx.getAssociation().put(PROP_COMPLETION, exCompletion);
		}
		
		/// <summary>
		/// Returns the first viewer:Renderer under the actor's model, or null when the viewer is
		/// not an Actor or has no model.
		/// </summary>
		private DataSet getRenderer(System.Object viewer)
		{
			DataSet renderer = null;
			if (Class.FromType(typeof(Actor)).isInstance(viewer))
			{
				DataSet model = ((Actor) viewer).getModel();
				if (model != null)
					renderer = this.selectDataSet(model, ".//viewer:Renderer[1]");
			}
			return renderer;
		}
		/// <summary>
		/// Registers or unregisters the renderer of a slave actor, then attaches or detaches the
		/// multiplexor and the listener on that renderer's cine data set. Actors without a renderer
		/// are ignored.
		/// </summary>
		private void  setSlave(Actor actor, Pin connection, bool added)
		{
			// A new sentry is built on every call, so removal must match slaves by data set
			// identity, not by sentry.
			DataSentry rSource = new DataSentry(this.getRenderer(actor));
			if (rSource.getDataSet() == null)
				return;
			DataSentry found = null;
			if (added)
			{
				found = rSource;
				slaves.add(found);
				// Stores the actor on the renderer under 1074221059; ensureDefinedState reads it
				// back there.
				found.getDataSet().setAspect(this, 1074221059, actor);
				found.addListener(this.onSlaveChanged);
			}
			else
			{
				for (int i = 0; i < slaves.size(); i++)
				{
					DataSentry slave = (DataSentry) slaves.get(i);
					if (slave.getDataSet() != rSource.getDataSet())
						continue;
					found = slave;
					break;
				}
				if (found != null)
				{
					slaves.remove(found);
					found.removeListener(this.onSlaveChanged);
					found.getDataSet().aspects(this).remove(1074221059);
				}
			}
			
			// A slave on the scroll pin changes the scroll source, so scrolling is set up again.
			if (System.Object.Equals(scrollPin, connection.name()))
				this.setupScrolling();
			DataSet queue = this.selectDataSet(rSource.getDataSet(), ".//viewer:Cine[1]");
			if (queue != null)
			{
				if (added)
				{
					// Aspect 11 on the cine refers to the shared multiplexor only while the slave
					// is connected.
					queue.aspects(context).set(11, this.mx);
					queue.addListener(this.onSlaveCineChanged);
				}
				else
				{
					queue.aspects(context).set(11, null);
					queue.removeListener(this.onSlaveCineChanged);
				}
			}
			if (added && queue != null)
			{
				// greed matches the active rule: it is true only when a model exists and
				// 1074221455 is nonzero. Aspect 12 is rewritten only if it already exists and
				// differs.
				bool greed = model.getDataSet() == null || model.getDataSet().getIntAt(1074221455, 0) == 0?false:true;
				if (queue.aspects(context).contains(12) && !((java.lang.Boolean) queue.aspects(context).get(12)).Equals(new java.lang.Boolean(greed)))
				{
					queue.aspects(context).set(12, new java.lang.Boolean(greed));
				}
			}
		}
		
		/// <summary>
		/// Posts at most one Reconfigurer; further calls are dropped until reconfigure resets
		/// finished.
		/// </summary>
		private void  asynchReconfigure()
		{
			if (!finished)
				return ;
			finished = false;
			postmaster().post(new CineSynchronizer.Reconfigurer(this));
		}
		
		/// <summary>
		/// Rebuilds the union state table. Example: slave 0 has stamps 0,40,80 and slave 1 has
		/// 0,50,100. The keys are 0,40,50,80,100 with owners {0,1},{0},{1},{0},{1}, giving 6 states
		/// (five plus an end state). Slave 0 then gets aspect 2 [0,1,3] and slave 1 gets [0,2,4].
		/// </summary>
		private void  reconfigure()
		{
			setPaused(true);
			mx.clear();
			mx.setTotalStates(0);
			unionStates.clear();
			// A new map is built instead of clearing the old one, and the new one is republished
			// to the association below.
			exCompletion = new java.util.TreeMap();
			mx.getAssociation().put(PROP_COMPLETION, exCompletion);
			for (int i = 0; i < slaves.size(); i++)
			{
				DataSentry slave = (DataSentry) slaves.get(i);
				int[] map = getTimeStamps(slave.getDataSet());
				for (int j = 0; j < map.Length; j++)
				{
					Integer key = new Integer(map[j]);
					if (!unionStates.containsKey(key))
						unionStates.put(key, new java.util.ArrayList(1));
					((java.util.ArrayList) unionStates.get(key)).add(new Integer(i));
				}
			}
			if (unionStates.size() > 0)
			{
				// One state more than the union count; the extra last state is added and gated
				// after the loop.
				mx.setTotalStates(unionStates.size()+1);
			}
			for (int i = 0; i < unionStates.size(); i++)
			{
				mx.addState(i, true);
				if (!allowSkip)
				{
					exCompletion.put(new Integer(i), new java.util.ArrayList(0));
				}
			}
			if (mx.getTotalStates() > 0)
			{
				mx.addState(unionStates.size(), true);
				// Playback restarts from the first state after every rebuild.
				mx.setPosition(0);
			}
			updateTimeStamps();
			for (int i = 0; i < slaves.size(); i++)
			{
				DataSentry slave = (DataSentry) slaves.get(i);
				java.util.ArrayList matches = new java.util.ArrayList();
				int j = 0;
				// j counts the keys in ascending order, so it equals the state number of each key.
				for (java.util.Iterator keys = unionStates.keySet().iterator(); keys.hasNext(); j++)
				{
					System.Object ky = keys.next();
					java.util.ArrayList qs_stamps = (java.util.ArrayList) unionStates.get(ky);
					if (qs_stamps.contains(new Integer(i)))
						matches.add(new Integer(j));
				}
				
				DataSet.ContextAspects aspects = slave.getDataSet().aspects(context);
				// The listener is removed and the flag set while aspect 2 is written, so this
				// write is not handled as an ordinary slave change.
				slave.removeListener(onSlaveChanged);
				slaveChangesInterrupted = true;
				aspects.set(2, toArrayInt(matches));
				slaveChangesInterrupted = false;
				slave.addListener(onSlaveChanged);
			}
			// Completion conditions are pushed only when skipping is not allowed; this is the same
			// condition under which the empty lists were created above.
			if (!allowSkip)
				for (int i = 0; i < unionStates.size(); i++)
				{
					ExCompletionSetup(i);
				}
            // Repositions on the scroll slave's indexed frame now that the state numbers have
            // changed.
            scrollAbsorber.invoke();
			setPaused(false);
			finished = true;
		}


		private java.util.ArrayList toArrayList(int[] source)
		{
			java.util.ArrayList rv = new java.util.ArrayList(source.Length);
			for (int i = 0; i < source.Length; i++)
			{
				rv.add(new Integer(source[i]));
			}
			return rv;
		}

		private int[] toArrayInt(java.util.ArrayList source)
		{
			int[] rv = new int[source.size()];
			for (int i = 0; i < source.size(); i++)
			{
				rv[i] = ((Integer) source.get(i)).intValue();
			}
			return rv;
		}
		
		/// <summary>
		/// Returns exactly one timestamp per entry of the slave's aspect 2 list. Example: 4
		/// entries, no stamps and rate reference 25 give quanta 40, so [0,40,80,120]. A rate of -2
		/// (absolute value 2) then turns that into [0,20,40,60].
		/// </summary>
		private int[] getTimeStamps(DataSet slave)
		{
			DataSet.ContextAspects aspects = slave.aspects(context);
			int[] list = (int[]) aspects.get(2);
			if (list == null || list.Length == 0)
			{
				return new int[]{};
			}
			else
			{
				java.util.ArrayList timestamps = null;
				DataSet queue = this.selectDataSet(slave, ".//viewer:Cine[1]");
				if (queue == null)
				{
					return new int[]{};
				}
				
				// The absolute value is used; a rate of 0 or 1 leaves the stamps unscaled.
				double srate = java.lang.Math.abs(queue.getDoubleAt(1074221348, 0, 1.0));
				if (timeStamper != null)
				{
					int[] stamps = timeStamper.get(slave);
					timestamps = (stamps == null)?new java.util.ArrayList():this.toArrayList(stamps);
				}
				else if (queue.contains(1074221352))
				{
					DataAttribute stampsAttribute = queue.get(1074221352);
					timestamps = this.toArrayList((int[]) stampsAttribute.toArray());
				}
				else
				{
					timestamps = new java.util.ArrayList();
				}
				//now extend timestamps by addition of the frame interval to comply with qS_Map
				if (timestamps.size() < list.Length)
				{
					double rateReference = queue.getDoubleAt(1074221350, 0, 30.0);
					int quanta = (int) java.lang.Math.round(1000.0 / rateReference);
					if (timestamps.size() == 0)
						timestamps.add(new Integer(0));
					while (timestamps.size() < list.Length)
					{
						timestamps.add(new Integer(((Integer) timestamps.get(timestamps.size()-1)).intValue() + quanta));
					}
				}

                // Surplus stamps are dropped from the end, so the list length matches aspect 2.
                if (timestamps.size() > list.Length)
                {
                    for (int i = timestamps.size() - 1; i >= list.Length; i--)
                        timestamps.remove(i);
                }

				int[] rash = new int[timestamps.size()];
				for (int i = 0; i < timestamps.size(); i++)
				{
					int timestamp = ((Integer) timestamps.get(i)).intValue();
					if ((srate != 0.0f) && (srate != 1f))
					{
						timestamp = (int) java.lang.Math.round(((double) timestamp) / srate);
					}
					
					rash[i] = timestamp;
				}
				return rash;
			}
		}
		
		/// <summary>
		/// Gates each union state at its key divided by the model's absolute rate; the end state
		/// lies one last interval past the final key. Example: keys 0,40,100 at rate 2 give gates
		/// 0,20,50, and state 3 gets 50+(50-20)=80. A single key K gives 2K for the end state.
		/// </summary>
		private void  updateTimeStamps()
		{
			if (model.getDataSet() == null)
				return ;
			double srate = java.lang.Math.abs(model.getDataSet().getDoubleAt(1074221348, 0, 1.0));
			java.util.Iterator it = unionStates.keySet().iterator();
			int c = 0;
			int nextT = 0;
			int lastT = 0;
			while (it.hasNext())
			{
				lastT = nextT;
				nextT = ((Integer) it.next()).intValue();
				if ((srate != 0.0f) && (srate != 1f))
				{
					nextT = com.ms.vjsharp.util.Utilities.doubleToInt(nextT / srate);
				}
                this.mx.setGated(c++, nextT);
			}
			
			if (c > 0)
			{
                this.mx.setGated(c, nextT + (nextT - lastT));
			}
		}
		
		private void  playPause()
		{
			// Playback is gated only when the model is active and no rebuild is under way;
			// otherwise it is manual.
			bool go = active && !paused;
			Multiplexor.CineMode GO = go?Multiplexor.CineMode.Gated:Multiplexor.CineMode.Manual;
			mx.cine(GO, 0);
		}
		
		private void  setPaused(bool value)
		{
			// Returns early when nothing changes, so no redundant cine call is sent.
			if (paused == value)
				return ;
			paused = value;
			playPause();
		}
		
		/// <summary> Applies a stick state </summary>
		/// <param name="stickState">
		/// </param>
		public virtual void setStickState(int stickState)
		{
			// The model sends attribute 1074221353 here with a default of -1.
			this.mx.setStickPoint(stickState);
		}
		
		/// <summary> Passes the completion conditions recorded for state n to the multiplexor.
        /// </summary>
		/// <param name="n">
		/// </param>
		public virtual void  ExCompletionSetup(int n)
		{
			Integer key = new Integer(n);
			// States without a list are skipped, and conditions are set only when at least one
			// entry exists. Each entry adds its screen window, plus its alias when that is not -1.
			if (exCompletion.containsKey(key))
			{
				lornevia.toolkit.imaging.Multiplexor.Options options = new lornevia.toolkit.imaging.Multiplexor.Options();
				java.util.ArrayList repeats = (java.util.ArrayList) exCompletion.get(key);
				for (int i = 0; i < repeats.size(); i++)
				{
					ExStateCompletion entry = (ExStateCompletion) repeats.get(i);
					options.add(lornevia.toolkit.imaging.Multiplexor.Completion.Cine.screenWindow.value, entry.sw);
					if (entry.alias != - 1)
					{
						options.add(lornevia.toolkit.imaging.Multiplexor.Completion.Cine.alias.value, entry.alias);
					}
				}
				
				if (options.size() > 0)
				{
                    mx.setCompletionConditions(n, options);
				}
			}
		}
		
		/// <summary>
		/// For each slave, finds the largest index whose aspect 2 value is at most state and asks
		/// its render source to define states up to it. Example: map [0,2,4] with state 3 gives
		/// index 1. With state below map[0] the index is 0; with all values at most state it is the
		/// last index.
		/// </summary>
		public virtual void  ensureDefinedState(int state)
		{
            for (int drs = 0; drs < this.slaves.size(); drs++)
			{
                DataSentry slave = (DataSentry)this.slaves.get(drs);
				int[] qS_Map = (int[]) slave.getDataSet().getAspect(context, 2);
				if (qS_Map == null || qS_Map.Length == 0)
					continue;
				int frm = 0;
				int to;
                for (to = 0; to < qS_Map.Length; to++)
				{
					frm = to;
					if (to < qS_Map.Length - 1 && qS_Map[to + 1] > state)
						break;
				}
                
                CineSynchronizer.Slave render = (CineSynchronizer.Slave)slave.getDataSet().getAspect(this, 1074221059);
                render.getRenderSource().defineIncrStates(frm);
			}
		}

        /// <summary>
        /// Runnable that moves the multiplexor to the state mapped from the control indexer's frame
        /// index; busy lets only one post be pending at a time.
        /// </summary>
        private class ScrollAbsorber:Runnable
        {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private CineSynchronizer enclosingInstance;
            public virtual void invoke()
            {
                // busy is cleared first, so a change arriving during invoke can post again.
                busy = false;
                if ((enclosingInstance.scrollSlave == null) || (enclosingInstance.controlIndexer == null) || (enclosingInstance.controlIndexer.getDataSet() == null))
                    return;
                int[] qS_Map = (int[])enclosingInstance.scrollSlave.aspects(enclosingInstance.context).get(2);
                int ix = enclosingInstance.controlIndexer.getDataSet().getIntAt(1074221330, 0);
                // Indices at or past the length of the scroll slave's map are ignored.
                if (ix < qS_Map.Length)
                {
                    enclosingInstance.ensureDefinedState(qS_Map[ix]);
                    enclosingInstance.mx.setPosition(qS_Map[ix]);
                }
            }
            
            private bool busy = false;
            public virtual void postpone()
            {
                if (busy)
                    return ;
                busy = true;
                enclosingInstance.postmaster().post(this);
            }
            
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
            public ScrollAbsorber(CineSynchronizer enclosingInstance)
                : base()
            {
                this.enclosingInstance = enclosingInstance;
            }
            public void run()
            {
                invoke();
            }
        }
		
		/// <summary>
		/// Turns model attribute and aspect changes into multiplexor settings. num_completions
		/// counts the changes that need a rebuild, so one whole event triggers at most one
		/// reconfigure.
		/// </summary>
		public class ModelChangeListener:StateChangeListener
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public ModelChangeListener(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
            public virtual void  occurred(System.Object source, StateChangeEvent stateEvent)
            {
                if (enclosingInstance.model.getDataSet() == null)
                    return;
                // origin() gives the data set that produced the change; its values are read
                // instead of the sentry's.
                DataSet producer = ((DataSentry)source).origin();
                int num_completions = 0;
                for (int i = 0; i < stateEvent.size(); i++)
                {
                    if (stateEvent.get(i) is AttributeStateChange)
                    {
                        AttributeStateChange attribute = (AttributeStateChange)stateEvent.get(i);
                        bool isRelayed = attribute.transition() == StateTransition.Relayed?true:false;
                        switch (attribute.tag())
                        {
                            case 1074221455:
                                bool nextactive = producer.getIntAt(1074221455, 0, 0) == 0 ? false : true;
                                if (nextactive != enclosingInstance.active)
                                {
                                    enclosingInstance.active = nextactive;
                                    enclosingInstance.playPause();
                                    // Every slave cine's aspect 12 is set to the new active value,
                                    // keeping it in line with the greed rule in setSlave.
                                    for (int j = 0; j < enclosingInstance.slaves.size(); j++)
                                    {
                                        DataSentry dss = (DataSentry)enclosingInstance.slaves.get(j);
                                        DataSentry queuess = new DataSentry(enclosingInstance.selectDataSet(dss.getDataSet(), ".//viewer:Cine[1]"));
                                        if (queuess.getDataSet() != null)
                                            queuess.getDataSet().aspects(enclosingInstance.context).set(12, new java.lang.Boolean(enclosingInstance.active));
                                    }
                                }
                                break;
                            case 1074221347:
                                // The default is "loop", and matching ignores case; any other
                                // string leaves the end policy unchanged.
                                string vs = producer.getStringAt(1074221347, 0, "loop");
                                if (System.String.Equals(vs, "loop", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    enclosingInstance.mx.setEndPolicy(Multiplexor.EndPolicy.Wrap);
                                }
                                else if (System.String.Equals(vs, "stick", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    enclosingInstance.mx.setEndPolicy(Multiplexor.EndPolicy.Stick);
                                }
                                else if (System.String.Equals(vs, "yoyo", System.StringComparison.OrdinalIgnoreCase))
                                {
                                    enclosingInstance.mx.setEndPolicy(Multiplexor.EndPolicy.Yoyo);
                                }
                                break;
                            case 1074221348:
                                // Only the sign sets the direction; updateTimeStamps uses the
                                // magnitude to rescale the gates.
                                enclosingInstance.mx.setCineDirection(producer.getDoubleAt(1074221348, 0, 1.0) >= 0.0f ? Multiplexor.CineDirection.Forward : Multiplexor.CineDirection.Reverse);
                                enclosingInstance.updateTimeStamps();
                                break;
                            case 1074221349:
                                bool nextallowSkip = producer.getIntAt(1074221349, 0, 0) == 0 ? false : true;
                                if (enclosingInstance.allowSkip != nextallowSkip || isRelayed)
                                {
                                    enclosingInstance.allowSkip = nextallowSkip;
                                    // Completion is enforced exactly when skipping is not allowed.
                                    enclosingInstance.mx.setCompletionPolicy(!enclosingInstance.allowSkip);
                                    num_completions++;
                                }
                                break;
                            case CineSynchronizer.Model.gap:
                                // The attribute defaults to blank, so fillGaps is on only when
                                // extend is stored explicitly.
                                bool nextfillGaps = producer.getIntAt(CineSynchronizer.Model.gap, 0, CineSynchronizer.Model.GapPolicy.blank) != CineSynchronizer.Model.GapPolicy.extend ? false : true;
                                if (enclosingInstance.fillGaps != nextfillGaps)
                                {
                                    enclosingInstance.fillGaps = nextfillGaps;
                                    enclosingInstance.mx.getAssociation().put(PROP_FILLGAPS, new java.lang.Boolean(enclosingInstance.fillGaps));
                                    num_completions++;
                                }
                                break;
                            case CineSynchronizer.Model.scrollPin:
                                System.String nextscroll = producer.getStringAt(CineSynchronizer.Model.scrollPin, 0, "");
                                if (!System.Object.Equals(enclosingInstance.scrollPin, nextscroll))
                                {
                                    enclosingInstance.scrollPin = nextscroll;
                                    enclosingInstance.setupScrolling();
                                }
                                break;
                            case 1074221353:
                                enclosingInstance.setStickState(producer.getIntAt(1074221353, 0, -1));
                                break;
                        }
                    }
                    if (!(stateEvent.get(i) is AspectStateChange))
                    {
                        continue;
                    }
                    AspectStateChange aspectchange = (AspectStateChange)stateEvent.get(i);
                    switch (aspectchange.tag())
                    {
                        case 13:
                            DataSet.ContextAspects aspects = producer.aspects(enclosingInstance.context);
                            if (aspects != null && aspects.contains(13))
                            {
                                // The new stamper takes effect only at the rebuild that
                                // num_completions triggers.
                                enclosingInstance.timeStamper = (CineSynchronizer.TimeStamper)aspects.get(13);
                                num_completions++;
                            }
                            break;
                    }
                }
                if (num_completions > 0)
                    enclosingInstance.asynchReconfigure();
            }
		}
		
		public partial class SlaveChangeListener:StateChangeListener
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public SlaveChangeListener(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
		}
		
		/// <summary>
		/// Requests a rebuild when a slave cine changes any of the three attributes getTimeStamps
		/// reads: rate, rate reference and stamps.
		/// </summary>
		public class SlaveCineChangeListener:StateChangeListener
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public SlaveCineChangeListener(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
            public virtual void occurred(System.Object source, StateChangeEvent stateEvent)
            {
                for (int i = 0; i < stateEvent.size(); i++)
                {
                    if (!(stateEvent.get(i) is AttributeStateChange))
                    {
                        continue;
                    }
                    AttributeStateChange attribute = (AttributeStateChange)stateEvent.get(i);
                    switch (attribute.tag())
                    {
                        case 1074221348:
                        case 1074221350:
                        case 1074221352:
                            enclosingInstance.asynchReconfigure();
                            break;
                    }
                }
            }
		}
		
		public class PortalSink:Portal.Listener
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public PortalSink(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
			public virtual void  connected(Pin connection)
			{
				// Roles are matched by the port's role string; the data pin replaces the model,
				// and slave pins add or remove a slave.
				if (System.Object.Equals(connection.port().role(), CineSynchronizer.Model.DATA))
				{
					enclosingInstance.setModel((DataSet) connection.wire());
				}
				else if (System.Object.Equals(connection.port().role(), CineSynchronizer.Model.PORT_SLAVE))
				{
					enclosingInstance.setSlave((Actor) connection.wire(), connection, true);
					// setSlave runs first, so the rebuild and scroll setup see the updated slave
					// list.
					enclosingInstance.asynchReconfigure();
					enclosingInstance.setupScrolling();
				}
			}

			public virtual void  disconnected(Pin connection)
			{
				if (System.Object.Equals(connection.port().role(), CineSynchronizer.Model.DATA))
				{
					enclosingInstance.setModel(null);
				}
				else if (System.Object.Equals(connection.port().role(), CineSynchronizer.Model.PORT_SLAVE))
				{
					enclosingInstance.setSlave((Actor) connection.wire(), connection, false);
					enclosingInstance.asynchReconfigure();
					enclosingInstance.setupScrolling();
				}
			}
		}
		
		/// <summary>
		/// Follows frame index 1074221330 of the control indexer while playback is inactive. break
		/// ends the scan of the whole event once a matching change is found.
		/// </summary>
		public class ScrollerChangeListener:StateChangeListener
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public ScrollerChangeListener(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
            public virtual void occurred(System.Object source, StateChangeEvent stateEvent)
            {
                DataDomainSentry controller = (DataDomainSentry)source;
                DataSet dataset = controller.origin();
                for (int i = 0; i < stateEvent.size(); i++)
                {
                    StateChange state = stateEvent.get(i);
                    if (!(state is AttributeStateChange))
                    {
                        continue;
                    }
                    AttributeStateChange attribute = (AttributeStateChange)state;
                    if (attribute.definition().getTag() == 1074221330)
                    {
                        // Changes are ignored during playback, from data sets other than the
                        // current indexer, or when there is no scroll slave.
                        if (enclosingInstance.active || dataset != enclosingInstance.controlIndexer.getDataSet() || enclosingInstance.scrollSlave == null)
                            break;
                        enclosingInstance.scrollAbsorber.postpone();
                    }
                }
            }
		}
		
		/// <summary>
		/// Accepts every data set, so the model sentry watches all of them.
		/// </summary>
		public class ModelQualifier:DataDomainSentry.Qualifier
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public ModelQualifier(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}
		}

		/// <summary>
		/// Also accepts every data set, so the control indexer sentry watches all of them.
		/// </summary>
		public class ControlIndexerQualifier:DataDomainSentry.Qualifier
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public ControlIndexerQualifier(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
			public virtual bool belongs(DataSet dataset, DataSet parent)
			{
				return true;
			}
		}
		/// <summary>
		/// Posted by asynchReconfigure; run performs the rebuild, and reconfigure sets finished
		/// again when it completes.
		/// </summary>
		public class Reconfigurer:Runnable
		{
			[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2236:CallBaseClassMethodsOnISerializableTypes")]
			public Reconfigurer(CineSynchronizer enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private CineSynchronizer enclosingInstance;
			public virtual void  run()
			{
				enclosingInstance.reconfigure();
			}
		}
	}
}
