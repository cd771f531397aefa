/*
 * Toolbar back end for the mirror viewing page. It finds its collaborators, such as scope
 * managers, sync scrollers, correlators, thumbnail bars, lesion controls and 3D render engines, by
 * scanning the values of the map returned by getViewpageObjects, and it works by reading or
 * writing their data-set models. The workflow selector, the view page and the response product
 * arrive through ports; the nested listener classes store them in fields, set up dependent wiring
 * and raise toolbar events. Whether an interaction is enabled is held in the interaction scheme's
 * model and driven by cine state and user role rights, with lookups going through name-keyed
 * caches that are rebuilt whenever the scheme object changes. Every change reaches the single
 * registered Listener as an integer code from ViewingControlEvent.
 */
using System;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.data.utilities;
using lornevia.application.imaging.interactors;
using lornevia.application.imaging.utilities;
using lornevia.application.mirror.data;
using lornevia.application.mirror.data.utilities;
using lornevia.application.mirror.imaging.utilities;
using lornevia.application.mirror.ui.lesioncontrols;
using lornevia.application.mirror.ui.registrationcontrols;
using lornevia.application.mirror.ui.syncscroller;
using lornevia.application.mirror.ui.thumbnailbar;
using lornevia.application.ui.mainmenu;
using lornevia.application.ui.viewingcontrols;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.activator;
using lornevia.imaging.viewer;
using lornevia.util;

namespace lornevia.application.mirror.ui.viewingcontrols
{
public partial class ToolbarCore : ViewingControls
{
  /// <summary>
  /// Preference key and fallback for the text level read in the constructor; the fallback matches
  /// TextLevel.basic.
  /// </summary>
  public const string TEXTLEVEL_PREFERENCE = "AnnotLevel";
  public const string TEXTLEVEL_DEFAULT = "Basic";

  private const string WORKFLOWSELECTOR = "#WorkflowSelectorPort";
  private const string VIEWPAGE = "#ViewPagePort";
  private const string DATASOURCE = "#DataSourcePort";
  public const string MAXIMIZE = ".Maximize.";

  private lornevia.application.core.interfaces.Logger logger;
  /// <summary>
  /// When true, set2DLayout(string) applies the layout to every viewer except types 2 and 3, not
  /// just the current one; it changes only through setLayoutAll and starts false.
  /// </summary>
  private bool layoutAll;
  private lornevia.application.mirror.imaging.workflowselector.WorkflowSelector workflowSelector;
  private lornevia.application.imaging.viewpage.ViewPage viewPage;
  /// <summary>
  /// Filled by updateThumbnailBarDataSource; setThumbnailBarDataSource only touches the bars in
  /// this list, so the list must be rebuilt before connecting.
  /// </summary>
  private java.util.ArrayList thumbnailBars;
  private ToolbarCore.Listener listener;
  private string textLevel;
  /// <summary>
  /// The scheme the two caches below were built from; null means the caches are empty and must be
  /// rebuilt on the next lookup.
  /// </summary>
  private InteractionScheme cachedScheme;
  /// <summary>
  /// interactionCache and groupCache map the string at tag 1074221056 of each Interaction or Group
  /// entry in the scheme model to that entry, so that enable flags can be read and written without
  /// a fresh select.
  /// </summary>
  private java.util.Map interactionCache;
  private java.util.Map groupCache;
  private MirrorContext mirrorContext;
  private IResponseProduct product;
  /// <summary>
  /// Image node mapped to its presentation node, for 3D images whose applyAutoWL call waits for the
  /// renderer's finish operation; RenderFinishListener takes entries out.
  /// </summary>
  private java.util.HashMap imagesToAutoWL;
  /// <summary>
  /// Paired by index with preCineInteractionState: slot i of that array holds the enabled state of
  /// the name in slot i here, taken just before cine starts.
  /// </summary>
  private string[] interactionsDisabledDuringCine;
  private bool[] preCineInteractionState;
  private Portal.Listener workflowSelectorPortSink;
  private StateChangeListener viewpageModelSink;
  private Portal.Listener productPortSink;
  private Portal.Listener viewPagePortSink;
  private Portal.Listener dataSourcePortSink;
  private readonly StateChangeListener userChangeListener;
  private lornevia.imaging.volume.Renderer3D.FinishOperation.Listener renderFinishSink;

  public ToolbarCore(Portal owner)
    : base(owner)
  {
    this.layoutAll = false;
    // The 27 interactions that setCineToolsState disables while cine runs and then restores from
    // the snapshot.
    string[] strArray = new string[27];
    strArray[0] = "graphicannotation.measure.line";
    strArray[1] = "graphicannotation.measure.angle";
    strArray[2] = "graphicannotation.measure.ellipse";
    strArray[3] = "graphicannotation.measure.rectangle";
    strArray[4] = "graphicannotation.measure.polyline";
    strArray[5] = "graphicannotation.measure.polygon";
    strArray[6] = "graphicannotation.draw.line";
    strArray[7] = "graphicannotation.draw.arrow";
    strArray[8] = "graphicannotation.draw.ellipse";
    strArray[9] = "graphicannotation.draw.rectangle";
    strArray[10] = "graphicannotation.draw.polygon";
    strArray[11] = "graphicannotation.draw.polyline";
    strArray[12] = "textannotation.add";
    strArray[13] = "magnification.glass";
    strArray[14] = "pixelvalue.report";
    strArray[15] = "lesion.drawnontarget";
    strArray[16] = "recist.drawtarget";
    strArray[17] = "crosshair.drawtarget";
    strArray[18] = "segment.draw";
    strArray[19] = "segment.live";
    strArray[20] = "greyscale.wl";
    strArray[21] = "displayedarea.pan";
    strArray[22] = "displayedarea.zoom";
    strArray[23] = "displayedarea.zoomAndPan";
    strArray[24] = "displayedarea.zoomToROI";
    strArray[25] = "pushtool";
    strArray[26] = "editContour";
    this.interactionsDisabledDuringCine = strArray;
    this.workflowSelectorPortSink = new ToolbarCore.WorkflowSelectorPortListener(this);
    this.viewpageModelSink = new ToolbarCore.ViewPageModelListener(this);
    this.productPortSink = new ToolbarCore.ProductPortListener(this);
    this.viewPagePortSink = new ToolbarCore.ViewPagePortListener(this);
    this.dataSourcePortSink = new ToolbarCore.DataSourcePortListener(this);
    this.userChangeListener = new ToolbarCore.UserChangeListener(this);
    this.renderFinishSink = new ToolbarCore.RenderFinishListener(this);
    this.mirrorContext = null;
    this.product = null;
    this.logger = Log.getLogger(this);
    this.thumbnailBars = new java.util.ArrayList();
    // Registers this instance with the context broker under the application key, replacing any
    // earlier registration.
    ContextBroker.supersede("@Application.ToolbarCore", this);
    // Each definition accepts objects of a single class; the listeners attached below then capture
    // whatever object gets wired to that port.
    this.addPort(new Port.Definition(WORKFLOWSELECTOR, false, 1, new java.lang.Class[1]
    {
      java.lang.Class.FromType(typeof (lornevia.application.mirror.imaging.workflowselector.WorkflowSelector))
    }));
    this.addPort(new Port.Definition(VIEWPAGE, false, 1, new java.lang.Class[1]
    {
      java.lang.Class.FromType(typeof (lornevia.application.imaging.viewpage.ViewPage))
    }));
    this.addPort(new Port.Definition("#ProductPort", false, 1, new java.lang.Class[1]
    {
      java.lang.Class.FromType(typeof (IResponseProduct))
    }));
    // These ports are looked up by the names defined just above, so the definitions must come
    // first.
    this.port(WORKFLOWSELECTOR).addListener(this.workflowSelectorPortSink);
    this.port(VIEWPAGE).addListener(this.viewPagePortSink);
    this.port("#ProductPort").addListener(this.productPortSink);
    // Sized from the name list so the two arrays always line up index by index; the values stay
    // false until getPreCineInteractionStates runs.
    this.preCineInteractionState = new bool[this.interactionsDisabledDuringCine.Length];
    this.textLevel = Preference.getString(java.lang.Class.FromType(typeof (Root)), TEXTLEVEL_PREFERENCE, TEXTLEVEL_DEFAULT);
    this.cachedScheme = null;
    this.interactionCache = new java.util.HashMap();
    this.groupCache = new java.util.HashMap();
    this.imagesToAutoWL = new java.util.HashMap();
  }

