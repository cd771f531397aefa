/*
 * Maps positions of the indexers on connected pins to states of a Multiplexor, and the Multiplexor
 * switches the render sites shown by a RenderSink between those states. A control model set
 * through setControlModel drives the whole object. ControlModelListener and nested sentries react
 * to changes in that model by updating pins, the fusion operation, cine settings and properties.
 * Most of those changes post a reset through ResetAbsorber, and the reset clears every state and
 * then calls setPosition. setPosition activates states around the current position: defineState
 * registers a state with the multiplexor and activate binds presentation views to the sites. The
 * nested classes share `states`, `activeStates`, `pins`, `sites` and `cachedPSV` through `owner`.
 * CineSwitcher handles playback timing, FusionSwitcher mixes several pins per site, and
 * SynchronizedSwitcher renames states when the multiplexor follows a master.
 */
namespace lornevia.imaging.viewer
{
    using System;
    using lornevia.core;
    using lornevia.data;
    using lornevia.data.model;
    using lornevia.toolkit;
    using lornevia.toolkit.imaging;
    using lornevia.toolkit.utility;
    using lornevia.util;
    using java.lang;
    using System = global::System;
    using java.util;
    using java.awt.geom;
    using com.ms.vjsharp.lang;
    using Math = System.Math;

    public partial class Switcher : System.IDisposable
  {
    /// <summary>
    /// Keeps one Indexer per connected pin, plus position offsets between pins and the scroll
    /// coalescing.
    /// </summary>
    private Switcher.IndexationSwitcher indx;
    private Switcher.CineSwitcher cine;
    private Switcher.FusionSwitcher fus;
    private Switcher.SynchronizedSwitcher synchro;
    /// <summary>
    /// Two-slot settings per property name: slot 0 is used while cine is inactive and slot 1 while
    /// it is active.
    /// </summary>
    private Switcher.Property property;
    private Switcher.ColorScheme colorScheme;
    /// <summary>
    /// The multiplexor that holds the display states; it is created from the toolkit connection and
    /// lives as long as this object.
    /// </summary>
    private readonly Multiplexor mx;
    /// <summary>
    /// The sink that supplies sites and receives notifications; setControlModel(null) sets it to
    /// null, and after that most callbacks return early.
    /// </summary>
    private RenderSink sink;
    private readonly ContextAspectFactory factory;
    /// <summary>
    /// Watches the control model; it is non-recursive except briefly inside defineAllStates, and
    /// ControlModelListener relies on that flag.
    /// </summary>
    private DataSentry sentry;
    /// <summary>
    /// Maps each multiplexor state name (Integer) to the position it shows; TreeMap ordering lets
    /// lastKey give the highest state name.
    /// </summary>
    private TreeMap states;
    /// <summary>
    /// Maps each connected pin to the TreeSet of positions already activated for it; connect
    /// creates the entry and clearStates empties it but keeps the key.
    /// </summary>
    private HashMap activeStates;
    /// <summary>
    /// Render sites fetched lazily from the sink by updateSites; an empty array means they must be
    /// fetched again.
    /// </summary>
    private Proxy[] sites;
    /// <summary>
    /// Pins in the order named by the control model; index 0 is the control pin that drives the
    /// multiplexor position.
    /// </summary>
    private Pin[] pins;
    /// <summary>
    /// Every PresentationStateView handed out by presentationStateView; update, focus and
    /// adjustViewports walk it, and reset clears it.
    /// </summary>
    private HashSet cachedPSV;
    /// <summary>
    /// Pending-reset collector; reconcile replaces it with a copy, and run() only acts while the
    /// instance is still this field's value.
    /// </summary>
    private Switcher.ResetAbsorber resetter;
    /// <summary>
    /// Association key under which a viewport records the Fusion it feeds; getSources and
    /// adjustViewport read the same literal.
    /// </summary>
    private const string FUSION_KEY = "..oereserved.lornevia.imaging.Switcher.Fusion";
    /// <summary>
    /// Registered on the multiplexor as an error handler in the constructor.
    /// </summary>
    private static readonly Proxy.ErrorHandler ignoreBenignWarnings;
    private ArrayList priority;
    /// <summary>
    /// When true, defineState always connects through multiplexor links; incrActivateStates also
    /// uses it to decide whether to re-activate the start position.
    /// </summary>
    private static bool mx_disp;
    /// <summary>
    /// When set, activate binds each displayed image as a MemoryBulk and loads it.
    /// </summary>
    private static readonly bool enablePreload;
    /// <summary>
    /// How many positions incrActivateStates activates per call, counted from the start position in
    /// the cine direction.
    /// </summary>
    private static readonly int preloadIncrement;
    /// <summary>
    /// Chooses when sources are connected to sites: when defineState(int) defines the state if set,
    /// otherwise when activate runs for the control pin.
    /// </summary>
    private static readonly bool preloadCine;
    public static readonly DataSet fusionTemplate;
    public static readonly DataSet cineTemplate;

    private static Logger logger()
    {
      return ViewerCore.logger();
    }

    private Context context()
    {
      return this.factory;
    }

    /// <summary>
    /// The toolkit connection is stored in the factory under "#Toolkit"; the multiplexor, fusions,
    /// screen display and atoms all use it.
    /// </summary>
    private ImagingConnection connection()
    {
      return (ImagingConnection) this.factory.get("#Toolkit");
    }

    /// <summary>
    /// The factory must be set from the sink's context before the multiplexor is created, because
    /// connection() reads the factory. The helpers are built after the sentry, and the site and pin
    /// arrays start empty, so controlPin() returns null until pins are named.
    /// </summary>
    public Switcher(RenderSink sink)
    {
      this.priority = new ArrayList();
      this.sink = sink;
      this.factory = sink.context();
      this.mx = Multiplexor.newInstance(this.connection());
      this.mx.addPositionListener(new Switcher.PositionListener(this));
      this.mx.addErrorHandler(Switcher.ignoreBenignWarnings);
      this.sentry = new DataSentry();
      this.sentry.setRecursive(false);
      this.sentry.addListener(new Switcher.ControlModelListener(this));
      this.cine = new Switcher.CineSwitcher(this);
      this.fus = new Switcher.FusionSwitcher(this);
      this.indx = new Switcher.IndexationSwitcher(this);
      this.synchro = new Switcher.SynchronizedSwitcher(this);
      this.property = new Switcher.Property(this);
      this.colorScheme = new Switcher.ColorScheme(this);
      this.sites = new Proxy[0];
      this.states = new TreeMap();
      this.activeStates = new HashMap();
      this.pins = new Pin[0];
      this.cachedPSV = new HashSet();
      this.resetter = new Switcher.ResetAbsorber(this);
    }

    public virtual bool isCineActive()
    {
      return this.indx.isCineActive();
    }

    /// <summary>
    /// Clearing resetter makes any ResetAbsorber already posted to the postmaster do nothing,
    /// because run() compares itself with this field. The colour scheme marked by applyScheme is
    /// then released.
    /// </summary>
    public virtual void Dispose()
    {
      this.resetter = null;
      ScreenDisplay.getInstance(this.connection()).unmark(this.colorScheme.scheme);
    }

    /// <summary>
    /// The sentry is switched first, so for a null model reset already sees no data set and
    /// detaches every cached view from every site before the sink is dropped. For a non-null model,
    /// the child data sets are handed to the fusion, cine and colour helpers, and the multiplexor
    /// is published as context aspect 1. The indexers are then rebound and the sentry relays its
    /// current state.
    /// </summary>
    public virtual void setControlModel(DataSet model)
    {
      this.sentry.setDataSet(model);
      if (model == null)
      {
        this.reset(Switcher.ResetReason.ModelChanged.intValue());
        this.sink = null;
      }
      else
      {
        this.fus.complete((DataSet) model.getAt(1074221572, 0));
        this.cine.complete((DataSet) model.getAt(1074221571, 0));
        this.colorScheme.setControlModel((DataSet) model.getAt(1074221573, 0));
        this.property.setControlModel(model);
        model.aspects(this.context()).set(1, (object) this.mx);
        this.indx.setControlModel();
        this.sentry.relay(this.context());
      }
    }

    /// <summary>
    /// Returns null when no pins are named yet, and callers such as controlIndexer treat that as
    /// having no control indexer.
    /// </summary>
    public virtual Pin controlPin()
    {
      return this.pins.Length <= 0 ? null : this.pins[0];
    }

    /// <summary>
    /// Rebuilds `pins` from the pin names stored in the control model under tag 1074221570, matched
    /// case-insensitively against connected pins. For example, names ["b","A"] with pins A and B
    /// connected give pins [B, A], so B becomes the control pin. A name with no connected pin
    /// leaves a null slot. If the result differs from the current pins, they and the control
    /// indexer's model are published as aspects 4 and 3, and a reset is postponed.
    /// </summary>
    private void updatePins(Switcher.ResetReason reason)
    {
      if (this.sentry.getDataSet() == null)
        return;
      Pin[] array = (Pin[]) this.indx.indexers.keySet().toArray(new Pin[0]);
      string[] other = (string[]) this.sentry.getDataSet().get(1074221570).toArray((Object) new string[0]);
      // When the model names no pins, the previous control pin is kept if it is still connected;
      // otherwise the first key of the indexer HashMap is used, whose order is unspecified.
      if (other.Length == 0 && array.Length > 0)
        other = !this.indx.indexers.containsKey((Object) this.controlPin()) ? new string[1]
        {
          array[0].name()
        } : new string[1]
        {
          this.controlPin().name()
        };
      Pin[] pinArray = new Pin[other.Length];
      for (int index1 = 0; index1 < other.Length; ++index1)
      {
        for (int index2 = 0; index2 < array.Length; ++index2)
        {
          if (StringImpl.equalsIgnoreCase(other[index1], array[index2].name()))
          {
            pinArray[index1] = array[index2];
            break;
          }
        }
      }
      // Arrays.equals compares element by element, so the same pins in the same order cause no
      // reset.
      if (Arrays.equals(pinArray, this.pins))
        return;
      this.pins = pinArray;
      this.sentry.getDataSet().aspects(this.context()).set(4, (Object) this.pins);
      this.sentry.getDataSet().aspects(this.context()).set(3, this.indx.controlIndexer() == null ? (Object) null : (Object) this.indx.controlIndexer().getModel());
      this.resetter.postpone(reason);
    }

    /// <summary>
    /// The active-state set must exist before the indexer is connected, because activateState
    /// ignores pins without one.
    /// </summary>
    public virtual void connect(Pin pin)
    {
      this.activeStates.put((Object) pin, (Object) new TreeSet());
      this.indx.connect(pin);
      this.updatePins(Switcher.ResetReason.InputConnected);
    }

    /// <summary>
    /// InputDisconnected is the one reason that ResetAbsorber.postpone runs at once, so the reset
    /// happens before this call returns.
    /// </summary>
    public virtual void disconnect(Pin pin)
    {
      this.activeStates.remove((Object) pin);
      this.indx.disconnect(pin);
      this.updatePins(Switcher.ResetReason.InputDisconnected);
    }

    /// <summary>
    /// Takes a bitmask of ResetReason values. Blanking is set to Noop and cine is paused before
    /// anything is torn down. All cached views, fusions, states, extensions and offsets are then
    /// dropped, and `sites` is emptied so the next updateSites fetches it again. The sink's cache
    /// is reset unless the mask equals FusionChanged exactly. For example, 128 skips the sink, but
    /// 128|8 = 136 still notifies it.
    /// </summary>
    public virtual void reset(int reasons)
    {
      this.setBlankPolicy(ScreenWindow.BlankingPolicy.Noop);
      if (this.cine.isActive())
        this.cine.pause(true);
      // Views are detached from the sites only when the control model is gone; otherwise the views
      // are simply forgotten and rebuilt.
      if (this.sentry.getDataSet() == (DataSet) null)
      {
        Proxy[] proxyArray = this.cookies();
        Iterator iterator = this.cachedPSV.iterator();
        while (iterator.hasNext())
        {
          PresentationStateView presentationStateView = (PresentationStateView) iterator.next();
          for (int index = 0; index < proxyArray.Length; ++index)
            presentationStateView.detach(proxyArray[index]);
        }
      }
      this.cachedPSV.clear();
      this.fus.clear();
      this.clearStates();
      this.synchro.clear();
      this.indx.clear();
      this.sites = new Proxy[0];
      if (this.sink == null || Switcher.ResetReason.FusionChanged.equals(reasons))
        return;
      this.sink.onCacheReset();
    }

    public virtual void reconfigure()
    {
      this.resetter.postpone(Switcher.ResetReason.LayoutChanged);
    }

    /// <summary>
    /// Re-sizes and re-spaces every cached view attached to the given site and reports its viewport
    /// to the sink. Nothing happens before states and sites exist.
    /// </summary>
    public virtual void update(int index, Proxy site, java.awt.Dimension size, Point2D devicePixelSpacing)
    {
      if (this.states.size() == 0 || this.sites.Length == 0 || site == null)
        return;
      Iterator iterator = this.cachedPSV.iterator();
      while (iterator.hasNext())
      {
        PresentationStateView presentationStateView = (PresentationStateView) iterator.next();
        if (presentationStateView.attached(site))
        {
          presentationStateView.update(site, size);
          presentationStateView.setDevicePixelSpacing(site, devicePixelSpacing);
          this.sink.onSocketResized(presentationStateView, presentationStateView.attach(site));
        }
      }
    }

