/*
 * Decides which viewer interactor handles an event, using a scheme read from one DataSet wired to
 * the single "#ModelPort" port. When that set is connected, ModelPortListener completes it from
 * the template, hands it to the model sentry and calls reconfigure. reconfigure parses the
 * configuration into a tree of Group and GroupItem objects, per-viewer-pin omit lists and a
 * priority map, then initialize builds the interactions through an InteractionFactory and selects
 * the initial one. Attaching a Viewer makes this object the viewer's InteractorArbitrator and
 * attaches every interaction not omitted for that pin, so the model must be connected before
 * viewers are. arbitrate then resolves competing interactors by exclusivity and then by the
 * priority map, with the binding that matched the event deciding which interaction name is looked
 * up.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using com.ms.vjsharp.cor;
namespace lornevia.application.imaging.interactors {
[com.ms.vjsharp.cor.JavaInterfaces(@"4;lornevia/core/Actor;lornevia/core/Portal;lornevia/core/Attachable;lornevia/imaging/viewer/InteractorArbitrator;")]
public partial class InteractionScheme : lornevia.core.Actor, lornevia.core.Portal, lornevia.core.Attachable
, lornevia.imaging.viewer.InteractorArbitrator {
/// <summary>
/// Holds the attribute tags of the scheme model, resolved by name through Infoset when the class is
/// first used, plus the shared template that incoming models are completed against.
/// </summary>
public sealed class Model {
    /// <summary>
    /// Each tag is an int looked up from the loaded infoset by attribute name; the rest of the file
    /// compares these ints against model attributes, never the names.
    /// </summary>
    public static readonly int group = InteractionScheme.Infoset.tag("group");
    public static readonly int interaction = InteractionScheme.Infoset.tag("interaction");
    public static readonly int current = InteractionScheme.Infoset.tag("current");
    public static readonly int enable = InteractionScheme.Infoset.tag("enable");
    public static readonly int label = InteractionScheme.Infoset.tag("label");
    public static readonly int priority = InteractionScheme.Infoset.tag("priority");
    public static readonly int configuration = InteractionScheme.Infoset.tag("configuration");
    public static readonly int order = InteractionScheme.Infoset.tag("order");
    public static readonly int omitlist = InteractionScheme.Infoset.tag("omitlist");
    public static readonly int enableUI = InteractionScheme.Infoset.tag("enableUI");
    /// <summary>
    /// Built once per process in the infospace; template() is the only reader.
    /// </summary>
    private static readonly lornevia.data.model.DataSet templateData = lornevia.core.ContextBroker.infospace().createDataSet(InteractionScheme.Infoset.prefix + ":InteractionScheme");
/// <summary>
/// Hands callers the result of copy() on the shared template set rather than the set itself, so
/// completing an incoming model does not work on templateData directly.
/// </summary>
[com.ms.vjsharp.cor.JavaFlags(25)]
public static lornevia.data.model.DataSet template () {
    lornevia.data.model.DataSet copy = ((lornevia.data.model.DataSet)(System.Object)(InteractionScheme.Model.templateData.copy()));
    return copy;
}

public Model () {
}
}

/// <summary>
/// Loads the attribute definitions for the "interactionscheme" prefix from
/// InteractionSchemeInfoset.xml, resolved relative to this nested class, and maps attribute names
/// to tags.
/// </summary>
public sealed class Infoset {
    public const System.String prefix = "interactionscheme";
    /// <summary>
    /// Loaded in a static initializer, so the first access to Model or tag() triggers the XML load.
    /// </summary>
    public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix, "InteractionSchemeInfoset.xml");
    [com.ms.vjsharp.cor.JavaFlags(8)]
    public static java.lang.Class klass () {
        java.lang.Class type = java.lang.Class.FromType(typeof(InteractionScheme.Infoset));
        return type;
    }

    /// <summary>
    /// Returns the numeric tag of the named attribute definition from the loaded infoset; Model
    /// uses it to fill all of its tag fields.
    /// </summary>
    public static int tag (System.String name) {
        return InteractionScheme.Infoset.instance.getAttributeDefinition(name).getTag();
    }

    [com.ms.vjsharp.cor.JavaFlags(8)]
    public static void init () {
    }

    public Infoset () {
    }
}

/// <summary>
/// Set lazily by the first initialize and kept afterwards; getInteraction, arbitrate and the attach
/// paths all depend on it, so they must not run before a model has been connected.
/// </summary>
private lornevia.application.services.interactionmgr.InteractionMgr.InteractionFactory factory;
private lornevia.imaging.viewer.Viewer viewer;
/// <summary>
/// Interaction name to java.lang.Integer priority, filled by parsePriorityModel; names missing from
/// it rank as -1 in arbitrate.
/// </summary>
private java.util.HashMap interactionPrioritiesMap;
/// <summary>
/// Names of every interaction found in the group tree; initializeInteractions only adds to it, so
/// names accumulate across reconfigurations rather than being replaced.
/// </summary>
private java.util.ArrayList groupedInteractionsList;
/// <summary>
/// Interactors whose models have already been added to the scheme model under tag 1074221062, used
/// to avoid adding the same interactor model twice.
/// </summary>
private java.util.ArrayList availableInteractors;
/// <summary>
/// Viewer pin name to an ArrayList of interaction names that must not be attached to, or shown for,
/// the viewer on that pin; rebuilt on every reconfigure.
/// </summary>
private java.util.HashMap viewerToInteractionOmitMap = new java.util.HashMap();
/// <summary>
/// Interaction names in the order parseConfiguration meets them, duplicates included;
/// parsePriorityModel gives each the priority of the 'current' order entry.
/// </summary>
private java.util.ArrayList listOfCurrentInteractions;
[com.ms.vjsharp.cor.JavaFlags(4)]
public lornevia.application.data.DataContext context = null;
public const System.String MODEL = "#ModelPort";
private lornevia.core.PortalImpl portal;
private lornevia.core.Portal.Listener modelPortSink;
/// <summary>
/// The sentry follows whichever DataSet is wired to the model port; modelSink receives its state
/// changes.
/// </summary>
private readonly lornevia.data.model.DataSentry model;
private readonly lornevia.data.model.StateChangeListener modelSink;
/// <summary>
/// Root of the group tree; created once in the constructor and reset rather than replaced when the
/// configuration is parsed again.
/// </summary>
private Group rootConfiguration;
/// <summary>
/// Name of the active interaction, starting as the empty string; compared case-insensitively to
/// skip it when enabling, attaching and detaching prioritized interactions.
/// </summary>
private System.String current;
/// <summary>
/// Value of the configuration's 'current' attribute at the last reconfigure; restored by
/// setInitialInteraction.
/// </summary>
private System.String intialInteraction;
private int currentPriority;
/// <summary>
/// Shared by all instances to turn binding-key tokens into event types, buttons, key codes and
/// modifiers in getInteractionName.
/// </summary>
private static lornevia.imaging.viewer.KernelInteractor.EventArgsDict s_dictionary = new lornevia.imaging.viewer.KernelInteractor.EventArgsDict();
/// <summary>
/// These Portal members all forward to the PortalImpl built in the constructor, which owns the port
/// set and its listeners.
/// </summary>
public virtual java.util.Iterator ports () {
    return this.portal.ports();
}

public virtual lornevia.core.Port port (System.String name) {
    return this.portal.port(name);
}

public virtual void addPort (lornevia.core.Port.Definition defn) {
    this.portal.addPort(defn);
}

public virtual bool containsPort (System.String role) {
    return this.portal.containsPort(role);
}

public virtual void clear () {
    this.portal.clear();
}

public virtual void addListener (lornevia.core.Portal.Listener listener) {
    this.portal.addListener(listener);
}

public virtual void removeListener (lornevia.core.Portal.Listener listener) {
    this.portal.removeListener(listener);
}

/// <summary>
/// The model is whatever is wired to the first pin of "#ModelPort"; with no pin connected this
/// returns null, and callers such as enableCurrentInteraction that dereference it need a connected
/// model.
/// </summary>
public virtual lornevia.data.model.DataSet getModel () {
    lornevia.core.Port modelPort = this.port("#ModelPort");
    return (modelPort.count() <= 0) ? ((lornevia.data.model.DataSet)null) : ((lornevia.data.model.DataSet)(System.Object)modelPort.pin(0).wire());
}

/// <summary>
/// Replaces the wired model: the old set is disconnected before the new one is connected, and
/// passing the current instance does nothing, so ModelPortListener does not see a redundant
/// disconnect and connect.
/// </summary>
public virtual void setModel (lornevia.data.model.DataSet model) {
    lornevia.data.model.DataSet previous = this.getModel();
    if (((System.Object)previous) == ((System.Object)model)) {
    }
    else {
        // Disconnecting only clears the sentry through ModelPortListener; the parsed groups,
        // priorities and omit map stay until the next model is connected.
        if (((System.Object)previous) != null) {
                    this.port("#ModelPort").disconnect((System.Object)previous);
                }
        if (((System.Object)model) != null) {
                    this.port("#ModelPort").connect((System.Object)model);
                }
    }
}

/// <summary>
/// Reacts only when the actor owning the attaching pin's port is a Viewer; other attachments are
/// ignored.
/// </summary>
public virtual void attached (lornevia.core.Pin pin) {
    lornevia.core.Portal actor = pin.port().actor;
    if ((((System.Object)actor) != null) && (((System.Object)actor) is lornevia.imaging.viewer.Viewer)) {
            this.viewer = (lornevia.imaging.viewer.Viewer)(System.Object)actor;
            if (((System.Object)this.viewer) != null) {
                    // Takes the InteractorManager wired to the viewer's "#InteractorManagerPort"
                    // first pin and installs this scheme as its arbitrator, so arbitrate and
                    // arbitrateCursor are called for that viewer from now on.
                    lornevia.imaging.viewer.InteractorManager manager = (lornevia.imaging.viewer.InteractorManager)(System.Object)((lornevia.core.Portal)this.viewer).port("#InteractorManagerPort").pin(0).wire();
                    manager.setInteractorArbitrator(this);
                }
            // The pin's name is the key into viewerToInteractionOmitMap, selecting which
            // interactions are left off this viewer.
            this.attachViewer(pin.name());
        }
}

/// <summary>
/// Disables the active interaction and clears the model's 'current' attribute before detaching, so
/// the interaction is not left enabled after its viewer goes away.
/// </summary>
public virtual void detached (lornevia.core.Pin pin) {
    this.disableCurrentInteraction(this.current);
    this.detachViewer(pin.name());
}

/// <summary>
/// Sets up the single model port accepting a DataSet, the listeners that react to its connection
/// and to model changes, and an empty root group; nothing is parsed until a model is wired.
/// </summary>
public InteractionScheme () {
    this.interactionPrioritiesMap = new java.util.HashMap();
    this.groupedInteractionsList = new java.util.ArrayList();
    this.availableInteractors = new java.util.ArrayList();
    this.listOfCurrentInteractions = new java.util.ArrayList();
    lornevia.core.Port.Definition[] definitions = new lornevia.core.Port.Definition[1];
    java.lang.Class[] modelTypes = new java.lang.Class[1];
    modelTypes[0] = java.lang.Class.FromType(typeof(lornevia.data.model.DataSet));
    definitions[0] = new lornevia.core.Port.Definition("#ModelPort", true, 1, modelTypes);
    this.portal = new lornevia.core.PortalImpl(this, definitions);
    this.modelPortSink = new InteractionScheme.ModelPortListener(this);
    // The qualifier accepts every candidate set, so changes anywhere under the model reach
    // modelSink.
    this.model = new lornevia.data.model.DataDomainSentry(new InteractionScheme.ModelQualifier(this));
    this.modelSink = new InteractionScheme.ModelStateListener(this);
    this.rootConfiguration = new InteractionScheme.Group(this);
    this.current = "";
    this.intialInteraction = null;
    this.factory = null;
    // The data context is optional; when "@Application.DataBackbone" is not bound, connected
    // models are simply not registered with it.
    if (lornevia.core.ContextBroker.isBound("@Application.DataBackbone")) {
             this.context = (lornevia.application.data.DataContext)(System.Object)lornevia.core.ContextBroker.bindToObject("@Application.DataBackbone");
             }
    // Listeners are added last, after every field they use is initialized, because a connection
    // can immediately call reconfigure.
    this.portal.port(InteractionScheme.MODEL).addListener(this.modelPortSink);
    this.model.addListener(this.modelSink);
}

/// <summary>
/// Rebuilds all derived state from the current model; returns without changing anything when no
/// model is wired.
/// </summary>
private void reconfigure () {
    lornevia.data.model.DataSet schemeModel = this.getModel();
    if (((System.Object)schemeModel) == null) {
             return;
             }
    // The omit map is emptied first because both parseConfiguration and parsePriorityModel add to
    // it.
    this.viewerToInteractionOmitMap.clear();
    lornevia.data.model.SequenceAttribute configurations = (lornevia.data.model.SequenceAttribute)(System.Object)schemeModel.get(InteractionScheme.Model.configuration);
    // The configuration sequence must hold exactly one entry; with none or several, the group tree
    // and initial interaction from the previous run are kept.
    if ((((System.Object)configurations) != null) && (configurations.size() == 1)) {
             lornevia.data.model.DataSet configuration = configurations.get(0);
             // Read before the group check, so a configuration with a bad group list still updates
             // the initial interaction.
             this.intialInteraction = configuration.getStringAt(InteractionScheme.Model.current, 0);
             lornevia.data.model.SequenceAttribute groups = (lornevia.data.model.SequenceAttribute)(System.Object)configuration.get(InteractionScheme.Model.group);
             if ((((System.Object)groups) != null) && (groups.size() == 1)) {
             this.rootConfiguration.reset();
             // Cleared together with the tree so the list matches the configuration about to be
             // parsed; parsePriorityModel reads it next, so the order entries must be parsed after
             // this.
             this.listOfCurrentInteractions.clear();
             this.parseConfiguration(this.rootConfiguration, groups.get(0));
             }
             }
    // Likewise only a single order entry is used; otherwise the old priority map survives
    // unchanged.
    lornevia.data.model.SequenceAttribute orders = (lornevia.data.model.SequenceAttribute)(System.Object)schemeModel.get(InteractionScheme.Model.order);
    if ((((System.Object)orders) != null) && (orders.size() == 1)) {
             lornevia.data.model.DataSet orderSet = orders.get(0);
             this.interactionPrioritiesMap.clear();
             this.parsePriorityModel(orderSet);
             }
    // Runs even when neither section could be parsed, re-initializing from whatever tree and
    // priorities are held.
    this.initialize();
}

/// <summary>
/// Creates the factory if needed, registers every interactor model in the scheme model, enables
/// prioritized interactions and finally selects the initial interaction.
/// </summary>
private void initialize () {
    // Only the first call builds the factory: from the String[] stored as the "#InteractionModel"
    // property of the model when present, else from the global InteractionMgr; later
    // reconfigurations reuse it even if that property changes.
    if (((System.Object)this.factory) == null) {
             if ((System.Object)lornevia.util.ConfigHelper.getProperty(this.getModel(), 1074221060, "#InteractionModel") != null) {
             this.factory = new lornevia.application.services.interactionmgr.InteractionMgr((System.String[])(System.Object)lornevia.util.ConfigHelper.getProperty(this.getModel(), 1074221060, "#InteractionModel")).getInteractionFactory();
             }
             else {
             this.factory = lornevia.application.services.interactionmgr.InteractionMgr.getGlobalInstance().getInteractionFactory();
             }
             }
    if (((System.Object)this.rootConfiguration) != null) {
             this.availableInteractors.clear();
             // All interactor models under tag 1074221062 are removed and availableInteractors
             // emptied, so the walk below re-adds each distinct interactor model exactly once.
             this.getModel().remove(1074221062);
             this.initializeInteractions(this.rootConfiguration.getItems(), this.rootConfiguration.getSubGroups());
             // Every prioritized interaction except the active one is enabled and its interactor
             // registered; names the factory cannot resolve are only logged.
             java.util.Set names = this.interactionPrioritiesMap.keySet();
             java.util.Iterator iterator = names.iterator();
             while (iterator.hasNext()) {
             System.String name = (System.String)iterator.next();
             if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(name, this.current)) {
             lornevia.application.services.interactionmgr.Interaction interaction = this.factory.getInteraction(name);
             if (((System.Object)interaction) != null) {
             interaction.enable();
             if (!this.availableInteractors.contains((System.Object)interaction.getInteractor())) {
             this.getModel().add(1074221062, (System.Object)interaction.getInteractor().getModel());
             this.availableInteractors.add((System.Object)interaction.getInteractor());
             }
             }
             else {
             lornevia.util.Logger.getLogger("factory.getInteraction() failed for: " + name);
             }
             }
             }
             // setCurrentInteraction then disables each grouped interaction other than the initial
             // one, so a name that is both grouped and prioritized ends up disabled unless it is
             // the initial one, or unless the early return in setCurrentInteraction applies.
             this.setCurrentInteraction(this.intialInteraction);
             }
    else {
             lornevia.util.Logger.getLogger("rootConfiguration not initialized");
             }
}

/// <summary>
/// Walks the tool tree: every grouped interaction is listed once in groupedInteractionsList, and
/// the model of its interactor is listed once under tag 1074221062 (as availableInteractors).
/// </summary>
private void initializeInteractions (java.util.ArrayList items, java.util.ArrayList subGroups) {
    int i = 0;
    for (; i < items.size(); i += 1) {
             System.String name = ((GroupItem)items.get(i)).getInteractionName();
             if (!this.groupedInteractionsList.contains((System.Object)name)) {
             this.groupedInteractionsList.add((System.Object)name);
             }
             lornevia.application.services.interactionmgr.Interaction interaction = this.factory.getInteraction(name);
             if (((System.Object)interaction) == null) {
             // A failed lookup is only logged; its name has already been added to
             // groupedInteractionsList above.
             lornevia.util.Logger.getLogger("factory.getInteraction() failed for: " + name);
             }
             else if (!this.availableInteractors.contains((System.Object)interaction.getInteractor())) {
             this.getModel().add(1074221062, (System.Object)interaction.getInteractor().getModel());
             this.availableInteractors.add((System.Object)interaction.getInteractor());
             }
             }
    int k = 0;
    // Subgroups are walked depth-first after the group's own items, so grouped names are listed in
    // tree order.
    for (; k < subGroups.size(); k += 1) {
             Group subGroup = (Group)subGroups.get(k);
             this.initializeInteractions(subGroup.getItems(), subGroup.getSubGroups());
             }
}

/// <summary>
/// Copies the enableUI values from the model onto the existing GroupItems without rebuilding the
/// tree; called when an enableUI attribute changes.
/// </summary>
private void setEnableStates () {
    lornevia.data.model.DataSet schemeModel = this.getModel();
    if (((System.Object)schemeModel) == null) {
             return;
             }
    lornevia.data.model.SequenceAttribute configurations = (lornevia.data.model.SequenceAttribute)(System.Object)schemeModel.get(InteractionScheme.Model.configuration);
    if ((((System.Object)configurations) != null) && (configurations.size() == 1)) {
             lornevia.data.model.DataSet configuration = configurations.get(0);
             lornevia.data.model.SequenceAttribute groups = (lornevia.data.model.SequenceAttribute)(System.Object)configuration.get(InteractionScheme.Model.group);
             if ((((System.Object)groups) != null) && (groups.size() == 1)) {
             lornevia.data.model.DataSet rootSet = groups.get(0);
             this.setEnableStates(this.rootConfiguration, rootSet);
             }
             }
}

/// <summary>
/// Walks the model group set ds and the parsed group in step; the repeated check of the scheme
/// model only guards that a single configuration with a single root group still exists.
/// </summary>
private void setEnableStates (Group group, lornevia.data.model.DataSet ds) {
    lornevia.data.model.DataSet schemeModel = this.getModel();
    if (((System.Object)schemeModel) == null) {
             return;
             }
    lornevia.data.model.SequenceAttribute configurations = (lornevia.data.model.SequenceAttribute)(System.Object)schemeModel.get(InteractionScheme.Model.configuration);
    if ((((System.Object)configurations) != null) && (configurations.size() == 1)) {
             lornevia.data.model.DataSet configuration = configurations.get(0);
             lornevia.data.model.SequenceAttribute groups = (lornevia.data.model.SequenceAttribute)(System.Object)configuration.get(InteractionScheme.Model.group);
             if ((((System.Object)groups) != null) && (groups.size() == 1)) {
             // Each interaction entry's enableUI defaults to 1 when absent, matching
             // parseConfiguration.
             lornevia.data.model.SequenceAttribute interactions = (lornevia.data.model.SequenceAttribute)(System.Object)ds.get(InteractionScheme.Model.interaction);
             int i = 0;
             for (; (System.Object)interactions != null && i < interactions.size(); i += 1) {
             lornevia.data.model.DataSet interactionSet = interactions.get(i);
             System.String name = interactionSet.getStringAt(1074221056, 0);
             int enable = interactionSet.getIntAt(InteractionScheme.Model.enableUI, 0, 1);
             int j = 0;
             // Only items of this group are searched, and only the first item whose name matches
             // exactly (case-sensitive) is updated.
             for (; j < group.getItems().size(); j += 1) {
             InteractionScheme.GroupItem item = (InteractionScheme.GroupItem)group.getItems().get(j);
             if (com.ms.vjsharp.lang.StringImpl.equals(item.getInteractionName(), (System.Object)name)) {
             item.setEnable(enable);
             break;
             }
             }
             }
             // Subgroups are paired by position: the k-th group set in the model updates the k-th
             // parsed subgroup, which holds only while the tree still mirrors the model as
             // parseConfiguration built it.
             lornevia.data.model.SequenceAttribute subGroups = (lornevia.data.model.SequenceAttribute)(System.Object)ds.get(InteractionScheme.Model.group);
             if ((System.Object)subGroups != null) {
                     int k = 0;
                    for (; k < subGroups.size(); k += 1) {
                        lornevia.data.model.DataSet subSet = subGroups.get(k);
                        InteractionScheme.Group subGroup = (InteractionScheme.Group)group.getSubGroups().get(k);
                        this.setEnableStates(subGroup, subSet);
                    }
                }
             }
             }
}

/// <summary>
/// Fills group from the model group set ds and recurses into its nested groups, also recording
/// names for priorities and omit lists for viewer pins.
/// </summary>
private void parseConfiguration (Group group, lornevia.data.model.DataSet ds) {
    lornevia.data.model.SequenceAttribute interactions = (lornevia.data.model.SequenceAttribute)(System.Object)ds.get(InteractionScheme.Model.interaction);
    // A missing name becomes "", while description and label become null; the index is read
    // without a default.
    group.groupName = ds.getStringAt(1074221056, 0, "");
    group.groupDescription = ds.getStringAt(1074221073, 0, null);
    group.groupLabel = ds.getStringAt(InteractionScheme.Model.label, 0, null);
    group.index = ds.getIntAt(1074221057, 0);
    int i = 0;
    for (; (System.Object)interactions != null && i < interactions.size(); i += 1) {
             lornevia.data.model.DataSet interactionSet = interactions.get(i);
             System.String name = interactionSet.getStringAt(1074221056, 0);
             // Added for every entry, so an interaction listed in two groups appears twice here.
             this.listOfCurrentInteractions.add((System.Object)name);
             System.String description = interactionSet.getStringAt(1074221073, 0, null);
             System.String label = interactionSet.getStringAt(InteractionScheme.Model.label, 0);
             // Items default to enable 1 when enableUI is absent.
             int enable = interactionSet.getIntAt(InteractionScheme.Model.enableUI, 0, 1);
             int index = interactionSet.getIntAt(1074221057, 0);
             GroupItem item = new InteractionScheme.GroupItem(this, name, description, label, enable, index);
             group.addItem(item);
             // For each viewer pin name in the entry's omit list, this interaction is appended to
             // that pin's list, creating the list on first use; e.g. omit lists naming P on
             // interactions A and B give P → [A, B].
             if (interactionSet.contains(InteractionScheme.Model.omitlist) && (interactionSet.sizeOf(InteractionScheme.Model.omitlist) > 0)) {
             int j = 0;
             for (; j < interactionSet.sizeOf(InteractionScheme.Model.omitlist); j += 1) {
             System.String viewerPinName = interactionSet.getStringAt(InteractionScheme.Model.omitlist, j);
             java.util.ArrayList omitted = null;
             if (!this.viewerToInteractionOmitMap.containsKey((System.Object)viewerPinName)) {
             omitted = new java.util.ArrayList();
             }
             else {
             // The existing list is taken out and put back after appending, so the map always
             // holds one list per pin.
             omitted = (java.util.ArrayList)this.viewerToInteractionOmitMap.remove((System.Object)viewerPinName);
             }
             if (((System.Object)omitted) != null) {
             omitted.add((System.Object)name);
             this.viewerToInteractionOmitMap.put((System.Object)viewerPinName, (System.Object)omitted);
             }
             }
             }
             }
    // Each nested group set gets a new Group appended in model order, which setEnableStates later
    // relies on when pairing subgroups by position.
    lornevia.data.model.SequenceAttribute subGroups = (lornevia.data.model.SequenceAttribute)(System.Object)ds.get(InteractionScheme.Model.group);
    if ((System.Object)subGroups != null) {
             int k = 0;
             for (; k < subGroups.size(); k += 1) {
             lornevia.data.model.DataSet subSet = subGroups.get(k);
             Group subGroup = new InteractionScheme.Group(this);
             group.addSubGroup(subGroup);
             this.parseConfiguration(subGroup, subSet);
             }
             }
}

/// <summary>
/// Builds interactionPrioritiesMap from the order set; explicit entries override the default given
/// to grouped names, and their omit lists are merged into the same map as the configuration's.
/// </summary>
private void parsePriorityModel (lornevia.data.model.DataSet orderSchemeDs) {
    // An Interaction entry named 'current' at any depth supplies a default priority (1 when its
    // priority is absent).
    lornevia.data.model.DataEntity[] currentEntries = orderSchemeDs.select(".//interactionscheme:Interaction[config:name=\'current\']");
    if ((currentEntries != null) && (currentEntries.Length > 0)) {
             this.currentPriority = ((lornevia.data.model.DataSet)(System.Object)currentEntries[0]).getIntAt(InteractionScheme.Model.priority, 0, 1);
             // Each non-empty name from the parsed groups receives that default; e.g. default 1
             // with groups naming A and B, then an order entry B=5, leaves A=1 and B=5.
             java.util.Iterator iterator = this.listOfCurrentInteractions.iterator();
             while (iterator.hasNext()) {
             System.String name = (System.String)iterator.next();
             if ((name == null) || (com.ms.vjsharp.lang.StringImpl.length(name) == 0)) {
             } else {
             this.interactionPrioritiesMap.put((System.Object)name, (System.Object)new java.lang.Integer(this.currentPriority));
             }
             }
             }
    // Direct Interaction children set their own priority, replacing any default put above because
    // the map keeps one value per name.
    lornevia.data.model.SequenceAttribute interactions = (lornevia.data.model.SequenceAttribute)(System.Object)orderSchemeDs.get(InteractionScheme.Model.interaction);
    int i = 0;
    for (; i < interactions.size(); i += 1) {
             lornevia.data.model.DataSet interactionSet = interactions.get(i);
             System.String name = interactionSet.getStringAt(1074221056, 0);
             int priority = interactionSet.getIntAt(InteractionScheme.Model.priority, 0);
             this.interactionPrioritiesMap.put((System.Object)com.ms.vjsharp.lang.StringImpl.createString(name), (System.Object)new java.lang.Integer(priority));
             // Unlike parseConfiguration, this accepts an omit list of size zero, in which case
             // the loop simply does nothing.
             if (interactionSet.contains(InteractionScheme.Model.omitlist)) {
             int j = 0;
             for (; j < interactionSet.sizeOf(InteractionScheme.Model.omitlist); j += 1) {
             System.String viewerPinName = interactionSet.getStringAt(InteractionScheme.Model.omitlist, j);
             java.util.ArrayList omitted = null;
             if (!this.viewerToInteractionOmitMap.containsKey((System.Object)viewerPinName)) {
             omitted = new java.util.ArrayList();
             }
             else {
             omitted = (java.util.ArrayList)this.viewerToInteractionOmitMap.remove((System.Object)viewerPinName);
             }
             if (((System.Object)omitted) != null) {
             omitted.add((System.Object)name);
             this.viewerToInteractionOmitMap.put((System.Object)viewerPinName, (System.Object)omitted);
             }
             }
             }
             }
}

/// <summary>
/// Attaches to the current viewer every grouped or prioritized interaction not omitted for
/// viewerPinName; without a viewer it only logs.
/// </summary>
private void attachViewer (System.String viewerPinName) {
    if (((System.Object)this.viewer) == null) {
             lornevia.util.Logger.getLogger("InteractionScheme.attachViewer() failed.  Viewer = null");
             return;
             }
    System.String name = null;
    lornevia.application.services.interactionmgr.Interaction interaction = null;
    int i = 0;
    // Grouped interactions are attached with no null check on the factory result, so every grouped
    // name must resolve.
    for (; i < this.groupedInteractionsList.size(); i += 1) {
             name = (System.String)this.groupedInteractionsList.get(i);
             bool omitted = this.isInteractionOmitted(viewerPinName, name);
             if (!omitted) {
             interaction = this.factory.getInteraction(name);
             interaction.attach(this.viewer);
             }
             }
    // The active interaction is excluded from the prioritized pass by a case-insensitive name
    // comparison; unresolved names are logged.
    if (this.interactionPrioritiesMap.size() > 0) {
             java.util.Set names = this.interactionPrioritiesMap.keySet();
             java.util.Iterator iterator = names.iterator();
             while (iterator.hasNext()) {
             name = (System.String)iterator.next();
             if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(name, this.current)) {
             bool omitted = this.isInteractionOmitted(viewerPinName, name);
             if (!omitted) {
             interaction = this.factory.getInteraction(name);
             if (((System.Object)interaction) != null) {
             interaction.attach(this.viewer);
             }
             else {
             lornevia.util.Logger.getLogger("factory.getInteraction() failed for: " + name);
             }
             }
             }
             }
             }
}

/// <summary>
/// Mirrors attachViewer, detaching the same selection of interactions from the current viewer.
/// </summary>
private void detachViewer (System.String viewerPinName) {
    if (((System.Object)this.viewer) == null) {
             lornevia.util.Logger.getLogger("InteractionScheme.attachViewer() failed.  Viewer = null");
             return;
             }
    System.String name = null;
    lornevia.application.services.interactionmgr.Interaction interaction = null;
    int i = 0;
    for (; i < this.groupedInteractionsList.size(); i += 1) {
             name = (System.String)this.groupedInteractionsList.get(i);
             bool omitted = this.isInteractionOmitted(viewerPinName, name);
             if (!omitted) {
             interaction = this.factory.getInteraction(name);
             interaction.detach(this.viewer);
             }
             }
    if (this.interactionPrioritiesMap.size() > 0) {
             java.util.Set names = this.interactionPrioritiesMap.keySet();
             java.util.Iterator iterator = names.iterator();
             while (iterator.hasNext()) {
             name = (System.String)iterator.next();
             if (!com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(name, this.current)) {
             bool omitted = this.isInteractionOmitted(viewerPinName, name);
             if (!omitted) {
             interaction = this.factory.getInteraction(name);
             if (((System.Object)interaction) != null) {
             interaction.detach(this.viewer);
             }
             else {
             lornevia.util.Logger.getLogger("factory.getInteraction() failed for: " + name);
             }
             }
             }
             }
             }
}

/// <summary>
/// Picks which of two interactors gets event e: a null candidate loses, anything that is not a
/// KernelInteractor keeps the original, an exclusive interactor wins (original checked first), and
/// otherwise the higher priority of the interaction names bound to e wins.
/// </summary>
public virtual lornevia.imaging.viewer.Interactor arbitrate (lornevia.imaging.viewer.events.Event e, lornevia.imaging.viewer.Interactor originalCandidate, lornevia.imaging.viewer.Interactor newCandidate) {
    if (((System.Object)originalCandidate) == null) {
             return newCandidate;
             }
    if (((System.Object)newCandidate) == null) {
             return originalCandidate;
             }
    // When either candidate is not a KernelInteractor, the original is kept without any priority
    // lookup.
    if (!((System.Object)originalCandidate is lornevia.imaging.viewer.KernelInteractor) || !((System.Object)newCandidate is lornevia.imaging.viewer.KernelInteractor)) {
             return originalCandidate;
             }
    if (((lornevia.imaging.viewer.KernelInteractor)(System.Object)originalCandidate).getExclusive()) {
             return originalCandidate;
             }
    if (((lornevia.imaging.viewer.KernelInteractor)(System.Object)newCandidate).getExclusive()) {
             return newCandidate;
             }
    System.String originalName = this.getInteractionName(originalCandidate, e);
    System.String newName = this.getInteractionName(newCandidate, e);
    // Names with no entry in the priority map, including null names, rank as -1.
    int originalPriority = -1;
    int newPriority = -1;
    if (this.interactionPrioritiesMap.containsKey((System.Object)originalName)) {
             originalPriority = ((java.lang.Integer)this.interactionPrioritiesMap.get((System.Object)originalName)).intValue();
             }
    if (this.interactionPrioritiesMap.containsKey((System.Object)newName)) {
             newPriority = ((java.lang.Integer)this.interactionPrioritiesMap.get((System.Object)newName)).intValue();
             }
    lornevia.imaging.viewer.Interactor winner = null;
    lornevia.imaging.viewer.Interactor loser = null;
    // The comparison is strict, so ties go to the new candidate; e.g. priorities 3 and 3, or -1
    // and -1, both return newCandidate.
    if (originalPriority > newPriority) {
             winner = originalCandidate;
             loser = newCandidate;
             }
    else {
             winner = newCandidate;
             loser = originalCandidate;
             }
    // The first interactor:Model found in the loser's model gets tag 1074221990 set to "", applied
    // only when such a set exists.
    lornevia.data.model.DataEntity[] loserModels = ((lornevia.imaging.viewer.KernelInteractor)(System.Object)loser).getModel().select(".//interactor:Model");
    if ((loserModels != null) && (loserModels.Length > 0)) {
             ((lornevia.data.model.DataSet)(System.Object)loserModels[0]).setAt(1074221990, 0, (System.Object)"");
             }
    return winner;
}

/// <summary>
/// Cursor arbitration follows exactly the same rules as event arbitration.
/// </summary>
public virtual lornevia.imaging.viewer.Interactor arbitrateCursor (lornevia.imaging.viewer.events.Event e, lornevia.imaging.viewer.Interactor originalCandidate, lornevia.imaging.viewer.Interactor newCandidate) {
    return this.arbitrate(e, originalCandidate, newCandidate);
}

/// <summary>
/// Finds which interaction name, among the bindings stored on the candidate's model, applies to
/// event e; returns null when there are no bindings or no binding matches.
/// </summary>
private System.String getInteractionName (lornevia.imaging.viewer.Interactor candidate, lornevia.imaging.viewer.events.Event e) {
    System.String name = null;
    lornevia.data.model.DataSet candidateModel = ((lornevia.imaging.viewer.KernelInteractor)(System.Object)candidate).getModel();
    // The bindings are a HashMap read from aspect 2468 of the interactor model within the
    // factory's context, mapping binding keys to interaction names.
    java.util.HashMap bindings = (java.util.HashMap)(System.Object)candidateModel.aspects(((lornevia.data.model.Context)this.factory)).get(2468);
    if (((System.Object)bindings) == null) {
             return name;
             }
    // With exactly one binding its name is returned without checking the event at all.
    if (bindings.size() == 1) {
             return (System.String)bindings.values().iterator().next();
             }
    // Otherwise keys are tried in HashMap iteration order and the first one matching the event
    // wins, so overlapping keys give no defined preference.
    java.util.Iterator keys = bindings.keySet().iterator();
    while (keys.hasNext()) {
             System.String key = (System.String)keys.next();
             java.util.ArrayList tokenList = new java.util.ArrayList();
             // Keys are split on spaces, newlines, tabs, plus signs and commas; e.g. "T0+T1+T2"
             // gives T0, T1 and T2.
             lornevia.util.Tokenizer tokenizer = new lornevia.util.Tokenizer(key, " \n\t+,", false);
             while (tokenizer.hasMoreTokens()) {
             System.String token = tokenizer.nextToken();
             tokenList.add((System.Object)token);
             }
             System.String[] tokens = (System.String[])tokenList.toArray(new System.String[tokenList.size()]);
             // An empty key aborts the whole search with a logged message and a null result, even
             // if later keys would match.
             if (tokens.Length == 0 || com.ms.vjsharp.lang.StringImpl.length(tokens[0]) == 0) {
             lornevia.util.Logger.getLogger("getInteractionName() failed: invalid interaction map.");
             return name;
             }
             // The first token picks the event kind: 0 is checked as a mouse event and 1 as a key
             // event; any other value leaves matches true, so that key is taken for any event.
             int eventType = s_dictionary.getEventType(tokens[0]);
             int modifiers = 0;
             bool matches = true;
             if (eventType == 0) {
             if (!((System.Object)e is lornevia.imaging.viewer.events.MouseEvent)) {
             matches = false;
             }
             else {
             int button = -1;
             // With a second token, the mouse event type (derived again from the first token) and
             // the button (from the second) must both equal the event's.
             if (tokens.Length >= 2) {
             int mouseEventType = s_dictionary.getMouseEventType(tokens[0]);
             if (((lornevia.imaging.viewer.events.MouseEvent)(System.Object)e).getType() != mouseEventType) {
             matches = false;
             }
             button = s_dictionary.getMouseButton(tokens[1]);
             if (matches && ((lornevia.imaging.viewer.events.MouseEvent)(System.Object)e).getButton() != button) {
             matches = false;
             }
             }
             // A third token adds an exact modifier match; keys with fewer tokens ignore the
             // modifiers.
             if (tokens.Length >= 3) {
             if (matches) {
             modifiers = s_dictionary.getModifier(tokens[2]);
             if (((lornevia.imaging.viewer.events.MouseEvent)(System.Object)e).getModifiers() != modifiers) {
             matches = false;
             }
             }
             }
             }
             }
             else {
             // Key bindings compare the key code from the second token and, with a third token,
             // the exact modifiers.
             if (eventType == 1) {
             if (!((System.Object)e is lornevia.imaging.viewer.events.KeyEvent)) {
             matches = false;
             }
             else {
             int keyCode = -1;
             if (tokens.Length >= 2) {
             keyCode = s_dictionary.getKeyValue(tokens[1]).keyCode;
             if (((lornevia.imaging.viewer.events.KeyEvent)(System.Object)e).getKeyCode() != keyCode) {
             matches = false;
             }
             }
             if (tokens.Length >= 3) {
             if (matches) {
             modifiers = s_dictionary.getModifier(tokens[2]);
             if (((lornevia.imaging.viewer.events.KeyEvent)(System.Object)e).getModifiers() != modifiers) {
             matches = false;
             }
             }
             }
             }
             }
             }
             // The name bound to the first matching key is returned.
             if (matches) {
             name = (System.String)bindings.get((System.Object)key);
             break;
             }
             }
    return name;
}

public virtual System.String getCurrentInteraction () {
    return this.current;
}

/// <summary>
/// Returns null when the factory does not know the name; the factory must already exist, as set by
/// initialize.
/// </summary>
public virtual lornevia.imaging.viewer.Interactor getInteractor (System.String interactionName) {
    lornevia.imaging.viewer.Interactor interactor = null;
    lornevia.application.services.interactionmgr.Interaction interaction = this.factory.getInteraction(interactionName);
    if (((System.Object)interaction) != null) {
             interactor = interaction.getInteractor();
             }
    return interactor;
}

/// <summary>
/// Switches the active interaction; a name equal to the current one, ignoring case, is a no-op.
/// </summary>
public virtual void setCurrentInteraction (System.String interactionName) {
    if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(this.current, interactionName)) {
             return;
             }
    // Only grouped interactions are disabled, compared case-sensitively; prioritized ones outside
    // the groups stay as initialize left them.
    java.util.Iterator iterator = this.groupedInteractionsList.iterator();
    while (iterator.hasNext()) {
             System.String name = (System.String)iterator.next();
             if (!com.ms.vjsharp.lang.StringImpl.equals(name, (System.Object)interactionName)) {
             this.factory.getInteraction(name).disable();
             }
             }
    this.enableCurrentInteraction(interactionName);
}

/// <summary>
/// Re-applies the 'current' value read at the last reconfigure.
/// </summary>
public virtual void setInitialInteraction () {
    this.setCurrentInteraction(this.intialInteraction);
}

/// <summary>
/// Records interactionName as current, writes it to the model's 'current' attribute and enables it,
/// rebinding its start key to this interaction when needed; needs a connected model.
/// </summary>
public virtual void enableCurrentInteraction (System.String interactionName) {
    this.current = interactionName;
    // The attribute is updated only when exactly one configuration entry exists; the field is set
    // regardless.
    lornevia.data.model.SequenceAttribute configurations = (lornevia.data.model.SequenceAttribute)(System.Object)this.getModel().get(InteractionScheme.Model.configuration);
    if ((((System.Object)configurations) != null) && (configurations.size() == 1)) {
             lornevia.data.model.DataSet configuration = configurations.get(0);
             lornevia.data.model.DataAttribute currentAttribute = configuration.get(InteractionScheme.Model.current);
             currentAttribute.set((System.Object)interactionName);
             }
    // The empty name means no active interaction, so nothing is enabled.
    if (com.ms.vjsharp.lang.StringImpl.equals(interactionName, (System.Object)"")) {
             }
    else {
             this.factory.getInteraction(interactionName).enable();
             lornevia.data.model.DataSet interactionModel = this.factory.getInteraction(interactionName).getModel();
             System.String start = null;
             // The start key comes from the first enable entry whose xpath mentions
             // config:name='#start'; without one it stays "" below.
             if (interactionModel.contains(lornevia.application.services.interactionmgr.InteractionMgr.InteractionAttribute.enable)) {
             lornevia.data.model.SequenceAttribute enables = (lornevia.data.model.SequenceAttribute)(System.Object)interactionModel.get(lornevia.application.services.interactionmgr.InteractionMgr.InteractionAttribute.enable);
             int i = 0;
             for (; i < enables.size(); i += 1) {
             lornevia.data.model.DataSet enableSet = enables.get(i);
             System.String xpath = enableSet.getStringAt(lornevia.application.services.interactionmgr.InteractionMgr.InteractionAttribute.xpath, 0);
             if (com.ms.vjsharp.lang.StringImpl.indexOf(xpath, "config:name=\'#start\'") >= 0) {
             start = enableSet.getStringAt(lornevia.application.services.interactionmgr.InteractionMgr.InteractionAttribute.value, 0);
             break;
             }
             }
             }
             if (start == null) {
             start = "";
             }
             java.util.HashMap bindings = (java.util.HashMap)(System.Object)this.factory.getInteraction(interactionName).getInteractor().getModel().aspects(((lornevia.data.model.Context)this.factory)).get(2468);
             // When the interactor's bindings already contain the start key but map it to another
             // name, that key is pointed at this interaction and the bindings are stored back into
             // aspect 2468.
             if (((System.Object)bindings) != null && start != null && bindings.containsKey((System.Object)start) && !(bindings.get((System.Object)start).Equals((System.Object)interactionName))) {
             bindings.put((System.Object)start, (System.Object)interactionName);
             this.factory.getInteraction(interactionName).getInteractor().getModel().aspects(((lornevia.data.model.Context)this.factory)).set(2468, (System.Object)bindings);
             }
             }
}

/// <summary>
/// Disables the named interaction and clears the model's 'current' attribute when a single
/// configuration exists; the current field itself is left unchanged.
/// </summary>
public virtual void disableCurrentInteraction (System.String interactionName) {
    this.factory.getInteraction(interactionName).disable();
    if (((System.Object)this.getModel()) != null) {
             lornevia.data.model.SequenceAttribute configurations = (lornevia.data.model.SequenceAttribute)(System.Object)this.getModel().get(InteractionScheme.Model.configuration);
             if ((((System.Object)configurations) != null) && (configurations.size() == 1)) {
             lornevia.data.model.DataSet configuration = configurations.get(0);
             lornevia.data.model.DataAttribute currentAttribute = configuration.get(InteractionScheme.Model.current);
             currentAttribute.set((System.Object)"");
             }
             }
}

/// <summary>
/// Reports whether the two viewer pins would show different group trees, by comparing their omit
/// lists in both directions, ignoring case.
/// </summary>
public virtual bool isGroupDifferent (System.String viewerPinName, System.String oldViewerPinName) {
    bool different = false;
    // When either pin has no omit list the answer is false without comparing.
    if (this.viewerToInteractionOmitMap.containsKey((System.Object)viewerPinName) && this.viewerToInteractionOmitMap.containsKey((System.Object)oldViewerPinName)) {
             java.util.ArrayList omitted = (java.util.ArrayList)this.viewerToInteractionOmitMap.get((System.Object)viewerPinName);
             java.util.ArrayList oldOmitted = (java.util.ArrayList)this.viewerToInteractionOmitMap.get((System.Object)oldViewerPinName);
             if ((((System.Object)omitted) != null) && (((System.Object)oldOmitted) != null)) {
             java.util.Iterator outer = omitted.iterator();
             while (outer.hasNext() && !different) {
             System.String name = (System.String)outer.next();
             bool found = false;
             java.util.Iterator inner = oldOmitted.iterator();
             while (inner.hasNext() && !found) {
             System.String oldName = (System.String)inner.next();
             if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(name, oldName)) {
             found = true;
             }
             }
             // A name omitted on only one pin counts as a difference only if that name appears
             // somewhere in the group tree; e.g. P omitting {A, B} and Q omitting {A} differ only
             // if B is grouped.
             if (!found && this.findInteractionInGroup(name, this.rootConfiguration)) {
             different = true;
             }
             }
             // The reverse pass catches names omitted only on the old pin; it is skipped once a
             // difference is found.
             java.util.Iterator oldOuter = oldOmitted.iterator();
             while (oldOuter.hasNext() && !different) {
             System.String oldName = (System.String)oldOuter.next();
             bool found = false;
             java.util.Iterator oldInner = omitted.iterator();
             while (oldInner.hasNext() && !found) {
             System.String name = (System.String)oldInner.next();
             if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(oldName, name)) {
             found = true;
             }
             }
             if (!found && this.findInteractionInGroup(oldName, this.rootConfiguration)) {
             different = true;
             }
             }
             }
             }
    return different;
}

/// <summary>
/// Case-insensitive depth-first search for a name, checking the group's own items before its
/// subgroups.
/// </summary>
private bool findInteractionInGroup (System.String interactionName, Group group) {
    bool found = false;
    java.util.ArrayList items = group.getItems();
    if (((System.Object)items) != null) {
             int i = 0;
             for (; i < items.size(); i += 1) {
             System.String name = ((GroupItem)items.get(i)).getInteractionName();
             if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(interactionName, name)) {
             return true;
             }
             }
             }
    java.util.ArrayList subGroups = group.getSubGroups();
    if (((System.Object)subGroups) != null) {
             int j = 0;
             // The call in the iterator clause runs after each empty body pass, so subgroups are
             // searched in order until one reports a match.
             for (; (j < subGroups.size()) && !found; found = this.findInteractionInGroup(interactionName, (Group)subGroups.get(j)), j += 1) {
             }
             }
    return found;
}

/// <summary>
/// Returns rootConfiguration itself for pins without an omit list; otherwise a trimmed, re-indexed
/// tree, or null if trimming leaves nothing.
/// </summary>
public virtual Group getGroupScheme (System.String viewerPinName) {
    Group trimmed = null;
    Group scheme = null;
    if (this.viewerToInteractionOmitMap.containsKey((System.Object)viewerPinName)) {
             trimmed = this.trimConfiguration(this.rootConfiguration, viewerPinName);
             scheme = this.fixIndex(trimmed);
             }
    else {
             scheme = this.rootConfiguration;
             }
    return scheme;
}

/// <summary>
/// Builds a copy of the group structure that keeps only items not omitted for viewerPinName;
/// subgroups are always kept, even if they end up empty.
/// </summary>
private Group trimConfiguration (Group originalConfig, System.String viewerPinName) {
    Group trimmed = new InteractionScheme.Group(this, originalConfig.getGroupName(), originalConfig.getGroupDescription(), originalConfig.getGroupLabel(), originalConfig.getGroupIndex());
    java.util.ArrayList items = originalConfig.getItems();
    if ((System.Object)items != null) {
             int i = 0;
             for (; i < items.size(); i += 1) {
             System.String name = ((GroupItem)items.get(i)).getInteractionName();
             if (!this.isInteractionOmitted(viewerPinName, name)) {
             // The same GroupItem objects are added, not copies, so they are shared with
             // rootConfiguration.
             trimmed.addItem((GroupItem)items.get(i));
             }
             }
             }
    java.util.ArrayList subGroups = originalConfig.getSubGroups();
    if ((System.Object)subGroups != null) {
             int j = 0;
             for (; j < subGroups.size(); j += 1) {
             Group subGroup = this.trimConfiguration((Group)subGroups.get(j), viewerPinName);
             trimmed.addSubGroup(subGroup);
             }
             }
    return trimmed;
}

/// <summary>
/// True when the pin's omit list contains the name, ignoring case; pins without a list omit
/// nothing.
/// </summary>
private bool isInteractionOmitted (System.String viewerPinName, System.String interactionName) {
    bool omitted = false;
    java.util.ArrayList omittedNames = null;
    if (this.viewerToInteractionOmitMap.containsKey((System.Object)viewerPinName)) {
             omittedNames = (java.util.ArrayList)this.viewerToInteractionOmitMap.get((System.Object)viewerPinName);
             if ((System.Object)omittedNames != null) {
             java.util.Iterator iterator = omittedNames.iterator();
             while (iterator.hasNext() && !omitted) {
             System.String name = (System.String)iterator.next();
             if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(name, interactionName)) {
             omitted = true;
             }
             }
             }
             }
    return omitted;
}

/// <summary>
/// Rebuilds a group whose items and subgroups are renumbered 0, 1, 2… in one shared sequence sorted
/// by their stored indexes, recursing into subgroups.
/// </summary>
private Group fixIndex (Group group) {
    java.util.ArrayList items = group.getItems();
    java.util.ArrayList subGroups = group.getSubGroups();
    java.util.ArrayList entries = new java.util.ArrayList();
    if ((System.Object)items != null) {
             entries.addAll(items);
             }
    if ((System.Object)subGroups != null) {
             entries.addAll(subGroups);
             }
    // Items and subgroups are merged before sorting, so the new numbers interleave both kinds;
    // e.g. item 2, group 3, item 5 become 0, 1 and 2.
    java.util.Collections.sort(entries, new InteractionScheme.ItemComparator(this));
    // An empty group becomes null, and the parent then leaves it out.
    if (entries.size() == 0) {
             return null;
             }
    Group indexed = new InteractionScheme.Group(this, group.getGroupName(), group.getGroupDescription(), group.getGroupLabel(), group.getGroupIndex());
    int i = 0;
    for (; i < entries.size(); i += 1) {
             // The index is written onto the existing item object before it is added to the new
             // group.
             if (entries.get(i) is GroupItem) {
                    ((GroupItem)entries.get(i)).setIndex(i);
             indexed.addItem((GroupItem)entries.get(i));
             }
             if (entries.get(i) is Group) {
                    ((Group)entries.get(i)).setGroupIndex(i);
             Group subGroup = this.fixIndex((Group)entries.get(i));
             if (((System.Object)subGroup) != null) {
                        indexed.addSubGroup(subGroup);
                    }
             }
             }
    return indexed;
}

/// <summary>
/// One node of the group tree, holding interaction items and nested groups in insertion order.
/// </summary>
public class Group {
    public System.String groupName;
    public System.String groupDescription;
    public System.String groupLabel;
    /// <summary>
    /// -1 until a value is set by a constructor, parseConfiguration or fixIndex.
    /// </summary>
    public int index;
    private java.util.ArrayList items;
    private java.util.ArrayList subGroups;
    private InteractionScheme scheme;

    public Group (InteractionScheme scheme) {
        this.scheme = scheme;
        this.index = -1;
        this.items = new java.util.ArrayList();
        this.subGroups = new java.util.ArrayList();
    }

    /// <summary>
    /// Leaves the label null; the five-argument constructor sets all fields.
    /// </summary>
    public Group (InteractionScheme scheme, System.String i_groupName, System.String i_groupDescription, int i_index) {
        this.scheme = scheme;
        this.index = -1;
        this.items = new java.util.ArrayList();
        this.subGroups = new java.util.ArrayList();
        this.groupName = i_groupName;
        this.groupDescription = i_groupDescription;
        this.index = i_index;
        this.groupLabel = null;
    }

    public Group (InteractionScheme scheme, System.String i_groupName, System.String i_groupDescription, System.String i_groupLabel, int i_index) {
        this.scheme = scheme;
        this.index = -1;
        this.items = new java.util.ArrayList();
        this.subGroups = new java.util.ArrayList();
        this.groupName = i_groupName;
        this.groupDescription = i_groupDescription;
        this.groupLabel = i_groupLabel;
        this.index = i_index;
    }

    public virtual void addItem (InteractionScheme.GroupItem i_item) {
        this.items.add((System.Object)i_item);
    }

    public virtual void addSubGroup (InteractionScheme.Group i_subGroup) {
        this.subGroups.add((System.Object)i_subGroup);
    }

    public virtual void reset () {
        this.items.clear();
        this.subGroups.clear();
    }

    public virtual java.util.ArrayList getItems () {
        return this.items;
    }

    public virtual java.util.ArrayList getSubGroups () {
        return this.subGroups;
    }

    public virtual System.String getGroupName () {
        return this.groupName;
    }

    public virtual System.String getGroupDescription () {
        return this.groupDescription;
    }

    public virtual System.String getGroupLabel () {
        return this.groupLabel;
    }

    public virtual int getGroupIndex () {
        return this.index;
    }

    public virtual void setGroupIndex (int i) {
        this.index = i;
    }
}

/// <summary>
/// One interaction entry of a group with its display data; the name in interaction is the key used
/// by the factory, priority map and omit lists.
/// </summary>
public class GroupItem {
    public System.String interaction;
    private System.String description;
    private System.String label;
    /// <summary>
    /// Read from enableUI, 1 when absent, and refreshed by setEnableStates.
    /// </summary>
    private int enable;
    private int index;
    private InteractionScheme scheme;

    public GroupItem (InteractionScheme scheme, System.String i_interaction, System.String i_description, System.String i_label, int i_enable, int i_index) {
        this.scheme = scheme;
        this.interaction = i_interaction;
        this.description = i_description;
        this.label = i_label;
        this.index = i_index;
        this.enable = i_enable;
    }

    public virtual System.String getInteractionName () {
        return this.interaction;
    }

    public virtual System.String getInteractionDescription () {
        return this.description;
    }

    public virtual System.String getInteractionLabel () {
        return this.label;
    }

    public virtual int getEnable () {
        return this.enable;
    }

    public virtual void setEnable (int enable) {
        this.enable = enable;
    }

    public virtual int getIndex () {
        return this.index;
    }

    public virtual void setIndex (int i) {
        this.index = i;
    }
}

/// <summary>
/// Orders groups and items together by their index values; any other object counts as -1.
/// </summary>
private class ItemComparator : java.util.Comparator {
    private InteractionScheme scheme;

    public ItemComparator (InteractionScheme scheme) {
        this.scheme = scheme;
    }

    public virtual int compare (System.Object o1, System.Object o2) {
        int first = -1;
        if (o1 is InteractionScheme.Group) {
            first = ((InteractionScheme.Group)o1).getGroupIndex();
        }
        else if (o1 is InteractionScheme.GroupItem) {
            first = ((InteractionScheme.GroupItem)o1).getIndex();
        }
        int second = -1;
        if (o2 is InteractionScheme.Group) {
            second = ((InteractionScheme.Group)o2).getGroupIndex();
        }
        else if (o2 is InteractionScheme.GroupItem) {
            second = ((InteractionScheme.GroupItem)o2).getIndex();
        }
        // Ascending order: -1 when first is smaller, 0 when equal, 1 when greater.
        if (first < second) {
            return -1;
        }
        return (first <= second) ? 0 : 1;
    }
}

/// <summary>
/// Drives reconfiguration from the model port: a connection feeds the new set into the scheme, a
/// disconnection only stops the sentry.
/// </summary>
public class ModelPortListener : lornevia.core.Portal.Listener {
    private InteractionScheme scheme;

    public ModelPortListener (InteractionScheme scheme) {
        this.scheme = scheme;
    }

    public virtual void connected (lornevia.core.Pin pin) {
        lornevia.data.model.DataSet ds = (lornevia.data.model.DataSet)(System.Object)pin.wire();
        if (((System.Object)ds) == null) {
            return;
        }
        int[] keys = new int[1];
        keys[0] = 1074221056;
        // Completes the incoming set against a fresh template copy, keyed on tag 1074221056,
        // before anything reads it.
        ds.complete(InteractionScheme.Model.template(), keys);
        this.scheme.model.setDataSet(ds);
        // The model is registered with the data context only when one was bound at construction.
        if (((System.Object)this.scheme.context) != null) {
            this.scheme.context.addMiscModel("InteractionScheme", ds);
        }
        // Must come after setDataSet because reconfigure reads the model through the port and
        // expects the sentry already following it.
        this.scheme.reconfigure();
    }

    /// <summary>
    /// Scheme state built from the old model is kept until the next connection.
    /// </summary>
    public virtual void disconnected (lornevia.core.Pin pin) {
        this.scheme.model.setDataSet((lornevia.data.model.DataSet)null);
    }
}

/// <summary>
/// Qualifier for the model sentry that admits every candidate set.
/// </summary>
public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
    private InteractionScheme scheme;

    public ModelQualifier (InteractionScheme scheme) {
        this.scheme = scheme;
    }

    public virtual bool belongs (lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
        return true;
    }
}

/// <summary>
/// Turns model changes into UI state updates; only attribute changes are inspected.
/// </summary>
public class ModelStateListener : lornevia.data.model.StateChangeListener {
    private InteractionScheme scheme;

    public ModelStateListener (InteractionScheme scheme) {
        this.scheme = scheme;
    }

    public virtual void occurred (System.Object source, lornevia.data.model.StateChangeEvent e) {
        for (int i = 0; i < e.size(); i += 1) {
            if ((System.Object)e.get(i) is lornevia.data.model.AttributeStateChange) {
                lornevia.data.model.AttributeStateChange change = (lornevia.data.model.AttributeStateChange)(System.Object)e.get(i);
                if (((System.Object)change) == null) {
                    continue;
                }
                // Changes to tag 1074221060 are skipped before any other test.
                if (change.tag() == 1074221060) {
                    continue;
                }
                // Each enableUI change in the event triggers a full setEnableStates pass, so an
                // event with several such changes repeats it; other attribute changes are ignored.
                if (change.tag() == InteractionScheme.Model.enableUI) {
                    this.scheme.setEnableStates();
                }
            }
        }
    }
}
}
}
