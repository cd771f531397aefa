/*
 * Maps mouse and keyboard input on a viewer to named interaction modes, which are described as
 * data sets in an interactor model, and calls subclass callbacks for each phase of the matched
 * mode. configureEvents compiles the textual event specs of each phase into _Event signatures,
 * stored as aspects on the phase data sets. isEventMatch later compares live events against those
 * signatures. For each input event, solicit runs a CandidateSeeker traversal to find enabled modes
 * whose start phase matches, orders them by priority, and writes the chosen name into the model as
 * the current mode. activate then matches the same event against the phases or steps of that
 * current mode. Step modes keep their progress in aspects under the interactor's bound context,
 * and structural edits to the model clear the current mode and rerun the reconfigure traversal.
 */
namespace lornevia.imaging.viewer
{

/// <summary> This is the overall interactor base class.  It defines the interface,
/// event mapping machinery and provides some default behavior.
/// </summary>

[com.ms.vjsharp.cor.JavaInterfaces("4;lornevia/core/Actor;lornevia/core/Attachable;lornevia/imaging/viewer/Interactor;lornevia/imaging/viewer/InteractorService;")]
public abstract partial class KernelInteractor : lornevia.core.Actor, lornevia.core.Attachable, Interactor, InteractorService
{
	/// <summary>
	/// Holds the interactor model. It admits only the data sets that ModelQualifier accepts and
	/// reports changes to ModelChangeListener; both are wired in the constructor before any model
	/// is set.
	/// </summary>
	private readonly lornevia.data.model.DataDomainSentry model;
	/// <summary>
	/// Name under which the shared KernelContext is bound in ContextBroker when an interactor is
	/// built without an explicit context.
	/// </summary>
	public const  System.String KERNEL_CONTEXT = "lornevia.imaging.reserved.kernel.context";
	/// <summary>
	/// One context instance shared by every interactor that falls back to KERNEL_CONTEXT. It is
	/// bound only when nothing is bound under that name yet, so a binding made elsewhere first is
	/// kept.
	/// </summary>
	private static lornevia.data.model.Context _context = new KernelInteractor.KernelContext();
    /// <summary>
    /// Context this interactor was bound to. It is passed to every aspects() call, so the compiled
    /// phase events and the step progress of modes are kept under this context.
    /// </summary>
    private readonly lornevia.data.model.Context context;
	/// <summary>
	/// Viewer and event of the latest solicit or activate call. Both methods overwrite them before
	/// doing anything else, and getViewer, getEvent, activeCell and currency read them afterwards.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
    public Viewer m_viewer;
	[com.ms.vjsharp.cor.JavaFlags(4)]
    public lornevia.imaging.viewer.events.Event m_event;
    /// <summary>
    /// Mode chosen by the last solicit call, or null when no candidate start phase matched.
    /// </summary>
    private System.String m_candidateMode;
    /// <summary>
    /// True while the whole model is being traversed by the reconfigure handler. onModelChanged
    /// returns at once while it is set, so the changes made by that traversal cannot start a second
    /// traversal.
    /// </summary>
    private bool reconfiguring;
	
	/// <summary> Declaration of the universal phases (start, stop, continue)</summary>
	[com.ms.vjsharp.cor.JavaFlags(28)]
    public const  System.String START = "#start";
	/// <summary>
	/// The three phase names shared by all modes. activate compares them with each phase's name
	/// ignoring case, while getPhase, used by configureEvents and the step handling, compares names
	/// exactly.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(28)]
    public const  System.String STOP = "#stop";
	[com.ms.vjsharp.cor.JavaFlags(28)]
    public const  System.String CONTINUE = "#continue";

    /// <summary>
    /// Prefixes that classify the arguments of an event spec: MouseButtons tokens name the pressed
    /// button or held buttons, and Keys tokens name keys or modifiers.
    /// </summary>
    private const System.String MOUSE_PREFIX = "MouseButtons.";
    private const System.String KEY_PREFIX = "Keys.";
    /// <summary>
    /// Map from mode name to priority, filled by CandidateSeeker during getModeCandidates. A new
    /// map replaces it on each call, so candidates never carry over between events.
    /// </summary>
    private java.util.HashMap modeCandidates;
	
	/// <summary> Workspace for matched event checking on model</summary>

	private static KernelInteractor.EventArgsDict s_dictionary = new KernelInteractor.EventArgsDict();
	
	/// <summary> The cache of the default interactor model definition</summary>
	private static readonly lornevia.data.model.DataSet _template = lornevia.util.LocaleResourceManager.getTemplate(java.lang.Class.FromType(typeof(KernelInteractor)), "Interactor.model", "Interactor.graft", "interactor.xml");
    /// <summary>
    /// Value activate returns when the event matched no phase of the current mode, or when no
    /// current mode applies.
    /// </summary>
    private bool requireExclusive = false; // By default, not to exclusively consume the event(s)

    /// <summary> Flags on how to jump in the infoset</summary>
	private const int ACTIVE_IMAGES = 0;
	/// <summary>
	/// Selectors passed to activeDataObjects to ask for the images or the presentations of a cell.
	/// </summary>
	private const int ACTIVE_PRESENTATIONS = 1;
	
	/// <summary> Handler to keep master mode in sync with the model</summary>

    private lornevia.data.model.DataEntity.TraverseHandler reconfigure;

    /// <summary>
    /// Syntax of a repeating step token, parsed in advanceStepRunQueue. The token is split on "*",
    /// and each part wrapped in parentheses is split on commas, so "*(a,b,c)" yields the sub-steps
    /// a, b and c.
    /// </summary>
    private const System.String GROUP_START = "(";
    private const System.String GROUP_END = ")";
    private const System.String SEPERATOR = ",";
    private const System.String MULTIPLY = "*";
    /// <summary>
    /// Traversal handlers built in the constructor: reconfigure is run over the whole model by
    /// setModel and onModelChanged, seeker by getModeCandidates with the current event passed as
    /// relay.
    /// </summary>
    private lornevia.data.model.DataEntity.TraverseHandler seeker;

    /// <summary>
    /// Looks the logger up by name on every call instead of keeping a reference.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(12)]
    public static lornevia.util.Logger logger()
	{
		lornevia.util.Logger _logger = lornevia.util.Logger.getLogger("lornevia.imaging.interactor");
        
		return _logger;
	}
	
	/// <summary> Creates a new instance of <code>KernelInteractor</code>.</summary>
	public KernelInteractor():this(null)
	{
	}
	
	/// <summary> Creates a new instance of <code>KernelInteractor</code> with an explicit
	/// context.
	/// 
	/// </summary>
	/// <param name="strContext">the infospace context
	/// </param>
	public KernelInteractor(System.String strContext)
	{
        // Both handlers keep a reference back to this interactor and are created before the model
        // sentry, which setModel and getModeCandidates later hand them to.
        reconfigure = new KernelInteractor.ReconfigureHandler(this);
        seeker = new KernelInteractor.CandidateSeeker(this);
		
		// Without an explicit context the shared KernelContext is used. The lock on the class
		// object makes the isBound check and the binding one step, so concurrent constructors
		// cannot both bind it.
		if (strContext == null)
		{
			strContext = KERNEL_CONTEXT;
			lock (java.lang.Class.FromType(typeof(KernelInteractor)))
			{
				if (!lornevia.core.ContextBroker.isBound(KERNEL_CONTEXT))
				{
					lornevia.core.ContextBroker.supersede(KERNEL_CONTEXT, _context);
				}
			}
		}
		
		// The object bound under that name must be a Context; any other type fails this cast.
		this.context = (lornevia.data.model.Context) lornevia.core.ContextBroker.bindToObject(strContext);
		
		// The sentry exists before any model is set, so getModel returns whatever an empty sentry
		// reports until setModel runs.
		model = new lornevia.data.model.DataDomainSentry(new KernelInteractor.ModelQualifier(this));
		model.addListener(new KernelInteractor.ModelChangeListener(this));
        model.setRecursive(false);
	}
	
	/// <summary> Get the model of the interactor.</summary>
	
	public virtual lornevia.data.model.DataSet getModel()
	{
		// Returns the data set held by the sentry; after setModel this is the result of complete()
		// on the input.
		return model.getDataSet();
	}
	