    /// <summary>
    /// Gives the viewport on the focused site a delta priority of 1 and every other attached
    /// viewport 0; the site is matched by reference.
    /// </summary>
    public virtual void focus(Proxy site)
    {
      if (this.states.size() == 0 || this.sites.Length == 0)
        return;
      Proxy[] proxyArray = this.cookies();
      Iterator iterator = this.cachedPSV.iterator();
      while (iterator.hasNext())
      {
        PresentationStateView presentationStateView = (PresentationStateView) iterator.next();
        for (int index = 0; index < proxyArray.Length; ++index)
        {
          if (presentationStateView.attached(proxyArray[index]))
          {
            int num = (object) site != (object) proxyArray[index] ? 0 : 1;
            presentationStateView.attach(proxyArray[index]).setDeltaPriority(num);
          }
        }
      }
    }

    /// <summary>
    /// Fills `sites` on demand; an index at or past the number of sites yields null.
    /// </summary>
    public virtual Proxy getCookie(int site)
    {
      this.updateSites();
      return site >= this.sites.Length ? null : this.sites[site];
    }

    /// <summary>
    /// Returns the point indices for the pin's current indexer position, or an empty array when the
    /// pin has no indexer.
    /// </summary>
    public virtual int[] getPointIndices(Pin pin)
    {
      Indexer indexer = this.indx.indexer(pin);
      return indexer != null ? indexer.getPointIndices(indexer.getPosition()) : new int[0];
    }

    public virtual DataPoint getDataPoint(Pin pin, int index)
    {
      Indexer indexer = this.indx.indexer(pin);
      return indexer != null ? indexer.point(index) : null;
    }

    /// <summary>
    /// Receives a multiplexor state name and turns it into a position: first through `states`, then
    /// through synchronized extension states, otherwise 0. The indexers are moved to that position,
    /// and the sink hears about every pin. If the control pin's active set does not yet cover all
    /// states, more states are activated starting at that position, so preloading follows the
    /// playhead.
    /// </summary>
    private void onPositionSet(Integer current)
    {
      if (this.sink == null)
        return;
      int name = 0;
      if (this.states.containsKey((Object) current))
        name = (int) ((Integer) this.states.get((Object) current)).intValue();
      else if (this.synchro.isSynchronized() && this.synchro.isDuplicateState(current))
        name = this.synchro.getSourceState(current);
      this.indx.reflectPosition(name);
      // With a Stick end policy, reaching the highest state name while cine is active switches
      // blanking to Idle; this is skipped with only one state.
      if (this.states.size() > 1 && current.Equals((Object) this.states.lastKey()) && this.cine.isActive() && this.mx.getEndPolicy() == Multiplexor.EndPolicy.Stick)
        this.setBlankPolicy(ScreenWindow.BlankingPolicy.Idle);
      for (int index = 0; index < this.pins.Length; ++index)
        this.sink.onPositionChanged(this.pins[index]);
      int totalStates = this.indx.getTotalStates();
      TreeSet treeSet = (TreeSet) this.activeStates.get((Object) this.controlPin());
      // A control pin with no active set, or a set that already holds every state, needs no
      // further activation.
      if (treeSet == null || treeSet.size() >= totalStates)
        return;
      this.incrActivateStates(name);
    }

    /// <summary>
    /// Runs only while `sites` is empty. It asks the sink for each site and applies the current
    /// colour scheme to screen and virtual windows. A sink that reports zero sites leaves the array
    /// empty, so the next call asks again.
    /// </summary>
    public virtual void updateSites()
    {
      if (this.sink == null)
        return;
      if (this.sites.Length == 0)
      {
        this.sites = new Proxy[this.sink.getNumSites()];
        for (int index = 0; index < this.sites.Length; ++index)
        {
          this.sites[index] = this.sink.get(index);
          if (this.sites[index] is ScreenWindow)
          {
            ScreenWindow screenWindow = (ScreenWindow) this.sites[index];
            if (this.colorScheme.scheme != null)
              screenWindow.setScheme(this.colorScheme.scheme);
          }
          else if (this.sites[index] is VirtualWindow)
          {
            VirtualWindow virtualWindow = (VirtualWindow) this.sites[index];
            if (this.colorScheme.scheme != null)
              virtualWindow.setScheme(this.colorScheme.scheme);
          }
        }
      }
    }

    /// <summary>
    /// Re-applies the control indexer's position; in fusion the other pins are re-applied too. A
    /// paused cine is resumed, which also sets blanking through playPause; otherwise blanking is
    /// set directly. Synchronized mode then defines every state.
    /// </summary>
    public virtual void setPosition()
    {
      this.indx.setPosition(this.controlPin());
      if (this.fus.isFusion())
      {
        for (int index = 0; index < this.pins.Length; ++index)
        {
          if (this.pins[index] != this.controlPin())
            this.indx.setPosition(this.pins[index]);
        }
      }
      if (this.cine.isActive() && this.cine.isPaused())
        this.cine.pause(false);
      else
        this.setBlankPolicy();
      if (!this.synchro.isSynchronized())
        return;
      this.defineAllStates();
    }

    /// <summary>
    /// Negative positions and pins without an active set are ignored, and each position is
    /// activated at most once per pin until clearStates. The control pin defines a multiplexor
    /// state. Other pins only compute sources, which wires their viewports into the shared fusions
    /// before activate attaches the views.
    /// </summary>
    private void activateState(Pin pin, int position)
    {
      if (position < 0)
        return;
      TreeSet treeSet = (TreeSet) this.activeStates.get((Object) pin);
      if (treeSet == null || treeSet.contains((Object) new Integer(position)))
        return;
      treeSet.add((Object) new Integer(position));
      if (pin == this.controlPin())
        this.defineState(position);
      else
        this.getSources(pin, position);
      this.activate(pin, position);
    }

    /// <summary>
    /// A virtual window is always fed through links. A direct feed needs `down` to be a
    /// ScreenWindow and `up` a DisplayExporter, and the links given to the multiplexor then stay
    /// empty.
    /// </summary>
    private void defineState(int name, Proxy up, Proxy down)
    {
      Multiplexor.Links links = new Multiplexor.Links(2);
      // mx_disp routes the connection through multiplexor links, as does a virtual (off-screen)
      // site, which takes no direct input. Otherwise the site is fed directly and the links stay
      // empty.
      if (Switcher.mx_disp || down is VirtualWindow)
        links.append(up, down);
      else
        ((ScreenWindow) down).setInput((Topology.DisplayExporter) up);
      this.mx.defineState(name, links);
    }

    /// <summary>
    /// Defines the multiplexor state for a control position at most once. Normally the state name
    /// equals the position; for example, position 3 gives the entry 3→3 in `states`. In
    /// synchronized mode with suggested names, SynchronizedSwitcher supplies the name and position
    /// and adds extension states after the base name. Completion conditions name the sites that
    /// must finish drawing, unless skipping is allowed or the multiplexor is synchronized. Gated
    /// cine also sets a time stamp for the state.
    /// </summary>
    private void defineState(int position)
    {
      // containsValue checks positions, not names, so a position already mapped under any name is
      // skipped.
      if (position < 0 || this.states.containsValue((Object) new Integer(position)))
        return;
      int name = position;
      Switcher.SynchronizedSwitcher.SynchronizedState state = null;
      if (this.synchro.isSynchronized() && this.synchro.suggestedStateNames != null && this.synchro.suggestedStateNames.Length > 0)
      {
        state = this.synchro.suggestState(position);
        if (state == null)
          return;
        position = state.position;
        name = state.name;
      }
      // A suggested name can repeat across positions; the first position to claim a name keeps it.
      if (this.states.containsKey((Object) new Integer(name)))
        return;
      this.states.put((Object) new Integer(name), (Object) new Integer(position));
      this.mx.addState(name, true);
      if (state != null)
        this.synchro.extendState(state, true);
      if (Switcher.preloadCine)
      {
        Switcher.Source[] sources = this.getSources(this.controlPin(), position);
        // getSources returns an empty array when the pin has no indexer or there is no control
        // indexer, and in that case the state stays unconnected.
        if (sources.Length == 0)
          return;
        Multiplexor.Options options = new Multiplexor.Options();
        for (int index = 0; index < sources.Length; ++index)
        {
          if (sources[index].proxy != null)
          {
            Proxy proxy = sources[index].proxy;
            // Sources are built one per site in site order, so the source index is also the index
            // of its site.
            Proxy site = this.sites[index];
            if (state != null)
              this.synchro.extendConnection(state, proxy, site);
            if (!sources[index].empty)
            {
              if (!this.cine.isSkipAllowed() && !this.synchro.isSynchronized())
                options.addScreenWindow(this.sites[index]);
              if (state != null)
                this.synchro.updateCompletionList(state, (ScreenWindow) this.sites[index]);
            }
          }
        }
        if (options.size() > 0)
          this.mx.setCompletionConditions(name, options);
        if (this.cine.isGated() && !this.synchro.isSynchronized())
          this.mx.setGated(name, this.cine.timeStamp(name));
        // Connections are made only after completion and gating are set up for the state name.
        for (int index = 0; index < sources.Length; ++index)
        {
          if (sources[index].proxy != null)
          {
            Proxy up = sources[index].proxy;
            Proxy down = this.sites[index];
            this.defineState(name, up, down);
          }
        }
      }
      else
      {
        // Without preloadCine no sources are connected here; activate connects them later. This
        // branch only works out which sites have a presentation and must complete.
        Indexer indexer = this.indx.indexer(this.controlPin());
        int[] pointIndices = indexer.getPointIndices(position);
        Multiplexor.Options options = new Multiplexor.Options();
        for (int index = 0; index < this.sites.Length; ++index)
        {
          DataPoint point = index >= pointIndices.Length ? null : indexer.point(pointIndices[index]);
          if (point != null && ((DataView) this.controlPin().wire()).presentation(point) != null)
          {
            if (!this.cine.isSkipAllowed() && !this.synchro.isSynchronized())
              options.addScreenWindow(this.sites[index]);
            if (state != null)
              this.synchro.updateCompletionList(state, (ScreenWindow) this.sites[index]);
          }
        }
        if (options.size() > 0)
          this.mx.setCompletionConditions(name, options);
        if (this.cine.isGated() && !this.synchro.isSynchronized())
          this.mx.setGated(name, this.cine.timeStamp(name));
      }
    }

    /// <summary>
    /// Defines a state for each position of the control indexer, after recomputing pin offsets. In
    /// synchronized mode the suggested names in aspect 2 must have one entry per state. If they do
    /// not, an identity list is written (for 3 states, [0,1,2]) and the method returns. The
    /// listener on aspect 2 then rebuilds everything. Otherwise the timer is told which extension
    /// states to ignore, activation starts at the control position, and that position is reported
    /// as if the multiplexor had sent it.
    /// </summary>
    private void defineAllStates()
    {
      if (this.indx.controlIndexer() == null)
        return;
      this.indx.calculateOffsetDelta();
      int totalStates = this.indx.getTotalStates();
      if (this.synchro.isSynchronized())
      {
        bool flag = true;
        int[] iarray = new int[0];
        DataSet.ContextAspects contextAspects = this.sentry.getDataSet().aspects(this.context());
        if (contextAspects.contains(2))
        {
          iarray = (int[]) contextAspects.get(2);
          flag = iarray.Length != totalStates;
        }
        if (flag)
        {
          iarray = new int[totalStates];
          for (int index = 0; index < totalStates; ++index)
            iarray[index] = index;
          // Toggling recursion around the write makes ControlModelListener skip this aspect
          // change, because it ignores aspect 2 while the sentry is recursive.
          this.sentry.setRecursive(true);
          contextAspects.set(2, (Object) iarray);
          this.sentry.setRecursive(false);
          return;
        }
      }
      else
      {
        TreeSet treeSet = (TreeSet) this.activeStates.get((Object) this.controlPin());
        // Returns early only when every state is defined and activated. With zero total states the
        // test fails, so the multiplexor is still told there are 0 states.
        if (this.states.size() >= totalStates && treeSet != null && (treeSet.size() >= totalStates && totalStates > 0))
          return;
        this.mx.setTotalStates(totalStates);
      }
      for (int position = 0; position < totalStates; ++position)
        this.defineState(position);
      // Gated cine gets one extra state, named after the last position, beyond the positions.
      if (this.cine.isGated())
        this.defineState(totalStates);
      this.cine.playback.timer.setIgnoredMxStates(this.synchro.getExtensions());
      this.incrActivateStates(this.indx.controlIndexer().getPosition());
      this.onPositionSet(new Integer(this.indx.controlIndexer().getPosition()));
    }

    /// <summary>
    /// Activates a window of preloadIncrement positions starting at `start` in the cine direction,
    /// clamped to the valid range. For example, with an increment of 4 and 7 states, going forward
    /// from 5 stops at min(8, 6) = 6, and going backward from 2 stops at max(-1, 0) = 0. Once every
    /// state is active under gated cine, the range from the last position to the extra gated state
    /// is activated too.
    /// </summary>
    public virtual void incrActivateStates(int start)
    {
      if (this.indx.controlIndexer() == null)
        return;
      int totalStates = this.indx.getTotalStates();
      int num = Switcher.preloadIncrement;
      int stop = !this.cine.isForward() ? Math.Max(start - (num - 1), 0) : Math.Min(start + num - 1, totalStates - 1);
      this.incrActivateStates(start, stop);
      // Sites fed directly (no multiplexor links) show the state defined last, a preloaded one: the start
      // position's state feeds them again.
      if (!Switcher.mx_disp)
        this.activate(this.controlPin(), start);
      TreeSet treeSet = (TreeSet) this.activeStates.get((Object) this.controlPin());
      if (treeSet == null || treeSet.size() != totalStates || !this.cine.isGated())
        return;
      this.incrActivateStates(totalStates - 1, totalStates);
    }