  /// <summary>
  /// Compares two data views by their underlying volume series. A transient view is replaced by the
  /// view taken from volume-context aspect 1 of the series that the xpath finds under its first
  /// image; any other view is compared as it is.
  /// </summary>
  public static bool isSameData(DataView dv1, DataView dv2)
  {
    DataView dataView1 = null;
    DataView dataView2 = null;
    if (dv1 == null || dv2 == null)
      return false;
    string xpath = "./volume:render3D/volume:Render3D/volume:series/volume:Series";
    if (dv1 is TransientDataView)
    {
      DataNode node = dv1.image(new DataPoint(0));
      DataSet dataSet1 = (DataSet)node.select(xpath)[0];
      if (dataSet1 != null)
        dataView1 = (DataView) dataSet1.aspects(Singletons.getVolumeContext()).@get(1);
    }
    else
      dataView1 = dv1;
    if (dv2 is TransientDataView)
    {
      DataNode node = dv2.image(new DataPoint(0));
      DataSet dataSet = (DataSet)node.select(xpath)[0];
      if (dataSet != null)
        dataView2 = (DataView) dataSet.aspects(Singletons.getVolumeContext()).@get(1);
    }
    else
      dataView2 = dv2;
    // Compares references, not contents. A null input, or a transient view whose series yields no
    // view, makes the result false, even when both sides are null.
    return dataView1 != null && dataView2 != null && dataView1 == dataView2;
  }

  /// <summary>
  /// Compares the primary data views of both viewers through the DataView overload.
  /// </summary>
  public static bool isSameData(Viewer v1, Viewer v2)
  {
    DataView primaryDataView1 = ViewerInfo.getPrimaryDataView(v1);
    DataView primaryDataView2 = ViewerInfo.getPrimaryDataView(v2);
    return ToolbarCore.isSameData(primaryDataView1, primaryDataView2);
  }

  public virtual string getScope()
  {
    // Returns the scope of the first ScopeManager met in the map's iteration order, or "none" when
    // there is no map, no manager or no stored value.
    java.util.Map viewpageObjects = this.getViewpageObjects();
    string index = "none";
    if (viewpageObjects != null)
    {
      java.util.Iterator iterator = viewpageObjects.values().iterator();
      while (iterator.hasNext())
      {
        object obj = iterator.next();
        if (obj is ScopeManager)
        {
          ScopeManager scopeManager = (ScopeManager) obj;
          index = scopeManager.getModel().getStringAt(ScopeManager.Model.scope, 0, "none");
          break;
        }
      }
    }
    return index;
  }