	/// <summary> Provides access to the interactor data model.
	/// 
	/// </summary>
	/// <returns> the interactor data model
	/// </returns>
	public virtual lornevia.data.model.DataSet ControlModel
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return getModel();
		}
		
	}
	/// <summary> Set the model of the interactor.</summary>
	/// <param name="inputModel">setting the new model instance</param>
	public virtual void  setModel(lornevia.data.model.DataSet inputModel)
	{
		// Handing in the instance already held is a no-op, so no reconfiguration happens and the
		// current mode is kept.
		lornevia.data.model.DataSet oldModel = getModel();
		
		if (oldModel == inputModel)
		{
			return ;
		}
		
		// rebuild the domain model sentry
		if (oldModel != null)
		{
			// The old data set is detached before the new one is handed over; a null input
			// therefore leaves the sentry empty.
			model.setDataSet(null);
		}
        if (inputModel != null)
        {
            // The subclass hook complete() runs first, so the reconfigure traversal sees the
            // completed model. The flag keeps onModelChanged from reacting to the changes that
            // traversal makes.
            model.setDataSet(complete(inputModel));
            reconfiguring = true;
            model.getDataSet().traverse(reconfigure, null);
            reconfiguring = false;
        }
	}
	
	/// <summary> Completion of the interactor model based on interactor template; an interactor
	/// without a template of its own takes the model as it is.</summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual lornevia.data.model.DataSet complete(lornevia.data.model.DataSet model) { return model; }

	/// <summary> Performs the given phase of the given mode.</summary>
	[com.ms.vjsharp.cor.JavaFlags(1028)]
	public abstract bool action(System.String mode, System.String phase);

	/// <summary>
	/// Pin attachment and detachment need no work at this level.
	/// </summary>
	public virtual void  attached(lornevia.core.Pin pin)
	{
		return ;
	}

	public virtual void  detached(lornevia.core.Pin pin)
	{
		return ;
	}
	
	/// <summary> Solicit all the candidate modes, and check whether variant of zooming should take place</summary>
	/// <param name="e">event based on which we compute all the candidates</param>
	/// <returns> true to proceed
	/// </returns>
	public virtual bool solicit(lornevia.imaging.viewer.events.Event e)
	{
		// save the given event in the interactor
		m_event = e;
		// The viewer is taken from the event's cell, so the event must carry a cell.
		m_viewer = e.cell().getViewer();
		
		// the result of candidate mode being elicited
		m_candidateMode = null;
		
		// retrieve the candidate mode first; if the candidate mode is not found in
		// the specified viewer, the latter will proceed to search the mode using
		// the list of viewers which it belongs to
		System.String[] candidates = getModeCandidates(e);
        // Candidates arrive sorted by descending priority. solicit(String[]) picks one, by default
        // the first, and that name is written into the model as the current mode for activate to
        // use.
        if (candidates != null && candidates.Length > 0)
        {
		    m_candidateMode = solicit(candidates);
		    if (m_candidateMode != null)
		    {
			    setCurrentMode(m_candidateMode);
                return true;
            }
        }
		
		// When no start phase matches, the current mode in the model is left as it was and false
		// is returned.
		return false;
	}
	
	/// <summary> Cancel the transaction</summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual bool cancelTransaction()
	{
        // Without a viewer from an earlier solicit or activate nothing is sent, yet true is still
        // returned.
        if (m_viewer != null)
        {
            // The manager is reached through the first pin of the viewer's
            // "#InteractorManagerPort". The current mode is cleared before the action event is
            // handed to the manager.
            InteractorManager port = (InteractorManager) getViewer().port("#InteractorManagerPort").pin(0).wire();

            // mode event associated with viewer and not with a specific cell/image
		    lornevia.imaging.viewer.events.ActionEvent actionEvent = lornevia.imaging.viewer.events.EventCache.getNewActionEvent(6, activeCell(), this);
		    // reset the current mode
		    setCurrentMode("");

		    // send event to manager to verify that no interactors want the event
		    port.handleEvent(actionEvent);

	    }
		return true;
	}
	
	/// <summary> Set whether exclusive mode must be used.</summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual void  setExclusive(bool enable)
	{
		requireExclusive = enable;
	}
	
	/// <summary> Get whether exclusive mode is used.
	/// 
	/// </summary>
	/// <returns> true to use exclusive mode
	/// </returns>
	public virtual bool getExclusive()
	{
		return requireExclusive;
	}
	
	/// <summary> Activate both sub-methods and event proceed interactor</summary>
	public virtual bool activate(lornevia.imaging.viewer.events.Event e)
	{
		// save the given event in the interactor
		m_event = e;
		// As in solicit, the event and its viewer are stored first, so the callbacks run below can
		// read them through getEvent and getViewer.
		m_viewer = e.cell().getViewer();
		
		// extract the mode models with the viable mode name
		System.String curr = getCurrentMode();
		// Null means that no current mode was ever set. An empty name set by a reset goes on, but
		// it matches only a mode whose name is empty.
		if (curr != null)
		{

            // get the mode and the event
            lornevia.data.model.DataSet modeDS = getModel().getDataSetAt(Model.interactorModel, 0);
            // Only the first interactor model data set is consulted. An enabled value of "n", in
            // any case, on it disables the whole interactor, and activate then returns
            // requireExclusive.
            if (modeDS != null && modeDS.contains(Model.InteractorModel.mode))
            {
                if (!modeDS.contains(Model.InteractorModel.enabled) || !string.Equals(modeDS.getStringAt(Model.InteractorModel.enabled, 0, ""), "n", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Modes are scanned in model order and disabled ones are skipped. The first
                    // enabled mode whose name equals the current mode, ignoring case, decides the
                    // outcome.
                    for (int i = 0; i < modeDS.sizeOf(Model.InteractorModel.mode); i++)
                    {

                        // query current mode only
                        lornevia.data.model.DataSet candidateDS = modeDS.getDataSetAt(Model.InteractorModel.mode, i);
                        if (candidateDS.contains(Model.Mode.enabled) && string.Equals(candidateDS.getStringAt(Model.Mode.enabled, 0, ""), "n", System.StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }

                        System.String name = candidateDS.getStringAt(Model.Mode.name, 0, "");
                        if (string.Equals(curr, name, System.StringComparison.OrdinalIgnoreCase))
                        {
                            // Phase-based mode. Phases are tried in model order, and the first
                            // whose compiled events match the event is run. Its name selects the
                            // callback; for example, a matched "#start" phase calls action(name,
                            // "#start"), and any other name is passed through as the phase.
                            if (candidateDS.contains(Model.Mode.phase))
                            {

                                // pattern: e  ( -> c )+ ( -> s )
                                for (int j = 0; j < candidateDS.sizeOf(Model.Mode.phase); j++)
                                {
                                    lornevia.data.model.DataSet psDS = candidateDS.getDataSetAt(Model.Mode.phase, j);
                                    if (isEventMatch(psDS, e))
                                    {
                                        System.String strEvent = psDS.getStringAt(Model.Phase.name, 0, "");
                                        if (string.Equals(strEvent, START, System.StringComparison.OrdinalIgnoreCase))
                                        {
                                            return action(name, START);
                                        }
                                        else if (string.Equals(strEvent, STOP, System.StringComparison.OrdinalIgnoreCase))
                                        {
                                            // A failing stop callback also clears the current mode
                                            // to an empty name, so later events no longer continue
                                            // this mode until a new one is set.
                                            if (!action(name, STOP))
                                            {
                                                this.setCurrentMode("");
                                                return false;
                                            }
                                            return true;
                                        }
                                        else
                                        {
                                            return action(name, strEvent);
                                        }
                                    }
                                }
                                // The current mode was found but none of its phases matched, so
                                // the scan ends and requireExclusive is returned.
                                break;
                            }
                            else if (candidateDS.contains(Model.Mode.step))
                            {
                                // Step-based mode. advance records whether the step sequence may
                                // go on; any false result clears the mode's step progress before
                                // it is returned.
                                bool advance = true;
                                // getNextStep picks the step to act on, and name1, its name, is
                                // passed as the step argument of the three-argument action.
                                lornevia.data.model.DataSet nextStepDS = this.getNextStep(candidateDS);
                                System.String name1 = nextStepDS != null ? nextStepDS.getStringAt(Model.Step.name, 0, null) : null;
                                if (nextStepDS != null)
                                {
                                    if (nextStepDS.contains(Model.Step.phase))
                                    {
                                        // A matching start phase calls action(mode, step,
                                        // "#start"). Its result gates the continue and stop
                                        // handling of this same event, and a start phase that does
                                        // not match leaves advance true.
                                        if (isEventMatch(getPhase(nextStepDS, START), e))
                                        {
                                            advance = action(name, name1, START);
                                        }
                                        if (advance)
                                        {
                                            // Start and stop are skipped here. Only the first
                                            // other phase that matches is run, and its callback
                                            // result replaces advance.
                                            for (int j = 0; j < nextStepDS.sizeOf(Model.Step.phase); j++)
                                            {
                                                lornevia.data.model.DataSet psDS = nextStepDS.getDataSetAt(Model.Step.phase, j);
                                                System.String ph = psDS.getStringAt(Model.Phase.name, 0, "");
                                                if (string.Equals(ph, START, System.StringComparison.OrdinalIgnoreCase) || string.Equals(ph, STOP, System.StringComparison.OrdinalIgnoreCase))
                                                {
                                                    continue;
                                                }

                                                if (isEventMatch(psDS, e))
                                                {
                                                    advance = action(name, name1, ph);
                                                    break;
                                                }
                                            }
                                        }
                                        // A matching stop phase ends the step. The stop callback
                                        // runs, and the run queue moves on through
                                        // advanceStepRunQueue whatever the callback returned.
                                        if (advance && isEventMatch(getPhase(nextStepDS, STOP), e))
                                        {
                                            advance = action(name, name1, STOP);
                                            // consumed defaults to "y". With "n" the stop phase
                                            // does not use up the event: when the stop callback
                                            // succeeded, the same event is fed to activate again
                                            // so the following step can react to it.
                                            bool phaseConsumed = string.Equals(getPhase(nextStepDS, STOP).getStringAt(Model.Phase.consumed, 0, "y"), "y", System.StringComparison.OrdinalIgnoreCase);
                                            advanceStepRunQueue(candidateDS);
                                            if (!phaseConsumed)
                                            {
                                                if (advance)
                                                {
                                                    activate(e);
                                                }
                                            }
                                        }

                                    }
                                }
                                else
                                {
                                    // Without a next step the sequence cannot go on, which resets
                                    // the mode below.
                                    advance = false;
                                }
                                if (!advance)
                                {
                                    // Clears the run queue, next step and repetition aspects, so
                                    // the next advanceStepRunQueue call refills the run queue from
                                    // the stored step tokens.
                                    resetMultiStepMode(candidateDS);
                                }
                                // For a step mode the step outcome is returned directly;
                                // requireExclusive is not consulted on this path.
                                return advance;
                            }
                        }
                    }
                }
            }
			
		}
		
		// Reached when there is no current mode, the interactor model is missing or disabled, no
		// enabled mode has the current name, or a phase mode matched no phase.
		return requireExclusive;
	}

	/// <summary>
	/// Returns the cursor attribute of the first mode whose name equals the current mode, ignoring
	/// case. Unlike activate, it does not look at enabled flags. A missing or empty cursor yields
	/// null.
	/// </summary>
	public virtual System.String queryCursor(lornevia.imaging.viewer.events.Event e)
	{
		System.String cursor = null;
		System.String curr = getCurrentMode();
		if (curr != null)
		{
			lornevia.data.model.DataSet modeDS = getModel().getDataSetAt(Model.interactorModel, 0);
			if (modeDS != null && modeDS.contains(Model.InteractorModel.mode))
			{
				for (int i = 0; i < modeDS.sizeOf(Model.InteractorModel.mode); i++)
				{
					lornevia.data.model.DataSet candidateDS = modeDS.getDataSetAt(Model.InteractorModel.mode, i);
					System.String name = candidateDS.getStringAt(Model.Mode.name, 0, "");
					if (string.Equals(curr, name, System.StringComparison.OrdinalIgnoreCase))
					{
						cursor = candidateDS.getStringAt(Model.Mode.cursor, 0, "");
						break;
					}
				}
			}
		}
		if (cursor != null && cursor.Length == 0)
		{
			cursor = null;
		}
		return cursor;
	}



    /// <summary>Provides access to the current <code>Viewer</code>.
    /// 
    /// </summary>
    /// <returns> the current <code>Viewer</code> instance
    /// </returns>
    public virtual Viewer getViewer()
	{
		// Null until solicit or activate has stored an event.
		return m_viewer;
	}
	
	/// <summary>Provides access to the current <code>Viewer</code>.
	/// 
	/// </summary>
	/// <returns> the current <code>Viewer</code> instance
	/// </returns>
	public virtual Viewer Viewer
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return getViewer();
		}
		
	}
	/// <summary> Provides access to the current event. </summary>
	public virtual lornevia.imaging.viewer.events.Event getEvent()
	{
		// Null until solicit or activate has stored an event.
		return m_event;
	}
	
	/// <summary> Provides access to the current event.</summary>
	public virtual lornevia.imaging.viewer.events.Event Event
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return getEvent();
		}
		
	}
	/// <summary> Provides access to the current active <code>DataNode</code>.
	/// 
	/// </summary>
	/// <returns> the current <code>DataNode</code> instance
	/// </returns>

	public virtual lornevia.data.model.DataNode image()
	{
		// First element of images(), or null when the array is empty.
		lornevia.data.model.DataNode[] od = images();
		return od.Length <= 0 ? null : od[0];
	}
	
	/// <summary> Provides access to the current active <code>DataNode</code>.
	/// 
	/// </summary>
	/// <returns> the current <code>DataNode</code> instance
	/// </returns>
	public virtual lornevia.data.model.DataNode Image
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return image();
		}
		
	}
	/// <summary>
	/// Same as image() but for the given cell instead of the active one.
	/// </summary>
	public virtual lornevia.data.model.DataNode image(Viewer.Cell cell)
	{
		lornevia.data.model.DataNode[] od = images(cell);
		return od.Length <= 0 ? null : od[0];
	}

	/// <summary>
	/// First active presentation, or null when there is none; the overload below does the same for
	/// a given cell.
	/// </summary>
	public virtual lornevia.data.model.DataNode presentation()
	{
		lornevia.data.model.DataNode[] pd = presentations();
		return pd.Length <= 0 ? null : pd[0];
	}
	public virtual lornevia.data.model.DataNode Presentation
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return presentation();
		}
		
	}
	public virtual lornevia.data.model.DataNode presentation(Viewer.Cell cell)
	{
		lornevia.data.model.DataNode[] pd = presentations(cell);
		return pd.Length <= 0 ? null : pd[0];
	}

	/// <summary>
	/// ACTIVE_IMAGES and ACTIVE_PRESENTATIONS select the kind of data. The forms without a cell
	/// resolve it through activeCell, so they depend on the last stored event and viewer.
	/// </summary>
	public virtual lornevia.data.model.DataNode[] images()
	{
		return activeDataObjects(ACTIVE_IMAGES);
	}
	
	public virtual lornevia.data.model.DataNode[] Images
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return images();
		}
		
	}
	public virtual lornevia.data.model.DataNode[] images(Viewer.Cell cell)
	{
		return activeDataObjects(cell, ACTIVE_IMAGES);
	}

	public virtual lornevia.data.model.DataNode[] presentations()
	{
		return activeDataObjects(ACTIVE_PRESENTATIONS);
	}
	
	public virtual lornevia.data.model.DataNode[] Presentations
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return presentations();
		}
		
	}
	public virtual lornevia.data.model.DataNode[] presentations(Viewer.Cell cell)
	{
		return activeDataObjects(cell, ACTIVE_PRESENTATIONS);
	}

	/// <summary>
	/// Default choice among the priority-sorted candidates: the first, which has the highest
	/// priority. Null or empty input yields null. Subclasses may override it to pick another
	/// candidate.
	/// </summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual System.String solicit(System.String[] candidates)
	{
		System.String candidate = null;
		if (candidates != null && candidates.Length > 0)
		{
			candidate = candidates[0];
		}
		return candidate;
	}
	
	/// <summary> Provides an overrideable method for supplying feedback.</summary>
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual bool action(System.String mode, System.String step, System.String phase)
	{
		// do nothing
		return true;
	}
	
	/// <summary> Provides access to the current active <code>DataSet</code> viewer currency.
	/// 
	/// </summary>
	/// <returns> the viewer currency <code>DataSet</code> instance
	/// </returns>
	private lornevia.data.model.DataSet currency()
	{
        // The viewer model's attribute at that tag must be a DataSet or absent. An absent
        // attribute, a missing viewer model or a missing viewer all yield null.
        if (m_viewer != null)
        {
            lornevia.data.model.DataSet port = this.m_viewer.getModel();
            return port == null ? null : (lornevia.data.model.DataSet)port.getAt(1074221314, 0, null);
        }
        return null;
	}
	
	public virtual lornevia.data.model.DataSet Currency
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return currency();
		}
		
	}

	/// <summary> Provides access to the current active <code>Cell</code> of the viewer
	/// 
	/// </summary>
	/// <returns> the viewer active cell <code>Cell</code> instance
	/// </returns>
	
	private Viewer.Cell activeCell()
	{
		// The event's own cell is used when it has one. Only otherwise is the cell index read from
		// the currency data set, and a negative index leaves the result null.
		Viewer.Cell cell = null;
		if (m_event != null)
		{
			cell = m_event.cell();
		}
		if (cell == null && m_viewer != null && currency() != null)
		{
			// check whether the event contains cell field; if not, resolve it
			// from currency model
			int index = currency().getIntAt(1074221068, 0);
			if (index >= 0)
			{
				cell = m_viewer.cell(index);
			}
		}
		return cell;
	}
	
	public virtual Viewer.Cell ActiveCell
	{
		[com.ms.vjsharp.cor.JavaFlags(0)]
		get
		{
			return activeCell();
		}
		
	}

	/// <summary> Provides access the current active <code>DataNode</code> data of the
	/// specified type 
	/// 
	/// </summary>
	/// <returns> the <code>DataNode</code> instance
	/// </returns>
	private lornevia.data.model.DataNode[] activeDataObjects(int type)
	{
		// Resolves the active cell first, so the result follows the last stored event and viewer.
		return activeDataObjects(activeCell(), type);
	}
	
	/// <summary> Look through the model for changes</summary>
	private void  onModelChanged(lornevia.data.model.DataSet ds, lornevia.data.model.StateChangeEvent e)
	{
		// we don't need to reconfigure the everything if model is
		// reconfigured.  Our purpose is to keep the master mode in
		// sync with the model
		if (reconfiguring)
		{
			return ;
		}

        // Each change is examined in turn. A current-mode change ends the scan without
        // reconfiguring. Structural tags (interactor model, modes, phases, steps, step
        // expression), name or event edits inside a Phase data set, and any edit inside a Step
        // data set trigger one full reconfiguration. The data set name check is needed because
        // Phase.name shares its tag with Mode.name. Anything else is skipped.
        for (int i = 0; i < e.size(); i++)
        {
            if (e.get(i) is lornevia.data.model.AttributeStateChange)
            {
                lornevia.data.model.AttributeStateChange ac = (lornevia.data.model.AttributeStateChange) e.get(i);

			    // we don't care about auxilary items
                int tag = ac.tag();
			    if (tag == Model.InteractorModel.currentMode)
                {
                    break;
                }
                else if (tag == Model.interactorModel ||
				         tag == Model.InteractorModel.mode ||
                         tag == Model.Mode.phase ||
                         tag == Model.Mode.step ||
                         tag == Model.Mode.stepExpression)
                {
                }
                else if ((string.Equals(ds.name(), Model.Phase.Name, System.StringComparison.OrdinalIgnoreCase) && (
                        tag == Model.Phase.name ||
                        tag == Model.Phase.@event)) ||
                        string.Equals(ds.name(), Model.Step.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                }
                else { continue; }

                // The current mode is cleared first, so an interaction in progress is dropped when
                // its definition changes. The flag keeps the traversal's own changes from
                // re-entering this method.
                if (model != null)
                {
                    reconfiguring = true;
                    this.setCurrentMode("");
                    model.getDataSet().traverse(reconfigure, null);
                    reconfiguring = false;
                    break;
                }
            }
        }
    }
	
	/// <summary> Add the phase composite structure to the input DataSet.</summary>
	private lornevia.data.model.DataSet addPhase(lornevia.data.model.DataSet ds, System.String name)
	{
		// Returns the existing phase of that name when present. Otherwise a new Phase data set
		// from the interactor infoset is appended to the mode's phase list, or starts that list,
		// and is given the name. When the infoset has no Phase definition, null is returned.
		lornevia.data.model.DataSet phaseDSp = getPhase(ds, name);
		if (phaseDSp == null)
		{
			// grab the phase instance here
			lornevia.data.model.Infoset infoset = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(Infoset.prefix);
			lornevia.data.model.DataSetDefinition phaseDef = infoset.getDataSetDefinition(Infoset.phaseDataSet);
			if (phaseDef != null)
			{
				phaseDSp = new lornevia.data.model.DataSet(phaseDef);
				if (ds.contains(Model.Mode.phase))
				{
					ds.add(Model.Mode.phase, phaseDSp);
				}
				else
				{
					ds.set(Model.Mode.phase, phaseDSp);
				}
				phaseDSp.setAt(Model.Phase.name, 0, name);
			}
		}
		return phaseDSp;
	}

	private lornevia.data.model.DataSet getPhase(lornevia.data.model.DataSet ds, System.String name)
	{
		lornevia.data.model.DataSet match = null;
        // Mode.phase and Step.phase share one tag, so this search works on both mode and step data
        // sets. Names compare exactly, the first phase with the name wins, and null means no phase
        // has it.
        lornevia.data.model.DataSet[] phases = (lornevia.data.model.DataSet[]) ds.get(Model.Mode.phase).toArray();
        for (int i = 0; i < phases.Length; i++)
        {
			if (name.Equals(phases[i].getStringAt(Model.Phase.name, 0, "")))
			{
				match = phases[i];
				break;
			}
		}
		return match;
	}
	
	/// <summary> 
	/// <p>Advance the queued runnable steps in a batch and returns the next step
	/// token to be executed next.  If the runnable combination contains repeating
	/// item such as (*1, *2, *3), this function will iterate through all the items
	/// and return each item in turn as the advancing command is invoked.
	/// <p>In a step such as (*1, *2, *3), the function resets the queue after
	/// all the substeps (1, 2, 3) contained by the repeating item (*123) have been
	/// exhaust.  (*123) will act as a substep multiplier for both the consequential
	/// different token.
	/// </summary>
	/// <param name="mode">the mode object
	/// </param>
	private System.String advanceStepRunQueue(lornevia.data.model.DataSet mode)
	{
		// A mode with an explicit nextStep attribute bypasses the queue entirely and gets null.
		System.String next = null;
		if (mode.contains(Model.Mode.nextStep))
		{
			return null;
		}
		
		// Step tokens are built lazily by setupSteps on first use and kept in STEP_QUEUE. Null
		// tokens mean there is nothing to run, and null is returned.
		if (!mode.aspects(context).contains(InteractorContext.STEP_QUEUE))
		{
            setupSteps(mode);
		}

		java.util.ArrayList tokens = (java.util.ArrayList) mode.aspects(context).get(InteractorContext.STEP_QUEUE);
		if (tokens == null)
		{
			return null;
		}
		
		java.util.ArrayList queued = (java.util.ArrayList) mode.aspects(context).get(InteractorContext.STEP_RUN_QUEUE);
		
		// if the queue is not specified, we duplicate the steps so it can be
		// advanced
		if (queued == null || queued.size() == 0)
		{
			// An absent or drained run queue is refilled from STEP_QUEUE through MemberwiseClone,
			// so the token sequence starts over from its first token.
			queued = (java.util.ArrayList) tokens.MemberwiseClone();
		}
		
		// let's go!
		if (queued != null && queued.size() > 0)
		{
			// note that the elements are dequeued in all cases
			System.String token = ((System.String) queued.get(0)).ToString();
			// The head token is trimmed only for the repeat test and the sub-step parse; a plain
			// token is returned untrimmed.
			System.String next1 = token.Trim();
			
			// handle repeating item
			if (isRepeatingItem(next1))
			{
				// see whether we have already have an item queue
				java.util.ArrayList repeated = (java.util.ArrayList) mode.aspects(context).get(InteractorContext.REPEATING_STEP);
				// A repeating token stays at the head of the run queue and is never removed. Its
				// sub-steps are parsed once into REPEATING_STEP and then cycled through. Trace for
				// "*(a,b,c)": splitting on "*" leaves "(a,b,c)", whose comma-separated parts give
				// [a, b, c].
				if (repeated == null || repeated.size() == 0)
				{
					repeated = new java.util.ArrayList();
					
					// parse the repeating item =>
					//		"(s1,s2,s3, ...)" : step
					//      "sn*sn+1": single step
					lornevia.util.Tokenizer tk = new lornevia.util.Tokenizer(next1, MULTIPLY, false);
					while (tk.hasMoreTokens())
					{
						System.String singleton = tk.nextToken();
						System.String step = singleton.Trim();
						if (step.StartsWith(GROUP_START) && step.EndsWith(GROUP_END))
						{
							System.String items = step.Substring(1, step.Length - 2);
							lornevia.util.Tokenizer itk = new lornevia.util.Tokenizer(items, SEPERATOR, false);
							while (itk.hasMoreTokens())
							{
								System.String subtoken = itk.nextToken();
								repeated.add(subtoken.Trim());
							}
						}
					}
					mode.aspects(context).set(InteractorContext.REPEATING_STEP, repeated);
				}
				
				// grab the step multiplier (yeah, it's a hack which rely heavily on
				// implicit sequencing assumption :-), the repeating item always
				// starts with KernelInteractor.STEP_RUN_QUEUE
				java.lang.Integer repetition = (java.lang.Integer) mode.aspects(context).get(InteractorContext.SUB_STEP);
				// SUB_STEP holds the index last handed out, starting from -1, and wraps to 0 after
				// the last sub-step. With [a, b, c], successive calls return a, b, c, a, and so
				// on.
				if (repetition == null)
				{
					repetition = new java.lang.Integer(-1);
				}
				int m = repetition.intValue();
				++m;
				//traverse the list of items
				if (m == repeated.size())
				{
					m = 0;
				}
				repetition = new java.lang.Integer(m);
				mode.aspects(context).set(InteractorContext.SUB_STEP, repetition);
				
				next = ((System.String) repeated.get(m)).ToString();
			}
			else
			{
				// A plain token is removed from the run queue, so the next call returns the
				// following token.
				next = token;
				
				// note that this item has been dequeued
				queued.remove(0);
			}
			// Both the run queue and the chosen token are written back to the mode; NEXT_STEP
			// holds exactly what this call returns.
			mode.aspects(context).set(InteractorContext.STEP_RUN_QUEUE, queued);
			mode.aspects(context).set(InteractorContext.NEXT_STEP, next);
		}
		return next;
	}

    /// <summary>
    /// A token counts as repeating when it begins or ends with "*", as in "*(a,b)" or "(a,b)*".
    /// Null is not repeating.
    /// </summary>
    private bool isRepeatingItem(System.String value)
	{
		bool result = false;
		if (value != null && (value.StartsWith(MULTIPLY) || value.EndsWith(MULTIPLY)))
		{
			result = true;
			
		}
		return result;
		
	}
	
	/// <summary>
	/// Clears the step progress but keeps STEP_QUEUE and the phase event lists. The next
	/// advanceStepRunQueue call then rebuilds the run queue from the same tokens. Null input is
	/// ignored.
	/// </summary>
	private void  resetMultiStepMode(lornevia.data.model.DataSet mode)
	{
		if (mode != null)
		{
			mode.aspects(context).remove(InteractorContext.NEXT_STEP);
			mode.aspects(context).remove(InteractorContext.STEP_RUN_QUEUE);
			mode.aspects(context).remove(InteractorContext.REPEATING_STEP);
			mode.aspects(context).remove(InteractorContext.SUB_STEP);
		}
	}
	/// <summary>
	/// Compiles the event strings of one phase into _Event signatures stored as its PHASE_EVENT
	/// aspect, which isEventMatch reads. Each string is split on whitespace, "+" and commas. The
	/// first token names the event and the rest name buttons, keys or modifiers, as in
	/// "MouseDown+MouseButtons.Left+Keys.Control". For a start phase, the method also fills the
	/// empty continue and stop phases of the same mode with derived events.
	/// </summary>
	private void  configureEvents(lornevia.data.model.DataSet modeDS, lornevia.data.model.DataSet ds)
	{
        System.String[] evs = null;
        if (ds.contains(Model.Phase.@event))
        {
            evs = (System.String[]) ds.get(Model.Phase.@event).toArray();
            if (evs == null)
            {
                KernelInteractor.logger().error("no events specified for the phase");
                return;
            }
        }

        // A phase without an event attribute gets no PHASE_EVENT aspect from this call, and
        // isEventMatch returns false for it.
        if (evs == null)
        {
            return;
        }
        java.util.ArrayList eventinfos = new java.util.ArrayList();
		// Indexed by EventArgsDict.Group. A flag set here stays set for the rest of this phase's
		// strings, so later start events keep adding derived events to the same continue or stop
		// phase.
		bool[] grouped = new bool[]{false, false, false};
		for (int j = 0; j < evs.Length; j++)
		{
            System.String eventText = evs[j];
			if (eventText.Length == 0)
			{
				continue;
			}
			
			// seperate the event part into individual pieces
			java.util.ArrayList cmds = new java.util.ArrayList();
			lornevia.util.Tokenizer st = new lornevia.util.Tokenizer(eventText, " \n\t+,", false);
			while (st.hasMoreTokens())
			{
				System.String token = st.nextToken();
				cmds.add(token);
			}
			System.String[] cmdarray = (System.String[]) cmds.toArray(new System.String[cmds.size()]);
			// Strings that give no tokens are logged and skipped, and an event name unknown to the
			// dictionary is logged and skipped as well.
			if (cmdarray.Length == 0 || cmdarray[0].Length == 0)
			{
				KernelInteractor.logger().error("Missing event description");
				continue;
			}
			
			// check whether event can be mapped to either mouse or key events
            int typ = s_dictionary.getEventType(cmdarray[0]);
			if (typ == KernelInteractor.EventArgsDict.Type.UNSUPPORTED)
			{
				KernelInteractor.logger().error(" Unsupported event: " + cmdarray[0]);
				continue;
			}
			// A fresh signature has no button, key or modifier yet, and modifier checking switched
			// on.
			KernelInteractor._Event e = new KernelInteractor._Event(this);
			e.sEventName = cmdarray[0];
			e.eventType = typ;
			e.mouseButton = 0;
			e.keyChar = 0;
			e.keyCode = 0;
			e.modifier = 0;
			System.String phaseName = ds.getStringAt(Model.Phase.name, 0, "");
			// Only start phases derive events for the continue and stop phases.
			if (string.Equals(START, phaseName, System.StringComparison.OrdinalIgnoreCase))
			{
				// check for the group info
                for (int g = KernelInteractor.EventArgsDict.Group.CONTINUE; g < KernelInteractor.EventArgsDict.Group.NGROUPS; g++)
				{
					lornevia.data.model.DataSet dset;
					switch (g)
					{
						case KernelInteractor.EventArgsDict.Group.CONTINUE: 
							dset = getPhase(modeDS, KernelInteractor.CONTINUE);
							break;
						
						case KernelInteractor.EventArgsDict.Group.STOP: 
							dset = getPhase(modeDS, STOP);
							break;
						
						default: 
							continue;
						
					}

					// A group phase that had no events when first seen gets the derived event as
					// its whole event list; once grouped, later derived events are appended.
					// Trace: start "MouseDown+MouseButtons.Left+Keys.Control" with empty continue
					// and stop phases gives continue "MouseDrag+MouseButtons.Left+Keys.Control"
					// and stop "MouseUp+MouseButtons.Left+Keys.Control", taken from the
					// association registered for MouseDown.
					System.String[] previous = new System.String[1];
					if (!dset.contains(Model.Phase.@event))
					{
						grouped[g] = true;
					}
					else
					{
						if (grouped[g])
						{
							System.String[] old = (System.String[]) dset.get(Model.Phase.@event).toArray();
							previous = new System.String[old.Length + 1];
							java.lang.System.arraycopy(old, 0, previous, 0, old.Length);
						}
					}
					if (grouped[g])
					{
						System.String flag = s_dictionary.getEventOfGroup(e.sEventName, g);
						for (int y = 1; y < cmdarray.Length; y++)
						{
							flag += "+" + cmdarray[y];
						}
						previous[previous.Length - 1] = flag;
						dset.set(Model.Phase.@event, previous);
					}
				}
			}
			
			// check whether the event token is mouse or keyboard
			if (e.eventType == KernelInteractor.EventArgsDict.Type.MOUSE)
			{
                for (int j1 = 1; j1 < cmdarray.Length; j1++)
				{
                    // The first MouseButtons token sets the pressed button, and each further one
                    // is ORed in as a held-button modifier bit. A token ending in "any", in any
                    // case, makes the signature match any button of that event type and ends
                    // argument parsing.
                    if (cmdarray[j1].StartsWith(MOUSE_PREFIX))
					{
						// exception: handling "Any" event type
						if (cmdarray[j1].ToLower().EndsWith("any"))
						{
							e.isAny = true;
							break;
						}
						if (e.mouseButton == 0)
						{
							e.mouseButton = s_dictionary.getMouseButton(cmdarray[j1]);
						}
						else
						{
							e.modifier |= s_dictionary.getModifier(cmdarray[j1]);
						}
						
						// insert mouse drag if this mouse down is on START phase;
						if (grouped[KernelInteractor.EventArgsDict.Group.CONTINUE] && string.Equals(START, phaseName, System.StringComparison.OrdinalIgnoreCase))
						{
							// For a grouped continue phase, each button token seen once the button
							// is set also adds "MouseDrag+<token>+Keys.Any", a drag that ignores
							// key modifiers. The stop phase gets "MouseUp+<token>+Keys.Any" in the
							// same way below.
							if (e.mouseButton != 0)
							{
								lornevia.data.model.DataSet phaseDS = getPhase(modeDS, CONTINUE);
								System.String[] previous = (System.String[]) phaseDS.get(Model.Phase.@event).toArray();
								System.String[] events = new System.String[previous.Length + 1];
								java.lang.System.arraycopy(previous, 0, events, 0, previous.Length);
								events[events.Length - 1] = "MouseDrag+" + cmdarray[j1] + "+Keys.Any";
								phaseDS.set(Model.Phase.@event, events);
							}
						}
						
						// insert mouse up if this mouse down is on START phase;
						if (grouped[KernelInteractor.EventArgsDict.Group.STOP] && string.Equals(START, phaseName, System.StringComparison.OrdinalIgnoreCase))
						{
							if (e.mouseButton != 0)
							{
								lornevia.data.model.DataSet phaseDS = getPhase(modeDS, STOP);
								System.String[] previous = (System.String[]) phaseDS.get(Model.Phase.@event).toArray();
								System.String[] events = new System.String[previous.Length + 1];
								java.lang.System.arraycopy(previous, 0, events, 0, previous.Length);
								events[events.Length - 1] = "MouseUp+" + cmdarray[j1] + "+Keys.Any";
								phaseDS.set(Model.Phase.@event, events);
							}
						}
					}
					else if (cmdarray[j1].StartsWith(KEY_PREFIX))
					{
						// A Keys token ending in "any" switches modifier checking off for this
						// signature, and later Keys tokens are then ignored.
						if (cmdarray[j1].ToLower().EndsWith("any"))
						{
							e.checkModifier = false;
						}
						
						// if modifier is set to Keys.Any, any pressure on modifier will not be
						// considered; so skip this evaluation
						if (e.checkModifier)
						{
							// Keys that are not modifiers give 0 here and leave the mask
							// unchanged. When Shift, Alt or Control is part of a start spec and
							// the stop phase is grouped, "KeyUp+Keys.<name>" is appended to the
							// stop phase, so releasing that key matches it.
							e.modifier |= s_dictionary.getModifier(cmdarray[j1]);
							// insert a key up if this key down is on START
							if (grouped[KernelInteractor.EventArgsDict.Group.STOP] && string.Equals(START, phaseName, System.StringComparison.OrdinalIgnoreCase) && (string.Equals(cmdarray[j1], "Keys.Shift", System.StringComparison.OrdinalIgnoreCase) || string.Equals(cmdarray[j1], "Keys.Alt", System.StringComparison.OrdinalIgnoreCase) || string.Equals(cmdarray[j1], "Keys.Control", System.StringComparison.OrdinalIgnoreCase)))
							{
								lornevia.data.model.DataSet phaseDS = getPhase(modeDS, STOP);
								System.String[] previous = (System.String[]) phaseDS.get(Model.Phase.@event).toArray();
								System.String[] events = new System.String[previous.Length + 1];
								java.lang.System.arraycopy(previous, 0, events, 0, previous.Length);
								events[events.Length - 1] = "KeyUp+" + cmdarray[j1];
								phaseDS.set(Model.Phase.@event, events);
							}
						}
					}
					else
					{
						// command syntax error; NOP?
						KernelInteractor.logger().error("invalid event argument for mouse event");
					}
				}
				
				
				// The signature as written is always kept, and the chord variants below are added
				// after it.
				eventinfos.add(e);
				
				// auto-deduce all possible combinations of keys for modifiers
                if (e.mouseButton != 0 && (e.modifier & 7) != 0)
				{
					// Bits 1, 2 and 4 are the held-button modifiers for Left, Middle and Right.
					// For each held button a variant is added in which that button is the pressed
					// one and the others, including the original, are held. Trace: Left with Right
					// held (button 1, bit 4) adds a variant with button 3 and bit 1, so the chord
					// matches whichever of the two the event reports as pressed.
					java.util.ArrayList list = new java.util.ArrayList();
					
					System.String primary = s_dictionary.getButtonString(e.mouseButton);
					list.add(primary);
					if ((e.modifier & 1) == 1)
					{
						list.add("MouseButtons.Left");
					}
					if ((e.modifier & 2) == 2)
					{
						list.add("MouseButtons.Middle");
					}
					if ((e.modifier & 4) == 4)
					{
						list.add("MouseButtons.Right");
					}
					
					System.String[] args = (System.String[]) list.toArray(new System.String[list.size()]);
                    for (int e1 = 1; e1 < args.Length; e1++)
					{
						KernelInteractor._Event subEvent = new KernelInteractor._Event(this, e);
						subEvent.mouseButton = s_dictionary.getMouseButton(args[e1]);
						// Key modifier bits are kept; only the held-button bits are rebuilt for
						// the variant.
						subEvent.modifier &= ~ 7;
						for (int s = 0; s < args.Length; s++)
						{
							if (s != e1)
							{
								subEvent.modifier |= s_dictionary.getModifier(args[s]);
							}
						}
						
						eventinfos.add(subEvent);
					}
				}
			}
			// keyboard event must be KeyDown or KeyUp
			else if (e.eventType == KernelInteractor.EventArgsDict.Type.KEYBOARD)
			{
				// Keyboard specs: arguments are collected up to a token ending in "any", which
				// makes the signature match any key of that event type and skips the key parsing
				// below.
				java.util.ArrayList arguments = new java.util.ArrayList();
				for (int j2 = 1; j2 < cmdarray.Length; j2++)
				{
					// exception: handling "Any" event type
					if (cmdarray[j2].ToLower().EndsWith("any"))
					{
						e.isAny = true;
						break;
					}
					arguments.add(cmdarray[j2]);
				}
				
				if (!e.isAny)
				{
                    // Keys tokens registered as modifiers are ORed into the mask. Any other
                    // registered key name sets keyChar and keyCode, the last one winning.
                    // Unregistered names and tokens without the Keys prefix are ignored.
                    for (int t = 0; t < arguments.size(); t++)
					{
                        if (arguments.get(t).ToString().StartsWith(KEY_PREFIX))
						{
							int val1 = s_dictionary.getModifier(arguments.get(t).ToString());
							if (val1 != 0)
							{
								e.modifier |= val1;
							}
							else
							{
								KernelInteractor.EventArgsDict.KeyValue val2 = s_dictionary.getKeyValue(arguments.get(t).ToString());
								if (val2 != null)
								{
									e.keyCode = val2.keyCode;
									e.keyChar = val2.keyChar;
								}
							}
						}
					}
					// if Keys.Shift, swap upper and lower case
					if ((e.modifier & 131072) == 131072)
					{
						// Shift swaps the case of a letter keyChar; for example, 'a' (97) becomes
						// 'A' (65), and 'A' becomes 'a'.
						if (e.keyChar != 0)
						{
							if (e.keyChar >= 97 && e.keyChar <= 122)
							{
								// if 'a'-'z', turn to 'A'-'Z'
								e.keyChar -= 0x20;
							}
							else if (e.keyChar >= 65 && e.keyChar <= 90)
							{
								// else if 'A'-'Z', turn to 'a'-'z'
								e.keyChar += 0x20;
							}
						}
					}
					// if Keys.Control, map the letter to its control character #1-26
					if ((e.modifier & 262144) == 262144)
					{
						// Control then maps a letter to 1 through 26. This runs after the Shift
						// swap, so Control+Shift+a goes from 97 to 65 and then to 1, and Control+c
						// goes from 99 to 3.
						if (e.keyChar != 0)
						{
							if (e.keyChar >= 97 && e.keyChar <= 122)
							{
								// if 'a'-'z', adjust it to #1-26
								e.keyChar -= 0x60;
							}
							else if (e.keyChar >= 65 && e.keyChar <= 90)
							{
								// else if 'A'-'Z', adjust it to #1-26
								e.keyChar -= 0x040;
							}
						}
					}
				}
				eventinfos.add(e);
			}
		}
		// Only a non-empty list is stored; when every string was skipped, this method leaves any
		// earlier PHASE_EVENT aspect untouched.
		if (eventinfos != null && eventinfos.size() > 0)
		{
			ds.aspects(context).set(InteractorContext.PHASE_EVENT, eventinfos);
		}
    }

    /// <summary>
    /// Runs the CandidateSeeker over the model with the event as relay and returns the matching
    /// mode names sorted by descending priority, or null when nothing matched. The sort inserts
    /// each key before the first entry with a strictly lower priority, so equal priorities keep
    /// HashMap iteration order. Trace: {pan: 5, zoom: 2, roll: 2} puts pan first, then zoom and
    /// roll in iteration order.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(0)]
    public virtual System.String[] getModeCandidates(lornevia.imaging.viewer.events.Event e)
	{
        this.modeCandidates = new java.util.HashMap();
		if (this.model != null)
        {
            model.getDataSet().traverse(seeker, e);

            if (modeCandidates.size() > 0)
            {
                java.util.ArrayList v = new java.util.ArrayList();
                java.util.ArrayList p = new java.util.ArrayList();

                java.util.Set s = modeCandidates.keySet();
                java.util.Iterator i = s.iterator();
                while (i.hasNext())
                {
                    System.String key = i.next().ToString();
                    java.lang.Integer value = (java.lang.Integer)modeCandidates.get(key);

                    int j = 0;
                    for (; j < p.size(); j++)
                    {
                        if (value.intValue() > ((java.lang.Integer)p.get(j)).intValue())
                        {
                            break;
                        }
                    }
                    v.add(j, key);
                    p.add(j, new java.lang.Integer(value.intValue()));
                }
                return (System.String[])v.toArray(new System.String[v.size()]);
            }
        }
        return null;
    }

	/// <summary>
	/// Compares a live event with the signatures configureEvents stored on the phase. A phase
	/// without that aspect never matches, the first matching signature ends the search, and event
	/// kinds other than mouse and key never match.
	/// </summary>
	private bool isEventMatch(lornevia.data.model.DataSet ds, lornevia.imaging.viewer.events.Event @event)
	{
		// resolve all matched events from the given event on ds
		bool matched = false;
        java.util.ArrayList info = (java.util.ArrayList) ds.aspects(context).get(InteractorContext.PHASE_EVENT);
        if (info == null)
		{
			return false;
		}
		if (@event is lornevia.imaging.viewer.events.MouseEvent)
		{
            // test input mouse event match
            lornevia.imaging.viewer.events.MouseEvent me = (lornevia.imaging.viewer.events.MouseEvent)@event;
            int id = me.getType();
            int button = me.getButton();
            int modifiers = me.getModifiers();

            // looking for match
            for (int j = 0; j < info.size(); j++)
            {
                KernelInteractor._Event ev = (KernelInteractor._Event)info.get(j);
                if (ev.eventType == KernelInteractor.EventArgsDict.Type.MOUSE)
                {
                    // match event type
                    int tp = s_dictionary.getMouseEventType(ev.sEventName);
				    // The signature's event name is turned into the type number registered in
				    // EventArgsDict, for example MouseDown to 5, and must equal the event's type.
				    if (tp == id)
				    {

					    // check match
					    if (ev.isAny)
					    {
						    matched = true;
						    break;
					    }
                        if (ev.mouseButton == button)
					    {
						    // check the mouse modifier
						    if (ev.checkModifier)
						    {
							    // only check control, shift, alt #1 for mouse down #5
							    // (wheel #8#9 and dbl-click #0A are treated as
							    // mouse down #5 as well - > if we don't do this, #9 #8
							    // #0A won't work)
							    if (tp == 5)
							    {
								    // 4653056 is the OR of the Control, Alt, Shift and Command
								    // values in the modifier table (262144 + 65536 + 131072 +
								    // 4194304), and 7 covers the held-button bits. For type 5,
								    // both the key modifiers and the held buttons must agree; for
								    // other types, only the key modifiers.
								    if ((modifiers & 4653056) == (ev.modifier & 4653056) && (modifiers & 7) == (ev.modifier & 7))
								    {
									    matched = true;
									    break;
								    }
							    }
							    else
							    {
								    // otherwise  check control, shift, alt only
								    if ((modifiers & 4653056) == (ev.modifier & 4653056))
								    {
									    matched = true;
									    break;
								    }
							    }
						    }
						    else
						    {
							    matched = true;
							    break;
						    }
					    }
					    
					    // for mouse drag from left to right using middle or right button, modify
					    // the modifier to match the input modifier
					    else if (button == 0)
                        {
                            // An event that reports no button matches when the signature's button
                            // (1, 2 or 3) shows up in the event's held-button bits (1, 2 or 4).
                            // The masked key modifiers are then compared with the signature's
                            // whole modifier value.
                            bool subMatch = false;
                            if (ev.mouseButton == 1 && (modifiers & 1) == 1)
                            {
                                subMatch = true;
                            }
						    else if (ev.mouseButton == 2 && (modifiers & 2) == 2)
						    {
							    subMatch = true;
						    }
						    else if (ev.mouseButton == 3 && (modifiers & 4) == 4)
						    {
							    subMatch = true;
						    }
						    
						    if (subMatch)
						    {
							    // check the modifier
							    if (ev.checkModifier)
							    {
								    if ((modifiers & 4653056) == ev.modifier)
								    {
									    matched = true;
									    break;
								    }
							    }
							    else
							    {
								    matched = true;
								    break;
							    }
						    }
					    }
				    }
			    }
		    }
		}
		else if (@event is lornevia.imaging.viewer.events.KeyEvent)
		{
            // test input keyboard event match
            lornevia.imaging.viewer.events.KeyEvent ke = (lornevia.imaging.viewer.events.KeyEvent)@event;

            bool keyDown = ke.isKeyDown();
			int character = ke.getCharacter();
			int keycode = ke.getKeyCode();
			int modifiers = ke.getModifiers();

            // looking for match
            for (int j = 0; j < info.size(); j++)
            {
                KernelInteractor._Event ev = (KernelInteractor._Event)info.get(j);
                if (ev.eventType == KernelInteractor.EventArgsDict.Type.KEYBOARD)
                {
                    // KeyDown signatures match only key-down events, and KeyUp signatures only
                    // key-up events.
                    if ((ev.sEventName.Equals("KeyDown") && keyDown != false) ||
                        (ev.sEventName.Equals("KeyUp") && keyDown == false))
                    {
                        // check match
                        if (ev.isAny)
                        {
                            matched = true;
                            break;
                        }

                        // note that keyChar should be used over keyCode
                        if (ev.keyChar != 0)
                        {
                            // if keyChar is available, keyCode should be 0
                            if (ev.keyChar == character && (modifiers & 4653056) == ev.modifier)
                            {
                                matched = true;
                                break;
                            }
                        }
                        else
                        {
                            // A signature without keyChar, such as the arrow and function keys
                            // registered with a code only, is matched by key code. In both
                            // branches the masked key modifiers must equal the signature's
                            // modifier exactly, so holding an extra modifier prevents a match.
                            if (ev.keyCode == keycode && (modifiers & 4653056) == ev.modifier)
                            {
                                matched = true;
                                break;
                            }
                        }

                    }
                }
            }
        }
        return matched;
	}

	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual void  setCurrentMode(System.String mode)
	{
        // Only the first interactor model data set carries the current mode, and nothing is stored
        // without one. onModelChanged stops scanning at a current-mode change, so this update
        // alone does not reconfigure the model.
        lornevia.data.model.DataSet ds = this.getModel().getDataSetAt(Model.interactorModel, 0, null);
        if(ds  != null)
            ds.setAt(Model.InteractorModel.currentMode, 0, mode);
    }

	
	[com.ms.vjsharp.cor.JavaFlags(4)]
	public virtual System.String getCurrentMode()
	{
        // Null when there is no interactor model data set or no current mode; activate then
        // returns requireExclusive, and queryCursor returns null.
        lornevia.data.model.DataSet ds = this.getModel().getDataSetAt(Model.interactorModel, 0, null);
        return ds != null ? ds.getStringAt(Model.InteractorModel.currentMode, 0, null) : null;
	}
	[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
	[com.ms.vjsharp.cor.JavaFlags(4227077)]
	public virtual  object  MemberwiseClone()
	{
	    com.ms.vjsharp.lang.ObjectImpl.clone(this);
		return base.MemberwiseClone();
		
    }
	[com.ms.vjsharp.cor.JavaFlags(4227073)]
	public override System.String ToString()
	{
		return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
	}
	
	/// <summary> Dictionary class to maintain all possible event args.
	/// It provides all processed workaround for more flexible handling
	/// on event binding.
	/// </summary>
    [com.ms.vjsharp.cor.JavaFlags(57)]
    public sealed class EventArgsDict
    {
        /// <summary> Declaration of all sort of event type</summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Type
        {
            /// <summary>
            /// Kinds stored in _Event.eventType. ANY is the default of a new signature, UNSUPPORTED
            /// is what getEventType returns for unknown names, and NTYPES counts the two real
            /// kinds.
            /// </summary>
            public const int ANY = -2;
            public const int UNSUPPORTED = - 1;
            public const int MOUSE = 0;
            public const int KEYBOARD = 1;
            public const int NTYPES = 2;

            public Type()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary> Declaration of the groups</summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class Group
        {
            /// <summary>
            /// Indexes into the three-name array of each event association and into the grouped
            /// flags of configureEvents. START is the event itself, while CONTINUE and STOP are the
            /// events derived for the continue and stop phases.
            /// </summary>
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int START = 0;
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int CONTINUE = 1;
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int STOP = 2;
            [com.ms.vjsharp.cor.JavaFlags(24)]
            public const int NGROUPS = 3;

            public Group()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary>
        /// Name tables filled once in the constructor: event name to association, button name to
        /// button number, key name to KeyValue, modifier name to bit value, and mouse event name to
        /// type number.
        /// </summary>
        private java.util.HashMap m_mapEvents;
        private java.util.HashMap m_mapMouse;
        private java.util.HashMap m_mapKeys;
        private java.util.HashMap m_mapModifiers;
        private java.util.HashMap m_mapEventType;
        /// <summary> Creation of an EventArgs dictionary</summary>
        public EventArgsDict()
        {
            //----------------------------------------------------
            // common events for all viewers
            //----------------------------------------------------
            m_mapEvents = new java.util.HashMap();
            m_mapMouse = new java.util.HashMap();
            m_mapKeys = new java.util.HashMap();
            m_mapModifiers = new java.util.HashMap();
            m_mapEventType = new java.util.HashMap();

            // mouse event only
            addEvent(EventArgsDict.Type.MOUSE, "MouseDown", "MouseDrag", "MouseUp");
            // Each call registers an event under its first name, together with the names derived
            // for the continue and stop groups; MouseDown, for example, derives MouseDrag and
            // MouseUp. A name registered twice keeps only the later entry.
            addEvent(EventArgsDict.Type.MOUSE, "MouseEnter", "MouseMove", "MouseLeave");
            addEvent(EventArgsDict.Type.MOUSE, "MouseHover", "MouseHover", "MouseMove");	// a user define status (i.e. indefinite MOUSE_MOVE)
            addEvent(EventArgsDict.Type.MOUSE, "MouseLeave", "MouseMove", "MouseEnter");
            addEvent(EventArgsDict.Type.MOUSE, "MouseMove", "MouseMove", "MouseHover");
            addEvent(EventArgsDict.Type.MOUSE, "MouseUp", "MouseMove", "MouseDown");
            addEvent(EventArgsDict.Type.MOUSE, "MouseDrag", "MouseDrag", "MouseUp");
            addEvent(EventArgsDict.Type.MOUSE, "MouseWheelDown", "MouseWheelDown", "MouseWheelUp");
            addEvent(EventArgsDict.Type.MOUSE, "MouseWheelUp", "MouseWheelUp", "MouseWheelDown");
            addEvent(EventArgsDict.Type.MOUSE, "MouseDoubleClick", "MouseUp", "MouseUp");	// a user define status (i.e. indefinite MOUSE_UP)

            // keyboard event only
            addEvent(EventArgsDict.Type.KEYBOARD, "KeyDown", "KeyDown", "KeyUp");
            addEvent(EventArgsDict.Type.KEYBOARD, "KeyUp", "KeyUp", "KeyUp");

            // These numbers are what isEventMatch compares with MouseEvent.getType(); names not
            // listed here map to 0.
            addEventType("MouseDown", 5);
            addEventType("MouseDrag", 1);
            addEventType("MouseUp", 6);
            addEventType("MouseEnter", 2);
            addEventType("MouseMove", 4);
            addEventType("MouseLeave", 3);
            addEventType("MouseHover", 7);
            addEventType("MouseWheelDown", 9);
            addEventType("MouseWheelUp", 8);
            addEventType("MouseDoubleClick", 10);

            // key representation & adding to dictionary
            addKey("Keys.A", 'A', 0);
            // Letters are registered in both cases with their character and no key code, so a
            // letter spec is matched by character.
            addKey("Keys.a", 'a', 0);
            addKey("Keys.B", 'B', 0);
            addKey("Keys.b", 'b', 0);
            addKey("Keys.C", 'C', 0);
            addKey("Keys.c", 'c', 0);
            addKey("Keys.D", 'D', 0);
            addKey("Keys.d", 'd', 0);
            addKey("Keys.E", 'E', 0);
            addKey("Keys.e", 'e', 0);
            addKey("Keys.F", 'F', 0);
            addKey("Keys.f", 'f', 0);
            addKey("Keys.G", 'G', 0);
            addKey("Keys.g", 'g', 0);
            addKey("Keys.H", 'H', 0);
            addKey("Keys.h", 'h', 0);
            addKey("Keys.I", 'I', 0);
            addKey("Keys.i", 'i', 0);
            addKey("Keys.J", 'J', 0);
            addKey("Keys.j", 'j', 0);
            addKey("Keys.K", 'K', 0);
            addKey("Keys.k", 'k', 0);
            addKey("Keys.L", 'L', 0);
            addKey("Keys.l", 'l', 0);
            addKey("Keys.M", 'M', 0);
            addKey("Keys.m", 'm', 0);
            addKey("Keys.N", 'N', 0);
            addKey("Keys.n", 'n', 0);
            addKey("Keys.O", 'O', 0);
            addKey("Keys.o", 'o', 0);
            addKey("Keys.P", 'P', 0);
            addKey("Keys.p", 'p', 0);
            addKey("Keys.Q", 'Q', 0);
            addKey("Keys.q", 'q', 0);
            addKey("Keys.R", 'R', 0);
            addKey("Keys.r", 'r', 0);
            addKey("Keys.S", 'S', 0);
            addKey("Keys.s", 's', 0);
            addKey("Keys.T", 'T', 0);
            addKey("Keys.t", 't', 0);
            addKey("Keys.U", 'U', 0);
            addKey("Keys.u", 'u', 0);
            addKey("Keys.V", 'V', 0);
            addKey("Keys.v", 'v', 0);
            addKey("Keys.W", 'W', 0);
            addKey("Keys.w", 'w', 0);
            addKey("Keys.X", 'X', 0);
            addKey("Keys.x", 'x', 0);
            addKey("Keys.Y", 'Y', 0);
            addKey("Keys.y", 'y', 0);
            addKey("Keys.Z", 'Z', 0);
            addKey("Keys.z", 'z', 0);
            addKey("Keys.1", '1', 0);
            addKey("Keys.2", '2', 0);
            addKey("Keys.3", '3', 0);
            addKey("Keys.4", '4', 0);
            addKey("Keys.5", '5', 0);
            addKey("Keys.6", '6', 0);
            addKey("Keys.7", '7', 0);
            addKey("Keys.8", '8', 0);
            addKey("Keys.9", '9', 0);
            addKey("Keys.0", '0', 0);
            // Control characters and space are likewise matched by character.
            addKey("Keys.BackSpace", '\b', 0);
            addKey("Keys.CarriageReturn", '\r', 0);
            addKey("Keys.DEL", 127, 0);
            addKey("Keys.ESC", 27, 0);
            addKey("Keys.LineFeed", '\n', 0);	// LF ('\n')
            addKey("Keys.TAB", '\t', 0);
            addKey("Keys.Space", ' ', 0);
            // Navigation and function keys have character 0 and a key code, so isEventMatch
            // compares them by key code.
            addKey("Keys.Up", 0, 16777217);
            addKey("Keys.Down", 0, 16777218);
            addKey("Keys.Left", 0, 16777219);
            addKey("Keys.Right", 0, 16777220);
            addKey("Keys.PageUp", 0, 16777221);
            addKey("Keys.PageDown", 0, 16777222);
            addKey("Keys.Home", 0, 16777223);
            addKey("Keys.End", 0, 16777224);
            addKey("Keys.Insert", 0, 16777225);
            addKey("Keys.F1", 0, 16777226);
            addKey("Keys.F2", 0, 16777227);
            addKey("Keys.F3", 0, 16777228);
            addKey("Keys.F4", 0, 16777229);
            addKey("Keys.F5", 0, 16777230);
            addKey("Keys.F6", 0, 16777231);
            addKey("Keys.F7", 0, 16777232);
            addKey("Keys.F8", 0, 16777233);
            addKey("Keys.F9", 0, 16777234);
            addKey("Keys.F10", 0, 16777235);
            addKey("Keys.F11", 0, 16777236);
            addKey("Keys.F12", 0, 16777237);

            // mouse representation & adding to dictionary
            addMouse("MouseButtons.Left", 1);
            // Button numbers 1 to 3 become _Event.mouseButton. As modifiers, the same buttons are
            // bits 1, 2 and 4 below, so Right is button 3 but modifier bit 4.
            addMouse("MouseButtons.Middle", 2);
            addMouse("MouseButtons.Right", 3);

            // modifier representation & adding to dictionary
            addModifier("Keys.Control", 262144);
            // Key modifier bits; their OR is the 4653056 mask that isEventMatch applies to event
            // modifiers.
            addModifier("Keys.Alt", 65536);
            addModifier("Keys.Shift", 131072);
            addModifier("Keys.Command", 4194304);
            addModifier("MouseButtons.Left", 1);
            addModifier("MouseButtons.Middle", 2);
            addModifier("MouseButtons.Right", 4);
        }

        /// <summary> Adding of the names of individual event(s) belonging to the associated
        /// event(s)
        /// </summary>
        private void addEvent(int etype, System.String start, System.String cont, System.String stop)
        {
            // The array is indexed by Group: element 0 is the start event, element 1 the continue
            // event and element 2 the stop event.
            System.String[] events = new System.String[]{start, cont, stop};
            _EventAssociation ea = new _EventAssociation(etype, events);
            m_mapEvents.put(start, ea);
        }
        /// <summary> Resolve the name(s) of the event(s) involved</summary>
        /// <returns> the type of event(s)
        /// </returns>

        public int getEventType(System.String sEvent)
        {
            // Only names registered with addEvent are supported, and the lookup is case-sensitive.
            int type;
            if (m_mapEvents.containsKey(sEvent))
            {
                type = ((_EventAssociation) m_mapEvents.get(sEvent)).type;
            }
            else
            {
                type = EventArgsDict.Type.UNSUPPORTED;
            }
            return type;
        }

        /// <summary> Resolve the name of an event belonging to a specific group</summary>
        /// <returns> the name of an event
        /// </returns>
        public System.String getEventOfGroup(System.String startEvent, int egroup)
        {
            // The name must be registered, or this lookup fails. configureEvents calls it only
            // after getEventType has accepted the name.
            return ((_EventAssociation) m_mapEvents.get(startEvent)).sEvent[egroup];
        }

        /// <summary> Adding the value of the given key name</summary>
        private void addKey(System.String name, int character, int code)
        {
            m_mapKeys.put(name, new KernelInteractor.EventArgsDict.KeyValue(character, code));
        }

        /// <summary> Adding the value of the given mouse name</summary>
        private void addMouse(System.String name, int value)
        {
            m_mapMouse.put(name, new java.lang.Integer(value));
        }

        /// <summary> Adding the value of the given modifier name</summary>
        private void addModifier(System.String name, int value)
        {
            m_mapModifiers.put(name, new java.lang.Integer(value));
        }

        /// <summary> Adding the value of the given event type</summary>
        private void addEventType(System.String name, int value)
        {
            m_mapEventType.put(name, new java.lang.Integer(value));
        }

        /// <summary> Resolve the value of the given mouse name</summary>
        public int getMouseButton(System.String arg)
        {
            // Unknown names yield 0, which configureEvents treats as no button chosen yet.
            int value = 0;
            if (m_mapMouse.containsKey(arg))
            {
                value = ((java.lang.Integer) m_mapMouse.get(arg)).intValue();
            }
            return value;
        }

        /// <summary> Resolve the mouse name of the given mouse button value</summary>
        public System.String getButtonString(int arg)
        {
            // Reverse lookup that scans every button name. With the three buttons registered, 3
            // gives "MouseButtons.Right"; a number with no name gives null.
            System.String result = null;
            java.util.Set set = m_mapMouse.keySet();
            java.util.Iterator iter = set.iterator();
            while (iter.hasNext())
            {
                System.String key = iter.next().ToString();
                int val = ((java.lang.Integer) m_mapMouse.get(key)).intValue();
                if (val == arg)
                {
                    result = key;
                    break;
                }
            }
            return result;
        }

        /// <summary> Resolve the mouse value of the given modifier name</summary>
        public int getModifier(System.String arg)
        {
            // Unknown names yield 0, which leaves a modifier mask unchanged when ORed in.
            int value = 0;
            if (m_mapModifiers.containsKey(arg))
            {
                value = ((java.lang.Integer) m_mapModifiers.get(arg)).intValue();
            }
            return value;
        }

        /// <summary> Resolve the key value representation of the given key name</summary>
        public KernelInteractor.EventArgsDict.KeyValue getKeyValue(System.String arg)
        {
            // Null for unknown names; configureEvents then leaves keyChar and keyCode as they
            // were.
            KernelInteractor.EventArgsDict.KeyValue value = null;
            if (m_mapKeys.containsKey(arg))
            {
                value = (KernelInteractor.EventArgsDict.KeyValue) m_mapKeys.get(arg);
            }
            return value;
        }

        /// <summary> Resolve the mouse event name of the given event type value</summary>
        public int getMouseEventType(System.String name)
        {
            // Unknown names yield 0.
            int result = 0;
            if (m_mapEventType.containsKey(name))
            {
                result = ((java.lang.Integer) m_mapEventType.get(name)).intValue();
            }
            return result;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        /// <summary> Object to associate the event type with the event</summary>
        [com.ms.vjsharp.cor.JavaFlags(42)]
        private class _EventAssociation
        {
            public int type;
            public System.String[] sEvent;

            /// <summary>
            /// The names array is cloned, so later changes to the caller's array do not reach the
            /// association.
            /// </summary>
            public _EventAssociation(int t, System.String[] s)
            {
                type = EventArgsDict.Type.UNSUPPORTED;
                type = t;
                sEvent = (System.String[]) s.Clone();
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary> Class to provide a key value representation</summary>
        [com.ms.vjsharp.cor.JavaFlags(41)]
        public class KeyValue
        {
            /// <summary>
            /// Character value and key code of a key name; every key registered in the constructor
            /// has one of the two set to 0.
            /// </summary>
            public int keyChar;
            public int keyCode;

            public KeyValue(int character, int code)
            {
                keyChar = 0;
                keyCode = 0;
                keyChar = character;
                keyCode = code;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
    /// <summary> The keys of the aspects the interactor keeps on its model.</summary>
    [com.ms.vjsharp.cor.JavaFlags(56)]
    public sealed class InteractorContext
    {
        /// <summary>
        /// Aspect keys stored under the interactor's context: PHASE_EVENT on phase data sets, the
        /// others on mode data sets. STEP_QUEUE holds the step tokens and STEP_RUN_QUEUE what is
        /// left to run. NEXT_STEP holds the last token handed out, REPEATING_STEP the parsed
        /// sub-steps of a repeating token, and SUB_STEP the index of the current sub-step.
        /// </summary>
        public const int PHASE_EVENT = 0;
        public const int STEP_QUEUE = 1;
        public const int STEP_RUN_QUEUE = 2;
        public const int NEXT_STEP = 3;
        public const int REPEATING_STEP = 4;
        public const int SUB_STEP = 5;
        [com.ms.vjsharp.cor.JavaFlags(0)]
        public InteractorContext()
        {
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }

    /// <summary> The placeholder of the model of the interactor and the required definitions.</summary>
    [com.ms.vjsharp.cor.JavaFlags(57)]
    public sealed class Model
    {
        /// <summary>
        /// Attribute tags of the interactor data sets. Some tags are shared, such as the name
        /// attribute of Mode, Phase and Step and the phase attribute of Mode and Step.
        /// </summary>
        public const int name = 1074221056;
        public const int pins = 1074221984;
        public const int interactorModel = 1074221985;
        /// <summary>
        /// Returns copy() of the static template loaded at class initialisation, never the cached
        /// instance itself.
        /// </summary>
        public static lornevia.data.model.DataSet template()
        {
            return (lornevia.data.model.DataSet)KernelInteractor._template.copy();
        }
        public Model()
        {
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        /// <summary> The placeholder of interactor model</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class InteractorModel
        {
            /// <summary>
            /// Data set names compared by ModelQualifier, by CandidateSeeker and by onModelChanged.
            /// </summary>
            public static readonly System.String Name = "interactor:Model";
            public const int currentMode = 1074221990;
            public const int enabled = 1074221993;
            public const int mode = 1074221986;
            public InteractorModel()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary> The placeholder of Mode model</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Mode
        {
            public static readonly System.String Name = "interactor:Mode";
            public const int name = 1074221056;
            public const int label = 1074221987;
            public const int priority = 1074221989;
            public const int enabled = 1074221993;
            public const int cursor = 1074221988;
            public const int phase = 1074221991;
            public const int step = 1074221996;
            public const int stepExpression = 1074221997;
            public const int nextStep = 1074221998;
            /// <summary>
            /// Resolved at class initialisation through the interactor infoset, so that infoset
            /// must define a "wheelStep" attribute by then.
            /// </summary>
            public static readonly int wheelStep = KernelInteractor.Infoset.tag("wheelStep");
            public Mode()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary> The placeholder of Phase model. The Phase name corresponds to the methods parsed in the
        /// derived interactor.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Phase
        {
            public static readonly System.String Name = "interactor:Phase";
            public const int name = 1074221056;
            public const int @event = 1074221992;
            /// <summary>
            /// Read by activate on a matched stop phase: "y" or absent uses up the event, "n" lets
            /// activate run again on it.
            /// </summary>
            public const int consumed = 1074221995;
            public Phase()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        /// <summary> The placeholder of Step model</summary>
        [com.ms.vjsharp.cor.JavaFlags(57)]
        public sealed class Step
        {
            public static readonly System.String Name = "interactor:Step";
            public const int name = 1074221056;
            public const int phase = 1074221991;
            public Step()
            {
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override System.String ToString()
            {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
    /// <summary> The placeholder of the information space which this module can use for
    /// studying the preference of the user.
    /// </summary>
    [com.ms.vjsharp.cor.JavaFlags(57)]
    public sealed class Infoset
    {
        /// <summary>
        /// prefix and phaseDataSet are used by addPhase to find the Phase definition in the
        /// infospace.
        /// </summary>
        public const  System.String prefix = "interactor";
        public const  System.String phaseDataSet = "Phase";
        /// <summary>
        /// Looked up once at class initialisation; tag() relies on it.
        /// </summary>
        public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(prefix);
        [com.ms.vjsharp.cor.JavaFlags(8)]
        public static java.lang.Class klass()
        {
            return java.lang.Class.FromType(typeof(KernelInteractor.Infoset));
        }

        /// <summary>
        /// module("Mode") gives "interactor:Mode", the form used by the data set names in Model.
        /// </summary>
        [com.ms.vjsharp.cor.JavaFlags(8)]
        public static System.String module(System.String name)
        {
            return prefix + ":" + name;
        }

        /// <summary>
        /// Fails for a name that has no attribute definition in the interactor infoset.
        /// </summary>
        public static int tag(System.String name)
        {
            return instance.getAttributeDefinition(name).getTag();
        }
        
        public static void  init()
        {
            return ;

        }
        public Infoset()
        {
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }

    /// <summary> Internal class to maintain the key every event signature.</summary>
    [com.ms.vjsharp.cor.JavaFlags(34)]
    [com.ms.vjsharp.cor.InnerAttribute]
    private class _Event
    {
        /// <summary>
        /// Compiled form of one event spec: event name and kind, a button for mouse specs, a
        /// character or key code for key specs, and a modifier mask of key bits and held-button
        /// bits. isAny matches regardless of button or key, and a false checkModifier makes mouse
        /// matching skip the modifier comparison.
        /// </summary>
        public System.String sEventName;
        public int eventType;
        public bool isAny;
        public int mouseButton;
        public int keyChar;
        public int keyCode;
        public bool checkModifier;
        public int modifier;
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private KernelInteractor outer;

        /// <summary>
        /// New signature with no event name, kind ANY, no button or key, and modifier checking on.
        /// </summary>
        public _Event(KernelInteractor interactor)
        {
            outer = interactor;
            if (interactor == null)
            {
                com.ms.vjsharp.lang.ObjectImpl.getClass(interactor);
            }
            sEventName = null;
            eventType = EventArgsDict.Type.ANY;
            isAny = false;
            mouseButton = 0;
            keyChar = 0;
            keyCode = 0;
            checkModifier = true;
            modifier = 0;
        }

        /// <summary>
        /// Copies every field of the given signature; configureEvents uses this to build the chord
        /// variants.
        /// </summary>
        public _Event(KernelInteractor interactor, KernelInteractor._Event e)
        {
            outer = interactor;
            if (interactor == null)
            {
                com.ms.vjsharp.lang.ObjectImpl.getClass(interactor);
            }
            sEventName = null;
            eventType = EventArgsDict.Type.ANY;
            isAny = false;
            mouseButton = 0;
            keyChar = 0;
            keyCode = 0;
            checkModifier = true;
            modifier = 0;
            sEventName = e.sEventName;
            eventType = e.eventType;
            isAny = e.isAny;
            mouseButton = e.mouseButton;
            keyChar = e.keyChar;
            keyCode = e.keyCode;
            checkModifier = e.checkModifier;
            modifier = e.modifier;
        }

        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        public virtual object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override System.String ToString()
        {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }
    }
    /// <summary>
    /// Context with no members of its own; one static instance is shared under KERNEL_CONTEXT.
    /// </summary>
    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/Context;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
    public class KernelContext : lornevia.data.model.Context
    {
        public KernelContext()
        {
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
    }

    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
    public partial class ReconfigureHandler : lornevia.data.model.DataEntity.TraverseHandler
    {
        /// <summary>
        /// Back reference to the interactor whose model this handler is run over.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private KernelInteractor outer;

        public ReconfigureHandler(KernelInteractor interactor)
        {
            outer = interactor;
            if (interactor == null)
            {
                com.ms.vjsharp.lang.ObjectImpl.getClass(interactor);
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
    }

    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataEntity+TraverseHandler;")]
    public class CandidateSeeker : lornevia.data.model.DataEntity.TraverseHandler
    {
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        private KernelInteractor outer;

        /// <summary>
        /// Called for each entity the model traversal visits; relay is the live event passed by
        /// getModeCandidates. An enabled mode is recorded with its priority, 0 when absent, when
        /// its start phase matches, or, for a step mode, when the start phase of its next step
        /// matches.
        /// </summary>
        public virtual object handle(lornevia.data.model.DataEntity entity, object relay, java.util.List path)
        {
            if (entity is lornevia.data.model.DataSet)
            {
                lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet)entity;
                if (string.Equals(ds.name(), Model.InteractorModel.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    // A disabled interactor model drops every candidate collected so far and
                    // returns the data set instead of null.
                    if (ds.contains(Model.InteractorModel.enabled) && string.Equals(ds.getStringAt(Model.InteractorModel.enabled, 0, ""), "n", System.StringComparison.OrdinalIgnoreCase))
                    {
                        this.outer.modeCandidates.clear();
                        return ds;
                    }
                }
                else if (string.Equals(ds.name(), Model.Mode.Name, System.StringComparison.OrdinalIgnoreCase))
                {
                    if (!ds.contains(Model.Mode.enabled) || !string.Equals(ds.getStringAt(Model.Mode.enabled, 0, ""), "n", System.StringComparison.OrdinalIgnoreCase))
                    {
                        if (ds.contains(Model.Mode.phase))
                        {
                            if (this.outer.isEventMatch(this.outer.getPhase(ds, START), (lornevia.imaging.viewer.events.Event)relay))
                            {
                                int priority = ds.getIntAt(Model.Mode.priority, 0, 0);
                                // A later mode with the same name replaces the earlier entry and
                                // its priority.
                                this.outer.modeCandidates.put(ds.getStringAt(Model.Mode.name, 0, ""), new java.lang.Integer(priority));
                            }
                        }
                        else if (ds.contains(Model.Mode.step))
                        {
                            lornevia.data.model.DataSet nextStepDS = this.outer.getNextStep(ds);
                            if (nextStepDS != null && nextStepDS.contains(Model.Step.phase) && this.outer.isEventMatch(this.outer.getPhase(nextStepDS, START), (lornevia.imaging.viewer.events.Event)relay))
                            {
                                int priority = ds.getIntAt(Model.Mode.priority, 0, 0);
                                this.outer.modeCandidates.put(ds.getStringAt(Model.Mode.name, 0, ""), new java.lang.Integer(priority));
                            }
                        }
                    }
                }
            }
            return null;
        }

        public CandidateSeeker(KernelInteractor interactor)
        {
            outer = interactor;
            if (interactor == null)
            {
                com.ms.vjsharp.lang.ObjectImpl.getClass(interactor);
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
    }

    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
    [com.ms.vjsharp.cor.JavaFlags(32)]
    public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier
    {
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private KernelInteractor outer;
        /// <summary> Check whether the input data set can be accepted based on the given parent.</summary>
        /// <param name="candidate">the candidate of the data entity
        /// 
        /// </param>
        /// <param name="parent">the parent of the data entity
        /// 
        /// </param>
        /// <returns> true if the candidate is one of the interactor model data sets
        /// 
        /// </returns>
        public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
        {
            // Accepts a data set whose name is exactly one of the four interactor data set names;
            // the parent is not consulted.
            bool b;
            if (candidate.name().Equals(KernelInteractor.Model.InteractorModel.Name))
            {
                b = true;
            }
            else if (candidate.name().Equals(KernelInteractor.Model.Mode.Name))
            {
                b = true;
            }
            else if (candidate.name().Equals(KernelInteractor.Model.Phase.Name))
            {
                b = true;
            }
            else if (candidate.name().Equals(KernelInteractor.Model.Step.Name))
            {
                b = true;
            }
            else { b = false; }
            return b;
        }

        public ModelQualifier(KernelInteractor interactor)
        {
            outer = interactor;
            if (interactor == null) { com.ms.vjsharp.lang.ObjectImpl.getClass(interactor); }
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
    }

    [com.ms.vjsharp.cor.JavaFlags(32)]
    [com.ms.vjsharp.cor.InnerAttribute]
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
    public class ModelChangeListener : lornevia.data.model.StateChangeListener
    {
        [com.ms.vjsharp.cor.JavaFlags(32770)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        private KernelInteractor outer;

        public virtual void occurred(object source, lornevia.data.model.StateChangeEvent @event)
        {
            // Events from sources other than a DataDomainSentry are ignored. Otherwise the
            // sentry's origin data set and the change list are passed to onModelChanged.
            if (!(source is lornevia.data.model.DataDomainSentry)) { return; }
            outer.onModelChanged(((lornevia.data.model.DataDomainSentry)source).origin(), @event);
        }

        public ModelChangeListener(KernelInteractor interactor) { outer = interactor; if (interactor == null) { com.ms.vjsharp.lang.ObjectImpl.getClass(interactor); } }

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
    }
}
}