    /// <summary>
    /// Both ends are inclusive, and the loop walks forward or backward according to the cine
    /// direction. In fusion, a non-control pin is activated at the position plus its offset. For
    /// example, position 4 with an offset of 2 activates position 6 of that pin.
    /// </summary>
    public virtual void incrActivateStates(int start, int stop)
    {
      int num1 = start;
      while (this.cine.isForward() && num1 <= stop || !this.cine.isForward() && num1 >= stop)
      {
        for (int index = 0; index < this.pins.Length; ++index)
        {
          Indexer indexer = this.indx.indexer(this.pins[index]);
          if (indexer != null)
          {
            int num2 = this.pins[index] != this.controlPin() && this.fus.isFusion() ? num1 + this.indx.offset(this.pins[index]) : num1;
            this.activateState(this.pins[index], num2);
          }
        }
        num1 += !this.cine.isForward() ? -1 : 1;
      }
    }

    public virtual void purgeCache()
    {
    }

    /// <summary>
    /// Active sets are emptied rather than removed, so connected pins keep the set that
    /// activateState requires.
    /// </summary>
    private void clearStates()
    {
      this.mx.clear();
      this.states.clear();
      Iterator iterator = this.activeStates.entrySet().iterator();
      while (iterator.hasNext())
        ((TreeSet) ((Map.Entry) iterator.next()).getValue()).clear();
    }

    /// <summary>
    /// Builds one Source per site for a pin at a position. Each site's data point comes from the
    /// pin's indexer, or is an all -1 out-of-range point when the indexer has fewer indices. A
    /// site's source is its viewport, or in fusion the Fusion shared by that site and the matching
    /// control position. A source is marked empty when its point has no presentation; otherwise the
    /// view is sized and spaced for the site.
    /// </summary>
    private Switcher.Source[] getSources(Pin pin, int pos)
    {
      Indexer indexer = this.indx.indexer(pin);
      if (indexer == null || this.indx.controlIndexer() == null)
        return new Switcher.Source[0];
      int num1 = this.fus.tag(pin);
      int[] pointIndices1 = indexer.getPointIndices(pos);
      // getNumSites calls updateSites, so `sites` is filled before the loop reads it.
      Switcher.Source[] sourceArray1 = new Switcher.Source[this.indx.getNumSites()];
      // The pin position is converted to a control position so that every pin showing the same
      // moment shares one Fusion.
      int num2 = this.indx.controlOffset(pin, pos);
      int[] pointIndices2 = this.indx.controlIndexer().getPointIndices(num2);
      for (int index = 0; index < this.sites.Length; ++index)
      {
        DataPoint point = index >= pointIndices1.Length ? this.indx.outOfRangePoint(pin) : indexer.point(pointIndices1[index]);
        if (point == null)
          point = this.indx.outOfRangePoint(pin);
        Proxy proxy = this.sites[index];
        Viewport viewport1 = this.viewport(pin, point, proxy, index);
        if (this.fus.isFusion())
        {
          // When the control indexer has fewer indices than there are sites, consecutive control
          // positions are assumed, for example base 4 plus site 2 gives 6.
          int controlPos = index >= pointIndices2.Length ? num2 + index : pointIndices2[index];
          Fusion fusion = this.fus.fusion(controlPos, proxy);
          Fusion previous = viewport1 == null ? null : (Fusion) viewport1.getAssociation().get("..oereserved.lornevia.imaging.Switcher.Fusion");
          // The viewport records its Fusion in its association, so it is moved out of the previous
          // Fusion and added to the new one only when the pairing changes.
          if (previous != fusion)
          {
            if (viewport1 != null)
              viewport1.getAssociation().put("..oereserved.lornevia.imaging.Switcher.Fusion", (object) fusion);
            if (previous != null)
              previous.removeInput(viewport1);
            this.fus.addInput(fusion, viewport1, num1);
          }
          sourceArray1[index] = new Switcher.Source(this, fusion);
        }
        else
          sourceArray1[index] = new Switcher.Source(this, viewport1);
        PresentationStateView presentationStateView = this.presentationStateView(pin, point);
        if (presentationStateView != null)
        {
          presentationStateView.update(proxy, this.sink.getSize(index));
          presentationStateView.setDevicePixelSpacing(proxy, this.sink.getDevicePixelSpacing(index));
          sourceArray1[index].empty = false;
        }
        else
          sourceArray1[index].empty = true;
      }
      return sourceArray1;
    }

    /// <summary>
    /// Attaches the presentation view of each site's point to that site, sets the image on the
    /// view, and tells the sink about the new socket. Without preloadCine, the control pin's
    /// sources are connected to the sites here, under the synchronized state name when one is
    /// suggested, together with any extension states.
    /// </summary>
    private void activate(Pin pin, int pos)
    {
      DataView wire = (DataView) pin.wire();
      if (wire == null)
        return;
      Indexer indexer = this.indx.indexer(pin);
      if (indexer == null || this.indx.controlIndexer() == null)
        return;
      int[] pointIndices = indexer.getPointIndices(pos);
      for (int index = 0; index < this.sites.Length; ++index)
      {
        DataPoint point = index >= pointIndices.Length ? this.indx.outOfRangePoint(pin) : indexer.point(pointIndices[index]);
        if (point == null)
          point = this.indx.outOfRangePoint(pin);
        Proxy proxy = this.sites[index];
        PresentationStateView view = this.presentationStateView(pin, point);
        if (view != null)
        {
          view.setImage(wire.image(point));
          if (Switcher.enablePreload)
          {
            DataSet image = wire.image(point);
            if (image != null)
              ((MemoryBulk) this.factory.bind(image)).load();
          }
          Viewport viewport = view.attach(proxy);
          view.setDevicePixelSpacing(proxy, this.sink.getDevicePixelSpacing(index));
          this.sink.onSocketAdded(index, pin, point, view, viewport);
        }
      }
      // Only the control pin connects sources here; under preloadCine defineState(int) has already
      // done so.
      if (Switcher.preloadCine || pin != this.controlPin())
        return;
      int num = pos;
      Switcher.SynchronizedSwitcher.SynchronizedState state = null;
      if (this.synchro.isSynchronized() && this.synchro.suggestedStateNames != null && this.synchro.suggestedStateNames.Length > 0)
      {
        state = this.synchro.suggestState(pos);
        if (state == null)
          return;
        pos = state.position;
        num = state.name;
      }
      Switcher.Source[] sources = this.getSources(this.controlPin(), pos);
      if (sources.Length == 0)
        return;
      for (int index = 0; index < sources.Length; ++index)
      {
        if (sources[index].proxy != null)
        {
          Proxy proxy = sources[index].proxy;
          Proxy site = this.sites[index];
          if (state != null)
            this.synchro.extendConnection(state, proxy, site);
        }
      }
      for (int index = 0; index < sources.Length; ++index)
      {
        if (sources[index].proxy != null)
        {
          Proxy up = sources[index].proxy;
          Proxy down = this.sites[index];
          this.defineState(num, up, down);
        }
      }
    }

    public virtual void setBlankPolicy(ScreenWindow.BlankingPolicy blanking)
    {
      this.updateSites();
      for (int index = 0; index < this.sites.Length; ++index)
      {
        if (this.sites[index] is ScreenWindow)
          ((ScreenWindow) this.sites[index]).setBlankingPolicy(blanking);
      }
    }

    /// <summary>
    /// With no views cached, the windows idle; otherwise the "#Blanking" slot for the current cine
    /// mode is used.
    /// </summary>
    public virtual void setBlankPolicy()
    {
      if (this.cachedPSV.size() == 0)
        this.setBlankPolicy(ScreenWindow.BlankingPolicy.Idle);
      else
        this.setBlankPolicy((ScreenWindow.BlankingPolicy) this.property.get("#Blanking", !this.cine.isActive() ? 0 : 1));
    }

    /// <summary>
    /// Applies the property slot for the current cine mode (0 inactive, 1 active) to the viewport.
    /// Interpolation is applied only when that slot has a value, and both slots start empty. A
    /// viewport feeding a Fusion also passes a minimum-memory flag to it: 1 for MinimumMemory,
    /// otherwise 0.
    /// </summary>
    public virtual void adjustViewport(Viewport v2)
    {
      int index = !this.cine.isActive() ? 0 : 1;
      v2.setOverlayPolicy((Viewport.OverlayPolicy) this.property.get("#Overlay", index));
      v2.setOptimizePolicy((Viewport.OptimizePolicy) this.property.get("#MemoryHint", index));
      v2.setInteractivity(((Float) this.property.get("#Interactivity", index)).floatValue());
      if (this.property.get("#Interpolation", index) != null)
        v2.setInterpolationPolicy((Interpolation) this.property.get("#Interpolation", index));
      if (!this.fus.isFusion())
        return;
      Viewport.OptimizePolicy optimizePolicy = v2.getOptimizePolicy();
      Fusion fusion = (Fusion) v2.getAssociation().get("..oereserved.lornevia.imaging.Switcher.Fusion");
      if (fusion == null)
        return;
      int num1 = Fusion.FUS_PROP_MIN_MEM;
      int num2 = Fusion.FUS_PROP_MIN_MEM;
      int[] darray = new int[1]
      {
        optimizePolicy != Viewport.OptimizePolicy.MinimumMemory ? 0 : 1
      };
      fusion.setProperty(num1, num2, darray);
    }

    /// <summary>
    /// Walks a copy of the sites and re-applies properties to every cached view's viewport on each
    /// site where it is attached.
    /// </summary>
    public virtual void adjustViewports()
    {
      Proxy[] proxyArray = this.cookies();
      Iterator iterator = this.cachedPSV.iterator();
      while (iterator.hasNext())
      {
        PresentationStateView presentationStateView = (PresentationStateView) iterator.next();
        for (int index = 0; index < proxyArray.Length; ++index)
        {
          if (presentationStateView.attached(proxyArray[index]))
            this.adjustViewport(presentationStateView.attach(proxyArray[index]));
        }
      }
    }

    /// <summary>
    /// Returns null when the point has no presentation; otherwise the view's viewport for that
    /// site, already adjusted.
    /// </summary>
    public virtual Viewport viewport(Pin pin, DataPoint point, Proxy proxy, int site)
    {
      Viewport viewport = null;
      PresentationStateView presentationStateView = this.presentationStateView(pin, point);
      if (presentationStateView != null)
      {
        viewport = presentationStateView.attach(proxy);
        this.adjustViewport(viewport);
      }
      return viewport;
    }

    /// <summary>
    /// Returns null for a null point, an unwired pin, or a point without a presentation node. Every
    /// view bound here is recorded in cachedPSV, and the set ignores repeats.
    /// </summary>
    public virtual PresentationStateView presentationStateView(Pin pin, DataPoint point)
    {
      PresentationStateView presentationStateView = null;
      if (point == null)
        return presentationStateView;
      DataView dataView = (DataView) pin.wire();
      if (dataView == null)
        return presentationStateView;
      DataNode dataNode = dataView.presentation(point);
      if (dataNode == null)
        return presentationStateView;
      PresentationStateView obj = (PresentationStateView) this.factory.bind(dataNode);
      if (this.cachedPSV.contains((Object) obj))
        return obj;
      this.cachedPSV.add((Object) obj);
      return obj;
    }

    /// <summary>
    /// Returns a fresh array, so callers can iterate while `sites` is replaced.
    /// </summary>
    public virtual Proxy[] cookies()
    {
      return (Proxy[]) new ArrayList(Arrays.asList(this.sites)).toArray(new Proxy[0]);
    }

    /// <summary>
    /// Reset causes as single-bit flags that are combined into an int mask; `_all` fixes the order
    /// in which toReasons lists them.
    /// </summary>
    private class ResetReason : IntEnum
    {
      public static readonly Switcher.ResetReason ModelChanged = new Switcher.ResetReason("ModelChanged", 1);
      public static readonly Switcher.ResetReason InputChanged = new Switcher.ResetReason("InputChanged", 2);
      public static readonly Switcher.ResetReason InputCleared = new Switcher.ResetReason("InputCleared", 4);
      public static readonly Switcher.ResetReason InputConnected = new Switcher.ResetReason("InputConnected", 8);
      public static readonly Switcher.ResetReason InputDisconnected = new Switcher.ResetReason("InputDisconnected", 16);
      public static readonly Switcher.ResetReason PinsChanged = new Switcher.ResetReason("PinsChanged", 32);
      public static readonly Switcher.ResetReason LayoutChanged = new Switcher.ResetReason("LayoutChanged", 64);
      public static readonly Switcher.ResetReason FusionChanged = new Switcher.ResetReason("FusionChanged", 128);
      private static readonly Switcher.ResetReason[] _all = new Switcher.ResetReason[8]{Switcher.ResetReason.ModelChanged, Switcher.ResetReason.InputChanged, Switcher.ResetReason.InputCleared, Switcher.ResetReason.InputConnected, Switcher.ResetReason.PinsChanged, Switcher.ResetReason.LayoutChanged, Switcher.ResetReason.FusionChanged, Switcher.ResetReason.InputDisconnected};
      private static readonly Switcher.ResetReason[] Nil = new Switcher.ResetReason[0];

      private ResetReason(string name, int value)
        : base(name, value)
      {
      }

      /// <summary>
      /// True only when every bit of this reason is set in the mask.
      /// </summary>
      public virtual bool matches(int value)
      {
        return (value & this.intValue()) == this.intValue();
      }

      /// <summary>
      /// Compares the whole mask, so any extra bit makes it false.
      /// </summary>
      public virtual bool equals(int value)
      {
        return value == this.intValue();
      }

      public virtual int update(int value)
      {
        return value | this.intValue();
      }