  public virtual void setScope(string scope)
  {
    // Unlike getScope, this writes the scope to every ScopeManager in the map, not only the first
    // one.
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is ScopeManager)
      {
        ScopeManager scopeManager = (ScopeManager) obj;
        scopeManager.getModel().setAt(ScopeManager.Model.scope, 0, scope);
      }
    }
  }

  public virtual java.util.List getAllowedScopes()
  {
    // Joins the allowed scopes of every ScopeManager in turn, duplicates included; returns an
    // empty list when there is no map.
    java.util.ArrayList arrayList = new java.util.ArrayList();
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return arrayList;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is ScopeManager)
      {
        ScopeManager scopeManager = (ScopeManager) obj;
        DataSet model = scopeManager.getModel();
        for (int index = 0; index < model.sizeOf(ScopeManager.Model.allowedScopes, 0); ++index)
        {
          string stringAt = model.getStringAt(ScopeManager.Model.allowedScopes, index);
          arrayList.add(stringAt);
        }
      }
    }
    return arrayList;
  }

  /// <summary>
  /// While cine runs (bAvailable false), every listed interaction is disabled. When cine stops,
  /// each one is put back to the state that getPreCineInteractionStates recorded.
  /// </summary>
  public virtual void setCineToolsState(bool bAvailable)
  {
    if (!bAvailable)
    {
      string currentInteraction = this.getInteractionScheme().getCurrentInteraction();
      // Only reached when bAvailable is false, so this value is always 0 here.
      int available = !bAvailable ? 0 : 1;
      for (int index = 0; index < this.interactionsDisabledDuringCine.Length; ++index)
      {
        // An interaction that is current and about to be disabled is cleared first, so the scheme
        // is never left with a disabled tool active.
        if (currentInteraction.Equals(this.interactionsDisabledDuringCine[index]))
          this.getInteractionScheme().setCurrentInteraction("");
        this.setInteractionAvailability(available, this.interactionsDisabledDuringCine[index], true);
      }
    }
    else
    {
      // Restores from the snapshot. If no snapshot was taken, every slot is still false, so all 27
      // interactions come back disabled.
      for (int index = 0; index < this.interactionsDisabledDuringCine.Length; ++index)
      {
        int available = !this.preCineInteractionState[index] ? 0 : 1;
        this.setInteractionAvailability(available, this.interactionsDisabledDuringCine[index], true);
      }
    }
  }

  /// <summary>
  /// Must be called before setCineToolsState(false); otherwise the snapshot would capture the
  /// already-disabled states. It leaves the snapshot unchanged when there is no scheme.
  /// </summary>
  public virtual void getPreCineInteractionStates()
  {
    if (this.getInteractionScheme() == null)
      return;
    for (int index = 0; index < this.interactionsDisabledDuringCine.Length; ++index)
      this.preCineInteractionState[index] = this.isInteractionEnabled(this.interactionsDisabledDuringCine[index]);
  }

  /// <summary>
  /// Writes enableUI = available on interactions whose string at tag 1074221056 either equals name
  /// (exact) or starts with it (not exact). It reaches the interactions directly under the single
  /// top group and those one subgroup level below; deeper groups are not visited.
  /// </summary>
  public virtual void setInteractionAvailability(int available, string name, bool exact)
  {
    InteractionScheme interactionScheme = this.getInteractionScheme();
    if (interactionScheme == null)
      return;
    DataSet model = interactionScheme.getModel();
    if (model == null)
      return;
    SequenceAttribute sequenceAttribute1 = (SequenceAttribute) model.@get(InteractionScheme.Model.configuration);
    // Needs exactly one configuration entry and exactly one top group; any other count leaves
    // every flag untouched.
    if (sequenceAttribute1 == null || sequenceAttribute1.size() != 1)
      return;
    DataSet dataSet1 = sequenceAttribute1.@get(0);
    SequenceAttribute sequenceAttribute2 = (SequenceAttribute) dataSet1.@get(InteractionScheme.Model.group);
    if (sequenceAttribute2 == null || sequenceAttribute2.size() != 1)
      return;
    DataSet dataSet2 = sequenceAttribute2.@get(0);
    SequenceAttribute sequenceAttribute3 = (SequenceAttribute) dataSet2.@get(InteractionScheme.Model.interaction);
    for (int index = 0; sequenceAttribute3 != null && index < sequenceAttribute3.size(); ++index)
    {
      DataSet dataSet3 = sequenceAttribute3.@get(index);
      string stringAt = dataSet3.getStringAt(1074221056, 0);
      // The test is case-sensitive. For example, name "graphicannotation.measure" with exact false
      // matches "graphicannotation.measure.line" and ".angle", but with exact true it matches
      // neither. An empty name with exact false matches every interaction.
      if (!exact && stringAt.IndexOf(name) == 0 || exact && stringAt.Equals(name))
        dataSet3.@set(InteractionScheme.Model.enableUI, new java.lang.Integer(available));
    }
    // Second pass: the same match rule applied to each subgroup of the top group.
    SequenceAttribute sequenceAttribute4 = (SequenceAttribute) dataSet2.@get(InteractionScheme.Model.group);
    if (sequenceAttribute4 == null)
      return;
    for (int index1 = 0; index1 < sequenceAttribute4.size(); ++index1)
    {
      DataSet dataSet3 = sequenceAttribute4.@get(index1);
      SequenceAttribute sequenceAttribute5 = (SequenceAttribute) dataSet3.@get(InteractionScheme.Model.interaction);
      for (int index2 = 0; sequenceAttribute5 != null && index2 < sequenceAttribute5.size(); ++index2)
      {
        DataSet dataSet4 = sequenceAttribute5.@get(index2);
        string stringAt = dataSet4.getStringAt(1074221056, 0);
        if (!exact && stringAt.IndexOf(name) == 0 || exact && stringAt.Equals(name))
          dataSet4.@set(InteractionScheme.Model.enableUI, new java.lang.Integer(available));
      }
    }
  }

  /// <summary>
  /// Sets the '#correlate2D' property of the first Correlator to "Y" or "N"; it does nothing when
  /// there is no correlator, no model or no such property.
  /// </summary>
  public virtual void set2DCorrelation(bool on)
  {
    Correlator correlator = this.getCorrelator();
    if (correlator == null)
      return;
    DataSet model = correlator.getModel();
    if (model == null)
      return;
    DataEntity[] dataEntityArray = model.select(".//config:Property[config:name='#correlate2D']");
    if (dataEntityArray == null || dataEntityArray.Length <= 0)
      return;
    DataSet dataSet = (DataSet) dataEntityArray[0];
    dataSet.setAt(1074221060, 0, !on ? "N" : "Y");
  }

  /// <summary>
  /// Scans the correlator's property sequence for '#correlate2D'. The value counts as on only when
  /// it is "Y" in any case; a missing property or value gives false.
  /// </summary>
  public virtual bool get2DCorrelation()
  {
    Correlator correlator = this.getCorrelator();
    bool flag = false;
    if (correlator != null)
    {
      DataSet model = correlator.getModel();
      if (model != null && model.contains(1074221063))
      {
        SequenceAttribute sequenceAttribute = (SequenceAttribute) model.@get(1074221063);
        java.util.Iterator iterator = sequenceAttribute.iterator();
        while (iterator.hasNext())
        {
          DataSet dataSet = (DataSet) iterator.next();
          if (dataSet.getStringAt(1074221056, 0, "").Equals("#correlate2D"))
          {
            string stringAt = dataSet.getStringAt(1074221060, 0, "N");
            flag = stringAt.Equals("Y", StringComparison.OrdinalIgnoreCase);
            break;
          }
        }
      }
    }
    return flag;
  }

  /// <summary>
  /// Rebuilds both caches only when the scheme object differs from the cached one. Changes to
  /// entries inside the same scheme model are therefore not seen until the scheme object itself is
  /// replaced.
  /// </summary>
  private void updateInteractionCache()
  {
    InteractionScheme interactionScheme = this.getInteractionScheme();
    if (this.cachedScheme == interactionScheme)
      return;
    // Clears first, so that a missing scheme or model leaves empty caches instead of stale entries
    // from the old scheme.
    this.cachedScheme = null;
    this.interactionCache.clear();
    this.groupCache.clear();
    if (interactionScheme == null)
      return;
    DataSet model = interactionScheme.getModel();
    if (model == null)
      return;
    // Recorded only once a model exists, so a scheme without a model is checked again on every
    // call.
    this.cachedScheme = interactionScheme;
    foreach (DataSet dataSet in model.select(".//interactionscheme:Interaction"))
    {
      string stringAt = dataSet.getStringAt(1074221056, 0, "");
      // Entries with an empty key are skipped; when a key repeats, the later entry replaces the
      // earlier one in the map.
      if (!string.IsNullOrEmpty(stringAt))
        this.interactionCache.put(stringAt, dataSet);
    }
    foreach (DataSet dataSet in model.select(".//interactionscheme:Group"))
    {
      string stringAt = dataSet.getStringAt(1074221056, 0, "");
      if (!string.IsNullOrEmpty(stringAt))
        this.groupCache.put(stringAt, dataSet);
    }
  }

  /// <summary>
  /// An unknown name gives false, while a known interaction with no enableUI value counts as
  /// enabled, since the default is 1.
  /// </summary>
  public virtual bool isInteractionEnabled(string interactionName)
  {
    this.updateInteractionCache();
    DataSet dataSet = (DataSet) this.interactionCache.@get(interactionName);
    bool flag = false;
    if (dataSet != null)
      flag = dataSet.getIntAt(InteractionScheme.Model.enableUI, 0, 1) != 0;
    return flag;
  }

  public virtual bool isInteractionGroupEnabled(string interactionGroupName)
  {
    this.updateInteractionCache();
    DataSet dataSet = (DataSet) this.groupCache.@get(interactionGroupName);
    bool flag = false;
    if (dataSet != null)
      flag = dataSet.getIntAt(InteractionScheme.Model.enableUI, 0, 1) != 0;
    return flag;
  }

  /// <summary>
  /// Resets the selected cell's image, falling back to cell 0, at the cell's data point or at point
  /// 0 when the cell has none. The viewer type decides how resetImage carries out each reset.
  /// </summary>
  public virtual void resetCurrentImage()
  {
    ViewerInfo viewerInfo = this.getViewerInfo();
    Viewer viewer = viewerInfo.getViewer();
    Viewer.Cell cell = viewerInfo.getSelectedCell();
    if (cell == null)
      cell = viewer.cell(0);
    DataPoint dataPoint = cell.getDataPoint();
    if (dataPoint == null)
      dataPoint = new DataPoint(0);
    int viewerType = ViewerInfo.getViewerType(viewer);
    // Only the first Renderer entry is consulted for the list of pin names.
    DataSet dataSet = (DataSet)viewer.getModel().select(".//viewer:Renderer")[0];
    // If the renderer lists pin names, only those data-port pins are reset, and names with no pin
    // are skipped; otherwise every pin on the data port is reset.
    if (dataSet.contains(1074221570) && dataSet.sizeOf(1074221570) > 0)
    {
      foreach (string pinname in (string[]) dataSet.@get(1074221570).toArray())
      {
        Pin pin = viewer.port("#DataPort").pin(pinname);
        if (pin != null)
          this.resetImage(pin, dataPoint, viewerType);
      }
    }
    else
    {
      java.util.List list = viewer.port("#DataPort").pins();
      for (int index = 0; index < list.size(); ++index)
      {
        Pin pin = (Pin) list.@get(index);
        this.resetImage(pin, dataPoint, viewerType);
      }
    }
  }

  /// <summary>
  /// Reports false when no workflow selector is connected.
  /// </summary>
  public virtual bool getViewerMaximized()
  {
    return this.workflowSelector != null && this.workflowSelector.getViewerMaximized();
  }

  public virtual void setViewerMaximized(bool maximize)
  {
    // Unlike the getters, this does not check for a selector, so one must be connected through the
    // workflow selector port first.
    this.workflowSelector.setViewerMaximized(maximize, this.getViewer());
  }

  public virtual bool getMaximizeViewerAllowed()
  {
    return this.workflowSelector != null && this.workflowSelector.getMaximizeViewerAllowed(this.getViewer());
  }

  public virtual void setLayoutAll(bool applyToAll)
  {
    this.layoutAll = applyToAll;
  }

  public virtual bool getLayoutAll()
  {
    return this.layoutAll;
  }

  /// <summary>
  /// With layoutAll set, the layout goes to every Viewer in the map except types 2 and 3; otherwise
  /// it goes only to the current viewer. Does nothing when layoutAll is set and there is no map.
  /// </summary>
  public virtual void set2DLayout(string layout)
  {
    if (this.layoutAll)
    {
      java.util.Map viewpageObjects = this.getViewpageObjects();
      if (viewpageObjects == null)
        return;
      ViewerInfo viewerInfo = this.getViewerInfo();
      java.util.Iterator iterator = viewpageObjects.values().iterator();
      while (iterator.hasNext())
      {
        object obj = iterator.next();
        if (obj is Viewer)
        {
          Viewer viewer = (Viewer) obj;
          int viewerType = ViewerInfo.getViewerType(viewer);
          // Viewer types 2 and 3 are the ones resetImage handles as 3D, and they are left out of
          // the bulk layout.
          if (viewerType != 2 && viewerType != 3)
            this.set2DLayout(viewer, layout);
        }
      }
    }
    else
      this.set2DLayout(this.getViewer(), layout);
  }

  public virtual lornevia.application.imaging.viewpage.ViewPage getViewPage()
  {
    return this.viewPage;
  }

  public virtual string[] getSortComparators()
  {
    // Without a mirror context these sort accessors return an empty array or an empty string, and
    // the setters do nothing.
    return this.mirrorContext != null ? this.mirrorContext.getSortComparators() : new string[0];
  }

  public virtual string getCurrentSortComparator()
  {
    return this.mirrorContext != null ? this.mirrorContext.getCurrentSortComparator() : "";
  }

  public virtual string getComparatorDescription(string sortComparator)
  {
    return this.mirrorContext != null ? this.mirrorContext.getComparatorDescription(sortComparator) : "";
  }

  public virtual void setSortComparator(string sortComparator)
  {
    if (this.mirrorContext == null)
      return;
    this.mirrorContext.setSortComparator(sortComparator);
  }

  public virtual void setSortOrder(bool ascending)
  {
    if (this.mirrorContext == null)
      return;
    this.mirrorContext.setSortOrder(ascending);
  }

  /// <summary>
  /// Reports true when there is no mirror context.
  /// </summary>
  public virtual bool getSortOrder()
  {
    return this.mirrorContext == null || this.mirrorContext.getSortOrder();
  }

  /// <summary>
  /// Rebuilds the bar list from the map and then connects. Without a map it first disconnects the
  /// bars it already knows and only then clears the list; clearing first would leave those bars
  /// connected.
  /// </summary>
  public virtual void updateThumbnailBarDataSource()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects != null)
    {
      this.thumbnailBars.clear();
      java.util.Iterator iterator = viewpageObjects.values().iterator();
      while (iterator.hasNext())
      {
        object obj = iterator.next();
        if (obj is ThumbnailBar)
          this.thumbnailBars.add(obj);
      }
      this.setThumbnailBarDataSource(true);
    }
    else
    {
      this.setThumbnailBarDataSource(false);
      this.thumbnailBars.clear();
    }
  }

  /// <summary>
  /// Sets the reconfigure flag to 1 on the model of every LesionControls in the map.
  /// </summary>
  public virtual void updateLesionControls()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is LesionControls)
        ((LesionControls)obj).getModel().setAt(LesionControls.Model.reconfigure, 0, 1);
    }
  }

  public virtual void closeAllDialogs()
  {
    this.refresh(ToolbarCore.ToolbarChange.CloseAllDialogs, null);
  }

  /// <summary>
  /// The stored layout has the form "&lt;layout&gt;/&lt;index&gt;". When the part before '/'
  /// already equals layout, ignoring case, nothing changes. Otherwise the value becomes layout +
  /// "/0". If a reference cell was found, every indexer is then moved to that cell's first
  /// coordinate and the stored cell index goes back to 0.
  /// </summary>
  private void set2DLayout(Viewer viewer, string layout)
  {
    DataEntity[] dataEntityArray = viewer.getModel().select(".//viewer:Layout");
    if (dataEntityArray != null && dataEntityArray.Length > 0)
    {
      Viewer.Cell cell = null;
      DataPoint dataPoint = null;
      if (viewer.focusedCell() != null)
      {
        cell = viewer.focusedCell();
      }
      else
      {
        // With no focused cell, the cell index stored at tag 1068 of the data set at tag 1314 is
        // used; -1 or a missing data set leaves no reference cell.
        DataSet dataSetAt = viewer.getModel().getDataSetAt(1074221314, 0, null);
        if (dataSetAt != null)
        {
          int intAt = dataSetAt.getIntAt(1074221068, 0, -1);
          if (intAt >= 0)
            cell = viewer.cell(intAt);
        }
      }
      if (cell != null)
        dataPoint = cell.getDataPoint();
      DataSet dataSet = (DataSet) dataEntityArray[0];
      string stringAt = dataSet.getStringAt(1074221073, 0, "");
      // Example: stored "2x2/3" with layout "2X2" returns early; with layout "1x1" the value
      // becomes "1x1/0".
      if (!stringAt.Equals(""))
      {
        string str = stringAt.Substring(0, stringAt.IndexOf("/"));
        if (str.Equals(layout, StringComparison.OrdinalIgnoreCase))
          return;
      }
      dataSet.setAt(1074221073, 0, new java.lang.StringBuffer().append(layout).append("/0").ToString());
      // Keeps the image that was in the reference cell showing in the new first cell, since the
      // stored cell index is reset to 0.
      if (dataPoint != null)
      {
        foreach (DataSet node in viewer.getModel().select("//viewer:Renderer/viewer:indexer/viewer:Indexer"))
          node.setAt(1074221330, 0, dataPoint.@get(0));
        DataSet indexDataSet = viewer.getModel().getDataSetAt(1074221314, 0, null);
        if (indexDataSet != null)
          indexDataSet.setAt(1074221068, 0, 0);
      }
    }
  }

  /// <summary>
  /// Type 1 resets a 2D image. Types 2 and 3 go through the render engine when there is one, or
  /// else through the resetters of a portal data view. Any other type does nothing.
  /// </summary>
  private void resetImage(Pin pin, DataPoint point, int viewerType)
  {
    DataView dataView = (DataView) pin.wire();
    switch (viewerType)
    {
      case 1:
        // The pin named "Overlay" passes false as the last argument; every other pin passes true.
        this.reset2DImage(dataView, point, pin.name() != "Overlay");
        break;
      case 2:
      case 3:
        Render3DEngine render3Dengine = this.getRender3DEngine();
        if (render3Dengine != null)
        {
          RegistrationControls registrationControls = null;
          DataRegistration dataRegistration = null;
          // Stops at the first resetter that is either a RegistrationControls or a
          // DataRegistration, so at most one of the two variables is set.
          for (int index = 0; index < render3Dengine.port("#ResetterPort").count(); ++index)
          {
            object obj = render3Dengine.port("#ResetterPort").pin(index).wire();
            if (obj is RegistrationControls)
            {
              registrationControls = (RegistrationControls) obj;
              break;
            }
            if (obj is DataRegistration)
            {
              dataRegistration = (DataRegistration) obj;
              break;
            }
          }
          // The imageReset flag is 1 for the duration of the reset and goes back to 0 afterwards.
          if (registrationControls != null)
            registrationControls.getModel().setAt(RegistrationControls.Model.imageReset, 0, 1);
          // reset3DImage is used only when a DataRegistration was found and the viewer type is 2;
          // every other case goes to the engine's own reset.
          if (dataRegistration != null && viewerType != 3)
            this.reset3DImage(dataView, point);
          else
            render3Dengine.reset(dataView, point);
          if (registrationControls != null)
            registrationControls.getModel().setAt(RegistrationControls.Model.imageReset, 0, 0);
        }
        else if (dataView is Portal)
        {
          Portal portal = (Portal) dataView;
          Port port = portal.port("#ResetterPort");
          if (port != null)
          {
            java.util.Iterator iterator = port.pins().iterator();
            while (iterator.hasNext())
            {
              Resetter resetter = (Resetter) ((Pin) iterator.next()).wire();
              resetter.resetAll();
            }
          }
        }
        break;
    }
  }

  /// <summary>
  /// Returns the first Correlator in the map's iteration order; getRender3DEngine below works the
  /// same way for Render3DEngine.
  /// </summary>
  private Correlator getCorrelator()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return null;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is Correlator)
        return (Correlator) obj;
    }
    return null;
  }

  private Render3DEngine getRender3DEngine()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return null;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is Render3DEngine)
        return (Render3DEngine) obj;
    }
    return null;
  }

  /// <summary>
  /// For each image of the view whose reformat type is "VOLUME", adds the string at tag 524312 to
  /// the list at tag 1695096851 in the scope model. Images without the data set, or with no type
  /// (which defaults to "REFORMAT"), are skipped.
  /// </summary>
  private void removeVolumeImage(DataView dataView, PresentationScope presentationScope)
  {
    if (presentationScope == null)
      return;
    for (int index = 0; index < dataView.length(0); ++index)
    {
      DataNode dataNode = dataView.image(new DataPoint(index));
      DataSet dataSet = dataNode.getDataSetAt(537350401, 0);
      if (dataSet != null && dataSet.getStringAt(537350473, 0, "REFORMAT").Equals("VOLUME"))
      {
        string stringAt = dataNode.getStringAt(524312, 0, "");
        DataSet model = presentationScope.getModel();
        bool flag = true;
        // Skips a value already in the list, so calling this again adds no duplicates.
        if (model.contains(1695096851) && model.sizeOf(1695096851) > 0)
        {
          foreach (string strB in (string[]) model.@get(1695096851).toArray())
          {
            if (strB.Equals(stringAt))
            {
              flag = false;
              break;
            }
          }
        }
        if (flag)
          model.@add(1695096851, stringAt);
      }
    }
  }

  /// <summary>
  /// Returns the first scroller's policy, falling back to its defaultPolicy, which falls back to 2;
  /// also 2 when there is no scroller.
  /// </summary>
  public virtual int linkPolicy()
  {
    DataSet syncScrollerModel = this.getSyncScrollerModel();
    if (syncScrollerModel != null)
    {
      int intAt = syncScrollerModel.getIntAt(SyncScroller.Model.defaultPolicy, 0, 2);
      return syncScrollerModel.getIntAt(SyncScroller.Model.policy, 0, intAt);
    }
    return 2;
  }

  public virtual bool canLink()
  {
    DataSet syncScrollerModel = this.getSyncScrollerModel();
    // Needs a scroller, and treats a missing enabled value as enabled.
    return syncScrollerModel != null && syncScrollerModel.getIntAt(SyncScroller.Model.enabled, 0, 1) != 0;
  }

  public virtual void linkViewers(bool link)
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is SyncScroller)
      {
        DataSet model = ((SyncScroller) obj).getModel();
        // Every SyncScroller is updated; unlinking also puts the policy back to 2, the same value
        // linkPolicy uses as its last fallback.
        model.setAt(SyncScroller.Model.link, 0, !link ? 0 : 1);
        if (!link)
          model.setAt(SyncScroller.Model.policy, 0, 2);
      }
    }
  }

  private java.util.ArrayList getSyncScrollerModels()
  {
    java.util.ArrayList arrayList = new java.util.ArrayList();
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return arrayList;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is SyncScroller)
      {
        DataSet model = ((SyncScroller) obj).getModel();
        arrayList.add(model);
      }
    }
    return arrayList;
  }

  public virtual void linkViewers(int policy, bool link)
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is SyncScroller)
      {
        DataSet model = ((SyncScroller) obj).getModel();
        // Both the policy and the link flag are written between beginUpdate and endUpdate on each
        // scroller model.
        model.beginUpdate();
        model.setAt(SyncScroller.Model.policy, 0, policy);
        model.setAt(SyncScroller.Model.link, 0, !link ? 0 : 1);
        model.endUpdate();
      }
    }
  }

  public virtual bool getLinkViewers()
  {
    DataSet syncScrollerModel = this.getSyncScrollerModel();
    // A missing link value counts as not linked.
    return syncScrollerModel != null && syncScrollerModel.getIntAt(SyncScroller.Model.link, 0, 0) != 0;
  }

  public virtual void setLinkPolicy(int policy)
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is SyncScroller)
      {
        DataSet model = ((SyncScroller) obj).getModel();
        // Changes only the policy on every scroller; the link flag is left as it is.
        model.setAt(SyncScroller.Model.policy, 0, policy);
      }
    }
  }

  /// <summary>
  /// Returns the first scroller's model; linkPolicy, canLink and getLinkViewers read only this one,
  /// while the setters write every scroller.
  /// </summary>
  public virtual DataSet getSyncScrollerModel()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return null;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is SyncScroller)
        return ((SyncScroller) obj).getModel();
    }
    return null;
  }

  /// <summary>
  /// Connecting wires the first view page data pin into each bar's input port under the name "Any";
  /// disconnecting clears each input port. Connecting uses viewPage, so it needs a view page.
  /// </summary>
  private void setThumbnailBarDataSource(bool connect)
  {
    for (int index = 0; index < this.thumbnailBars.size(); ++index)
    {
      Portal portal = (Portal) this.thumbnailBars.@get(index);
      if (connect)
      {
        // A bar is connected only when the view page has data and the bar's input is empty, so
        // repeated calls do not stack connections.
        if (this.viewPage.port("#DataPort").count() > 0 && portal.port("#InputPort").count() == 0)
        {
          object wire = this.viewPage.port("#DataPort").pin(0).wire();
          portal.port("#InputPort").connect("Any", wire);
        }
      }
      else
        portal.port("#InputPort").clear();
    }
  }

  /// <summary>
  /// Permissions are recomputed before listeners hear UserChanged, so they see the new user's
  /// enable flags.
  /// </summary>
  public virtual void userChanged()
  {
    this.updatePermissions();
    this.refresh(ToolbarCore.ToolbarChange.UserChange, null);
  }

  public override void refresh(ViewingControls.Change change)
  {
    this.refresh(change, null);
  }

  /// <summary>
  /// Translates a base Change into the matching ViewingControlEvent code and sends it to the
  /// listener; nothing happens without a listener.
  /// </summary>
  public override void refresh(ViewingControls.Change change, string reason)
  {
    if (this.listener == null)
      return;
    // This if stands apart from the chain below, but no change matches both, so at most one event
    // is sent.
    if (change == ViewingControls.Change.All)
      this.listener.occurred(0, reason);
    if (change == ViewingControls.Change.ColourScheme)
      this.listener.occurred(2, reason);
    else if (change == ViewingControls.Change.CurrentInteractor)
      this.listener.occurred(3, reason);
    else if (change == ViewingControls.Change.Data)
      this.listener.occurred(4, reason);
    else if (change == ViewingControls.Change.DemographicsLevel)
      this.listener.occurred(6, reason);
    else if (change == ViewingControls.Change.DemographicsScheme)
    {
      // The stored text level is applied again before listeners are told the demographics scheme
      // changed.
      this.setTextLevel(this.textLevel);
      this.listener.occurred(5, reason);
    }
    else if (change == ViewingControls.Change.Input)
      this.listener.occurred(9, reason);
    else if (change == ViewingControls.Change.InteractionScheme)
      this.listener.occurred(8, reason);
    else if (change == ViewingControls.Change.InteractorAvailability)
      this.listener.occurred(10, reason);
    else if (change == ViewingControls.Change.Layout)
      this.listener.occurred(1, reason);
    else if (change == ViewingControls.Change.ViewingObjects)
      this.listener.occurred(7, reason);
    else if (change == ViewingControls.Change.WorklistGranularity)
      this.listener.occurred(11, reason);
    else if (change == ViewingControls.Change.Disable)
      this.listener.occurred(12, reason);
    else if (change == ViewingControls.Change.Hide)
      this.listener.occurred(13, reason);
  }

  /// <summary>
  /// Sends the ToolbarChange's code (1001 to 1004 or 1006) to the listener; unknown values are
  /// ignored.
  /// </summary>
  public virtual void refresh(ToolbarCore.ToolbarChange change, string reason)
  {
    if (this.listener == null)
      return;
    if (change == ToolbarCore.ToolbarChange.UserChange)
      this.listener.occurred(ViewingControlEvent.UserChanged, reason);
    else if (change == ToolbarCore.ToolbarChange.CloseAllDialogs)
      this.listener.occurred(ViewingControlEvent.CloseAllDialogs, reason);
    else if (change == ToolbarCore.ToolbarChange.CompositeChange)
      this.listener.occurred(ViewingControlEvent.compositeChanged, reason);
    else if (change == ToolbarCore.ToolbarChange.MirrorContextSet)
      this.listener.occurred(ViewingControlEvent.MirrorContextSet, reason);
    else if (change == ToolbarCore.ToolbarChange.WindowMinimize)
      this.listener.occurred(ViewingControlEvent.WindowMinimized, reason);
  }

  public virtual void setListener(ToolbarCore.Listener listener)
  {
    this.listener = listener;
  }

  /// <summary>
  /// Only for type-2 viewers: writes the selected cell's data point into the cine controller Member
  /// entry whose pin carries the viewer's first data view. Does nothing without a selected cell, a
  /// controller, a data point or a match.
  /// </summary>
  public virtual void updateCineControllerMemberPoint()
  {
    ViewerInfo viewerInfo = this.getViewerInfo();
    Viewer viewer = viewerInfo.getViewer();
    if (ViewerInfo.getViewerType(viewer) != 2)
      return;
    Viewer.Cell selectedCell = ViewerInfo.getSelectedCell(viewer);
    if (selectedCell == null || this.getCineCore().port("#ControllerPort").count() <= 0)
      return;
    DataPoint dataPoint = selectedCell.getDataPoint();
    if (dataPoint == null)
      return;
    CineController cineController = (CineController)this.getCineCore().port("#ControllerPort").pin(0).wire();
    DataView firstDataView = ImageUtils.getFirstDataView(viewer);
    for (int index = 0; index < cineController.port("#DataPort").count(); ++index)
    {
      Pin pin = cineController.port("#DataPort").pin(index);
      // Reference match of the controller's data pins against the viewer's first data view; the
      // first hit ends the loop.
      if (pin.wire() == firstDataView)
      {
        DataSet model = cineController.getModel();
        // Finds the controller's Member entry by the matching pin's name.
        DataEntity[] dataEntityArray = model.select(".//cinecontroller:Member[cinecontroller:pin='" + pin.name() + "']");
        if (dataEntityArray.Length > 0)
        {
          DataSet dataSet = (DataSet) dataEntityArray[0];
          dataSet.@set(CineController.Model.Group.Member.point, dataPoint.toArray());
        }
        break;
      }
    }
  }

  /// <summary>
  /// updatePermissions runs first; the markup pass then overrides, for "markup" groups and items,
  /// whatever it set, following only the draw right.
  /// </summary>
  public virtual void updateInteractions()
  {
    this.updatePermissions();
    UserRoleManager userRoleManager = (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
    if (userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.drawMeasurements, 0, false))
      this.setMarkupInteractionsEnabledStatus(true);
    else
      this.setMarkupInteractionsEnabledStatus(false);
  }

  public virtual string getTextLevel()
  {
    return this.textLevel;
  }

  /// <summary>
  /// The level is stored before the check, so getTextLevel returns it even when the demographics
  /// level is not changed.
  /// </summary>
  public virtual void setTextLevel(string level)
  {
    this.textLevel = level;
    if ((object) this.textLevel == (object) this.getDemographicsContext())
      return;
    this.changeDemographicsLevel(this.textLevel, false);
  }

  /// <summary>
  /// Sets the MainMenu child's chosen value to "#File.StudyList" in the product model; does nothing
  /// without a product or a MainMenu child.
  /// </summary>
  public virtual void returnToStudyList()
  {
    if (this.product == null)
      return;
    DataSet model = ((Actor) (object) this.product).getModel();
    DataEntity[] dataEntityArray = model.select("//product:child/product:Child[product:childName='#MainMenu']");
    if (dataEntityArray.Length <= 0)
      return;
    DataSet dataSet = (DataSet) dataEntityArray[0];
    dataSet.setAt(MainMenu.Model.chosen, 0, "#File.StudyList");
  }

  /// <summary>
  /// Top-level groups are handled recursively by the overload; top-level items are then gated by
  /// their own description. A description containing "draw" needs the draw right, one containing
  /// "edit" needs either edit right, and one containing both needs either of the two. The matching
  /// is case-sensitive.
  /// </summary>
  public virtual void updatePermissions()
  {
    InteractionScheme interactionScheme = this.getInteractionScheme();
    if (interactionScheme == null)
      return;
    DataSet model = interactionScheme.getModel();
    if (model == null)
      return;
    UserRoleManager userRoleManager = (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
    bool canDraw = userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.drawMeasurements, 0, false);
    bool canEdit = userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) || userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false);
    java.util.ListIterator enumerator = this.getGroupScheme().getSubGroups().listIterator();
    while (enumerator.hasNext())
    {
      InteractionScheme.Group group = (InteractionScheme.Group) enumerator.next();
      this.updatePermissions(group);
    }
    java.util.ListIterator iterator = this.getGroupScheme().getItems().listIterator();
    while (iterator.hasNext())
    {
      InteractionScheme.GroupItem current = (InteractionScheme.GroupItem) iterator.next();
      string interactionDescription = current.getInteractionDescription();
      bool permitted = false;
      bool gated = false;
      if (interactionDescription != null)
      {
        if (interactionDescription.IndexOf("draw") >= 0)
        {
          permitted = permitted || canDraw;
          gated = true;
        }
        if (interactionDescription.IndexOf("edit") >= 0)
        {
          permitted = permitted || canEdit;
          gated = true;
        }
      }
      // Example: description "draw edit" with draw false and edit true gives gated true and
      // permitted true, so the item is enabled; "view" is not gated and is always enabled.
      this.setInteractionItemEnabledStatus(model, current, !gated || permitted);
    }
  }

  /// <summary>
  /// Unlike the overload, this does not check for a null scheme or model. Each item starts from the
  /// group's flags, so every item in a "draw" group is gated by at least the draw right, and an
  /// item's own description does not affect the items that follow it. Subgroups start fresh
  /// through the recursive call.
  /// </summary>
  public virtual void updatePermissions(InteractionScheme.Group group)
  {
    InteractionScheme interactionScheme = this.getInteractionScheme();
    DataSet model = interactionScheme.getModel();
    UserRoleManager userRoleManager = (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
    bool canDraw = userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.drawMeasurements, 0, false);
    bool canEdit = userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOwnMeasurements, 0, false) || userRoleManager.getModel().getBooleanAt(UserRoleManager.Model.editOtherMeasurements, 0, false);
    string groupDescription = group.getGroupDescription();
    bool permitted = false;
    bool gated = false;
    if (groupDescription != null)
    {
      if (groupDescription.IndexOf("draw") >= 0)
      {
        permitted = permitted || canDraw;
        gated = true;
      }
      if (groupDescription.IndexOf("edit") >= 0)
      {
        permitted = permitted || canEdit;
        gated = true;
      }
    }
    // setInteractionGroupEnabledStatus passes this result down to every descendant. The recursive
    // calls and the item loop below then overwrite those values with each descendant's own result,
    // so this order must be kept.
    this.setInteractionGroupEnabledStatus(model, group, !gated || permitted);
    java.util.ListIterator enumerator = group.getSubGroups().listIterator();
    while (enumerator.hasNext())
    {
      InteractionScheme.Group group1 = (InteractionScheme.Group) enumerator.next();
      this.updatePermissions(group1);
    }
    bool groupPermitted = permitted;
    bool groupGated = gated;
    java.util.ListIterator iterator = group.getItems().listIterator();
    while (iterator.hasNext())
    {
      InteractionScheme.GroupItem current = (InteractionScheme.GroupItem) iterator.next();
      permitted = groupPermitted;
      gated = groupGated;
      groupDescription = current.getInteractionDescription();
      if (groupDescription != null)
      {
        if (groupDescription.IndexOf("draw") >= 0)
        {
          permitted = permitted || canDraw;
          gated = true;
        }
        if (groupDescription.IndexOf("edit") >= 0)
        {
          permitted = permitted || canEdit;
          gated = true;
        }
      }
      this.setInteractionItemEnabledStatus(model, current, !gated || permitted);
    }
  }

  /// <summary>
  /// Gives every top-level group or item whose description contains "markup" the same enabled
  /// state; groups pass it to all their descendants.
  /// </summary>
  private void setMarkupInteractionsEnabledStatus(bool enabled)
  {
    InteractionScheme interactionScheme = this.getInteractionScheme();
    if (interactionScheme == null)
      return;
    DataSet model = interactionScheme.getModel();
    if (model == null)
      return;
    java.util.ListIterator enumerator1 = this.getGroupScheme().getSubGroups().listIterator();
    while (enumerator1.hasNext())
    {
      InteractionScheme.Group group = (InteractionScheme.Group) enumerator1.next();
      string groupDescription = group.getGroupDescription();
      if (groupDescription != null && groupDescription.IndexOf("markup") >= 0)
        this.setInteractionGroupEnabledStatus(model, group, enabled);
    }
    java.util.ListIterator enumerator2 = this.getGroupScheme().getItems().listIterator();
    while (enumerator2.hasNext())
    {
      InteractionScheme.GroupItem item = (InteractionScheme.GroupItem) enumerator2.next();
      string interactionDescription = item.getInteractionDescription();
      if (interactionDescription != null && interactionDescription.IndexOf("markup") >= 0)
        this.setInteractionItemEnabledStatus(model, item, enabled);
    }
  }

  /// <summary>
  /// Writes enableUI on the group's cached entry, if there is one, and then applies the same state
  /// to every item and subgroup below it, at any depth.
  /// </summary>
  private void setInteractionGroupEnabledStatus(DataSet schemeModel, InteractionScheme.Group group, bool enabled)
  {
    this.updateInteractionCache();
    DataSet dataSet = (DataSet) this.groupCache.@get(group.getGroupName());
    if (dataSet != null)
      dataSet.setAt(InteractionScheme.Model.enableUI, 0, !enabled ? 0 : 1);
    java.util.ListIterator iterator1 = group.getItems().listIterator();
    while (iterator1.hasNext())
      this.setInteractionItemEnabledStatus(schemeModel, (InteractionScheme.GroupItem) iterator1.next(), enabled);
    java.util.ListIterator iterator2 = group.getSubGroups().listIterator();
    while (iterator2.hasNext())
      this.setInteractionGroupEnabledStatus(schemeModel, (InteractionScheme.Group) iterator2.next(), enabled);
  }

  /// <summary>
  /// Sets the item object's enable value and also the enableUI of the matching cached Interaction
  /// entry, so the two stay in agreement; an item with no cache entry changes only the object.
  /// </summary>
  private void setInteractionItemEnabledStatus(DataSet schemeModel, InteractionScheme.GroupItem item, bool enabled)
  {
    item.setEnable(!enabled ? 0 : 1);
    this.updateInteractionCache();
    DataSet dataSet = (DataSet) this.interactionCache.@get(item.getInteractionName());
    if (dataSet == null)
      return;
    dataSet.setAt(InteractionScheme.Model.enableUI, 0, !enabled ? 0 : 1);
  }

  /// <summary>
  /// Connects the product to every Portal in the view page object map that has a product port
  /// without a "Product" pin yet; does nothing without a view page or an object map.
  /// </summary>
  public virtual void hookUpProduct()
  {
    java.util.Map hashtable = null;
    if (this.viewPage == null)
      return;
    if (this.viewPage.port("#ObjectsPort").count() > 0)
      hashtable = (java.util.Map) this.viewPage.port("#ObjectsPort").pin(0).wire();
    if (hashtable == null)
      return;
    java.util.Iterator iterator = hashtable.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is Portal)
      {
        Portal portal = (Portal) obj;
        // Portals that already hold a "Product" pin are skipped, so calling this again does not
        // connect the product twice.
        if (portal.containsPort("#ProductPort") && !portal.port("#ProductPort").contains("Product"))
          portal.port("#ProductPort").connect("Product", this.product);
      }
    }
  }

  public virtual void updateDataRegistrationUserId()
  {
    java.util.Map viewpageObjects = this.getViewpageObjects();
    if (viewpageObjects == null)
      return;
    UserRoleManager userRoleManager = (UserRoleManager) ContextBroker.bindToObject("#UserRoleManager");
    if (userRoleManager == null)
      return;
    java.util.Iterator iterator = viewpageObjects.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is DataRegistration)
      {
        DataRegistration dataRegistration = (DataRegistration) obj;
        dataRegistration.setUserID(userRoleManager.getCurrentUser());
      }
    }
  }

  public virtual IResponseProduct getProduct()
  {
    return this.product;
  }

  public virtual bool isPlugin()
  {
    return this.mirrorContext != null && MirrorContext.getRunMode();
  }

  /// <summary>
  /// Wires the "imagecontext.menu" interactor of the first InteractionScheme in the object map into
  /// the workflow selector; it needs both the selector and the view page.
  /// </summary>
  public virtual void connectImageContext()
  {
    if (this.workflowSelector == null || this.viewPage == null)
      return;
    java.util.Map hashtable = null;
    if (this.viewPage.port("#ObjectsPort").count() > 0)
      hashtable = (java.util.Map) this.viewPage.port("#ObjectsPort").pin(0).wire();
    if (hashtable == null)
      return;
    java.util.Iterator iterator = hashtable.values().iterator();
    while (iterator.hasNext())
    {
      object obj = iterator.next();
      if (obj is InteractionScheme)
      {
        Interactor interactor = ((InteractionScheme) obj).getInteractor("imagecontext.menu");
        if (interactor != null && !this.workflowSelector.port("#InteractorPort").containsWire((object) interactor))
          this.workflowSelector.port("#InteractorPort").connect(interactor);
        // Stops after the first InteractionScheme, whether or not it had the interactor.
        break;
      }
    }
  }

  /// <summary>
  /// A view page height of 0 is reported as WindowMinimize; any other size is ignored.
  /// </summary>
  private void viewPageResize(object sender, EventArgs e)
  {
    if (((System.Windows.Forms.Control) (object) this.viewPage).Size.Height != 0)
      return;
    this.refresh(ToolbarCore.ToolbarChange.WindowMinimize, null);
  }

  /// <summary>
  /// Recentres the 3D view on the volume, resets the displayed area to the full image, then calls
  /// applyAutoWL either right away or once the renderer reports that it has finished.
  /// </summary>
  private void reset3DImage(DataView dataView, DataPoint point)
  {
    DataNode dataNode = dataView.image(point);
    if (dataNode == null)
      return;
    DataSet series = Render3dModel.getSeries(dataNode);
    lornevia.data.model.Context volumeContext = Singletons.getVolumeContext();
    if (series.aspects(volumeContext) != null && series.aspects(volumeContext).@get(5) != null)
    {
      double[] aspect = (double[]) series.aspects(volumeContext).@get(5);
      // The centre is the midpoint of the first and last triple in aspect 5. For example,
      // {0,0,0,100,200,50} gives (50,100,25).
      lornevia.toolkit.utility.Vector vector = new lornevia.toolkit.utility.Vector(0.5 * (aspect[0] + aspect[3]), 0.5 * (aspect[1] + aspect[4]), 0.5 * (aspect[2] + aspect[5]));
      DataSet dataSetAt1 = dataNode.getDataSetAt(537350401, 0);
      DataSet dataSetAt2 = dataSetAt1.getDataSetAt(537350402, 0);
      DataSet dataSetAt3 = dataSetAt2.getDataSetAt(537350408, 0);
      dataSetAt3.@set(537350422, lornevia.toolkit.utility.Vector.toArray(vector));
    }
    // Rows and columns default to 256 when the image does not hold them.
    int rows = dataNode.getIntAt(2621456, 0, 256);
    int columns = dataNode.getIntAt(2621457, 0, 256);
    DataNode dataNode1 = dataView.presentation(point);
    DataSet displayedArea = dataNode1.getDataSetAt(7340122, 0);
    if (displayedArea != null)
    {
      displayedArea.beginUpdate();
      // The displayed area starts at {1,1}.
      displayedArea.@set(7340114, new int[2]{ 1, 1 });
      // The order is the second read value and then the first, matching columns and rows.
      displayedArea.@set(7340115, new int[2]{ columns, rows });
      displayedArea.endUpdate();
    }
    lornevia.imaging.volume.Renderer3D.FinishOperation finishOperation = (lornevia.imaging.volume.Renderer3D.FinishOperation)dataNode.aspects(volumeContext).@get(20);
    // Without a pending finish operation the image is ready, so applyAutoWL runs now; otherwise
    // the image is queued and handled by RenderFinishListener.
    if (finishOperation == null)
    {
      this.applyAutoWL(dataNode, dataNode1);
    }
    else
    {
      // An image that is already queued keeps its first presentation node.
      if (!this.imagesToAutoWL.containsKey(dataNode))
        this.imagesToAutoWL.put(dataNode, dataNode1);
      lornevia.toolkit.imaging.Reformat reformat = (lornevia.toolkit.imaging.Reformat)dataNode.aspects(volumeContext).@get(10);
      if (reformat != null)
      {
        lornevia.toolkit.imaging.Topology.StackExporter slicestack = reformat.getSlicestack();
        if (slicestack != null)
        {
          // Sets the slice stack to null and then back to the same object.
          reformat.setSlicestack(null);
          reformat.setSlicestack(slicestack);
        }
      }
      // The shared renderFinishSink removes itself in its callback, so each registration results
      // in a single applyAutoWL call.
      finishOperation.addListener(this.renderFinishSink);
    }
  }

  /// <summary>
  /// Toolbar-only changes. Their values equal the matching ViewingControlEvent codes; 1005 is not
  /// used.
  /// </summary>
  public sealed class ToolbarChange : IntEnum
  {
    public static readonly ToolbarCore.ToolbarChange UserChange = new ToolbarCore.ToolbarChange("UserChange", 1001);
    public static readonly ToolbarCore.ToolbarChange CloseAllDialogs = new ToolbarCore.ToolbarChange("CloseAllDialogs", 1002);
    public static readonly ToolbarCore.ToolbarChange CompositeChange = new ToolbarCore.ToolbarChange("CompositeChange", 1003);
    public static readonly ToolbarCore.ToolbarChange MirrorContextSet = new ToolbarCore.ToolbarChange("MirrorContextSet", 1004);
    public static readonly ToolbarCore.ToolbarChange WindowMinimize = new ToolbarCore.ToolbarChange("WindowMinimize", 1006);

    private ToolbarChange(string name, int value)
      : base(name, value)
    {
    }
  }

  /// <summary>
  /// Codes passed to Listener.occurred: 0 to 13 come from the base Change values through
  /// refresh(Change), and 1001 and above come from ToolbarChange.
  /// </summary>
  public sealed class ViewingControlEvent
  {
    public const int AllChanged = 0;
    public const int LayoutChanged = 1;
    public const int ColourMapChanged = 2;
    public const int CurrentInteractorChanged = 3;
    public const int DataChanged = 4;
    public const int DemographicsSchemeChanged = 5;
    public const int DemographicsLevelChanged = 6;
    public const int ObjectMapChanged = 7;
    public const int InteractionSchemeChanged = 8;
    public const int InputChanged = 9;
    public const int InteractorAvailabilityChanged = 10;
    public const int WorklistGranularityChanged = 11;
    public const int DisableChanged = 12;
    public const int HideChanged = 13;
    public const int UserChanged = 1001;
    public const int CloseAllDialogs = 1002;
    public const int compositeChanged = 1003;
    public const int MirrorContextSet = 1004;
    public const int WindowMinimized = 1006;
  }

  /// <summary>
  /// Values for the text level; "Basic" equals TEXTLEVEL_DEFAULT.
  /// </summary>
  public sealed class TextLevel
  {
    public const string full = "Full";
    public const string basic = "Basic";
    public const string none = "None";
  }

  public class WorkflowSelectorPortListener : Portal.Listener
  {
    private ToolbarCore outer;

    public WorkflowSelectorPortListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Stores the selector and then wires the image-context interactor into it; pins without a wire
    /// are ignored.
    /// </summary>
    public virtual void connected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.workflowSelector = (lornevia.application.mirror.imaging.workflowselector.WorkflowSelector) pin.wire();
      this.outer.connectImageContext();
    }

    public virtual void disconnected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.workflowSelector = null;
    }
  }

  public class ViewPageModelListener : StateChangeListener
  {
    private ToolbarCore outer;

    public ViewPageModelListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Sends one CompositeChange for each attribute change on the view page's composite tag in the
    /// event, so a batch holding several of them triggers several refreshes.
    /// </summary>
    public virtual void occurred(object source, StateChangeEvent e)
    {
      for (int index = 0; index < e.size(); ++index)
      {
        AttributeStateChange stateChange = e.@get(index) as AttributeStateChange;
        if (stateChange != null && stateChange.tag() == lornevia.application.imaging.viewpage.ViewPage.Model.composite)
          this.outer.refresh(ToolbarCore.ToolbarChange.CompositeChange, null);
      }
    }
  }

  public class ProductPortListener : Portal.Listener
  {
    private ToolbarCore outer;

    public ProductPortListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Stores the product and its mirror context, subscribes to the UserRoleManager element so that
    /// user changes are noticed, then announces MirrorContextSet.
    /// </summary>
    public virtual void connected(Pin pin)
    {
      this.outer.product = (IResponseProduct) pin.wire();
      this.outer.mirrorContext = this.outer.product.getMirrorContext();
      DataSet model = ((Actor) (object) this.outer.product).getModel();
      if (model != null)
      {
        // The listener is attached only when the product model has a UserRoleManager child
        // element.
        DataEntity[] dataEntityArray = model.select("product:child/config:Element[product:childName='#UserRoleManager']");
        if (dataEntityArray.Length > 0)
          ((DataSet) dataEntityArray[0]).addListener(this.outer.userChangeListener);
      }
      this.outer.refresh(ToolbarCore.ToolbarChange.MirrorContextSet, null);
    }

    public virtual void disconnected(Pin pin)
    {
      // Clears the product and context, after which the sort accessors fall back to their defaults
      // and isPlugin reports false.
      this.outer.product = null;
      this.outer.mirrorContext = null;
    }
  }

  public partial class ViewPagePortListener : Portal.Listener
  {
    private ToolbarCore outer;

    public ViewPagePortListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Removes the model listener, the data-port listener and the resize handler before clearing
    /// viewPage, because each removal goes through viewPage.
    /// </summary>
    public virtual void disconnected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.viewPage.getModel().removeListener(this.outer.viewpageModelSink);
      this.outer.viewPage.port("#DataPort").removeListener(this.outer.dataSourcePortSink);
      if (this.outer.viewPage is System.Windows.Forms.Control)
        ((System.Windows.Forms.Control) (object) this.outer.viewPage).Resize -= new System.EventHandler(this.outer.viewPageResize);
      this.outer.viewPage = null;
    }
  }

  public class DataSourcePortListener : Portal.Listener
  {
    private ToolbarCore outer;

    public DataSourcePortListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Connects or disconnects the known thumbnail bars as the view page's data port gains or loses
    /// a wired pin.
    /// </summary>
    public virtual void connected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.setThumbnailBarDataSource(true);
    }

    public virtual void disconnected(Pin pin)
    {
      if (pin.wire() == null)
        return;
      this.outer.setThumbnailBarDataSource(false);
    }
  }

  public partial class UserChangeListener : StateChangeListener
  {
    private ToolbarCore outer;

    public UserChangeListener(ToolbarCore outer)
    {
      this.outer = outer;
    }
  }

  public class RenderFinishListener : lornevia.imaging.volume.Renderer3D.FinishOperation.Listener
  {
    private ToolbarCore outer;

    public RenderFinishListener(ToolbarCore outer)
    {
      this.outer = outer;
    }

    /// <summary>
    /// Unhooks the listener from the image's finish operation, then, if the image is queued,
    /// removes its entry and calls applyAutoWL with the stored presentation node. Images that are
    /// not queued are ignored.
    /// </summary>
    public virtual void occurred(DataSet image, lornevia.data.model.Context context)
    {
      lornevia.imaging.volume.Renderer3D.FinishOperation finishOperation = (lornevia.imaging.volume.Renderer3D.FinishOperation) image.aspects(context).@get(20);
      if (finishOperation != null)
        finishOperation.removeListener(this.outer.renderFinishSink);
      if (!this.outer.imagesToAutoWL.containsKey(image))
        return;
      DataNode dataNode = (DataNode) this.outer.imagesToAutoWL.@get(image);
      this.outer.imagesToAutoWL.remove(image);
      this.outer.applyAutoWL((DataNode) image, dataNode);
    }
  }

  public interface Listener
  {
    /// <summary>
    /// Receives ViewingControlEvent codes, plus the reason string given to refresh, which may be
    /// null.
    /// </summary>
    void occurred(int e, string reason);
  }
}
}