      /// <summary>
      /// Counts the matching reasons first, then fills an array of that exact size in `_all` order.
      /// For example, 72 = 64|8 gives [InputConnected, LayoutChanged]. A mask of 0 returns the
      /// shared empty array.
      /// </summary>
      public static Switcher.ResetReason[] toReasons(int value)
      {
        int num1 = 0;
        for (int index = 0; index < Switcher.ResetReason._all.Length; ++index)
        {
          if (Switcher.ResetReason._all[index].matches(value))
            ++num1;
        }
        if (num1 == 0)
          return Switcher.ResetReason.Nil;
        Switcher.ResetReason[] resetReasonArray = new Switcher.ResetReason[num1];
        int index1 = 0;
        for (int index2 = 0; index2 < Switcher.ResetReason._all.Length; ++index2)
        {
          if (Switcher.ResetReason._all[index2].matches(value))
            resetReasonArray[index1++] = Switcher.ResetReason._all[index2];
        }
        return resetReasonArray;
      }

      /// <summary>
      /// Gives "--nil--" for no reasons, otherwise the reasons in `_all` order separated by ", ".
      /// </summary>
      public static string toString(int value)
      {
        Switcher.ResetReason[] resetReasonArray = Switcher.ResetReason.toReasons(value);
        if (resetReasonArray.Length == 0)
          return "--nil--";
        StringBuffer stringBuffer = new StringBuffer();
        for (int index = 0; index < resetReasonArray.Length; ++index)
        {
          stringBuffer.append((Object) resetReasonArray[index]);
          if (index < resetReasonArray.Length - 1)
            stringBuffer.append(", ");
        }
        return stringBuffer.ToString();
      }
    }

    /// <summary>
    /// Gathers reset requests into one reset posted to the "#Postmaster". Reasons are OR-ed
    /// together until invoke runs reset and then setPosition. `busy` keeps more than one copy from
    /// being posted.
    /// </summary>
    private class ResetAbsorber : Runnable
    {
      private int reasons;
      private bool immediate;
      private bool busy;
      private Switcher owner;

      public ResetAbsorber(Switcher a)
        : this(a, 0, false)
      {
        this.owner = a;
      }

      /// <summary>
      /// Carries over the pending reasons and the immediate flag but not `busy`, so the new
      /// instance posts itself again.
      /// </summary>
      public ResetAbsorber(Switcher a, Switcher.ResetAbsorber current)
        : this(a, current.reasons, current.immediate)
      {
        this.owner = a;
      }

      private ResetAbsorber(Switcher a, int reasons_, bool immediate_)
      {
        this.owner = a;
        this.immediate = immediate_;
        this.reasons = reasons_;
      }

      public virtual void setImmediate(bool immediate)
      {
        this.immediate = immediate;
      }

      public virtual void invoke(Switcher.ResetReason reason)
      {
        this.reasons = reason.update(this.reasons);
        this.invoke();
      }

      /// <summary>
      /// `busy` is cleared first, so a reset requested during reset or setPosition posts a new run;
      /// the mask is cleared only after both calls finish.
      /// </summary>
      public virtual void invoke()
      {
        this.busy = false;
        this.owner.reset(this.reasons);
        this.owner.setPosition();
        this.reasons = 0;
      }

      /// <summary>
      /// Runs at once in immediate mode or for InputDisconnected; otherwise adds the reason and
      /// posts this object unless it is already posted.
      /// </summary>
      public virtual void postpone(Switcher.ResetReason reason)
      {
        if (this.immediate || reason.Equals((Object) Switcher.ResetReason.InputDisconnected))
        {
          this.invoke(reason);
        }
        else
        {
          this.reasons = reason.update(this.reasons);
          if (this.busy)
            return;
          this.busy = true;
          ((Postable) this.owner.factory.get("#Postmaster")).post(this);
        }
      }

      /// <summary>
      /// Does nothing once the owner has replaced or dropped this absorber, so reasons gathered in
      /// a superseded copy are handled by its successor.
      /// </summary>
      public void run()
      {
        if (this.owner.resetter != this)
          return;
        this.invoke();
      }
    }

    /// <summary>
    /// The proxy that feeds one site for a state (a viewport or a Fusion) and whether its point had
    /// no presentation.
    /// </summary>
    private class Source
    {
      public Proxy proxy;
      public bool empty;
      private Switcher owner;

      public Source(Switcher a, Proxy proxy)
      {
        this.owner = a;
        this.proxy = proxy;
        this.empty = false;
      }

      public Source(Switcher a, Proxy proxy, bool empty)
      {
        this.owner = a;
        this.proxy = proxy;
        this.empty = empty;
      }
    }

    private partial class IndexationSwitcher : Indexer.SwitchBoard
    {
      /// <summary>
      /// Pin to Indexer for every connected pin.
      /// </summary>
      public HashMap indexers;
      /// <summary>
      /// Pin to (pin position − control position), recomputed by calculateOffsetDelta and cleared
      /// by reset.
      /// </summary>
      private HashMap deltaOffsets;
      /// <summary>
      /// One ScrollAbsorber per pin, created on the first position request for that pin.
      /// </summary>
      public HashMap scrollAbsorbers;
      private Switcher owner;

      public IndexationSwitcher(Switcher a)
      {
        this.owner = a;
        this.scrollAbsorbers = new HashMap();
        this.indexers = new HashMap();
        this.deltaOffsets = new HashMap();
      }

      public virtual int getNumSites()
      {
        this.owner.updateSites();
        return this.owner.sites.Length;
      }

      /// <summary>
      /// Indexer callback for data changes. A change on the control pin, or on a fusion
      /// participant, posts a reset through a fresh copy of the absorber. Any Reset or Modified
      /// transition makes the reason InputCleared; otherwise it is InputChanged. The position is
      /// re-applied at once for every non-null pin, before the posted reset runs.
      /// </summary>
      public virtual void reconcile(Pin pin, DataSource.ChangeEvent @event)
      {
        if (pin == null)
        {
          return;
        }
        if (pin == this.owner.controlPin() || this.owner.fus.isFusion() && Arrays.asList(this.owner.pins).contains((Object) pin))
        {
          bool flag = false;
          if (@event != null)
          {
            for (int index = 0; index < @event.size(); ++index)
            {
              if (@event.get(index).transition() == StateTransition.Reset || @event.get(index).transition() == StateTransition.Modified)
              {
                flag = true;
                break;
              }
            }
          }
          this.owner.resetter = new Switcher.ResetAbsorber(this.owner, this.owner.resetter);
          this.owner.resetter.postpone(!flag ? Switcher.ResetReason.InputChanged : Switcher.ResetReason.InputCleared);
        }
        this.owner.setPosition();
      }

      public virtual void updatePoints(Pin pin, DataPoint[] points)
      {
      }

      /// <summary>
      /// The position argument is not used: the absorber reads the indexer's current position when
      /// it runs, so rapid requests collapse into one.
      /// </summary>
      public virtual void setPosition(Pin pin, int position)
      {
        if (!this.scrollAbsorbers.containsKey((Object) pin))
          this.scrollAbsorbers.put((Object) pin, (Object) new Switcher.IndexationSwitcher.ScrollAbsorber(this, pin));
        ((Switcher.IndexationSwitcher.ScrollAbsorber) this.scrollAbsorbers.get((Object) pin)).postpone();
      }

      /// <summary>
      /// Requires a control pin, a non-negative position and a connected pin. Offsets are
      /// recomputed first, so activation uses the current pin spacing. A control-pin move activates
      /// every pin at position plus offset, while another pin only activates itself. The indexer is
      /// then moved, the multiplexor follows only the control pin, the sink is told, and preloading
      /// resumes from the control position.
      /// </summary>
      private void forcePosition(Pin pin, int position)
      {
        if (this.owner.controlPin() == null || position < 0 || !this.indexers.containsKey((Object) pin))
          return;
        this.owner.indx.calculateOffsetDelta();
        if (pin != this.owner.controlPin())
          this.owner.activateState(pin, position);
        else
        {
          for (int index = 0; index < this.owner.pins.Length; ++index)
          {
            if (this.owner.indx.indexer(this.owner.pins[index]) != null)
              this.owner.activateState(this.owner.pins[index], position + this.owner.indx.offset(this.owner.pins[index]));
          }
        }
        Indexer indexer = (Indexer) this.indexers.get((Object) pin);
        indexer.setPosition(position);
        if (pin == this.owner.controlPin())
          this.owner.mx.setPosition(position);
        this.owner.sink.onPositionChanged(pin);
        this.owner.incrActivateStates(this.owner.indx.controlIndexer().getPosition());
      }

      public virtual bool isCineActive()
      {
        return this.owner.cine.isActive();
      }

      /// <summary>
      /// Passes every connected indexer back through setIndexerModel with the current control
      /// model.
      /// </summary>
      public virtual void setControlModel()
      {
        Iterator iterator = this.indexers.entrySet().iterator();
        while (iterator.hasNext())
        {
          Map.Entry entry = (Map.Entry) iterator.next();
          Pin pin = (Pin) entry.getKey();
          Indexer indexer = (Indexer) entry.getValue();
          this.setIndexerModel(indexer, pin, true);
        }
      }

      /// <summary>
      /// A pin already connected is left alone. The Indexer class named by the "#Indexer" property
      /// in the control model is constructed with the context, registered as this pin's indexer,
      /// given its model, and only then connected to the pin.
      /// </summary>
      public virtual void connect(Pin pin)
      {
        if (this.indexers.containsKey((Object) pin))
          return;
        string className = ((StringAttribute) this.owner.sentry.getDataSet().select("config:property/config:Property[config:name='#Indexer']/config:klass")[0]).get(0);
        Indexer indexer = (Indexer) ContextBroker.construct(className, new Object[1]
        {
          (object) this.owner.context()
        });
        indexer.setSwitcher(this);
        this.indexers.put((Object) pin, (Object) indexer);
        this.setIndexerModel(indexer, pin, true);
        indexer.setConnection(pin);
      }

      /// <summary>
      /// Unhooks the indexer from its pin and model before the map entry is removed.
      /// </summary>
      public virtual void disconnect(Pin pin)
      {
        if (!this.indexers.containsKey((Object) pin))
          return;
        Indexer indexer = (Indexer) this.indexers.get((Object) pin);
        indexer.setConnection(null);
        indexer.setModel(null);
        this.setIndexerModel(null, pin, false);
        this.indexers.remove((Object) pin);
      }

      public virtual Indexer controlIndexer()
      {
        return this.owner.controlPin() == null ? null : (Indexer) this.indexers.get((Object) this.owner.controlPin());
      }

      /// <summary>
      /// Needs a control indexer, because every pin's offset is measured from it. For example,
      /// control at 4 and another pin at 6 store +2, and the control pin itself stores 0.
      /// </summary>
      public virtual void calculateOffsetDelta()
      {
        for (int index = 0; index < this.owner.pins.Length; ++index)
        {
          if (this.indexers.containsKey((Object) this.owner.pins[index]))
          {
            Indexer indexer = (Indexer) this.indexers.get((Object) this.owner.pins[index]);
            this.deltaOffsets.put((Object) this.owner.pins[index], (Object) new Integer(indexer.getPosition() - this.owner.indx.controlIndexer().getPosition()));
          }
        }
      }

      /// <summary>
      /// Moves every indexer to the position plus its stored offset; for example, position 5 with
      /// offset 2 gives 7. When synchronized and not playing cine, nothing moves if any pin's
      /// indexer model is the control indexer recorded on the master multiplexor.
      /// </summary>
      public virtual void reflectPosition(int position)
      {
        bool flag = true;
        if (this.owner.synchro.isSynchronized() && !this.owner.cine.isActive())
        {
          Multiplexor multiplexor = (Multiplexor) this.owner.mx.getMaster();
          DataSet dataSet = null;
          if (multiplexor.getAssociation().containsKey("lornevia.imaging.viewer.CineSynchronizer.ControlIndexer"))
            dataSet = (DataSet) multiplexor.getAssociation().get("lornevia.imaging.viewer.CineSynchronizer.ControlIndexer");
          for (int index = 0; index < this.owner.pins.Length; ++index)
          {
            if (this.indexers.containsKey((Object) this.owner.pins[index]))
            {
              Indexer indexer = (Indexer) this.indexers.get((Object) this.owner.pins[index]);
              if (indexer.getModel() == dataSet)
              {
                flag = false;
                break;
              }
            }
          }
        }
        if (!flag)
          return;
        for (int index = 0; index < this.owner.pins.Length; ++index)
        {
          if (this.indexers.containsKey((Object) this.owner.pins[index]))
          {
            Indexer indexer = (Indexer) this.indexers.get((Object) this.owner.pins[index]);
            Object obj = !this.deltaOffsets.containsKey((Object) this.owner.pins[index]) ? (Object) new Integer(0) : this.deltaOffsets.get((Object) this.owner.pins[index]);
            indexer.setPosition(position + ((Integer) obj).intValue());
          }
        }
      }

      /// <summary>
      /// Inverse of offset: a pin position of 6 with offset 2 corresponds to control position 4; a
      /// pin with no offset maps one to one.
      /// </summary>
      public virtual int controlOffset(Pin pin, int pos)
      {
        return pos - (!this.deltaOffsets.containsKey((Object) pin) ? 0 : ((Integer) this.deltaOffsets.get((Object) pin)).intValue());
      }

      public virtual int offset(Pin pin)
      {
        return !this.deltaOffsets.containsKey((Object) pin) ? 0 : ((Integer) this.deltaOffsets.get((Object) pin)).intValue();
      }

      public virtual Indexer indexer(Pin pin)
      {
        return !this.indexers.containsKey((Object) pin) ? null : (Indexer) this.indexers.get((Object) pin);
      }

      public virtual void setPosition(Pin pin)
      {
        Indexer indexer = this.owner.indx.indexer(pin);
        if (indexer == null)
          return;
        int position = indexer.getPosition();
        this.forcePosition(pin, position);
      }

      public virtual void clear()
      {
        this.deltaOffsets.clear();
        this.scrollAbsorbers.clear();
      }

      /// <summary>
      /// Builds a point of the wire's rank with every coordinate set to -1, which stands in for
      /// indices beyond an indexer's range.
      /// </summary>
      public virtual DataPoint outOfRangePoint(Pin pin)
      {
        DataView view = (DataView) pin.wire();
        int length = view.rank();
        int[] ints = new int[length];
        Arrays.fill(ints, -1);
        return new DataPoint(ints);
      }

      /// <summary>
      /// The control indexer's count, or 0 without one. In fusion it is widened by each pin's count
      /// minus its offset. For example, control count 10 and a pin with count 12 and offset -3 give
      /// max(10, 15) = 15.
      /// </summary>
      public virtual int getTotalStates()
      {
        if (this.controlIndexer() == null)
          return 0;
        int val1 = this.owner.indx.controlIndexer().count();
        if (this.owner.fus.isFusion())
        {
          for (int index = 0; index < this.owner.pins.Length; ++index)
          {
            if (this.indexers.containsKey((Object) this.owner.pins[index]) && this.deltaOffsets.containsKey((Object) this.owner.pins[index]))
            {
              Indexer indexer = (Indexer) this.indexers.get((Object) this.owner.pins[index]);
              val1 = Math.Max(val1, indexer.count() - ((Integer) this.deltaOffsets.get((Object) this.owner.pins[index])).intValue());
            }
          }
        }
        return val1;
      }

      /// <summary>
      /// Posts at most one position update per pin until it runs; `busy` is cleared before
      /// setPosition, so requests made during it post again.
      /// </summary>
      private class ScrollAbsorber : Runnable
      {
        private Pin pin;
        private bool busy;
        private Switcher.IndexationSwitcher owner;

        public ScrollAbsorber(Switcher.IndexationSwitcher a, Pin pin)
        {
          this.owner = a;
          this.pin = pin;
        }

        public virtual void invoke()
        {
          this.busy = false;
          this.owner.setPosition(this.pin);
        }

        public virtual void postpone()
        {
          if (this.busy)
            return;
          this.busy = true;
          ((Postable) this.owner.owner.factory.get("#Postmaster")).post(this);
        }

        public void run()
        {
          this.invoke();
        }
      }
    }

    private partial class FusionSwitcher
    {
      /// <summary>
      /// The fusion part of the control model, used to look up operations by name.
      /// </summary>
      private DataSet model;
      /// <summary>
      /// Fusion objects keyed by (control position, site), created on demand and dropped by clear.
      /// </summary>
      private HashMap fusObjects;
      private bool enabled;
      /// <summary>
      /// Operation name to Fusion.Operation, seeded with the built-in names; names found in the
      /// model are added by isFusionOperation.
      /// </summary>
      private readonly SortedMap knownOperations;
      private string opName;
      /// <summary>
      /// Watches the selected operation's data set, limited by OperationQualifier, and reports
      /// changes to OperationListener.
      /// </summary>
      private readonly DataSentry operation;
      private DataEntity.TraverseHandler traverser;
      private readonly DataSet[] emptySet;
      private readonly int[] emptyInts;
      private readonly double[] emptyDoubles;
      private StateChangeListener onOperationChange;
      private const int RED = 24;
      private const int GRN = 16;
      private const int BLU = 8;
      private Switcher owner;

      public FusionSwitcher(Switcher a)
      {
        this.owner = a;
        this.opName = "";
        this.operation = new DataDomainSentry(new Switcher.FusionSwitcher.OperationQualifier(this));
        this.traverser = new Switcher.FusionSwitcher.OperationFinder(this);
        this.emptySet = new DataSet[0];
        this.emptyInts = new int[0];
        this.emptyDoubles = new double[0];
        this.onOperationChange = new Switcher.FusionSwitcher.OperationListener(this);
        this.fusObjects = new HashMap();
        this.enabled = false;
        this.operation.addListener(this.onOperationChange);
        this.knownOperations = Collections.synchronizedSortedMap(new TreeMap());
        this.knownOperations.put((Object) "PASS.1", (Object) Fusion.Operation.Pass._1);
        this.knownOperations.put((Object) "PASS.2", (Object) Fusion.Operation.Pass._2);
        this.knownOperations.put((Object) "PASS.3", (Object) Fusion.Operation.Pass._3);
        this.knownOperations.put((Object) "PASS.4", (Object) Fusion.Operation.Pass._4);
        this.knownOperations.put((Object) "PASS.5", (Object) Fusion.Operation.Pass._5);
        this.knownOperations.put((Object) "PASS.6", (Object) Fusion.Operation.Pass._6);
        this.knownOperations.put((Object) "PASS.7", (Object) Fusion.Operation.Pass._7);
        this.knownOperations.put((Object) "PASS.8", (Object) Fusion.Operation.Pass._8);
        this.knownOperations.put((Object) "PASS.9", (Object) Fusion.Operation.Pass._9);
        this.knownOperations.put((Object) "INTERLEAVE.2X", (Object) Fusion.Operation.Interleave._2x);
        this.knownOperations.put((Object) "INTERLEAVE.2Y", (Object) Fusion.Operation.Interleave._2y);
        this.knownOperations.put((Object) "INTERLEAVE.2XY", (Object) Fusion.Operation.Interleave._2xy);
        this.knownOperations.put((Object) "INTERLEAVE.3X", (Object) Fusion.Operation.Interleave._3x);
        this.knownOperations.put((Object) "INTERLEAVE.3Y", (Object) Fusion.Operation.Interleave._3y);
        this.knownOperations.put((Object) "INTERLEAVE.3XY", (Object) Fusion.Operation.Interleave._3xy);
        this.knownOperations.put((Object) "WINDOW.PASS.2", (Object) Fusion.Operation.Windowed.Pass2);
        this.knownOperations.put((Object) "WINDOW.INTERLEAVE.2XY", (Object) Fusion.Operation.Windowed.Interleave2xy);
        this.knownOperations.put((Object) "DITHER.2X2.2", (Object) Fusion.Operation.Dither._2X2_2);
        this.knownOperations.put((Object) "DITHER.4X4.2", (Object) Fusion.Operation.Dither._4X4_2);
        this.knownOperations.put((Object) "WEIGHT.2", (Object) Fusion.Operation.Weight._2);
        this.knownOperations.put((Object) "WEIGHT.3", (Object) Fusion.Operation.Weight._3);
        this.knownOperations.put((Object) "RG", (Object) Fusion.Operation.Color.RG);
        this.knownOperations.put((Object) "RB", (Object) Fusion.Operation.Color.RB);
        this.knownOperations.put((Object) "GB", (Object) Fusion.Operation.Color.GB);
        this.knownOperations.put((Object) "RGB", (Object) Fusion.Operation.Color.RGB);
        this.knownOperations.put((Object) "HUE.BRIGHTNESS", (Object) Fusion.Operation.Color.HueBrightness);
        this.knownOperations.put((Object) "HUE.SATURATION.1", (Object) Fusion.Operation.Color.HueSaturation1);
        this.knownOperations.put((Object) "HUE.SATURATION.2", (Object) Fusion.Operation.Color.HueSaturation2);
        this.knownOperations.put((Object) "HUE.SATURATION.3", (Object) Fusion.Operation.Color.HueSaturation3);
      }

      /// <summary>
      /// A null model also stops the operation sentry.
      /// </summary>
      public virtual void complete(DataSet cm)
      {
        this.model = cm;
        if (this.model != null)
          return;
        this.operation.setDataSet(null);
      }

      /// <summary>
      /// Ignores a repeat of the current name. A recognised name is looked up in the model, and
      /// failing to find its data set logs an error and disables fusion. A reset is posted when
      /// fusion ends up active, which needs more than one pin, or when it is turned off. Enabling
      /// it with a single pin posts nothing.
      /// </summary>
      public virtual void setOperation(string op)
      {
        if (StringImpl.equals(this.opName, (Object) op))
          return;
        this.opName = op;
        bool flag = false;
        this.enabled = this.isFusionOperation(op);
        if (this.enabled)
        {
          this.complete(op);
          this.operation.setDataSet((DataSet) this.model.traverse(this.traverser, (Object) op, null));
          if (this.operation.getDataSet() == (DataSet) null)
          {
            Switcher.logger().error((Object) new StringBuffer().append("Unable to use fusion operation ").append(op).ToString());
            this.enabled = false;
          }
          flag = this.isFusion();
        }
        else
        {
          this.operation.setDataSet(null);
          flag = true;
        }
        if (!flag)
          return;
        this.owner.resetter.postpone(Switcher.ResetReason.FusionChanged);
      }

      /// <summary>
      /// Fusion needs an operation and at least two pins.
      /// </summary>
      public virtual bool isFusion()
      {
        return this.enabled && this.owner.pins.Length > 1;
      }

      public virtual Fusion[] getFusionObjects()
      {
        Collection collection = this.fusObjects.values();
        return (Fusion[])collection.toArray(new Fusion[0]);
      }

      public virtual void clear()
      {
        foreach (Fusion fusion in this.getFusionObjects())
          (fusion).clearInput();
        this.fusObjects.clear();
      }

      /// <summary>
      /// Gives the 1-based position of the pin in `pins` as the Fusion input tag; it is 0 when
      /// fusion is off or the pin is not listed.
      /// </summary>
      public virtual int tag(Pin pin)
      {
        return !this.isFusion() ? 0 : Arrays.asList(this.owner.pins).indexOf((Object) pin) + 1;
      }

      /// <summary>
      /// Returns null when fusion is off. A new Fusion is created for an unseen (control position,
      /// site) pair and given the minimum-memory flag from the "#MemoryHint" slot for the current
      /// cine mode: 1 for MinimumMemory, otherwise 0.
      /// </summary>
      public virtual Fusion fusion(int controlPos, Proxy proxy)
      {
        if (!this.isFusion())
          return null;
        Switcher.FusionSwitcher.Key key = new Switcher.FusionSwitcher.Key(this, controlPos, proxy);
        if (!this.fusObjects.containsKey((Object) key))
        {
          Fusion fusion = Fusion.newInstance(this.owner.connection());
          this.fusObjects.put((Object) key, (Object) fusion);
          Viewport.OptimizePolicy optimizePolicy = (Viewport.OptimizePolicy) this.owner.property.get("#MemoryHint", !this.owner.cine.isActive() ? 0 : 1);
          Fusion obj = fusion;
          int atom1 = Fusion.FUS_PROP_MIN_MEM;
          int atom2 = Fusion.FUS_PROP_MIN_MEM;
          int[] ds = new int[1]
          {
            optimizePolicy != Viewport.OptimizePolicy.MinimumMemory ? 0 : 1
          };
          obj.setProperty(atom1, atom2, ds);
        }
        return (Fusion) this.fusObjects.get((Object) key);
      }

      public virtual void addInput(Fusion fus, Proxy v2, int tag)
      {
        fus.addInput(v2, tag);
        this.setup(fus);
      }

      /// <summary>
      /// Registers a model-defined operation under the id int.MaxValue − atom alias. For example,
      /// alias 5 gives 2147483642. The text after the last dot is written as Fusion.&lt;id&gt;.Name
      /// and the path as Fusion.&lt;id&gt;.Path, and the configuration is flushed before the
      /// operation object is returned.
      /// </summary>
      private Fusion.Operation getOperation(string name, string path)
      {
        Atoms atoms = new Atoms(this.owner.connection());
        int alias = atoms.get(name);
        int num = int.MaxValue - alias;
        Configurator instance = Configurator.getInstance(this.owner.connection());
        instance.putItem(this.exName(num), StringImpl.substring(name, StringImpl.lastIndexOf(name, ".") + 1));
        instance.putItem(this.exPath(num), path);
        instance.flush();
        return new Fusion.Operation(name, num);
      }

      private string exPath(int type)
      {
        return new StringBuffer("Fusion.").append(type).append(".Path").ToString();
      }

      private string exName(int type)
      {
        return new StringBuffer("Fusion.").append(type).append(".Name").ToString();
      }

      /// <summary>
      /// An empty name is never an operation. An unknown name is accepted only if the model holds a
      /// data set with that name and a value under tag 1074221587. That name is then registered and
      /// cached, so it is found directly next time.
      /// </summary>
      private bool isFusionOperation(string name)
      {
        if (StringImpl.equals(name, (Object) ""))
          return false;
        bool flag = true;
        if (!this.knownOperations.containsKey((Object) name))
        {
          flag = false;
          DataSet dataSet = (DataSet) this.model.traverse(this.traverser, (Object) name, null);
          if (dataSet != (DataSet) null && dataSet.contains(1074221587))
          {
            string path = (string) dataSet.getAt(1074221587, 0);
            this.knownOperations.put((Object) name, (Object) this.getOperation(name, path));
            flag = true;
          }
        }
        return flag;
      }

      /// <summary>
      /// The parameter's tag picks the Fusion constant. The first value attribute present, in the
      /// order tested, decides the type passed: a string, an int, an int array, a double, a double
      /// array, another string, or a colour table.
      /// </summary>
      private void update(Fusion fus, DataSet param)
      {
        int tag = param.getIntAt(1074221057, 0);
        if (param.contains(1074221060))
          fus.setConstant(tag, (Object) (string) param.getAt(1074221060, 0));
        else if (param.contains(1074221074))
          fus.setConstant(tag, param.getIntAt(1074221074, 0));
        else if (param.contains(1074221075))
          fus.setConstant(tag, (Object) param.get(1074221075).toArray((Object) this.emptyInts));
        else if (param.contains(1074221078))
          fus.setConstant(tag, param.getDoubleAt(1074221078, 0));
        else if (param.contains(1074221079))
          fus.setConstant(tag, (Object) param.get(1074221079).toArray((Object) this.emptyDoubles));
        else if (param.contains(1074221080))
          fus.setConstant(tag, (Object) (string) param.getAt(1074221080, 0));
        else if (param.contains(1074221586))
          fus.setConstant(tag, (Object) this.colors(param));
      }

      /// <summary>
      /// Builds a 256-entry lookup table by blending between the listed colours, with a single
      /// colour treated as black to that colour. Each segment starts at its first colour; every
      /// segment but the last is ceil(256/n) long for n colours, and the last takes the rest. For
      /// example, 3 colours give segments of 86 and 170 entries. The final entry is always set to
      /// the last colour.
      /// </summary>
      private int[] colors(DataSet param)
      {
        DataAttribute dataAttribute = param.get(1074221586);
        string[] strArray = (string[]) dataAttribute.toArray((Object) new string[0]);
        if (strArray.Length == 1)
        {
          strArray = new string[2]
          {
            "#000000",
            strArray[0]
          };
        }
        int[] numArray = new int[256];
        int num1 = 0;
        int num2 = (numArray.Length + strArray.Length - 1) / strArray.Length;
        java.awt.Color a = ImagingUtility.toColor(StringImpl.trim(strArray[0]));
        for (int index1 = 1; index1 < strArray.Length; ++index1)
        {
          if (index1 == strArray.Length - 1)
            num2 = numArray.Length - num1;
          java.awt.Color b = ImagingUtility.toColor(StringImpl.trim(strArray[index1]));
          numArray[num1++] = this.toInteger(a);
          for (int index4 = 1; index4 < num2; ++index4)
          {
            float f = (float) index4 / (float) num2;
            java.awt.Color color = this.blend(a, b, f);
            numArray[num1++] = this.toInteger(color);
          }
          a = b;
        }
        numArray[numArray.Length - 1] = this.toInteger(ImagingUtility.toColor(strArray[strArray.Length - 1]));
        return numArray;
      }

      /// <summary>
      /// Interpolates hue, saturation and brightness linearly by f, so f = 0 gives `a`; the hue
      /// moves numerically from a's hue toward b's without wrapping around the circle.
      /// </summary>
      private java.awt.Color blend(java.awt.Color a, java.awt.Color b, float f)
      {
        float[] hsb1 = java.awt.Color.RGBtoHSB(a.getRed(), a.getGreen(), a.getBlue(), null);
        float[] hsb2 = java.awt.Color.RGBtoHSB(b.getRed(), b.getGreen(), b.getBlue(), null);
        hsb1[0] = hsb1[0] + f * (hsb2[0] - hsb1[0]);
        hsb1[1] = hsb1[1] + f * (hsb2[1] - hsb1[1]);
        hsb1[2] = hsb1[2] + f * (hsb2[2] - hsb1[2]);
        return new java.awt.Color(java.awt.Color.HSBtoRGB(hsb1[0], hsb1[1], hsb1[2]));
      }

      /// <summary>
      /// Key for fusObjects; the hash is computed once from the position plus the proxy's hash, and
      /// equality needs the same position and an equal proxy.
      /// </summary>
      private class Key
      {
        public int pos;
        public Proxy proxy;
        public int hashCode;
        private Switcher.FusionSwitcher owner;

        public Key(Switcher.FusionSwitcher a, int pos, Proxy proxy)
        {
          this.owner = a;
          this.pos = pos;
          this.proxy = proxy;
          this.hashCode = pos + proxy.GetHashCode();
        }

        public override bool Equals(object obj)
        {
          if (!(obj is Key))
            return false;
          if ((Object) this == obj)
            return true;
          Key key = (Key) obj;
          return this.pos == key.pos && this.proxy.Equals(key.proxy);
        }

        public sealed override int GetHashCode()
        {
          return this.hashCode;
        }

        public override string ToString()
        {
          return StringImpl.createString(new StringBuffer().append("key(").append(this.pos).append(",").append(this.proxy.handle).append(")").ToString());
        }
      }

      public class OperationQualifier : DataDomainSentry.Qualifier
      {
        private Switcher.FusionSwitcher owner;

        /// <summary>
        /// Lets the operation sentry follow only data sets named as mixer parameters.
        /// </summary>
        public virtual bool belongs(DataSet candidate, DataSet parent)
        {
          return StringImpl.equals(candidate.name(), (Object) Renderer.Model.Mixer.Parameter.Name);
        }

        public OperationQualifier(Switcher.FusionSwitcher a)
        {
          this.owner = a;
        }
      }

      public class OperationFinder : DataEntity.TraverseHandler
      {
        private Switcher.FusionSwitcher owner;

        /// <summary>
        /// Matches a data set whose attribute 1074221056 equals the name passed as `relay`; any
        /// other entity yields null.
        /// </summary>
        public virtual object handle(DataEntity entity, object relay, List path)
        {
          if (!(entity is DataSet))
            return null;
          DataSet dataSet = (DataSet) entity;
          if (!dataSet.contains(1074221056))
            return null;
          string str = (string) dataSet.getAt(1074221056, 0);
          return StringImpl.equals(str, relay) ? (object) dataSet : null;
        }

        public OperationFinder(Switcher.FusionSwitcher a)
        {
          this.owner = a;
        }
      }

      public class OperationListener : StateChangeListener
      {
        private Switcher.FusionSwitcher owner;

        /// <summary>
        /// A change to the operation data set itself posts a fusion reset. A change to a parameter
        /// is pushed at once into every existing Fusion object.
        /// </summary>
        public virtual void occurred(Object source, StateChangeEvent e)
        {
          Fusion[] fusionObjects = this.owner.getFusionObjects();
          DataSet dataSet = ((DataSentry) source).origin();
          if (StringImpl.equals(dataSet.name(), (Object) "viewer:Operation"))
            this.owner.owner.resetter.postpone(Switcher.ResetReason.FusionChanged);
          else
          {
            if (!StringImpl.equals(dataSet.name(), (Object) Config.Parameter))
              return;
            for (int index = 0; index < fusionObjects.Length; ++index)
              this.owner.update(fusionObjects[index], dataSet);
          }
        }

        public OperationListener(Switcher.FusionSwitcher a)
        {
          this.owner = a;
        }
      }
    }

    private partial class CineSwitcher
    {
      /// <summary>
      /// Sentry on the cine part of the control model; CineModelListener dispatches its changes.
      /// </summary>
      private readonly DataSentry model;
      /// <summary>
      /// Playback rate, used as 1000 / rate milliseconds per state; 0 pauses.
      /// </summary>
      private float rate;
      /// <summary>
      /// Speed multiplier magnitude, never 0; its sign only sets `forward`.
      /// </summary>
      private float factor;
      private bool allowSkip;
      /// <summary>
      /// Gating time stamps; the `empty` instance means none were given, and isGated compares by
      /// reference.
      /// </summary>
      private int[] timeStamps;
      private readonly int[] empty;
      private bool active;
      private bool paused;
      private bool forward;
      public Switcher.CineSwitcher.Playback playback;
      private Switcher owner;

      public CineSwitcher(Switcher a)
      {
        this.owner = a;
        this.rate = 0.0f;
        this.factor = 1f;
        this.empty = new int[0];
        this.forward = true;
        this.model = new DataSentry();
        this.model.setRecursive(false);
        this.model.addListener(new Switcher.CineSwitcher.CineModelListener(this));
        this.playback = new Switcher.CineSwitcher.Playback(this);
        this.timeStamps = this.empty;
      }

      /// <summary>
      /// Converts the rate into a per-state time. For example, rate 30 with factor 2 gives
      /// 1000/30/2 ≈ 16.67, which floatToInt turns into the value given to the multiplexor. A zero
      /// rate pauses instead.
      /// </summary>
      private void setMxRate()
      {
        if ((double) this.rate == 0.0)
        {
          this.owner.cine.pause(true);
        }
        else
        {
          this.owner.cine.pause(false);
          float num = 1000f / this.rate;
          this.owner.mx.setTime(com.ms.vjsharp.util.Utilities.floatToInt(num / this.factor));
        }
      }

      /// <summary>
      /// The multiplexor waits for drawing to complete only when skipping is disallowed and it is
      /// not synchronized.
      /// </summary>
      private void setCompletionPolicy()
      {
        Multiplexor mx1 = this.owner.mx;
        mx1.setCompletionPolicy(!this.allowSkip && !this.owner.synchro.isSynchronized());
      }

      /// <summary>
      /// Time for a state. Without stamps it is state × the multiplexor time. Within the list it is
      /// the stamp divided by factor. Past the end, extra states continue from the last stamp. For
      /// example, stamps [0,40,100], factor 2 and time 20 give 20 for state 1 and 50 + 2×20 = 90
      /// for state 4.
      /// </summary>
      public virtual int timeStamp(int state)
      {
        return this.timeStamps.Length <= 0 ? state * this.owner.mx.getTime() : (this.timeStamps.Length <= state ? com.ms.vjsharp.util.Utilities.floatToInt((float) this.timeStamps[this.timeStamps.Length - 1] / this.factor + (float) ((state - (this.timeStamps.Length - 1)) * (int) this.owner.mx.getTime())) : com.ms.vjsharp.util.Utilities.floatToInt((float) this.timeStamps[state] / this.factor));
      }

      /// <summary>
      /// Reacts to one attribute change, chosen by its tag. The speed tag sets direction from the
      /// sign and keeps a magnitude, with 0 replaced by 1. The skip tag changes the completion
      /// policy and posts a reset. The rate defaults to 30 and is made positive. The stick state
      /// defaults to -1. The active flag waits briefly on the connection when switching on; on a
      /// real change it clears pause, publishes aspect 12 unless synchronized, reapplies the rate
      /// and readjusts the viewports.
      /// </summary>
      private void update(AttributeStateChange asc)
      {
        DataSet dataSet = this.model.getDataSet();
        int tag = asc.tag();
        switch (tag)
        {
          case 1074221347:
            this.setEndPolicy();
            break;
          case 1074221348:
            this.factor = (float) dataSet.getDoubleAt(tag, 0, 1.0);
            this.forward = this.factor >= 0.0f;
            this.owner.mx.setCineDirection(!this.isForward() ? Multiplexor.CineDirection.Reverse : Multiplexor.CineDirection.Forward);
            this.factor = Math.Abs(this.factor);
            if ((double) this.factor == 0.0)
            {
              this.factor = 1f;
            }

            this.setMxRate();
            this.setMxTimeStamps();
            break;
          case 1074221349:
            int num2 = dataSet.getIntAt(tag, 0, 0);
            this.allowSkip = num2 != 0;
            this.setCompletionPolicy();
            this.owner.resetter.postpone(Switcher.ResetReason.ModelChanged);
            break;
          case 1074221350:
            this.rate = (float) dataSet.getDoubleAt(1074221350, 0, 30.0);
            this.rate = Math.Abs(this.rate);
            this.setMxRate();
            break;
          case 1074221351:
            this.playback.monitor();
            break;
          case 1074221352:
            this.timeStamps = this.empty;
            if (dataSet.contains(tag))
              this.timeStamps = (int[]) dataSet.get(tag).toArray((Object) this.empty);
            this.setMxTimeStamps();
            break;
          case 1074221353:
            this.setStickState(dataSet.getIntAt(tag, 0, -1));
            break;
          case 1074221455:
            bool flag = dataSet.getBooleanAt(tag, 0, false);
            if (flag)
              this.owner.mx.connection.wait(50, true);
            if (flag != this.active)
            {
              this.active = flag;
              this.paused = false;
              if (!this.owner.synchro.isSynchronized())
                dataSet.aspects(this.owner.context()).set(12, (Object) new java.lang.Boolean(this.active));
              this.setMxRate();
              this.owner.adjustViewports();
              break;
            }
            break;
        }
      }

      /// <summary>
      /// Aspect 11 carries the master multiplexor, and setting it may trigger an immediate reset.
      /// When no master remains, the local active flag is published again. Aspect 12 carries the
      /// active state and triggers play or pause.
      /// </summary>
      private void update(AspectStateChange asc)
      {
        if (asc.tag() == 11)
        {
          this.owner.synchro.setMaster((Multiplexor) this.model.getDataSet().aspects(this.owner.context()).get(11));
          if (!this.owner.synchro.isSynchronized())
          {
            this.model.getDataSet().aspects(this.owner.context()).set(12, (Object) new java.lang.Boolean(this.active));
            this.owner.adjustViewports();
          }
          this.setCompletionPolicy();
        }
        if (asc.tag() != 12)
          return;
        this.playPause();
      }

      /// <summary>
      /// Reads the end policy text, defaulting to "loop": "loop" wraps, "yoyo" bounces and "stick"
      /// holds the last state. Any other text is logged and treated as wrap, and playback is then
      /// refreshed.
      /// </summary>
      public virtual void setEndPolicy()
      {
        Multiplexor.EndPolicy policy = Multiplexor.EndPolicy.Wrap;
        string stringAt = this.model.getDataSet().getStringAt(1074221347, 0, "loop");
        if (StringImpl.equalsIgnoreCase(stringAt, "loop"))
          policy = Multiplexor.EndPolicy.Wrap;
        else if (StringImpl.equalsIgnoreCase(stringAt, "yoyo"))
          policy = Multiplexor.EndPolicy.Yoyo;
        else if (StringImpl.equalsIgnoreCase(stringAt, "stick"))
        {
          policy = Multiplexor.EndPolicy.Stick;
        }
        else
        {
          Switcher.logger().error((Object) new StringBuffer().append("Invalid Cine.EndPolicy: ").append(stringAt).ToString());
        }
        this.owner.mx.setEndPolicy(policy);
        this.playPause();
      }

      /// <summary>
      /// Running means active and not paused. A synchronized run blanks according to the master's
      /// FillGaps flag: Noop when true, Idle otherwise. States are defined before the mode is set.
      /// The mode is Manual when stopped or synchronized, EqualStep without stamps and Gated with
      /// them. One or fewer states while running forces Idle blanking. On stop, the current
      /// position is queried for up to 1000 and reported before the sink hears of the switch.
      /// </summary>
      private void playPause()
      {
        bool flag = this.isActive() && !this.paused;
        if (flag && this.owner.synchro.isSynchronized())
        {
          Multiplexor multiplexor = (Multiplexor) this.owner.mx.getMaster();
          Object fillGaps = multiplexor.getAssociation().get("lornevia.imaging.viewer.CineSynchronizer.FillGaps");
          bool flag2 = ((java.lang.Boolean)fillGaps).booleanValue();
          this.owner.setBlankPolicy(!flag2 ? ScreenWindow.BlankingPolicy.Idle : ScreenWindow.BlankingPolicy.Noop);
        }
        else
          this.owner.setBlankPolicy();
        if (flag)
          this.owner.defineAllStates();
        Multiplexor.CineMode mode = Multiplexor.CineMode.Manual;
        if (flag && !this.owner.synchro.isSynchronized())
          mode = this.timeStamps == this.empty ? Multiplexor.CineMode.EqualStep : Multiplexor.CineMode.Gated;
        this.owner.mx.cine(mode, 0);
        if (flag && this.owner.states.size() <= 1)
          this.owner.setBlankPolicy(ScreenWindow.BlankingPolicy.Idle);
        this.playback.monitor();
        if (!this.isActive() && this.owner.states.size() > 0)
        {
          AsyncResult result = this.owner.mx.queryPosition((Object) null);
          this.owner.mx.connection.wait(result, 1000, true);
          if (result.isCompleted())
          {
            Proxy.Message message = (Proxy.Message) result.state();
            Multiplexor.PositionReply positionReply = (Multiplexor.PositionReply) message;
            this.owner.onPositionSet(new Integer(positionReply.name));
          }
        }
        this.owner.sink.onCineSwitched(flag);
      }

      public virtual void pause(bool value)
      {
        this.paused = value;
        this.playPause();
      }

      public virtual bool isPaused()
      {
        return this.paused;
      }

      /// <summary>
      /// Under a master, the active flag is read from aspect 12 of the cine model when present, so
      /// all synchronized viewers share it; otherwise the local flag is used.
      /// </summary>
      public virtual bool isActive()
      {
        if (this.owner.synchro.isSynchronized() && this.model.getDataSet() != null && this.model.getDataSet().aspects(this.owner.context()).contains(12))
        {
          Object obj = this.model.getDataSet().aspects(this.owner.context()).get(12);
          return ((java.lang.Boolean)obj).booleanValue();
        }
        return this.active;
      }

      public virtual bool isGated()
      {
        return this.timeStamps != this.empty;
      }

      /// <summary>
      /// Does nothing without stamps. Otherwise it makes sure all states exist, then gates each
      /// state name at the time for the position it shows.
      /// </summary>
      private void setMxTimeStamps()
      {
        if (this.timeStamps == this.empty)
          return;
        this.owner.defineAllStates();
        Iterator iterator = this.owner.states.entrySet().iterator();
        while (iterator.hasNext())
        {
          Map.Entry entry = (Map.Entry) iterator.next();
          int name = ((Integer) entry.getKey()).intValue();
          int timeStamp = this.timeStamp(((Integer) entry.getValue()).intValue());
          this.owner.mx.setGated(name, timeStamp);
        }
      }

      public virtual bool isSkipAllowed()
      {
        return this.allowSkip;
      }

      public virtual bool isForward()
      {
        return this.forward;
      }

      public virtual void setStickState(int stickState)
      {
        this.owner.mx.setStickPoint(stickState);
      }

      /// <summary>
      /// Measures the real playback rate with a remote timer on the multiplexor and writes it back
      /// to the cine model while playback is monitored.
      /// </summary>
      public class Playback
      {
        private readonly int samplingInterval;
        private readonly int samples;
        private readonly double tolerance;
        public bool enable;
        public RemoteTimer timer;
        private Runnable poller;
        private Proxy.Listener updater;
        private Switcher.CineSwitcher owner;

        public Playback(Switcher.CineSwitcher a)
        {
          this.owner = a;
          this.poller = new Switcher.CineSwitcher.Playback.Poller(this);
          this.updater = new Switcher.CineSwitcher.Playback.Updater(this);
          this.samplingInterval = 500;
          this.samples = 5;
          this.tolerance = 0.5;
          this.timer = RemoteTimer.newInstance((ImagingConnection) a.owner.mx.connection);
        }

        /// <summary>
        /// Monitoring is on while cine is active and the model has attribute 1074221351, and work
        /// is done only when that changes. Starting adds the timer, posts the first poll and sets
        /// the states to ignore. Outside synchronized mode the rate is then reset to 0 through the
        /// updater; stopping removes the timer.
        /// </summary>
        public virtual void monitor()
        {
          bool flag = this.owner.isActive() && this.owner.model.getDataSet().contains(1074221351);
          if (flag == this.enable)
            return;
          this.enable = flag;
          if (flag)
          {
            this.timer.add(this.owner.owner.mx, 22, this.samples);
            this.owner.owner.mx.connection.postmaster.post(this.poller);
            if (this.owner.owner.synchro.isSynchronized())
              this.timer.setIgnoredMxStates(this.owner.owner.synchro.getExtensions());
            else
            {
              this.timer.setIgnoredMxStates(new int[0]);
              this.updater.occurred(null);
            }
          }
          else
            this.timer.remove(this.owner.owner.mx, 22);
        }

        public class Poller : Runnable
        {
          private Switcher.CineSwitcher.Playback owner;

          /// <summary>
          /// A poll queued before monitoring stopped does nothing.
          /// </summary>
          public virtual void run()
          {
            if (!this.owner.enable)
              return;
            this.owner.timer.query(this.owner.updater, (Object) null, this.owner.owner.owner.mx, 22);
          }

          public Poller(Switcher.CineSwitcher.Playback a)
          {
            this.owner = a;
          }
        }

        public class Updater : Proxy.Listener
        {
          private Switcher.CineSwitcher.Playback owner;

          /// <summary>
          /// A null message writes rate 0. A valid reply computes 1 / interval and writes it only
          /// when it differs from the stored value by more than the tolerance. For example, 25
          /// against a stored 24.8 is not written. The next poll is scheduled after
          /// samplingInterval for as long as monitoring stays on.
          /// </summary>
          public virtual void occurred(Proxy.Message m)
          {
            if (m == null)
            {
              this.owner.owner.model.getDataSet().setAt(1074221351, 0, 0.0);
            }
            else
            {
              RemoteTimer.TimerReply timerReply = (RemoteTimer.TimerReply) m;
              if (timerReply.valid)
              {
                double doubleAt = this.owner.owner.model.getDataSet().getDoubleAt(1074221351, 0, 0.0);
                double num = 1.0 / (double) timerReply.interval;
                if (Math.Abs(num - doubleAt) > this.owner.tolerance)
                  this.owner.owner.model.getDataSet().setAt(1074221351, 0, 1.0 / (double) timerReply.interval);
              }
              if (!this.owner.enable)
                return;
              timerReply.proxy.connection.postmaster.post(this.owner.poller, this.owner.samplingInterval);
            }
          }

          public Updater(Switcher.CineSwitcher.Playback a)
          {
            this.owner = a;
          }
        }
      }

      public class CineModelListener : StateChangeListener
      {
        private Switcher.CineSwitcher owner;

        /// <summary>
        /// Sends each attribute change and each aspect change in the event to the matching update
        /// overload.
        /// </summary>
        public virtual void occurred(Object source, StateChangeEvent e)
        {
          for (int index = 0; index < e.size(); ++index)
          {
            StateChange stateChange = e.get(index);
            if (stateChange is AttributeStateChange)
              this.owner.update((AttributeStateChange) stateChange);
            else if (stateChange is AspectStateChange)
              this.owner.update((AspectStateChange) stateChange);
          }
        }

        public CineModelListener(Switcher.CineSwitcher a)
        {
          this.owner = a;
        }
      }
    }

    /// <summary>
    /// Adapts states when the multiplexor follows a master: each position gets a base state name
    /// from the suggested list, and the names up to the next suggested name become extension states
    /// that show the same position.
    /// </summary>
    private class SynchronizedSwitcher
    {
      /// <summary>
      /// Extension state name to the position it repeats.
      /// </summary>
      private HashMap stateExtensions;
      /// <summary>
      /// State name per position, as published in aspect 2 of the control model.
      /// </summary>
      public int[] suggestedStateNames;
      private readonly int[] empty;
      private Switcher owner;

      public SynchronizedSwitcher(Switcher a)
      {
        this.owner = a;
        this.empty = new int[0];
        this.stateExtensions = new HashMap();
      }

      /// <summary>
      /// Keeps a copy of the names; when synchronized and the list is non-empty, every state is
      /// cleared and defined again under the new names.
      /// </summary>
      public virtual void setSuggestedStateNames(int[] newNames)
      {
        this.suggestedStateNames = (int[]) newNames.Clone();
        if (!this.isSynchronized() || this.suggestedStateNames.Length <= 0)
          return;
        this.owner.clearStates();
        this.stateExtensions.clear();
        this.owner.defineAllStates();
      }

      public virtual bool isSynchronized()
      {
        return this.owner.mx.getMaster() != null;
      }

      /// <summary>
      /// A new master is applied at once, and the absorber runs its reset immediately instead of
      /// posting it.
      /// </summary>
      public virtual void setMaster(Multiplexor master)
      {
        if (this.owner.mx.getMaster() == master)
          return;
        this.owner.mx.setMaster(master);
        this.owner.resetter.invoke();
      }

      public virtual bool isDuplicateState(Integer state)
      {
        return this.isSynchronized() && this.stateExtensions.containsKey((Object) state);
      }

      /// <summary>
      /// Returns the position an extension state repeats, or -1 when the name is not an extension.
      /// </summary>
      public virtual int getSourceState(Integer state)
      {
        return !this.isDuplicateState(state) ? -1 : (int) ((Integer) this.stateExtensions.get((Object) state)).intValue();
      }

      public virtual void clear()
      {
        this.stateExtensions.clear();
      }

      /// <summary>
      /// The extension ends just before the next position's name, or at the master's last state for
      /// the last position. For example, names [0,3,7] with 10 master states give 0 extended to 2
      /// for position 0, and 7 extended to 9 for position 2.
      /// </summary>
      public virtual Switcher.SynchronizedSwitcher.SynchronizedState suggestState(int position)
      {
        Switcher.SynchronizedSwitcher.SynchronizedState synchronizedState = new Switcher.SynchronizedSwitcher.SynchronizedState(this, position);
        if (position + 1 < this.suggestedStateNames.Length)
          synchronizedState.extension = this.suggestedStateNames[position + 1] - 1;
        else
        {
          Multiplexor multiplexor = (Multiplexor) this.owner.mx.getMaster();
          synchronizedState.extension = multiplexor.getTotalStates() - 1;
        }
        return synchronizedState;
      }

      /// <summary>
      /// Records each name after the base name up to the extension as showing the state's position,
      /// and adds it to the multiplexor when asked. For example, base 0 extended to 2 maps 1 and 2
      /// to position 0.
      /// </summary>
      public virtual void extendState(Switcher.SynchronizedSwitcher.SynchronizedState synchroState, bool createStates)
      {
        if (synchroState.extension <= synchroState.name)
          return;
        for (int name = synchroState.name + 1; name <= synchroState.extension; ++name)
        {
          if (createStates)
            this.owner.mx.addState(name, true);
          this.stateExtensions.put((Object) new Integer(name), (Object) new Integer(synchroState.position));
        }
      }

      /// <summary>
      /// Connects every extension name to the same source and site as the base state. For the last
      /// position this is done only when the master's FillGaps flag is true.
      /// </summary>
      public virtual void extendConnection(Switcher.SynchronizedSwitcher.SynchronizedState synchroState, Proxy up, Proxy down)
      {
        if (synchroState.position >= this.suggestedStateNames.Length - 1)
        {
          Multiplexor multiplexor = (Multiplexor) this.owner.mx.getMaster();
          Object fillGaps = multiplexor.getAssociation().get("lornevia.imaging.viewer.CineSynchronizer.FillGaps");
          bool flag = ((java.lang.Boolean)fillGaps).booleanValue();
          if (!flag)
            return;
        }
        if (synchroState.extension > synchroState.name)
        {
          for (int name = synchroState.name + 1; name <= synchroState.extension; ++name)
            this.owner.defineState(name, up, down);
        }
      }

      /// <summary>
      /// Returns the extension names in ascending order; the playback timer ignores them.
      /// </summary>
      public virtual int[] getExtensions()
      {
        int[] numArray = new int[this.stateExtensions.keySet().size()];
        int num = 0;
        Iterator iterator = this.stateExtensions.keySet().iterator();
        while (iterator.hasNext())
        {
          numArray[num] = ((Integer) iterator.next()).intValue();
          ++num;
        }
        Arrays.sort(numArray);
        return numArray;
      }

      /// <summary>
      /// Adds this window to the master's completion list for the base name and each extension
      /// name. Entries for extension names refer to the base name, and a list is created for any
      /// name seen for the first time.
      /// </summary>
      public virtual void updateCompletionList(Switcher.SynchronizedSwitcher.SynchronizedState state, ScreenWindow sw)
      {
        if (this.owner.mx.getMaster() == null)
          return;
        Multiplexor multiplexor = (Multiplexor) this.owner.mx.getMaster();
        Object completionList = multiplexor.getAssociation()
            .get("lornevia.imaging.viewer.CineSynchronizer.ExCompletionList");
        Map dictionary = (Map) completionList;
        ArrayList arrayList = null;
        for (int name = state.name; name <= state.extension; ++name)
        {
          Integer key = new Integer(name);
          if (!dictionary.containsKey((Object) key))
          {
            arrayList = new ArrayList(1);
            dictionary.put((Object) key, (Object) arrayList);
          }
          else
            arrayList = (ArrayList) dictionary.get((Object) key);
          ExStateCompletion exStateCompletion = name != state.alias() ? new ExStateCompletion(sw.handle, state.alias()) : new ExStateCompletion(sw.handle);
          arrayList.add((Object) exStateCompletion);
        }
      }

      public class SynchronizedState
      {
        public int position;
        public int name;
        public int reserved;
        public int extension;
        private Switcher.SynchronizedSwitcher owner;

        public SynchronizedState(Switcher.SynchronizedSwitcher a, int position)
        {
          this.owner = a;
          this.name = position >= a.suggestedStateNames.Length ? 0 : a.suggestedStateNames[position];
          this.extension = this.name;
          this.position = position;
        }

        public virtual int alias()
        {
          return this.name;
        }
      }
    }

    /// <summary>
    /// Two-slot renderer properties read from Config.Property entries in the control model, with
    /// defaults for each name.
    /// </summary>
    private class Property
    {
      private HashMap property;
      private DataSentry sentry;
      private StateChangeListener onPropertyChange;
      private Switcher owner;

      public Property(Switcher a)
      {
        this.owner = a;
        this.sentry = new DataDomainSentry(new Switcher.Property.PropertyQualifier(this));
        this.onPropertyChange = new Switcher.Property.PropertyListener(this);
        this.property = new HashMap();
        this.property.put((Object) "#Interactivity", (Object) new Float[2]{new Float(1f), new Float(0.0f)});
        this.property.put((Object) "#Interpolation", (Object) new Interpolation[2]{null, null});
        this.property.put((Object) "#Overlay", (Object) new Viewport.OverlayPolicy[2]{Viewport.OverlayPolicy.Interact, Viewport.OverlayPolicy.Always});
        this.property.put((Object) "#MemoryHint", (Object) new Viewport.OptimizePolicy[2]{Viewport.OptimizePolicy.Interaction, Viewport.OptimizePolicy.MinimumMemory});
        this.property.put((Object) "#Blanking", (Object) new ScreenWindow.BlankingPolicy[2]{ScreenWindow.BlankingPolicy.Idle, ScreenWindow.BlankingPolicy.Noop});
        this.sentry.addListener(this.onPropertyChange);
      }

      /// <summary>
      /// Returns null for an unknown name or a slot outside 0..1.
      /// </summary>
      public virtual object get(string name, int index)
      {
        return !this.property.containsKey((Object) name) || index < 0 || index > 1 ? (Object) null : ((Object[]) this.property.get((Object) name))[index];
      }

      public virtual void setControlModel(DataSet model)
      {
        this.sentry.setDataSet(model);
        this.sentry.relay(this.owner.context());
      }

      /// <summary>
      /// Maps a name to the stored key of any case, so "#overlay" finds "#Overlay"; an unknown name
      /// is returned unchanged.
      /// </summary>
      private string canonicalName(string name)
      {
        Iterator iterator = this.property.keySet().iterator();
        while (iterator.hasNext())
        {
          string key = (string) iterator.next();
          if (StringImpl.equalsIgnoreCase(name, key))
            return key;
        }
        return name;
      }

      public class PropertyQualifier : DataDomainSentry.Qualifier
      {
        private Switcher.Property owner;

        public virtual bool belongs(DataSet candidate, DataSet parent)
        {
          return StringImpl.equals(candidate.name(), (Object) Config.Property);
        }

        public PropertyQualifier(Switcher.Property a)
        {
          this.owner = a;
        }
      }

      public class PropertyListener : StateChangeListener
      {
        private Switcher.Property owner;

        /// <summary>
        /// Acts only on changes to attribute 1074221060 of a Config.Property entry and reads at
        /// most two values into slots 0 and 1. Unrecognised values are logged and stored as a
        /// fallback: Interaction, Off, or null for interpolation and blanking. Interactivity 0 in
        /// slot 0 makes resets run immediately. A valid blanking value for the current cine slot is
        /// applied at once. A single value fills both slots, and every viewport is then readjusted.
        /// </summary>
        public virtual void occurred(Object source, StateChangeEvent e)
        {
          if (!StringImpl.equals(this.owner.sentry.origin().name(), (Object) Config.Property))
            return;
          for (int index = 0; index < e.size(); ++index)
          {
            StateChange stateChange = e.get(index);
            if (stateChange is AttributeStateChange)
            {
              int tag = ((AttributeStateChange) stateChange).tag();
              if (tag != 1074221060)
                continue;
              string propertyName = this.owner.canonicalName((string) this.owner.sentry.origin().getAt(1074221056, 0, (Object) ""));
              string[] strArray = (string[]) this.owner.sentry.origin().get(tag).toArray();
              for (int index1 = 0; index1 < 2 && index1 < strArray.Length; ++index1)
              {
                bool flag = false;
                if (StringImpl.equalsIgnoreCase(propertyName, "#Interactivity"))
                {
                  java.lang.Float @float = new java.lang.Float(strArray[index1]);
                  ((Float[]) this.owner.property.get((Object) propertyName))[index1] = @float;
                  if (index1 == 0)
                    this.owner.owner.resetter.setImmediate(@float.floatValue() == 0.0);
                }
                else if (StringImpl.equalsIgnoreCase(propertyName, "#MemoryHint"))
                {
                  Viewport.OptimizePolicy optimizePolicy = Viewport.OptimizePolicy.Interaction;
                  if (StringImpl.equalsIgnoreCase(strArray[index1], "Interaction"))
                    optimizePolicy = Viewport.OptimizePolicy.Interaction;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Cine"))
                    optimizePolicy = Viewport.OptimizePolicy.Cine;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "MinimumMemory"))
                    optimizePolicy = Viewport.OptimizePolicy.MinimumMemory;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "LowMemory"))
                    optimizePolicy = Viewport.OptimizePolicy.LowMemory;
                  else
                    flag = true;
                  ((Viewport.OptimizePolicy[]) this.owner.property.get((Object) propertyName))[index1] = optimizePolicy;
                }
                else if (StringImpl.equalsIgnoreCase(propertyName, "#Overlay"))
                {
                  Viewport.OverlayPolicy overlayPolicy = Viewport.OverlayPolicy.Off;
                  if (StringImpl.equalsIgnoreCase(strArray[index1], "Off"))
                    overlayPolicy = Viewport.OverlayPolicy.Off;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Idle"))
                    overlayPolicy = Viewport.OverlayPolicy.Idle;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Last"))
                    overlayPolicy = Viewport.OverlayPolicy.Last;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Always"))
                    overlayPolicy = Viewport.OverlayPolicy.Always;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Interact"))
                    overlayPolicy = Viewport.OverlayPolicy.Interact;
                  else
                    flag = true;
                  ((Viewport.OverlayPolicy[]) this.owner.property.get((Object) propertyName))[index1] = overlayPolicy;
                }
                else if (StringImpl.equalsIgnoreCase(propertyName, "#Interpolation"))
                {
                  Interpolation interpolation = null;
                  if (StringImpl.equalsIgnoreCase(strArray[index1], "Bilinear"))
                    interpolation = Interpolation.Bilinear;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Bicubic"))
                    interpolation = Interpolation.Bicubic;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Replicate"))
                    interpolation = Interpolation.Replicate;
                  else
                    flag = true;
                  ((Interpolation[]) this.owner.property.get((Object) propertyName))[index1] = interpolation;
                }
                else if (StringImpl.equalsIgnoreCase(propertyName, "#Blanking"))
                {
                  ScreenWindow.BlankingPolicy blankingPolicy = null;
                  if (StringImpl.equalsIgnoreCase(strArray[index1], "Blank"))
                    blankingPolicy = ScreenWindow.BlankingPolicy.Blank;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Idle"))
                    blankingPolicy = ScreenWindow.BlankingPolicy.Idle;
                  else if (StringImpl.equalsIgnoreCase(strArray[index1], "Noop"))
                    blankingPolicy = ScreenWindow.BlankingPolicy.Noop;
                  else
                    flag = true;
                  ((ScreenWindow.BlankingPolicy[]) this.owner.property.get((Object) propertyName))[index1] = blankingPolicy;
                  if (!flag && index1 == (!this.owner.owner.cine.isActive() ? 0 : 1))
                    this.owner.owner.setBlankPolicy(blankingPolicy);
                }
                if (flag)
                {
                  Switcher.logger().warn((Object) new StringBuffer()
                      .append("Unsupported Renderer property value: name='").append(propertyName).append("', value='")
                      .append(strArray[index1]).append("'").ToString());
                }
              }
              if (strArray.Length == 1 && this.owner.property.containsKey((Object) propertyName))
                ((Object[]) this.owner.property.get((Object) propertyName))[1] = ((Object[]) this.owner.property.get((Object) propertyName))[0];
            }
          }
          this.owner.owner.adjustViewports();
        }

        public PropertyListener(Switcher.Property a)
        {
          this.owner = a;
        }
      }
    }

    /// <summary>
    /// Keeps the display colour scheme that matches the colour values in its model and pushes it to
    /// every site.
    /// </summary>
    private class ColorScheme
    {
      private DataSet model;
      private const int tag = 1074221060;
      public ScreenDisplay.Scheme scheme;
      private Switcher owner;

      public virtual void setControlModel(DataSet model)
      {
        this.model = model;
        if (model != null)
          model.addListener(new Switcher.ColorScheme.SchemeListener(this));
        this.applyScheme();
      }

      /// <summary>
      /// With no values the scheme is greyscale, and one value means black to that colour. Only a
      /// changed scheme is applied: the old one is unmarked, the new one marked, and each screen or
      /// virtual site switched to it.
      /// </summary>
      public virtual void applyScheme()
      {
        ScreenDisplay.Scheme scheme = ScreenDisplay.Scheme.Greyscale;
        string[] strArray = new string[0];
        if (this.model != null && this.model.contains(1074221060))
          strArray = (string[]) this.model.get(1074221060).toArray();
        if (strArray.Length > 0)
        {
          if (strArray.Length == 1)
          {
            strArray = new string[2]
            {
              "#000000",
              strArray[0]
            };
          }
          scheme = ScreenDisplay.getInstance(this.owner.connection()).addScheme(strArray);
        }
        if (this.scheme == scheme)
          return;
        ScreenDisplay instance = ScreenDisplay.getInstance(this.owner.connection());
        instance.unmark(this.scheme);
        this.scheme = scheme;
        instance.mark(this.scheme);
        for (int index = 0; index < this.owner.sites.Length; ++index)
        {
          if (this.owner.sites[index] is ScreenWindow)
            ((ScreenWindow) this.owner.sites[index]).setScheme(this.scheme);
          else if (this.owner.sites[index] is VirtualWindow)
            ((VirtualWindow) this.owner.sites[index]).setScheme(this.scheme);
        }
      }

      public ColorScheme(Switcher a)
      {
        this.owner = a;
        this.scheme = null;
      }

      public class SchemeListener : StateChangeListener
      {
        private Switcher.ColorScheme owner;

        /// <summary>
        /// Reapplies the scheme at most once per event, when attribute 1074221060 changed.
        /// </summary>
        public virtual void occurred(Object source, StateChangeEvent e)
        {
          for (int index = 0; index < e.size(); ++index)
          {
            StateChange stateChange = e.get(index);
            if (stateChange is AttributeStateChange && Switcher.ColorScheme.tag == ((AttributeStateChange) stateChange).tag())
            {
              this.owner.applyScheme();
              break;
            }
          }
        }

        public SchemeListener(Switcher.ColorScheme a)
        {
          this.owner = a;
        }
      }
    }

    public class BenignWarningFilter : Proxy.ErrorHandler
    {
      /// <summary>
      /// Reports errors with major codes 201, 203 and 204 as handled.
      /// </summary>
      public virtual bool handled(Proxy.Error e)
      {
        int major = e.getMajor();
        return major == 204 || major == 201 || major == 203;
      }
    }

    public class PositionListener : Proxy.Listener
    {
      private Switcher owner;

      /// <summary>
      /// Passes the multiplexor's current state name to onPositionSet.
      /// </summary>
      public virtual void occurred(Proxy.Message m)
      {
        Multiplexor.PositionEvent positionEvent = (Multiplexor.PositionEvent) m;
        this.owner.onPositionSet(new Integer(positionEvent.current));
      }

      public PositionListener(Switcher a)
      {
        this.owner = a;
      }
    }

    public class ControlModelListener : StateChangeListener
    {
      private Switcher owner;

      /// <summary>
      /// Attribute 1074221569 selects the fusion operation (empty when absent), and attribute
      /// 1074221570 lists the pins in order. Aspect 2 carries suggested state names and is applied
      /// only under a master and while the sentry is not recursive, so the write made by
      /// defineAllStates is skipped.
      /// </summary>
      public virtual void occurred(Object source, StateChangeEvent e)
      {
        for (int index = 0; index < e.size(); ++index)
        {
          StateChange stateChange = e.get(index);
          if (stateChange is AttributeStateChange)
          {
            int tag = ((AttributeStateChange) stateChange).tag();
            switch (tag)
            {
              case 1074221569:
                this.owner.fus.setOperation((string) this.owner.sentry.getDataSet().getAt(tag, 0, (Object) ""));
                break;
              case 1074221570:
                this.owner.updatePins(Switcher.ResetReason.PinsChanged);
                break;
            }
          }
          else if (stateChange is AspectStateChange)
          {
            int tag = ((AspectStateChange) stateChange).tag();
            if (tag != 2 || !this.owner.synchro.isSynchronized() || this.owner.sentry.isRecursive())
              continue;
            this.owner.synchro.setSuggestedStateNames((int[]) this.owner.sentry.getDataSet().aspects(this.owner.context()).get(tag));
          }
        }
      }

      public ControlModelListener(Switcher a)
      {
        this.owner = a;
      }
    }
  }
}
