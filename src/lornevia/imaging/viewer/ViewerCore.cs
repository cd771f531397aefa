namespace lornevia.imaging.viewer {
  #region uses
  using System;
  using System.Runtime.CompilerServices;
  using java.awt.geom;
  using java.util;
  using lornevia.util;
  using lornevia.core;
  using lornevia.imaging;
  using lornevia.toolkit;
  using lornevia.toolkit.imaging;
  using lornevia.toolkit.utility;
  using lornevia.data;
  using lornevia.data.model;
  using Dimension2DImpl = lornevia.imaging.Dimension2DImpl;
  using lornevia.imaging.viewer.events;
  using Color = java.awt.Color;
  using Dimension = java.awt.Dimension;
  using Point = java.awt.Point;
  using Rectangle = java.awt.Rectangle;
  using Vector = lornevia.toolkit.utility.Vector;
  #endregion uses

  /// <summary> Image viewer viewer core class.
  /// This is the centralized controller for conducting the functionality of a viewer.
  /// 
  /// <br><b>Background</b>
  /// 
  /// <p>In the single or Mono-View environment, the image displayed in the graphical
  /// viewing area of the application corresponds to the 3d data represented by
  /// the image. Hence, clicking on the image pointing device effectually refers to
  ///  the data by the resolution that the pointing device conveys. When pointing
  /// device motion occurs over the image, the graphical point data is resolved to
  /// the 3d data "under" the cursor.</p>
  /// 
  /// <p>In a Multi-View environment, this image 3d aspect is no longer sufficient.
  /// By having more than one image displayed simultaneously, there is inherently
  /// more than one presentation of the image. Contextual references between
  /// simultaneous images is possible due to a common structured <i>data browser</i>,
  /// but not necessarily a <b>literal reference</b>, there is the chance that the
  /// images correspond to 3d data that is not comparable.</p>
  /// 
  /// <p>The result of pointing device action in a multi-interface shall result in
  /// the publication of a "Model". A model of the reference frame agnostic data of
  /// the object under the pointer is published for external consumption. This 3d
  /// data model is a resource for third party applications to retrieve a freezed frame
  /// of a portion of the graphics input with the cursor. Furhtermore, by having a
  /// comparable 3d data representation, queries of the like become possible:
  /// 
  /// <pre>
  /// Note: The active cell is marked differently (purple)
  /// ,-------------------------,   /=====================\
  /// |       |       |         |   | Modality | Lat | Slc |
  /// |  CFP  |  CFP  |  Fa-n   |   |-----------------+-sel|
  /// |       |       | Angio   |   |  cfp/73  |  O  |  1  |
  /// |       |27,32,2|         |   |-------------+-> 1 ==|&lt;--+
  /// |-------+-------+---------|   | cfp/84/seq  |  T1 |  1  |  \
  /// |       |       |         |   |             |-----+-----|   \
  /// |  FA   |  FA   |  Fa-n   |   |             |  T2 |  1  |    |
  /// |       |       | Angio   |   |             |-----+-----|    |
  /// |       |       |         |   |             |  T3 |  1  |    |
  /// | timer |51,22,7|         |   | timer/1.0s  |  T4 |  1  |    |
  /// '-------------------------'   \=============================/  /
  ///                                 |    ^ cell 3                  /
  ///                                 +------------------------------+
  /// 
  /// (ignore the y value indicators)
  /// </pre>
  /// 
  /// <p>This document is a view of a data structured called the "Viewer.Model". This
  /// data structure is part of the mechanism that supports such functionality.
  /// Additionally, by having view method's (like hidden titlebars) spread
  /// throughout the data browser and synchronized, single interface access may also
  /// occur quickly and seamlessly.</p>
  /// 
  /// <p>To support this functionality, the viewer interface must export many
  /// additional methods.</p>
  /// 
  /// <p>To conclude, a general high level viewer archtiecture (from a implementor's
  /// standpoint) must be outlined. Here's a description of element classes:</p>
  /// 
  /// <ul>
  /// <li>Viewer: abstract, non post-addition.</li>
  /// <li>ViewerCore: abstract, non-instantiable, post-addition</li>
  /// <li>--: the viewer core that connected and implemts viewer is the design model controller</li>
  /// <li>Decorator: abstract implementation of viewer core and viewer, provides a hook for stylable insets and implementations of several methods.</li>
  /// <li>DecoratorImpl: implements the viewers interface/specification.</li>
  /// <li>WindowCell: segment of the displayable viewer canvas</li>
  /// <li>WindowCellImpl: implementation of segment of displayable canvas</li>
  /// <li>Canvas: A graphics canvas, associated with ViewerCore, but not a viewer per se
  ///     contains 
  /// <li>CanvasRenderer: takes a canvas and cell desription generated from
  /// <SUP>*</SUP>Classes below are angled towards implementation
  /// </ul> </p>
  /// 
  /// <p><b>Idea Embryo: </b>In a viewer, there will be many 
  /// publication's of events emitted<SUP>*</SUP> for user interface listeners that are interested
  /// in what's going on.
  /// </p>
  /// 
  /// <p><SUP>*</SUP>An example of this would be when the user has changed the
  /// rendering mode for a specific cell in the layout.</p>
  /// 
  /// <br><b>Change Conformance Relations</b>
  /// 
  /// <p>In this version of the viewer, there is an outbound protocol for concrete version
  /// 1.2 that describes ways to conformance an active element. This type of vernacular
  /// is divided in two functions for a user interface:</p>
  /// 
  /// <ul>
  /// <li>What elements have changed subject to the a given conformance relation?</li>
  /// <li>What is a particular elements state for a conformance relation?</li>
  /// </ul>
  /// 
  /// <p><I>Despite the viewer supports listener functionality for imaging data objects,
  /// this protocol will maintain backward compatibility instead of refactoring the
  /// entire application suite.</I></p>
  /// 
  /// <p>Below are the conformance relations that describe the views logical state that the
  /// user interface may control. Each relation is also a port that can be wired to any
  /// number of be controlling elements, but ports do not use input polling.</p>
  /// 
  /// <p><b>The "ALL" Relation</b></p>
  /// 
  /// <p>In version 1.2 of the viewer, each viewer is mutually confomable to all external
  /// publications for a variety of reasons. The base classes for all viewers is collected
  /// in the top level viewer interface class "lornevia.imaging.viewer.Viewer", which ceteris
  /// paribus, conforms to all published changes.</p>
  /// 
  /// <p>The <I>hidden</I> "Spectator" port in a viewer subscribes a given implementation to
  /// all changes, while too coarse as a solution for monitoring only current states, is valid
  /// for consuming all publications.
  /// 
  /// <pre>
  /// +---------+                 +------------+
  /// |lornevia |                 |lornevia.app|
  /// | Viewer  |&lt;---- "ALL"    |  Listener  |
  /// |  -Port  |    (connect)    |            |
  /// +---------+                 +------------+
  /// </pre>
  /// 
  /// <p><b>The "Alternate" Relation</b></p>
  /// 
  /// <p>The "Alternate" relation describes the membership selection within the "current
  /// control sequence". Professionally, a rendering is said to be included in a forward
  /// or backward cine display as an alternate.</p>
  /// 
  /// <pre>
  /// +---------+                 +------------+
  /// |lornevia |      current    |lornevia.app|
  /// | Viewer  |&lt;----control---|  Controller|
  /// |  -Port  |    (connect)    |            |
  /// +---------+                 +------------+
  /// 
  ///  Synchronizing for Forward/Backward Cine
  /// </pre>
  /// 
  /// <p><b>The "Scope" Relation</b></p>
  /// 
  /// <p>The "Scope" relation in a base definition is that current rendering or currently
  /// selected point. Users input defined by the "cursor" port yield a conformance for
  /// the current scope.</p>
  /// 
  /// <pre>
  /// +---------+    "scope"      +------------+
  /// |lornevia |                 |lornevia.app|
  /// | Viewer  |---(providerimpl)|  Controller|
  /// |  -Port  |    (connect)    |            |
  /// +---------+                 +------------+
  /// </pre>
  /// 
  /// <p><b>The "Cursor" Relation</b></p>
  /// 
  /// <p>In the "Cursor" relation are ways to change the look of the user input device.
  /// This said support would be in the form of provider's for the "cursor" port of the
  /// viewer.</p>
  /// 
  /// <pre>
  /// +---------+     "cursor"     +------------+
  /// |lornevia |&lt;---(providerimpl)|lornevia.app|
  /// | Viewer  |                 |  Provider  |
  /// |  -Port  |    (connect)    |            |
  /// +---------+                 +------------+
  /// </pre>
  /// 
  /// <p><b>The "Interactor" Relation</b></p>
  /// 
  /// <p>The "Interactor" relation describes the allowable set of intersective
  /// interactors available to the viewer, by connect an interactor to a viewer
  /// a test of the canMix method of that interactor will notate whether or not
  /// it is synchronizable in a set of "own and available" element interactors.</p>
  /// 
  /// <p>An example of an emitter set is the "CenterOnMouse". This interactor ensures
  /// that synchronizable interactors are all performed on objects centered on the
  /// mouse pointer.
  /// 
  /// <p>Two other examples of emitter sets are the Zoomers which by their mechanics
  /// ensure that interactor are conducting a scale factor of some kind on an
  /// unchanging origin.
  /// 
  /// <pre>
  /// +---------+                 +------------+
  /// |lornevia |  membership     |lornevia.app|
  /// | Viewer  |&lt;-( broker ) ---|  Interactor|
  /// |  -Port  |    (connect)    |            |
  /// +---------+                 +------------+
  /// </pre>
  /// 
  /// </p>
  public sealed partial class ViewerCore : PortalImpl, Viewer {
    #region core implementation
    /// <summary> Viewer Core: Protected Instance Variables </summary>
    private readonly Viewer outer;
    /// <summary> Port listener for the model port </summary>
    private Portal.Listener modelPortSink;
    /// <summary> Port listener for the interactor manager port </summary>
    private Portal.Listener interactorManagerPortSink;
    /// <summary> Port listener for the interactor arbitrator port </summary>
    private Portal.Listener interactorArbitratorPortSink;
    private Portal.Listener dataPortSink;
    /// <summary> Data model for the viewer model ("global" viewer model) </summary>
    private readonly DataSentry model;
    /// <summary> State change listener for the viewer model </summary>
    private readonly StateChangeListener modelSink;
    #region viewer core disposal
    private bool _disposed = false;
    /// <summary>
    /// Disposal also unbinds the renderer, and posted runs check disposed() so they do nothing
    /// later.
    /// </summary>
    public void setDisposed(){_disposed = true; unbindRenderer();}
    public bool disposed(){return _disposed;}
    #endregion
    /// <summary> Aspect management factory object </summary>
    private readonly ContextAspectFactory contextFactory;
    /// <summary> Window management object core instance </summary>
    private readonly Windowing winman;
    /// <summary> Pin to DataSet map (non-interactor sources)  </summary>
    private readonly Map pointers = new HashMap();
    /// <summary> Cell position map for initial viewer setup </summary>
    private readonly SortedMap cellmap = new TreeMap();
    /// <summary> Current viewer model currency, indicating the cell in view </summary>
    private DataSet currency;
    /// <summary> Viewer Core Active Window Pane </summary>
    private WindowPane selected;
    /// <summary> Viewer Core Active Window Pane State </summary>
    private bool hasFocus = false;
    /// <summary> whether a in flight activation occurs </summary>
    private bool busy = false;
    /// <summary> activations awaiting processing </summary>
    private readonly ArrayList busyActivations = new ArrayList();
    /// <summary> Renderer bound via the viewer model </summary>
    private RenderSource renderer;
    /// <summary> Sink receiving the renderer's notifications </summary>
    private readonly RenderSinkImpl renderSink;
    /// <summary> Current layout outline </summary>
    private String outline = "";
    /// <summary> Current layout engine </summary>
    private LayoutEngine layout;
    /// <summary> Viewer Core Layout Resizer Listener which deposits data </summary>
    private LayoutEngine.Resizer sorter;
    /// <summary> Viewer Core Layout Change Sink </summary>
    private LayoutEngine.ChangeListener layoutSink;
    /// <summary> Viewer Core Updater Instance </summary>
    private readonly Updater updater;
    /// <summary> Graphic insets bound to the activations </summary>
    private GraphicInsets graphicInsets;
    /// <summary> Imaging toolkit reference </summary>
    private ImagingConnection toolkitConnection;
    /// <summary> Postmaster for asynchronous requests </summary>
    private Postmaster postmasterInstance;
    private EventMulticaster keyListeners;
    private EventMulticaster mouseListeners;
    private EventMulticaster actionListeners;
    private EventMulticaster mouseHighlightListeners;
    private EventMulticaster activationListeners;
    #region cell attributes
    /// <summary>The default interactor manager pin name</summary>
    private const string DEFAULT_MANAGER = "default manager";
    /// <summary> Viewer Core Interactor Manager Reference </summary>
    private InteractorManager interactorManager = null;
    #endregion
    #region cell attribute overrides
    /// <summary>Expression of cell number for the expression service.</summary>
    private int index = -1;
    /// <summary> Static class overrides. </summary>
    private static readonly Map propertyOverrides = new HashMap();
    #endregion
    /// <summary> The viewer logger </summary>
    private static readonly Logger log = Logger.getLogger(java.lang.Class.FromType(typeof(ViewerCore)));
    /// <summary> A size object with no dimension </summary>
    private static readonly Dimension2D DIM0 = new Dimension2DImpl.Double(0, 0);
    /// <summary> Millisecond timeout value for asynchronous operations </summary>
    private static readonly int FAILSAFE = Preference.getInt(java.lang.Class.FromType(typeof(ViewerCore)), "..oereserved.viewer.failsafe", 30000);
    #region viewer model tags
    private const int TAG_VIEWER = 1074221056;
    private const int TAG_VIEWER_INDEX = 1074221057;
    private const int TAG_INSTANCE_KLASS = 1074221058;
    private const int TAG_LAYOUT_ASPECT = 1074221059;
    private const int TAG_PROPERTY = 1074221060;
    private const int TAG_PROPERTY_ITEM = 1074221063;
    private const int TAG_PIN_ROLE = 1074221065;
    private const int TAG_INSET_PIN = 1074221066;
    private const int TAG_INSET_POINT = 1074221067;
    private const int TAG_CELL_INDEX = 1074221068;
    private const int TAG_LAYOUT_OUTLINE = 1074221073;
    private const int TAG_RENDERER = 1074221312;
    private const int TAG_LAYOUT = 1074221313;
    private const int TAG_CURRENCY = 1074221314;
    private const int TAG_CELL_HAS_FOCUS = 1074221316;
    private const int TAG_CURRENT_CELL = 1074221317;
    private const int TAG_CURRENT_VIEWER = 1074221318;
    private const int TAG_INSET_SITE = 1074221857;
    private const int ASPECT_ORPHAN_ANNOTATION = 1074597888;
    private const int EVENT_MOUSE_ENTERED = 2;
    private const int EVENT_MOUSE_EXITED = 3;
    /// <summary>
    /// The focus code shares the value 3 with mouse exit; they are told apart by which fire method
    /// is called.
    /// </summary>
    private const int EVENT_ACTION_FOCUSED = 3;
    private const int EVENT_ACTION_UNFOCUSED = 4;
    #endregion viewer model tags
    /// <summary> Viewer Core Viewer Core Conformance List </summary>
    public static readonly Port.Definition[] CONFORMANCE = new Port.Definition[] {
      new Port.Definition("#ModelPort", true, Port.Definition.Unlimited, Port.Definition.Anything),
      new Port.Definition("#DataPort", false, Port.Definition.Unlimited, Port.Definition.Anything),
      new Port.Definition("#InteractorPort", false, Port.Definition.Unlimited, Port.Definition.Anything),
      new Port.Definition("#InteractorManagerPort", false, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.imaging.viewer.InteractorManager))}),
      new Port.Definition("#InteractorArbitratorPort", false, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.imaging.viewer.InteractorArbitrator))}),
      new Port.Definition("#CursorProviderPort", false, 1, Port.Definition.Anything),
      // The ports that the application's parts wire to a viewer by name: its interaction scheme
      // and anything else (a demographics scheme, the annotator's shadows).
      new Port.Definition("#Arbitrator", false, 1, Port.Definition.Anything),
      new Port.Definition("#Any", false, Port.Definition.Unlimited, Port.Definition.Anything)
    };
    #region properties
    // property: decorator, LSTRING
    /// <summary> Viewer Core Viewer Core Get Decorator Klass </summary>
    public String getDecoratorKlass(){
      String initializer=null;

      if(model.getDataSet()!=null){
        initializer=ConfigHelper.getString(model.getDataSet(),Config.textValue,"#decorator",(String)(null));
      }

      // The class-level override is read from preferences once per key and then cached for all
      // viewers.
      if(!propertyOverrides.containsKey("#decorator")){cacheOverride("#decorator");}
      String overrideValue=(String)propertyOverrides.get("#decorator");
      // A non-empty override wins over the model's decorator; an empty string counts as no
      // override.
      String value=(overrideValue!=(String)(null) && !"".Equals(overrideValue))?(overrideValue):(initializer);

      return value;
    }
    /// <summary> A viewer property: the class-level override when one is set, otherwise the model's value </summary>
    private String property(String key){
      String initializer=ConfigHelper.getString(model.getDataSet(),Config.textValue,key,(String)(null));

      if(!propertyOverrides.containsKey(key)){cacheOverride(key);}
      String overrideValue=(String)propertyOverrides.get(key);

      return (overrideValue!=(String)(null) && !"".Equals(overrideValue))?(overrideValue):(initializer);
    }
    /// <summary> Applies the viewer properties of the model: the border colours and thickness,
    /// the focus highlight and the configured pixel spacing </summary>
    private void consultProperties(){
      if(model.getDataSet()==null){
        return;
      }

      String value;
      if((value=property("#defaultColor"))!=(String)(null)){winman.setDefaultColor(parseColor(value,Color.BLACK));}
      if((value=property("#selectColor"))!=(String)(null)){winman.setSelectColor(parseColor(value,Color.BLACK));}
      if((value=property("#focusColor"))!=(String)(null)){winman.setFocusColor(parseColor(value,Color.BLACK));}
      if((value=property("#borderThickness"))!=(String)(null)){winman.setBorderThickness(java.lang.Integer.parseInt(value.Trim()));}
      if((value=property("#autoFocusHighlight"))!=(String)(null)){winman.setAutoFocusHighlight("true".Equals(value.Trim().ToLower()) || "y".Equals(value.Trim().ToLower()));}
      if((value=property("#autoFocusHighlightFraction"))!=(String)(null)){winman.setAutoFocusHighlightFraction(java.lang.Double.parseDouble(value.Trim()));}
      // Each property item is handed to the core and, for the pixel spacing, applied here.
      DataSet[] items=model.getDataSet().contains(TAG_PROPERTY_ITEM)?(DataSet[])model.getDataSet().get(TAG_PROPERTY_ITEM).toArray():new DataSet[0];
      for(int i=0;i<items.Length;i++){
        if(items[i]==(DataSet)(null)){continue;}
        String name=items[i].getStringAt(TAG_VIEWER,0,"");
        updateProperty(name,items[i]);
        if("#pixelSpacing".Equals(name)){applyPixelSpacing(items[i]);}
      }
      updater.charge();
    }
    #endregion properties
    #endregion core implementation }
    /// <summary> Implementation constructor. Ready for construction phase. </summary>
    /// <param name="context">Context ambiance for this viewer.</param>
    /// <param name="viewer">Decorator viewer object as its delegate</param>
    /// <param name="winman">Windowing window manager core for this viewer</param>
    public ViewerCore(String context,Viewer viewer,Windowing winman) : base(viewer,CONFORMANCE) {
      #region initialization body
      modelPortSink=new ModelPortSink(this);
      interactorManagerPortSink=new InteractorManagerPortSink(this);
      interactorArbitratorPortSink=new InteractorArbitratorPortSink(this);
      dataPortSink=new DataPortSink(this);
      model=new DataDomainSentry(new ModelQualifier());
      modelSink=new ModelSink(this);
      sorter=new CellResizer(this);
      layoutSink=new LayoutSink(this);
      updater=new Updater(this);
      graphicInsets=new GraphicInsets(this);
      outer=viewer;
      this.winman=winman;
      renderSink=new RenderSinkImpl(this);
      // Listeners are added after all sinks exist, since connecting the model may call them at
      // once.
      model.addListener(modelSink); port("#ModelPort").addListener(modelPortSink);
      port("#DataPort").addListener(dataPortSink);
      // The default manager is connected before the manager port listener is added, so that
      // connection is not reported to the sink.
      manager();
      port("#InteractorManagerPort").addListener(interactorManagerPortSink);
      port("#InteractorArbitratorPort").addListener(interactorArbitratorPortSink);
      // The context factory is bound last; port callbacks run before this would see a null
      // context.
      contextFactory=(ContextAspectFactory)ContextBroker.bindToObject(context);
      #endregion initialization body
    }
    /// <summary> Read the viewer index from the viewer model </summary>
    /// <param name="defaultIndex">index returned when the model holds none</param>
    private int getViewerIndex(int defaultIndex){
      int result=model.getDataSet().getIntAt(TAG_VIEWER_INDEX,0,defaultIndex); return result;
    }
    /// <summary> The logger logger </summary>
    static public Logger logger(){Logger result=log; return result;}
    #region viewer access support
    /// <summary> Setup an identity map into the property overrides </summary>
    /// <param name="key">to derive a hash key</param>
    private static void cacheOverride(String key){
      String value=Preference.getString(java.lang.Class.FromType(typeof(lornevia.imaging.viewer.ViewerCore)),key,(String)(null));
      propertyOverrides.put(key,value);
    }
    /// <summary> Consult with the data model with a new renderer or postpone it </summary>
    private void consultRenderer(){
      // consultRenderer assumes the model holds a renderer set; a missing one leads to a null
      // dereference below.
      DataSet rendererSet=model.getDataSet().getDataSetAt(TAG_RENDERER,0,(DataSet)(null));

      // A renderer is made only once; later renderer changes in the model do not replace it until
      // unbindRenderer clears it.
      if(renderer==null){
        String instanceKlass=rendererSet.getStringAt(TAG_INSTANCE_KLASS,0,java.lang.Class.FromType(typeof(lornevia.imaging.viewer.Renderer)).getName());
        renderer=(RenderSource)ContextBroker.construct(instanceKlass,null);
        renderer.connect(renderSink,port("#DataPort"),rendererSet);
      }
    }
    /// <summary> Get the current renderer instance associated via Viewer.Model.Renderer </summary>
    public RenderSource getRenderSource(){RenderSource result=renderer; return result;}
    /// <summary> Unbind the renderer from the port </summary>
    private void unbindRenderer(){
      if(renderer==null){
        return;
      }

      renderer.disconnect(); renderer=null;
    }
    #endregion viewer access support
    #region core management methods
    #region viewer model ({@link Viewer.Model})
    // Queries for access to renderers
    /// <summary> Activations for the current viewer </summary>
    /// <param name="passall">Iterator include all activations? default: only pin sockets.</param>
    /// <returns>A iterator of {@link Viewer.Activation}</returns>
    public Iterator activations(bool passall) {Iterator result=renderSink.activation(passall); return result;}
    /// <summary> Activations for the current viewer </summary>
    /// <returns>A iterator of {@link Viewer.Activation}</returns>
    public Iterator activations() {Iterator result=activations(false); return result;}
    /// <summary> Clear the focused cell </summary>
    void clearSelected(){
      if(selected!=(WindowPane)(null) && selected.isSelected()){
        selected.unselect();
      }

      selected=(WindowPane)(null);
    }
    /// <summary> Consult with the viewer model after a acknowledged modification of the currency </summary>
    void consultCurrency(){
      currency=(DataSet)model.getDataSet().getAt(TAG_CURRENCY,0,(Object)(null));

      if(currency==null){
        return;
      }

      int viewerIndex=currency.getIntAt(TAG_VIEWER_INDEX,0,index);

      // A currency for another viewer only clears this viewer's selection.
      if(viewerIndex!=index){
        clearSelected(); return;
      }

      int cellIndex=currency.getIntAt(TAG_CELL_INDEX,0,0);
      WindowPane pane=winman.getPane(cellIndex);
      String focus=currency.getStringAt(TAG_CELL_HAS_FOCUS,0,"");
      // Focus is true only for "Y", compared without case; a missing value counts as no focus.
      hasFocus=String.Equals(focus,"Y",StringComparison.OrdinalIgnoreCase);

      if(pane!=(WindowPane)(null)){
        if(pane!=selected){
          if(selected!=(WindowPane)(null) && selected.isSelected()){
            selected.unselect();
          }

          selected=pane;
          selected.select();
        }

        if(hasFocus){
          if(!selected.hasFocus()){
            selected.focus();
          }

          if(renderer!=(RenderSource)(null) && selected!=(WindowPane)(null)){
           renderer.focus(selected.peer());
          }
        }else if(renderer!=(RenderSource)(null)){
          // With no focus the renderer gets null so it drops its focused cell.
          renderer.focus(null);
        }
      }else{
        clearSelected(); return;
      }
    }
    /// <summary> Publish the focused cell into the viewer model currency </summary>
    /// <param name="cell">cell that received the focus</param>
    private void setFocusedCell(Viewer.Cell cell){
      if(currency==null){
        return;
      }

      WindowPane pane=(WindowPane)cell;
      int cellIndex=-1;

      if(pane!=null){
        // Re-publishing the focused selected cell is skipped to avoid a needless model change.
        if(hasFocus && selected==pane){
          return;
        }

        cellIndex=pane.getIndex();
      }

      currency.beginUpdate();

      // The index is read lazily once, when still -1, so it is resolved before it is written to
      // the currency.
      if(index==-1){index=getViewerIndex(index);}

      currency.setAt(TAG_VIEWER_INDEX,0,index);
      currency.setAt(TAG_CELL_INDEX,0,cellIndex);
      currency.setAt(TAG_CELL_HAS_FOCUS,0,"Y");
      currency.endUpdate();
    }
    /// <summary> Withdraw the focus of the selected cell from the viewer model currency </summary>
    /// <param name="cell">cell that lost the focus</param>
    private void unsetFocusedCell(Viewer.Cell cell){
      // Only the focused and selected cell can withdraw focus; others are ignored.
      if(currency==null || !hasFocus || (Object)selected!=(Object)cell){
        return;
      }

      currency.beginUpdate();
      currency.setAt(TAG_VIEWER_INDEX,0,index);
      currency.setAt(TAG_CELL_HAS_FOCUS,0,"N");
      currency.endUpdate();
    }
    /// <summary> Publish the cell under the pointer into the viewer model currency </summary>
    /// <param name="cell">cell under the pointer, or null</param>
    private void setCurrentCell(Viewer.Cell cell){
      if(currency==null){
        return;
      }

      currency.beginUpdate();
      // A null cell is published as -1, meaning no cell is under the pointer.
      int cellIndex=cell==null?-1:cell.getIndex();
      currency.setAt(TAG_CURRENT_CELL,0,cellIndex);
      currency.setAt(TAG_CURRENT_VIEWER,0,index);
      currency.endUpdate();
    }
    /// <summary> Clear the cell under the pointer in the viewer model currency </summary>
    private void unsetCurrentCell(){
      setCurrentCell(null);
    }
    /// <summary> Consult with the viewer model after a acknowledged modification of the layout </summary>
    void consultLayout(){
      LayoutEngine layoutengine=null;
      DataSet layoutSet=(DataSet)model.getDataSet().getAt(TAG_LAYOUT,0,(Object)(null));

      if(layoutSet!=(DataSet)(null)){
        // The layout engine is cached as an aspect of the layout set, so later consults reuse the
        // same instance.
        layoutengine=(LayoutEngine)layoutSet.aspects(contextFactory).get(TAG_LAYOUT_ASPECT);

        if(layoutengine==(LayoutEngine)(null)){
          String klass=(String)layoutSet.getAt(TAG_INSTANCE_KLASS,0,(Object)(null));

          if(klass!=(String)(null)){
            layoutengine=(LayoutEngine)ContextBroker.construct(klass,null);
            layoutSet.aspects(contextFactory).set(TAG_LAYOUT_ASPECT,layoutengine);
          }
        }
      }

      if(layoutengine!=(LayoutEngine)(null)){
        // A layout without an outline tag uses "1x1".
        String newOutline=(String)layoutSet.getAt(TAG_LAYOUT_OUTLINE,0,"1x1");
        newOutline= newOutline==(String)(null)? "": newOutline;

        if(layout==layoutengine){
          // The outlines are compared by reference, so an equal string from another instance still
          // resets the outline.
          if(outline==newOutline){
            return;
          }
        }else{
          // The listener moves from the old engine to the new one so only the current layout
          // triggers resizes.
          if(layout!=(LayoutEngine)(null)){
            layout.removeListener(layoutSink);
          }

          layout=layoutengine;
          
          if(layout!=(LayoutEngine)(null)){
            layout.addListener(layoutSink);
          }
        }

        layoutengine.setOutline(outline=newOutline);
      }
    }
    #endregion viewer model ({@link Viewer.Model})
    #region viewer protocol ({@link Viewer})
    /// <summary> Viewer Core: Viewer Core: Window Pane Activation for Focus and Selected Attributes for Layout Resizing </summary>
    public void resize(bool reconfigure){
      if(getModel()!=(DataSet)(null)){
       // The currency is read again from the model here, since resize can run before any currency
       // change was consulted.
       currency =(DataSet)(getModel().getAt(TAG_CURRENCY,0,(Object)(null)));
      }

      Viewer.Cell oldCell=selected; bool oldFocus=false;

      if(oldCell!=(Viewer.Cell)(null)){
        oldFocus=oldCell.hasFocus();
      }

      // The updater starts before the panes are rebuilt so borders are hidden during the relayout.
      updater.start();
      winman.beginUpdate();
      Dimension pane_size=winman.getSize();
      // The cell map is refilled by the CellResizer during generate, so the map must be cleared
      // before the layout runs.
      cellmap.clear();

      if(layout!=(LayoutEngine)(null)){
        // The layout sees a rectangle anchored at zero with the viewer size, so cell rectangles
        // are in viewer coordinates.
        layout.generate(sorter,new Rectangle(0,0,pane_size.width,pane_size.height));
        int cellIndex=0; Iterator i=cellmap.entrySet().iterator();

        // TreeMap keeps the cell names sorted, so cell indices follow the sorted order of cell
        // names, not the order the layout emits them.
        while(i.hasNext()){
          Map.Entry entry=(Map.Entry)i.next();
          WindowPane pane=winman.addPane(cellIndex);
          pane.setIndex(cellIndex);
          pane.setName((String)entry.getKey());
          pane.setPosition((Rectangle)entry.getValue());
          pane.show();
          // The value is swapped from the Rectangle to the pane, so after resize cell(name)
          // returns the pane.
          entry.setValue(pane);
          cellIndex++;
        }
      }else{
        WindowPane pane=winman.addPane(0);
        pane.setIndex(0);
        pane.setName("0");
        pane.setPosition(new Rectangle(0,0,pane_size.width,pane_size.height));
        pane.show();
        cellmap.put(pane.getName(),pane);
      }

      winman.endUpdate();

      if(currency!=(DataSet)(null)){
        if(oldCell!=(Viewer.Cell)(null)){
          if(oldCell.isShown()){
            // When the old cell lost focus through the rebuild, focus and selection are published
            // back and restored.
            if((oldFocus) && !(oldCell.hasFocus())){
              currency.beginUpdate();

              if(index==-1){index=getViewerIndex(index);}

              currency.setAt(TAG_VIEWER_INDEX,0,index);
              currency.setAt(TAG_CELL_INDEX,0,oldCell.getIndex());
              currency.setAt(TAG_CELL_HAS_FOCUS,0,"Y");
              currency.endUpdate();
              oldCell.select(); oldCell.focus();
            }else if(!oldCell.isSelected()){
              currency.beginUpdate();

              if(index==-1){index=getViewerIndex(index);}

              currency.setAt(TAG_VIEWER_INDEX,0,index);
              currency.setAt(TAG_CELL_INDEX,0,oldCell.getIndex());
              currency.setAt(TAG_CELL_HAS_FOCUS,0,"N");
              currency.endUpdate();
              oldCell.select();
            }
          }else{
            // When the old cell is no longer shown, the currency is set to cell -1 with no focus.
            currency.beginUpdate();

            if(index==-1){index=getViewerIndex(index);}

            currency.setAt(TAG_VIEWER_INDEX,0,index);
            currency.setAt(TAG_CELL_INDEX,0,-1);
            currency.setAt(TAG_CELL_HAS_FOCUS,0,"N");
            currency.endUpdate();
          }
        }else if(selected!=(WindowPane)(null)){
          currency.beginUpdate();

          if(index==-1){index=getViewerIndex(index);}

          currency.setAt(TAG_VIEWER_INDEX,0,index);
          currency.setAt(TAG_CELL_INDEX,0,-1);
          currency.setAt(TAG_CELL_HAS_FOCUS,0,"N");
          currency.endUpdate();
        }
      }

      // A reconfigure stops the updater and shows borders at once; otherwise the update is
      // deferred through charge.
      if(reconfigure){
        updater.stop();
        winman.showBorders();
        if(renderer!=(RenderSource)(null)){renderer.reconfigure();}
      }else{
        updater.charge();
      }
    }
    #region events & listeners
    /// <summary> Parse a java awt color out of a string </summary>
    /// <param name="name">A string to match to a color</param>
    /// <param name="dflt">Color default</param>
    /// <returns>default argument, otherwise a named color</returns>
    private Color parseColor(String name,Color dflt) {
      #region implementation
      return name.Length>0?(lornevia.toolkit.utility.Color.fromName(name)):(dflt);
      #endregion implementation
    }
    /// <summary> Viewer Core Viewer Core Update Property </summary>
    public void updateProperty(String name,DataSet prop){}
    /// <summary> When specified via configuration, cascades the scale to all of the
    /// renderers and possibly renders the cells using the configured
    /// acceptablity </summary>
    /// <param name="prop">render via the access environment in viewer/cell  environment</param>
    private void applyPixelSpacing(DataSet prop) {
      #region implementation
      double [] spacing=(double [])ConfigHelper.getProperty(prop,Config._doubles,"#pixelSpacingValue");

      if(spacing==(double [])(null)){
        return;
      }

      if(spacing.Length != 2){
        return;
      }

      Point2D point2D=new Point2D.Double(spacing[0],spacing[1]);
      winman.setCustomPixelSpacing(point2D);

      bool update=ConfigHelper.getInt(prop,Config._int,"#pixelSpacingUpdate",1)!=0;

      if(update){
        updater.charge();
      }
      #endregion implementation
    }
    #endregion events & listeners  
    // Imaging Toolkit Access
    /// <summary> Get the current imaging toolkit connect </summary>
    /// <returns>An {@link ImagingConnection} object used for this viewer instance</returns>
    public ImagingConnection connection(){
      if(toolkitConnection==(ImagingConnection)(null)){
        toolkitConnection=(ImagingConnection)contextFactory.get("#Toolkit");
      }

      ImagingConnection result=toolkitConnection; return result;
    }
    /// <summary> Get the current postmaster  </summary>
    /// <returns>An {@link Postmaster} object corresponding to the current execution context</returns>
    public Postmaster postmaster(){
      if(postmasterInstance==(Postmaster)(null)){
        postmasterInstance=(Postmaster)contextFactory.get("#Postmaster");
      }

      Postmaster result=postmasterInstance; return result;
    }
    // Viewer Contextual Information
    /// <summary> Get the current execution context </summary>
    /// <returns>An {@link Context} object corresponding to the ambiance that the viewer declared itself</returns>
    public lornevia.data.model.Context context(){lornevia.data.model.Context result=contextFactory; return result;}
    /// <summary> Get the current viewer size </summary>
    /// <returns>A {@link Dimension} of the viewers physical location</returns>
    public Dimension getViewerSize() {
      #region implementation
      Dimension result=winman.getSize(); return result;
      #endregion implementation
    }
    // Cell Lookup Methods
    /// <summary> Get the amount of cells that have been setup by the viewer core </summary>
    /// <returns>A {@link int} value indicating the number of cells in the viewer</returns>
    public int cellCount(){int result=cellmap.size(); return result;}
    /// <summary> Get a cell object aassociated with a given name </summary>
    /// <param name="name">index associated with the cell object</param>
    /// <returns>A {@link Cell} object associated with a name</returns>
    public Viewer.Cell cell(String name) {Viewer.Cell result=(Viewer.Cell)cellmap.get(name); return result;}
    /// <summary> Get a cell object associated with a given index </summary>
    /// <param name="index">Index associated with the object, also the return of Cell.getIndex()</param>
    /// <returns>A {@link Cell} object associated with a index that is gettable via {@link Cell#getIndex()}</returns>
    public Viewer.Cell cell(int index) {Viewer.Cell result= winman.getPane(index); return result;}
    /// <summary> Point to cell helper method. Attempts to acquire the cell index specified
    /// by the data point and a pin name in the default viewer model. </summary>
    /// <param name="dt">Data point that contains the index into the volume block state generated / fetched from the data point.</param>
    /// <param name="strPin">data source reference for the pin</param>
    /// <returns>The cell in the viewer cell list that is associated with the point</returns>
    public int pointToCell(DataPoint dt,String strPin) {
      if(strPin==(String)(null)){
        strPin="";
      }

      int site=renderSink.getSite(port("#DataPort").pin(strPin),dt);
      return site;
    }
    /// <summary> Point to cell helper method. Attempts to acquire the cell index specified
    /// by the data point and the default pin name in the default viewer model. </summary>
    /// <param name="dt">Data point that contains the index into the volume block state generated / fetched from the data point.</param>
    /// <returns>The cell in the viewer cell list that is associated with the point</returns>
    public int pointToCell(DataPoint dt) {
      Pin defaultPin=getDefaultPin();
      String strPin="";

      if(defaultPin!=(Pin)(null)){
        strPin=defaultPin.name();
      }

      int result=pointToCell(dt,strPin); return result;
    }
    /// <summary> Screen point to cell method finds the containing cell object or null </summary>
    /// <param name="screenp">Screen point relative to the viewer</param>
    /// <returns>The cell object that contains the screen point or null</returns>
    public Viewer.Cell cell(Point screenp) {Viewer.Cell result= winman.getPane(screenp); return result;}
    /// <summary> Focused cell fetch method gets the current focused cell if any </summary>
    /// <returns>The cell that is the current focus of activity in the viewer core</returns>
    public Viewer.Cell focusedCell() {Viewer.Cell result=hasFocus?(selected):((Viewer.Cell)(null)); return result;}
    // Cell Graphic Methods
    /// <summary> Systematic bind and unbind graphic attachments to this viewer </summary>
    /// <param name="inset">dataset to attach and detach</param>
    /// <param name="bind">whether to attach or detach</param>
    public void bind(DataSet inset,bool bind) {
      graphicInsets.bind(inset,bind);
    }
    // Working Point Methods
    /// <summary> Gets the active pin in the viewer model if any </summary>
    /// <returns>The active pin, or null if none exists</returns>
    private Pin getDefaultPin() {
      if(model.getDataSet()==(DataSet)(null)){
        return null;
      }
      DataSet rendererSet=(DataSet)model.getDataSet().getAt(TAG_RENDERER,0,(Object)(null));

      if(rendererSet==(DataSet)(null)){
        return null;
      }

      // Aspect 4 of the renderer set holds its pin array; the first pin is the default.
      if(!(rendererSet.aspects(contextFactory).contains(4))){
        return null;
      }

      Pin [] pins=(Pin [])rendererSet.aspects(contextFactory).get(4);
      return (pins!=(Pin [])(null) && pins.Length>0)?(pins[0]):((Pin)(null));
    }
    /// <summary> Get the data point for the specified cell using the default pin </summary>
    /// <param name="pane">window pane to derive the point</param>
    /// <returns>A {@link DataPoint} object that was provided by the rendering context when
    /// it was connected to the viewer port</returns>
    public DataPoint getDataPoint(WindowPane pane) {
      DataPoint result=getDataPoint(pane,getDefaultPin()); return result;
    }
    /// <summary> Get the data point for the specified cell and the specified pin </summary>
    /// <param name="pane">window pane to derive the point</param>
    /// <param name="pin">any pin connection existing in the viewer</param>
    /// <returns>A {@link DataPoint} object that was provided by the rendering context when
    /// it was connected to the viewer port</returns>
    public DataPoint getDataPoint(WindowPane pane,Pin pin) {
      #region implementation
      return pane!=(WindowPane)(null)?(renderSink.getDataPoint(pin,pane.getIndex())):null;
     #endregion implementation
    }
    /// <summary> Get the surface/graphicImage pair that belongs to the peer rendering object </summary>
    /// <param name="pane">associated with the cell</param>
    /// <returns>The proxy pair object associated with the rendering object</returns>
    private Proxy getCookie(WindowPane pane) {
      Proxy result=renderer.getCookie(pane.getIndex()); return result;
    }
    // Virtual Size Queries
    /// <summary> Given the cell will return the size in actual units </summary>
    /// <param name="pane">cell, must be in this viewer</param>
    /// <param name="pin">pin whose imaging data is measured</param>
    /// <returns>Size of the imaging data current corrections for the pin specified</returns>
    public Dimension2D getVirtualSize(WindowPane pane,Pin pin) {
      Dimension2D result;

      if(pane==(WindowPane)(null) || pin==(Pin)(null)){
        result=DIM0; return result;
      }

      DataPoint datapoint=getDataPoint(pane,pin);

      if(datapoint==(DataPoint)(null)){
        result=DIM0; return result;
      }

      PresentationStateView presentationstateview=renderSink.getStateView(pin,pane.getIndex());

      if(presentationstateview==(PresentationStateView)(null)){
        result=DIM0; return result;
      }

      Proxy proxy=getCookie(pane);

      if(proxy==(Proxy)(null)){
        result=DIM0; return result;
      }

      result=getVirtualSize(pane,pin,datapoint,presentationstateview,proxy); return result;
    }
    /// <summary> Implementation helper for virtual size calculator </summary>
    /// <param name="pane">window pane for rendering anchor</param>
    /// <param name="pin">pin for class selection</param>
    /// <param name="point">point for acquiring pixel spacing</param>
    /// <param name="psview">presentation state view of the pane</param>
    /// <param name="proxy">proxy for the series of anchors</param>
    /// <returns>Size of the imaging data for the starting mouse position</returns>
    private static Dimension2D getVirtualSize(WindowPane pane,
      Pin pin,DataPoint point,PresentationStateView psview,Proxy proxy) {
      #region implementation
        DataView dataview=(DataView)pin.wire();

        if(dataview==(DataView)(null)){
          return DIM0;
        }

        DataNode image=dataview.image(point);
        DataSet presentation=dataview.presentation(point);

        if(presentation==(DataSet)(null) || image==(DataNode)(null)){
          return DIM0;
        }

        double [] spacing=ImagingUtility.getPixelSpacing(image,presentation,(double [])null);

        // Missing, malformed or non-positive spacing yields DIM0 rather than a zero or negative
        // size.
        if(spacing==(double [])(null) || spacing.Length != 2 || spacing[0]<=0 || spacing[1]<=0){
          return DIM0;
        }

        // Ok. So at this point we have the presentation state, pixel spacing,
        // and the size of the image. Now time to calculate the transformations
        // required to generate virtual size. For this, we pass test vectors

        Dimension size = pane.getSize(); // The 0,0 point
        // The three corners are mapped through the same presentation state, so zoom, pan and
        // rotation already apply before the spacing is used.
        Point2D lod = psview.toImage(proxy, new Point(0, 0), size);
        // largest dimension values
        Point2D lxd = psview.toImage(proxy, new Point(size.width, 0), size);
        Point2D lyd = psview.toImage(proxy, new Point(0, size.height), size);
        // Evaluation vectors we construct from the 2 dimensional points and 
        // apply the pixel spacing scale factors. the magnitude of the resultant
        // vectors are the dimensions
        Vector vxd = new Vector(lxd.getX() - lod.getX(), lxd.getY() - lod.getY());
        Vector vyd = new Vector(lyd.getX() - lod.getX(), lyd.getY() - lod.getY());
        // Image x steps are scaled by spacing[1] and y steps by spacing[0], so spacing is taken as
        // row spacing first, column spacing second.
        vxd.set(vxd.x() * spacing[1], vxd.y() * spacing[0], 0);
        // Same per-axis scaling for the vertical edge vector; each vector can have both x and y
        // parts when the presentation state rotates the image.
        vyd.set(vyd.x() * spacing[1], vyd.y() * spacing[0], 0);
        // Vectors are 'square' therefore magnitude is sufficient

        double x_len = vxd.magnitude();
        double y_len = vyd.magnitude();

        // Then its simply a case of transfering the results to a vector. A
        // euclidean dimension of 2 would indicate that there exists no
        // clipping and the virtual size is equates to the actual image size.

        Dimension2D dt=new Dimension2DImpl.Double(x_len, y_len);

        return dt;
      #endregion implementation
    }
    // Geometry Methods
    /// <summary> Given a point in a cell system, convert it to a point in the image
    /// space relative to the viewer's current spatial characteristics </summary>
    /// <param name="pane">pane into image</param>
    /// <param name="p">A point in a cell surface-space</param>
    /// <returns>same point in the cell cell'd graphic object, invokes below</returns>
    public Point2D cellToImage(WindowPane pane,Point p) {
      Point2D result=cellToImage(pane,p,getDefaultPin()); return result;
    }
    /// <summary> Given a point in a cell's surface-space, convert it to a point in the
    /// image cell for a specific pin object </summary>
    /// <param name="pane">pane into the image</param>
    /// <param name="p">A point in a cell surface-space</param>
    /// <param name="pin">A pin to use for state</param>
    /// <returns>same point in the cell pane'd graphic object, invokes below</returns>
    public Point2D cellToImage(WindowPane pane,Point p,Pin pin) {
      Point2D point=new Point2D.Double(p.x,p.y);

      if(pane==(WindowPane)(null) || pin==(Pin)(null)){
        return point;
      }

      PresentationStateView presentationstateview=renderSink.getStateView(pin,pane.getIndex());

      if(presentationstateview!=(PresentationStateView)(null)){
        point=presentationstateview.toImage(getCookie(pane),p,pane.getSize());
      }

      return point;
    }
    /// <summary> Given a point in a cell's image system, convert it to a point in the
    /// surface-space relative to the viewer's current spatial characteristics </summary>
    /// <param name="pane">pane into the image</param>
    /// <param name="p">A point in a cell's image-space</param>
    /// <returns>same point in the cell pane'd surface object, invokes below version</returns>
    public Point imageToCell(WindowPane pane,Point2D p){
      Point result=imageToCell(pane,p,getDefaultPin()); return result;
    }
    /// <summary> Given a point in a cell's image system, convert it to a point in the
    /// surface-space relative to the viewer's current spatial characteristics </summary>
    /// <param name="pane">pane into the image</param>
    /// <param name="p">A point in a cell's image-space</param>
    /// <param name="pin">A pin to use for state</param>
    /// <returns>same point in the cell pane'd surface object</returns>
    public Point imageToCell(WindowPane pane,Point2D p,Pin pin) {
      Point point=new Point((int)(java.lang.Math.round(p.getX())),(int)(java.lang.Math.round(p.getY())));

      if(pane==(WindowPane)(null) || pin==(Pin)(null)){
        return point;
      }

      PresentationStateView presentationstateview=renderSink.getStateView(pin,pane.getIndex());

      if(presentationstateview!=(PresentationStateView)(null)){
        point=presentationstateview.toScreen(getCookie(pane),p,pane.getSize());
      }

      return point;
    }
    /// <summary> Given a cross section of X, Y and Z. A traversal is performed across the
    /// set of graphic surfaces, if a X-cross in plane appears, a surface is generated
    /// and annotated for the graphic element. Stylized (e.g.: curve traversal needed
    /// to paint a line across the cross). Styles may be read from external graphic flags
    /// where applicable. Descriptions are read from the passed "inset" properties  </summary>
    /// <param name="pane">window pane from may the probe may originate</param>
    /// <param name="scope">scope in which to read probable information</param>
    /// <param name="point">A for the context in the window pane given</param>
    /// <param name="policy">cell probe policy</param>
    /// <param name="tolerance">distance from origin to consider</param>
    /// <returns>A {@link DataSet} array object for the probe, returns null if nothing was
    /// probed </returns>
    [MethodImpl(MethodImplOptions.Synchronized)]
    public lornevia.data.model.DataSet[] probe(WindowPane pane,DataSet scope,Point point,Viewer.Cell.ProbePolicy policy,int tolerance
    ) {
      #region implementation
        WindowPaneProbe windowpaneprobe=new WindowPaneProbe(pane.peer(),scope,point,policy,tolerance);
        // Blocks for up to FAILSAFE milliseconds for the probe; the result is read afterwards
        // either way.
        postmaster().wait(windowpaneprobe,FAILSAFE,true);

        DataSet[] sets=windowpaneprobe.result();

        return sets;
      #endregion implementation
    }
    #endregion viewer protocol ({@link Viewer})
    #endregion core management methods
    #region event dispatch
    // NOTE: these are called by the ViewerDecorator class, which itself is
    //       just a simple class that reroutes directly (no processing).
    //       It may be more appropriate to have the ViewerCore handle these
    //       mouse events, but there is no real decision to make a change.
    /// <summary> Fire a "MouseEvent" to the mouse listeners </summary>
    /// <param name="type">type of event</param>
    /// <param name="button">button number</param>
    /// <param name="cell_x">x coordinate</param>
    /// <param name="cell_y">y coordinate</param>
    /// <param name="modifiers">OS specific modifier flags</param>
    /// <param name="cell">cell object</param>
    /// <param name="nativeEvent">API implementation specific event object</param>
    public void fireMouseEvent(int type,int button,int cell_x,int cell_y,
      int modifiers,Viewer.Cell cell,Object nativeEvent) {
      #region implementation
      // This published event may result in delayed dispatch if delivered via
      // SwingUtilities.invokeLater
      lornevia.imaging.viewer.events.MouseEvent job=EventCache.getNewMouseEvent(type,button,cell_x,cell_y,modifiers,cell,nativeEvent);

      // Update the dialect, the null will not be missed (the event is NULL
      // type since we can't always derive from SwingUtilities).
      if(job.getType()==EVENT_MOUSE_ENTERED){
        // Enter and exit update the pointer cell in the currency before listeners see the event.
        setCurrentCell(job.cell());
      }else if(job.getType()==EVENT_MOUSE_EXITED){
        unsetCurrentCell();
      }

      try{
        dispatch(job);
      }finally{
        // The cached event is released even when a listener throws.
        EventCache.releaseEvent(job);
      }
      #endregion implementation
    }
    /// <summary> Fire a "KeyEvent" to the key listeners </summary>
    /// <param name="keyCode">key code</param>
    /// <param name="character">tab/screen glyph</param>
    /// <param name="modifiers">OS specific modifier flags</param>
    /// <param name="isDown">indicates if the key is down or up</param>
    /// <param name="cell">cell object</param>
    /// <param name="nativeEvent">API specific event object details</param>
    public void fireKeyEvent(int keyCode,int character,int modifiers,bool isDown,Viewer.Cell cell,
      Object nativeEvent) {
      #region implementation
      // This published event may result in delayed dispatch if delivered via
      // SwingUtilities.invokeLater
      lornevia.imaging.viewer.events.KeyEvent job=EventCache.getNewKeyEvent(keyCode,character,modifiers,isDown,cell,nativeEvent);

      try{
        dispatch(job);
      }finally{
        EventCache.releaseEvent(job);
      }
      #endregion implementation
    }
    /// <summary> Fire a "ActionEvent" to the action listeners (window pane activate, etc... ) </summary>
    /// <param name="eventCode">choice (below) event_code</param>
    /// <param name="cell">cell object</param>
    /// <param name="nativeEvent">API specific event object details</param>
    public void fireActionEvent(int eventCode,Viewer.Cell cell,Object nativeEvent) {
      #region implementation
      // This published event may result in delayed dispatch if delivered via
      // SwingUtilities.invokeLater
      lornevia.imaging.viewer.events.ActionEvent job=EventCache.getNewActionEvent(eventCode,cell,nativeEvent);

      // Update the dialect
      if(job.getType()==EVENT_ACTION_FOCUSED) {
        // Focus changes are published before dispatch so listeners see the updated currency.
        setFocusedCell(job.cell());
      } else if(job.getType()==EVENT_ACTION_UNFOCUSED) {
        unsetFocusedCell(job.cell());
      }

      try{
        dispatch(job);
      }finally{
        EventCache.releaseEvent(job);
      }
      #endregion implementation
    }
    /// <summary> Fire a "MouseEvent" for the registered cell highlight listeners</summary>
    /// <param name="type">type of event</param>
    /// <param name="button">button number</param>
    /// <param name="cell_x">x coordinate</param>
    /// <param name="cell_y">y coordinate</param>
    /// <param name="modifiers">OS specific modifier flags</param>
    /// <param name="cell">cell object</param>
    /// <param name="nativeEvent">API implementation specific event object</param>
    public void fireHighlightMouseEvent(int type,int button,int cell_x,int cell_y,
      int modifiers,Viewer.Cell cell,Object nativeEvent) {
      #region implementation
      // This published event may result in delayed dispatch if delivered via
      // SwingUtilities.invokeLater
      lornevia.imaging.viewer.events.BorderEvent job=EventCache.getNewBorderEvent(type,button,cell_x,cell_y,modifiers,cell,nativeEvent);

      try{
        dispatchHighlight(job);
      }finally{
        EventCache.releaseEvent(job);
      }
      #endregion implementation
    }
    #region listener registration
    /// <summary> KeyEvent Registration </summary>
    /// <param name="listener">add the listener to a list of listeners</param>
    public void addListener(lornevia.imaging.viewer.events.KeyListener listener) {
      if(listener==(lornevia.imaging.viewer.events.KeyListener)(null)){
        return;
      }

      if(keyListeners==(EventMulticaster)(null)){
        keyListeners=new EventMulticaster();
      }

      keyListeners.add(listener);
    }
    /// <summary> KeyEvent Registration Removal </summary>
    /// <param name="listener">remove the listener from the registered list of listeners</param>
    public void removeListener(lornevia.imaging.viewer.events.KeyListener listener) {
      #region implementation
      if(listener==(lornevia.imaging.viewer.events.KeyListener)(null) || keyListeners==(EventMulticaster)(null)){
        return;
      }

      keyListeners.remove(listener);
      // An empty multicaster is dropped so dispatch can skip with a null check.
      if(keyListeners.isEmpty()){
        keyListeners=(EventMulticaster)(null);
      }

      #endregion implementation
    }
    /// <summary> KeyEvent dispatch signal </summary>
    /// <param name="e">event to dispatch</param>
    public void dispatch(lornevia.imaging.viewer.events.KeyEvent e) {
      // The interactor manager always sees the event before registered listeners.
      manager().handleEvent(e);
      if(keyListeners==(EventMulticaster)(null)){return;}

      foreach(lornevia.imaging.viewer.events.KeyListener listener in keyListeners.invocations()){
        listener.occurred(e);
      }
    }
    /// <summary> MouseEvent Registration </summary>
    /// <param name="listener">add the listener to a list of listeners</param>
    public void addListener(lornevia.imaging.viewer.events.MouseListener listener) {
      if(listener==(lornevia.imaging.viewer.events.MouseListener)(null)){
        return;
      }

      if(mouseListeners==(EventMulticaster)(null)){
        mouseListeners=new EventMulticaster();
      }

      mouseListeners.add(listener);
    }
    /// <summary> MouseEvent Registration Removal </summary>
    /// <param name="listener">remove the listener from the registered list of listeners</param>
    public void removeListener(lornevia.imaging.viewer.events.MouseListener listener) {
      if(listener==(lornevia.imaging.viewer.events.MouseListener)(null) || mouseListeners==(EventMulticaster)(null)){
        return;
      }

      mouseListeners.remove(listener);
      if(mouseListeners.isEmpty()){
        mouseListeners=(EventMulticaster)(null);
      }
    }
    /// <summary> MouseEvent dispatch signal </summary>
    /// <param name="e">event to dispatch</param>
    public void dispatch(lornevia.imaging.viewer.events.MouseEvent e) {
      manager().handleEvent(e);
      if(mouseListeners==(EventMulticaster)(null)){return;}

      foreach(lornevia.imaging.viewer.events.MouseListener listener in mouseListeners.invocations()){
        listener.occurred(e);
      }
    }
    /// <summary> ActionEvent Registration </summary>
    /// <param name="listener">add the listener to a list of listeners</param>
    public void addListener(lornevia.imaging.viewer.events.ActionListener listener) {
      if(listener==(lornevia.imaging.viewer.events.ActionListener)(null)){
        return;
      }

      if(actionListeners==(EventMulticaster)(null)){
        actionListeners=new EventMulticaster();
      }

      actionListeners.add(listener);
    }
    /// <summary> ActionEvent Registration Removal </summary>
    /// <param name="listener">remove the listener from the registered list of listeners</param>
    public void removeListener(lornevia.imaging.viewer.events.ActionListener listener) {
      if(listener==(lornevia.imaging.viewer.events.ActionListener)(null) || actionListeners==(EventMulticaster)(null)){
        return;
      }

      actionListeners.remove(listener);
      if(actionListeners.isEmpty()){
        actionListeners=(EventMulticaster)(null);
      }
    }
    /// <summary> ActionEvent dispatch signal </summary>
    /// <param name="e">event to dispatch</param>
    public void dispatch(lornevia.imaging.viewer.events.ActionEvent e) {
      manager().handleEvent(e);
      if(actionListeners==(EventMulticaster)(null)){return;}

      foreach(lornevia.imaging.viewer.events.ActionListener listener in actionListeners.invocations()){
        listener.occurred(e);
      }
    }
    /// <summary> BorderEvent Registration </summary>
    /// <param name="listener">add the listener to a list of listeners</param>
    public void addListener(lornevia.imaging.viewer.events.BorderListener listener) {
      #region implementation
      if(listener==(BorderListener)(null)){
        return;
      }

      if(mouseHighlightListeners==(EventMulticaster)(null)){
        mouseHighlightListeners=new EventMulticaster();
      }

      mouseHighlightListeners.add(listener);
      #endregion implementation
    }
    /// <summary> BorderEvent Registration Removal </summary>
    /// <param name="listener">remove the listener from the registered list of listeners</param>
    public void removeListener(lornevia.imaging.viewer.events.BorderListener listener) {
      #region implementation
      if(listener==(BorderListener)(null) || mouseHighlightListeners==(EventMulticaster)(null)){
        return;
      }

      mouseHighlightListeners.remove(listener);
      if(mouseHighlightListeners.isEmpty()){
        mouseHighlightListeners=(EventMulticaster)(null);
      }
      #endregion implementation
    }
    /// <summary> BorderEvent dispatch signal </summary>
    /// <param name="e">event to dispatch</param>
    public void dispatchHighlight(lornevia.imaging.viewer.events.BorderEvent e) {
      // Highlight events also go to the interactor manager as mouse events.
      manager().handleEvent(e);
      if(mouseHighlightListeners==(EventMulticaster)(null)){return;}

      foreach(lornevia.imaging.viewer.events.BorderListener listener in mouseHighlightListeners.invocations()){
        listener.occurred(e);
      }
    }
    /// <summary> ActivationEvent Registration </summary>
    /// <param name="listener">add the listener to a list of listeners</param>
    public void addListener(lornevia.imaging.viewer.events.ActivationListener listener) {
      #region implementation
      if(listener==(lornevia.imaging.viewer.events.ActivationListener)(null)){
        return;
      }

      if(activationListeners==(EventMulticaster)(null)){
        activationListeners=new EventMulticaster();
      }

      activationListeners.add(listener);
      #endregion implementation
    }
    /// <summary> ActivationEvent Registration Removal </summary>
    /// <param name="listener">remove the listener from the registered list of listeners</param>
    public void removeListener(lornevia.imaging.viewer.events.ActivationListener listener) {
      #region implementation
      if(listener==(lornevia.imaging.viewer.events.ActivationListener)(null) || activationListeners==(EventMulticaster)(null)){
        return;
      }

      activationListeners.remove(listener);
      if(activationListeners.isEmpty()){
        activationListeners=(EventMulticaster)(null);
      }
      #endregion implementation
    }
    #endregion listener registration }
    #endregion event dispatch }
    #region viewer & component api
    #region viewer core manipulation methods
    // Data Model
    /// <summary> Get the viewer's data model </summary>
    /// <returns>The viewer core's current model</returns>
    public DataSet getModel() {
      #region implementation
      Port modelPort=port("#ModelPort");

      // Only the first pin of the model port is the model.
      DataSet result=modelPort.count()<=0?((DataSet)(null)):((DataSet)modelPort.pin(0).wire()); return result;
      #endregion implementation
    }
    /// <summary> Set the viewer's data model </summary>
    /// <param name="model">dataset to be wired to the model port</param>
    public void setModel(DataSet model) {
      #region implementation
      DataSet current=getModel();

      // Reference comparison; setting the same dataset again is a no-op.
      if(current==model){
        return;
      }

      if(current!=(DataSet)(null)){
        port("#ModelPort").disconnect(current);
      }

      if(model!=(DataSet)(null)){
        port("#ModelPort").connect(model);
      }
      #endregion implementation
    }
    /// <summary> Join another viewer (instance of viewer) with the this control core </summary>
    /// <param name="viewer">another viewer (instance of viewer) to join</param>
    /// <param name="exclude">port role name's in a string array to exclude the viewer from</param>
    public void join(Viewer viewer,String[] exclude) {
      // Model, manager and arbitrator ports are never joined; extra excluded roles come after
      // them.
      int fixedCount=3;
      int total = exclude!=(String [])(null)? exclude.Length + fixedCount: fixedCount;
      String[] excluded=new String[total];
      excluded[0]="#ModelPort";
      excluded[1]="#InteractorManagerPort";
      excluded[2]="#InteractorArbitratorPort";

      for(int k = fixedCount; k < total;++k) {
        excluded[k]=exclude[k-fixedCount];
      }

      Iterator ports=viewer.ports();

      while(ports.hasNext()) {
        Port joined=(Port)ports.next();
        String role=joined.role();
        bool skip=false;

        for(int k=0;k<excluded.Length; ++k) {
          if(role.Equals(excluded[k])) {
            skip=true;

            break;
          }
        }

        if(skip) {
          continue;
        }

        joined.join(this);
      }
    }
    /// <summary> Get the viewer's default interactor manager, createing one if necessary </summary>
    /// <returns>The viewers interactor manager</returns>
    private InteractorManager manager() {
      // The manager is created and wired on first use, so it exists before any event is
      // dispatched.
      if(interactorManager==(InteractorManager)(null)) {
        interactorManager=new InteractorManager();
        port("#InteractorManagerPort").connect(ViewerCore.DEFAULT_MANAGER,interactorManager);
      }

      return interactorManager;
    }
    #endregion viewer core manipulation methods
    #region Viewer Delegated Methods
    /// <summary>Viewer Core: Obtain the cursor object indicated</summary>
    /// <param name="cursor">name of the cursor in the catalog</param>
    /// <returns>Cursor object, from #CursorProviderPort, else from #ResourceManager</returns>
    public Object getCursor(String cursor) {
      #region implementation
      Object result=null; Port cursorPort=port("#CursorProviderPort");

      // Providers are asked in pin order and the first non-null cursor is used; the resource
      // manager is only the fallback.
      for(int k=0;result==(Object)(null) && k<cursorPort.count();++k) {
        CursorProvider provider=(CursorProvider)cursorPort.pin(k).wire();
        result=provider.getCursor(cursor);

        if(result!=(Object)(null)) {
          break;
        }
      }

      if(result==(Object)(null)) {
        ResourceProvider provider1=(ResourceProvider)ContextBroker.bindToObject("#ResourceManager");

        if(provider1!=(ResourceProvider)(null)){result=provider1.getObject(cursor);}
      }

      return result;
      #endregion implementation
    }
    #endregion Viewer Delegated Methods
    #endregion viewer & component api
    #region RenderSink Implementation
    /// <summary> {@link RenderSink} interface implementation class,
    ///  used internally </summary>
    private sealed class RenderSinkImpl : RenderSink, java.lang.Runnable {
      /// <summary> Hashed socket representation lookup with activations </summary>
      private HashMap skt2activation;
      /// <summary> Hashed pin to point unique lookup </summary>
      private HashMap ppt2activation;
      /// <summary> Hahsed per pin indices for information about the pin </summary>
      private HashMap pin2index;
      /// <summary> Viewer Core: Render Sink: Activation List </summary>
      private ActivationEventImpl event_;
      /// <summary> Indicates that a async();run(); sequence is in progress </summary>
      private bool absorbing;
      /// <summary>
      /// Indicates whether to allow trace messages to be displayed for this class.
      /// </summary>
      private const bool trace = false;
      /// <summary> Enclosing viewer core </summary>
      private ViewerCore viewer;
      /// <summary>Constructor for the viewer renderer sink implementation</summary>
      /// <param name="viewer">enclosing viewer core instance (must be init'ed)</param>
      public RenderSinkImpl(ViewerCore viewer) {
        this.viewer=viewer;
        skt2activation=new HashMap();
        ppt2activation=new HashMap();
        pin2index=new HashMap();
        event_=new ActivationEventImpl(viewer.outer);
        absorbing=false;
      }
      /// <summary>
      /// Context Casting Method
      ///
      /// </summary>
      /// <return><li>The context instance for the containing viewer core and
      /// it's cell attribute of this context.</li></return>
      public ContextAspectFactory context(){
        ContextAspectFactory result=(ContextAspectFactory)viewer.context(); return result;
      }
      /// <summary>
      /// RenderSink Cell Factory Adapter
      ///
      /// </summary>
      /// <return><li>Size of the render sink API as a cell space of windows pane's
      /// for the viewer core</li></return>
      public int getNumSites(){int result=viewer.cellmap.size(); return result;}
      /// <summary>
      /// RenderSink Cell Surface Adapter
      ///
      /// </summary>
      /// <param name="index">Cell specifier</param>
      /// <return><li>Proxy object for the cell indicated by index input</li></return>
      /// <exception cref="java.lang.IndexOutOfBoundsException"></exception>
      public Proxy get(int index){
        // Bounds are checked against the cell map, since winman may hold more panes than the
        // current layout.
        if(index<0 || index>=viewer.cellmap.size()){
          throw new java.lang.IndexOutOfBoundsException();
        }

        WindowPane pane=viewer.winman.getPane(index);
        // The pane is bound before its peer is handed out, so the renderer gets a usable proxy.
        pane.bind();
        Proxy proxy=pane.peer();

        return proxy;
      }
      /// <summary> RenderSink.getSize implementation, autosized in units of cell </summary>
      /// <param name="index">Cell specifier</param>
      public Dimension getSize(int index){
        WindowPane pane=viewer.winman.getPane(index);
        Dimension dt=pane!=(WindowPane)(null)?(pane.getSize()):(new Dimension(0,0));

        return dt;
      }
      /// <summary> RenderSink.getPixelSpacing implementation, proxies WindowPane </summary>
      /// <param name="index">Cell specifier</param>
      public Point2D getDevicePixelSpacing(int index){
        WindowPane pane=viewer.winman.getPane(index);
        Point2D point=pane!=(WindowPane)(null)?(pane.getDevicePixelSpacing()):(null);

        return point;
      }
      /// <summary> RenderSink.onSocketAdded implementation,
      /// also performs graphic insets matching </summary>
      /// <param name="site">Socket index for new Activation</param>
      /// <param name="pin">Corresponding pin used</param>
      /// <param name="point">Data point that backed the state</param>
      /// <param name="psv">State View (Pin->DataSet->PSView)</param>
      /// <param name="proxy">Anchor pair object associated with scene object</param>
      public void onSocketAdded(int site,Pin pin,DataPoint point,PresentationStateView psv,Proxy proxy) {
        #region implementation

        Socket socket = new Socket(psv,proxy);
        ActivationImpl activation=(ActivationImpl)skt2activation.get(socket);

        if(activation==(ActivationImpl)(null)) {
          // viewer.cell(site) reads the window pane at that site, which must already exist from
          // the last resize.
          activation=new ActivationImpl(viewer,viewer.cell(site),pin,point,psv,proxy);
          // Manage the hashed activation model and prune where necessary
          ArrayList stale=new ArrayList();
          Iterator i=skt2activation.keySet().iterator();

          while(i.hasNext()){
            Socket candidate=(Socket)i.next();

            if(candidate==(Socket)(null)){continue;}

            Viewer.Activation existing=(Viewer.Activation)skt2activation.get(candidate);

            // An existing activation with the same cell, pin and equal point is replaced, so each
            // cell, pin and point has at most one activation.
            if(existing==(Viewer.Activation)(null)
              || ((existing.cell()==activation.cell())
              && (existing.pin()==activation.pin()) && activation.point().Equals(existing.point()))){
              stale.add(candidate);
            }
          }

          for(int k=0;k<stale.size();++k){
            Socket candidate=(Socket)stale.get(k);

            if(candidate==(Socket)(null)){continue;}

            skt2activation.remove(candidate);
          }

          skt2activation.put(socket,activation);
        }

        // cleanup the precomputed collections of section (ppt2activation)
        ppt2activation=null; pin2index.remove(pin);

        // If there are listeners, build the activation list
        if(viewer.activationListeners!=(EventMulticaster)(null)) {
          lock(event_){
            if(!viewer.busy){
              event_.add(activation);
            }else if(!viewer.busyActivations.contains(activation)){
              viewer.busyActivations.add(activation);
            }
          }
        }

        absorb();

        #endregion implementation
      }
      /// <summary> RenderSink.onSocketResized method updates the activation action per
      /// the state view that corresponds to socket Proxy. If the socket is unknown,
      /// it is ignored and not considered to the "affected" </summary>
      public void onSocketResized(PresentationStateView psv,Proxy proxy) {
        #region implementation
        Socket socket = new Socket(psv,proxy);

        ActivationImpl activation = (ActivationImpl)skt2activation.get(socket);

        if(activation==(ActivationImpl)(null)) {
          return;
        }

        if(viewer.activationListeners!=(EventMulticaster)(null)) {
          lock(event_){
            if(!viewer.busy){
              event_.add(activation);
            }else if(!viewer.busyActivations.contains(activation)){
              viewer.busyActivations.add(activation);
            }
          }
        }

        absorb();
        #endregion implementation
      }
      /// <summary> RenderSink.onCacheReset implementation.
      ///<p> Silent reset of the renderer internal's </p>
      ///<p> Fires an event to the activation listeners for the viewer core </p> </summary>
      public void onCacheReset() {
        // Only the reset flag and contents of the pending event change here; listeners learn of
        // the reset through isReset on the next delivery.
        if(viewer.activationListeners!=(EventMulticaster)(null)){lock(event_){event_.reset();}}

        // clear cached values and note the rule about changing things, reset
        if(!skt2activation.isEmpty()){
          // The socket map is replaced rather than cleared, so an iterator made earlier from it
          // stays on the old values.
          skt2activation=new HashMap();
          ppt2activation=null; pin2index.clear();
        }

        // Runs at once instead of through absorb, so the reset is delivered synchronously on the
        // caller's thread.
        run();
      }
      /// <summary> RenderSink.onCineSwitched reset the activation when cine activity is
      /// turned off. Unsynchronized "Current" the data </summary>
      public void onCineSwitched(bool cineActive) {
        ppt2activation=null; pin2index.clear(); absorb();
      }
      /// <summary> RenderSink.onPositionChanged implementation causes a clear of the
      /// internal cell data information, if the cine is not active, transmit an event to
      /// a spectator, else wait until cine is turned off: if absorbing do not redisplay. </summary>
      public void onPositionChanged(Pin pin) {
        ppt2activation=null; pin2index.remove(pin);

        // During cine the position change does not trigger a delivery; onCineSwitched triggers one
        // later.
        if(!viewer.renderer.isCineActive()){
          absorb();
        }

        viewer.winman.refreshInsets();
      }
      /// <summary> RenderSink data point implementation </summary>
      public DataPoint getDataPoint(Pin pin,int site) {
        // Site indices per pin are cached until a position, cine or socket change removes them.
        int [] sites=(int [])pin2index.get(pin);

        if(sites==(int [])(null)){
          sites=viewer.renderer.getSiteIndices(pin);
          pin2index.put(pin,sites);
        }

        // A site outside the pin's index array gives null, not an exception.
        DataPoint result=site<0 || site>=sites.Length?null:viewer.renderer.getDataPoint(pin,sites[site]); return result;
      }
      /// <summary> Convenience method to join a pin and a data point with an activation </summary>
      /// <param name="pin">Pin whose active state must be retained for the cell</param>
      /// <param name="point">Data point whose unique identification coincodes with the pin argument</param>
      /// <return>An ActivationImpl object, or null if part of the data
      /// below is non-existant</return>
      private ActivationImpl getActivation(Pin pin,DataPoint point) {
        if(viewer.renderer==(RenderSource)(null)){
          return null;
        }

        if(pin==(Pin)(null) || point==(DataPoint)(null) || skt2activation.isEmpty()){
          return null;
        }

        Map lookup=pnt2socket();

        if(lookup==(Map)(null)){
          return null;
        }

        ActivationImpl activation=(ActivationImpl)lookup.get(new PinPoint(pin,point));
        return activation;
      }
      #region help glue methods
      /// <summary> Implementation tool for getting a string representation, the stv </summary>
      /// <param name="pin">Pin to consider state view as</param>
      /// <param name="site">WindowPane of the activation</param>
      /// <return>Return the state view of the pin/pane pair or null</return>
      public PresentationStateView getStateView(Pin pin,int site) {
        DataPoint datapoint=getDataPoint(pin,site);

        if(datapoint==(DataPoint)(null)){
          return null;
        }

        ActivationImpl activationimpl=getActivation(pin,datapoint);

        return activationimpl==(ActivationImpl)(null)?((PresentationStateView)(null))
          :((PresentationStateView)(activationimpl.psview));
      }
      /// <summary>
      /// Select window pane for a pin and a dataset on the surface object
      ///
      /// </summary>
      /// <param name="pin">Pin object to find the cell for in map</param>
      /// <param name="point">for which there is a cell surface</param>
      /// <return>cell index for the state associated with the state pair, -1 if none</return>
      public int getSite(Pin pin,DataPoint point) {
        ActivationImpl activationimpl=getActivation(pin,point);

        int site=activationimpl==(ActivationImpl)(null)?-1:activationimpl.activeCell.getIndex(); return site;
      }
      /// <summary>Generate the pin for point map for initial activation</summary>
      /// <return>Map of PinPoint objects to socket activation objects of this renderer</return>
      private Map pnt2socket() {
        if(skt2activation.isEmpty() || viewer.renderer==(RenderSource)(null)){
          return null;
        }

        // Rebuilt on every call, so each lookup works on a fresh map of the activations.
        ppt2activation=new HashMap();
        Iterator iterator=skt2activation.values().iterator();

        while(iterator.hasNext()){
          ActivationImpl activationimpl=(ActivationImpl)iterator.next();
          Pin pin=activationimpl.activePin;
          DataPoint datapoint=getDataPoint(pin,activationimpl.activeCell.getIndex());
          // Only activations whose stored point still equals the pin's current point at that cell
          // are kept, so stale activations drop out of the lookup.
          if(activationimpl.activePoint.Equals(datapoint)){
            PinPoint pinpoint=new PinPoint(pin,datapoint);
            ppt2activation.put(pinpoint,activationimpl);
          }
        }

        return ppt2activation;
      }
      /// <summary> Absorb the state flags manually, asynchronously to thee command pathway </summary>
      private void absorb() {
        #region implementation
        if(absorbing){
          return;
        }

        // The flag is set before posting so further socket changes in the same pass join the
        // pending event instead of posting another run.
        absorbing=true; viewer.postmaster().post(this);
        #endregion implementation
      }
      /// <summary> Absorb is implemented through the anchoring system's invokeLater method </summary>
      public void run() {
        #region implementation
        // A run posted before disposal returns here, so no listener is called on a disposed
        // viewer.
        if(viewer.disposed()){return;}

        if(viewer.activationListeners!=(EventMulticaster)(null)) {
          // While busy, new activations go to busyActivations instead of the event being
          // delivered, so listeners never see the collection change under them.
          viewer.busy=true;

          foreach(lornevia.imaging.viewer.events.ActivationListener listener in viewer.activationListeners.invocations()){
            lock(event_){listener.occurred(event_);}
          }
        }

        // A fresh event is made after delivery, so listeners that keep the old event see a fixed
        // set of activations.
        event_ = new ActivationEventImpl(viewer.outer);
        viewer.busy=false;

        lock(event_){
          // Activations queued during delivery seed the next event; absorbing is cleared first so
          // the absorb call here really posts again.
          if(viewer.busyActivations.size()>0){
            Iterator iterator=viewer.busyActivations.iterator();
            while(iterator.hasNext()){
              event_.add((Viewer.Activation)iterator.next());
            }

            viewer.busyActivations.clear();
            // Clearing the flag before absorb is what lets the queued activations go out in a
            // second delivery.
            absorbing=false; absorb();
          }else{
            absorbing=false;
          }
        }
        #endregion implementation
      }
      /// <summary>
      /// RenderSink.activation fetch activations for the current graphic elements,
      /// given the current pin to point mapping, OR the set of all sockets
      /// </summary>
      /// <param name="passall">Accept all sockets, not just current point sockets</param>
      /// <return>An iterator tha iterates over the Viewer.Activation objects for
      /// dataset's in the current render context</return>
      public Iterator activation(bool passall){
        Iterator result;

        if(viewer.renderer==(RenderSource)(null)){
          result=new ActivationIterator(Collections.EMPTY_LIST); return result;
        }

        // During cine every socket is returned, because the pin to point lookup only reflects one
        // frame.
        if(passall || viewer.renderer.isCineActive()){
          result=new ActivationIterator(skt2activation.values()); return result;
        }

        Map lookup=pnt2socket();
        result=new ActivationIterator(lookup==(Map)(null)?Collections.EMPTY_LIST:lookup.values()); return result;
      }
      #endregion help methods
    }
    #endregion RenderSink Implementation
    #region NanoClass PinPoint
    /// <summary> Provides a consistent HashMap key for loading the renderer map with
    /// every activation over a pin/point pair </summary>
    private class PinPoint {
      /// <summary> Defined hashCode so methods are as "stateless" as possible </summary>
      public readonly int hashCode;
      /// <summary> Pin part of the comparison pair for base indentification </summary>
      public readonly Pin pin;
      /// <summary> Point part of the comparison pair for base indentification </summary>
      public readonly DataPoint point;
      /// <summary> Constructor for a pin/point pair object provides a key into a getActivation look-up map </summary>
      /// <param name="pin">Pin part of the comparison pair for base indentification </param>
      /// <param name="point">Point part of the comparison pair for base indentification </param>
      public PinPoint(Pin pin,DataPoint point) {
        this.pin=pin; this.point=point;
        // Both Socket and PinPoint fold two member hashes with the 17/37 scheme, so equal keys
        // always hash alike; Equals must keep comparing exactly the parts folded in here.
        int value=17*37+pin.GetHashCode();
        hashCode=value*37+point.GetHashCode();
      }
      /// <summary> Equal when the hash codes match, the pin is the same and the points are equal </summary>
      /// <param name="obj">Object to be compared to this object</param>
      public sealed override bool Equals(Object obj) {
        bool equal;

        if((Object)this==obj){
          equal=true;
        }else if(obj is PinPoint){
            PinPoint pinpoint=(PinPoint)obj;

            // A hash mismatch short-circuits to unequal before the point comparison, so points
            // that are Equals but hash differently never match as keys.
            if(hashCode != pinpoint.hashCode){
              equal=false;
            }else{
              // The pin is compared by reference while the point uses value equality, so two
              // PinPoints match only for the same pin instance at an equal data point.
              equal=pin==pinpoint.pin && point.Equals(pinpoint.point);
            }
          }else{
            equal=false;
          }

        return equal;
      }
      /// <summary> Get the hash code of the anonymous activation object </summary>
      /// <return><li>A 32 bit hash code of the activation object, <i>Object.hashCode</i>
      /// uses internally and more must be computed.</li></return>
      public sealed override int GetHashCode() {int result=hashCode; return result;}
      /// <summary> Render this pin/point pair object as a string </summary>
      /// <return><li>Rendering of the relational activation object as a string</li></return>
      public override String ToString() {
        String result=(new java.lang.StringBuffer()).append(pin.name()).append(point).ToString(); return result;
      }
    }
    #endregion NanoClass PinPoint
    #region NanoClass Socket
    /// <summary> Socket comparable hash key for all activation mapping information and keys </summary>
    private class Socket {
      /// <summary> Defined hashCode so methods are as "stateless" as possible </summary>
      public readonly int hashCode;
      /// <summary> Presentation state view reference </summary>
      public readonly PresentationStateView psview;
      /// <summary> Proxy pair object for which the socket is affiliated </summary>
      public readonly Proxy proxy;
      /// <summary> Socket anonymous object constructor </summary>
      public Socket(PresentationStateView psview,Proxy proxy) {
        this.psview=psview; this.proxy=proxy;
        int value=17*37+psview.GetHashCode();
        hashCode=value*37+proxy.GetHashCode();
      }
      /// <summary> Equal when both the state view and the proxy are the same references </summary>
      /// <param name="obj">Object to be compared to this object</param>
      public sealed override bool Equals(Object obj) {
        bool equal;

        if((Object)this==obj){
          equal=true;
        }else if(obj is Socket){
            Socket socket=(Socket)obj;
            // Both parts compare by reference, so a Socket built from the same state view and
            // proxy always finds the activation stored under an earlier Socket for that pair.
            equal=psview==socket.psview && proxy==socket.proxy;
          }else{
            equal=false;
          }

        return equal;
      }
      /// <summary> Get the hash code of the anonymous activation object </summary>
      /// <return><li>A 32 bit hash code of the activation object, <i>Object.hashCode</i>
      /// uses internally and more must be computed.</li></return>
      public sealed override int GetHashCode() {int result=hashCode; return result;}
      /// <summary> Render this socket object as a string </summary>
      /// <return><li>The proxy handle as eight hexadecimal digits</li></return>
      public override String ToString() {
        String result,handle=java.lang.Integer.toHexString(proxy.handle);
        // Left pads the hex handle with zeros to eight digits, for example handle 0x1a2b gives
        // "00001a2b"; a handle of more than eight hex digits makes Substring throw.
        handle=(new java.lang.StringBuffer()).append("00000000".Substring(handle.Length)).append(handle).ToString();
        result=handle; return result;
      }
    }
    #endregion NanoClass Socket
    #region Socket Implementation
    /// <summary> Activation implementation for the viewer interface structured containers </summary>
    private sealed class ActivationImpl : Socket,Viewer.Activation
    {
      /// <summary> The viewer cell affliation </summary>
      public Viewer.Cell activeCell;
      /// <summary> The pin affliliation between the device descriptor and paint </summary>
      public Pin activePin;
      /// <summary> Point in the data source </summary>
      public DataPoint activePoint;
      /// <summary> List of insets on this view </summary>
      private ArrayList insets;
      /// <summary> Enclosing viewer core </summary>
      private ViewerCore viewer;
      /// <summary> Socket constructor implementation for the linkage of the cell's </summary>
      /// <param name="viewer">enclosing viewer core</param>
      /// <param name="cell">Cell affliation for the rendering origin</param>
      /// <param name="pin">pin affliliation with the visual context of the data source</param>
      /// <param name="point">data point source in the data source</param>
      /// <param name="psview">Presentation state view</param>
      /// <param name="proxy">Proxy pair object for reference</param>
      public ActivationImpl(ViewerCore viewer,Viewer.Cell cell,Pin pin,DataPoint point,
        PresentationStateView psview,Proxy proxy
      ) : base(psview,proxy) {
        #region implementation
        this.viewer=viewer;
        insets=new ArrayList();
        activeCell=cell; activePin=pin; activePoint=point;
        #endregion implementation
      }
      // Activation Implementation Methods
      /// <summary> A internal frame from the viewer context corresponding to the sink </summary>
      public Viewer.Cell cell(){Viewer.Cell result=activeCell; return result;}
      /// <summary> The pin that is the source for activation </summary>
      public Pin pin(){Pin result=activePin; return result;}
      /// <summary> Retrieve the dataset that is the activation point in the pin's "reference frame" </summary>
      public DataPoint point(){DataPoint result=activePoint; return result;}
      /// <summary> Retrieve a list of current insets </summary>
      public DataSet[] getInsets(){
        DataSet[] result=(DataSet[])insets.toArray(new DataSet [insets.size()]); return result;
      }
      /// <summary> Attach the scene activation objects into the current dataset </summary>
      /// <param name="inset">Inset to bind to this activation</param>
      /// <param name="update">Update this activation policy</param>
      public void attach(DataSet inset,bool update){
        // attach ignores duplicates and does nothing without a renderer.
        if(viewer.renderer==(RenderSource)(null) || insets.contains(inset)){
          return;
        }

        insets.add(inset);
        OrphanAnnotationAspect orphanannotationaspect=(OrphanAnnotationAspect)viewer.contextFactory.bind(inset);
        orphanannotationaspect.attach(psview,viewer.renderer.getCookie(activeCell.getIndex()),update);
      }
      /// <summary> Detach the scene activation objects from the current dataset </summary>
      /// <param name="inset">Inset to detach from this activation</param>
      /// <param name="clear">Optional clean action</param>
      public void detach(DataSet inset,bool clear){
        if(viewer.renderer==(RenderSource)(null) || !insets.contains(inset)){
          return;
        }

        insets.remove(inset);

        // Only insets with an orphan annotation aspect are detached through it.
        if(!(inset.aspects(viewer.contextFactory).contains(ASPECT_ORPHAN_ANNOTATION))){
          return;
        }

        OrphanAnnotationAspect orphanannotationaspect =(OrphanAnnotationAspect)viewer.contextFactory.bind(inset);
        // The aspect is re-attached to this view first so detach acts on the right surface.
        orphanannotationaspect.attach(psview,viewer.renderer.getCookie(activeCell.getIndex()),false);
        orphanannotationaspect.detach(clear);
      }
      /// <summary> Return the first pin in this dataset </summary>
      public Pin primaryPin(){Pin result=viewer.renderer.getPrimaryPin(); return result;}
      /// <summary> Get the real size for this activation pole</summary>
      /// <return>Real size of the cell state at the activation point </return>
      public Dimension2D getVirtualSize(){
        Dimension2D result=ViewerCore.getVirtualSize((WindowPane)activeCell,activePin,activePoint,psview,base.proxy); return result;
      }
      /// <summary> Hidden presentation state view access </summary>
      /// <return>State view of this scene on the surface</return>
      public PresentationStateView state(){PresentationStateView result=psview; return result;}
      /// <summary> Hidden proxy access </summary>
      /// <return>Proxy of this scene on the surface</return>
      public new Proxy proxy(){Proxy result=base.proxy; return result;}
      /// <summary> Rendering of the viewer socket </summary>
      /// <return>A string representation of the socket object</return>
      public override String ToString() {
        String text=activePoint.ToString();
        String result=(new java.lang.StringBuffer(base.ToString()))
          .append(' ').append(activePin.name()).append(text.Substring(text.IndexOf('[')))
          .append(' ').append(activeCell.getIndex()).ToString();

        return result;
      }
    }
    #endregion Socket Implementation
    #region ActivationEvent Implementation
    /// <summary> Window activation representation </summary>
    private sealed class ActivationEventImpl : ActivationEvent
    {
      /// <summary> Internal set for collection into the "outer" </summary>
      private readonly Set inner;
      /// <summary> Collection provided via the prototype implementation source <i>outer.activations()</i> </summary>
      private readonly Collection outer;
      /// <summary> Whether the activation reset condition has occurred </summary>
      private bool resetFlag;
      /// <summary> Activation event constructor </summary>
      public ActivationEventImpl(Viewer source) : base(source) {
        inner=new HashSet();
        outer=Collections.unmodifiableCollection(inner);
        resetFlag=false;
      }
      /// <summary> Activation event inner and outline viewer object </summary>
      /// <return><li>A viewer object from the internal source object</li></return>
      public override Viewer viewer() {Viewer result=(Viewer)source; return result;}
      /// <summary> Activation event has a cache update indicator </summary>
      /// <return><li>Iums indicator for the prototype <i>cache_was_flushed</i></li></return>
      public override bool isReset() {bool result=resetFlag; return result;}
      /// <summary> Activation event get the activations method of the viewer core private state </summary>
      /// <return><li>prototype implementation of the out object
      /// <i>Collection = activations();</i></li></return>
      public override Collection activations() {Collection result=outer; return result;}
      /// <summary> Add a "Viewer.Activation" object *INTERNAL* </summary>
      public void add(Viewer.Activation activation) {inner.add(activation);}
      /// <summary> Reset the internal structures so a complete set of activations may be computed passes </summary>
      public void reset() {resetFlag=true;inner.clear();}
    }
    #endregion ActivationEvent Implementation
    #region ActivationIterator implementation
    /// <summary> {@link Viewer.Activation} {@link Iterator} implementation used to return
    /// all activations requested from the <i>ViewerCore</i> </summary>
    private class ActivationIterator : Iterator {
      /// <summary> Class reference for the hidden iterator object </summary>
      private readonly Iterator outer;
      /// <summary> Current activation state information </summary>
      private Viewer.Activation activation;
      /// <summary> Constructor from a collection of {@link Viewer.Activation}'s </summary>
      /// <param name="collection">Collection of activations</param>
      public ActivationIterator(Collection collection) {
        outer=collection.iterator();
        activation=null;
      }
      /// <summary> Basic strategy for removal of object FINAL List object </summary>
      /// <exception cref="java.lang.UnsupportedOperationException"></exception>
      public virtual void remove() {throw new java.lang.UnsupportedOperationException();}
      /// <summary> Hasnext method </summary>
      /// <return> same as {@link List#hasNext}</return>
      public virtual bool hasNext() {
        // One item is read ahead so hasNext can be called repeatedly without skipping.
        if(activation==(Viewer.Activation)(null) && outer.hasNext()){
          activation=(Viewer.Activation)outer.next();
        }

        bool result=activation!=(Viewer.Activation)(null); return result;
      }
      /// <summary> Get the next element from the List, throws exception if at end </summary>
      /// <return>same as {@link List#next}</return>
      /// <exception cref="NoSuchElementException"></exception>
      public virtual Object next() {
        if(activation==(Viewer.Activation)(null) && !hasNext()){
          throw new NoSuchElementException();
        }

        Viewer.Activation current=activation; activation=null;

        Object result=current; return result;
      }
    }
    #endregion ActivationIterator Implementation
    #region Updater implementation
    /// <summary> Updater runnable container provides synthetic control for updating hidden renderer state </summary>
    private class Updater : java.lang.Runnable
    {
      /// <summary> No synchronizable interactors present flag as mode alteration use </summary>
      public const int NOGRID=1;
      /// <summary> Hide all graphic objects (faster refresh time) </summary>
      public const int HIDDEN=2;
      /// <summary> Default delay for implementation</summary>
      public const int DELAY=50;
      /// <summary> Maximum delay time </summary>
      public const int MAXDELAY=3000;
      /// <summary> Default policy definition </summary>
      public const int MODE=NOGRID;
      private int delay, mode, snap;
      private bool charged;
      /// <summary> Another request has been sent waiting for this response </summary>
      private bool dirty;
      /// <summary> Enclosing viewer core </summary>
      private ViewerCore viewer;
      public virtual void setDelay(int delay) {
        // Delay is clamped to the range 0 to MAXDELAY, for example 5000 becomes 3000 and -1
        // becomes 0.
        if(delay < 0) {
          delay=0;
        } else if(delay > Updater.MAXDELAY) {
          delay=Updater.MAXDELAY;
        }

        this.delay=delay;
      }
      public virtual void setMode(int mode) {
        this.mode=mode;
      }
      /// <summary> Charge the updater by issuing an asynchronous run context </summary>
      public virtual void charge() {
        // Requests made while one run is pending only mark dirty; run then charges again, so
        // bursts fold into one extra update.
        if(!charged) {
          dirty=false;
          charged=true;

          // A zero delay updates synchronously in the caller instead of posting.
          if(delay == 0) {
            run();
          } else {
            viewer.postmaster().post(this,delay);
          }
        } else {
          dirty=true;
        }
      }
      public virtual void run() {
        if(viewer.disposed()){return;}

        charged=false;
        update();

        if(dirty) {
          viewer.updater.charge();
        }
      }
      public virtual void start() {
        // Borders and suspension change only when no further update is queued, so a burst of
        // resizes hides and restores them once.
        if(!dirty) {
          // The mode is captured at start so stop undoes exactly what start did even if setMode is
          // called in between.
          snap=mode;

          if((snap & NOGRID) != 0) {
            viewer.winman.hideBorders();
          }

          if((snap & HIDDEN) != 0) {
            viewer.winman.suspend();
          }
        }
      }
      public virtual void stop() {
        if(!dirty) {

          if((snap & NOGRID) != 0) {
            viewer.winman.showBorders();
          }

          if((snap & HIDDEN) != 0) {
            viewer.winman.resume();
          }
        }
      }
      private void update() {
        // stop restores borders and resumes drawing before the renderer is asked to update the
        // cells.
        stop();

        if(viewer.renderer!=(RenderSource)(null)){
          for(int site=0;site<viewer.cellmap.size();++site){
            WindowPane windowpane=viewer.winman.getPane(site);
            // Update stops at the first pane without a peer; panes after it are not updated in
            // this pass.
            if(windowpane.peer()==(Proxy)(null)){
              break;
            }
            viewer.renderer.update(site,windowpane.peer(),windowpane.getSize(),windowpane.getDevicePixelSpacing());
          }
        }
      }
      /// <summary> Constructor for the updater </summary>
      public Updater(ViewerCore viewer) {
        this.viewer=viewer;
        delay=DELAY;
        mode=0;
        charged=false;
      }
    }
    #endregion Updater implementation
    #region GraphicInsets implementation
    /// <summary> Handle automatic attachment of graphic insets to activating pins </summary>
    private class GraphicInsets {
      /// <summary> List of insets </summary>
      public ArrayList insets;
      /// <summary> Table of insets to activations </summary>
      public HashMap insetActivations;
      /// <summary> Activator member variable </summary>
      private ActivationListener activator;
      /// <summary> Enclosing viewer core </summary>
      private ViewerCore viewer;
      /// <summary> Constructor for the activations </summary>
      public GraphicInsets(ViewerCore viewer) {
        this.viewer=viewer;
        insets=new ArrayList();
        insetActivations = new HashMap();
        activator=new InsetActivator(this);
        viewer.addListener(activator);
      }
      /// <summary> Convenience method to retrieve current activations </summary>
      /// <param name="inset">Dataset to convert to activations</param>
      /// <return>Activations attached to the dataset or null</return>
      public virtual List inset2activations(DataSet inset) {
        List result=(List)insetActivations.get(inset); return result;
      }
      /// <summary> Bind or unbind an inset to the active sockets for this renderer </summary>
      public virtual void bind(DataSet inset,bool bind) {
        #region implementation
        if(bind){
          if(insets.contains(inset)){
            return;
          }

          insets.add(inset);
          // Each bound inset gets its own list of activations, which is filled as matches occur.
          insetActivations.put(inset,new ArrayList(1));
          Iterator iterator=viewer.activations(true);

          while(iterator.hasNext()){
            this.bind(inset,true,(Viewer.Activation)iterator.next());
          }
        }else{
          insets.remove(inset);
          List bound=inset2activations(inset);

          if(bound!=(List)(null) && bound.size()!=0){
            // A copy is iterated because bind removes entries from the live list.
            List snapshot = bound; Viewer.Activation [] activationarray=(Viewer.Activation[])snapshot.toArray(new Viewer.Activation [0]);
            for(int k=0;k<activationarray.Length;++k){
              this.bind(inset,false,activationarray[k]);
            }
          }

          insetActivations.remove(inset);
        }
        #endregion implementation
      }
      /// <summary> Attempt to attach inset to activation source, link on success </summary>
      /// <param name="inset">Inset to bind or unbind from activation</param>
      /// <param name="bind">Whether to actively bind, or clear activation</param>
      /// <param name="activation">Activation source to bind to</param>
      private void bind(DataSet inset,bool bind,Viewer.Activation activation) {
        #region implementation
        if(!bind){
          if(inset2activations(inset) != (List)(null) && inset2activations(inset).contains(activation)){
            inset2activations(inset).remove(activation);
          }

          activation.detach(inset,true); return;
        }

        Pin pin=(Pin)(null);

        // An inset naming a pin uses that pin; otherwise the default pin is used, and no pin means
        // no attach.
        if(inset.contains(TAG_INSET_PIN)){
          pin=viewer.port("#DataPort").pin(inset.getStringAt(TAG_INSET_PIN,0));
        }else{
          pin=viewer.getDefaultPin();
        }

        if(pin==(Pin)(null)){
          return;
        }

        bool matches=pin.Equals(activation.pin());

        if(matches){
          // A cell index on the inset takes priority over a point when matching.
          if(inset.contains(TAG_CELL_INDEX)){
            int i=inset.getIntAt(TAG_CELL_INDEX,0);
            matches=(i==activation.cell().getIndex())?(true):(false);
          }else if(inset.contains(TAG_INSET_POINT)){
              // The point tag holds integer coordinates that are rebuilt into a DataPoint for
              // comparison.
              DataPoint point=new DataPoint((int[])inset.get(TAG_INSET_POINT).toArray());
              matches=point.Equals(activation.point());
            }
        }

        if(matches){
          if(inset2activations(inset) != (List)(null) && !(inset2activations(inset).contains(activation))){
            inset2activations(inset).add(activation);
          }

          activation.attach(inset,true); return;
        }
        #endregion implementation
      }
      /// <summary> Convenience method to auto-bind insets the correct cell </summary>
      /// <param name="inset">Inset to find the cell for</param>
      /// <return>Cell index for the inset, -1 if a spectator</return>
      public virtual int getCell(DataSet inset) {
        int result;

        if(inset.contains(TAG_CELL_INDEX)){
          result=inset.getIntAt(TAG_CELL_INDEX,0);
        }else if(inset.contains(TAG_INSET_POINT)){
            DataPoint point=new DataPoint((int[])inset.get(TAG_INSET_POINT).toArray());
            Pin pin=viewer.port("#DataPort").pin(inset.getStringAt(TAG_INSET_PIN,0));
            result=viewer.renderSink.getSite(pin,point);
          }else{
            result=-1;
          }

        return result;
      }
      /// <summary> Activation listener static identity so inset life cycle is representative </summary>
      public class InsetActivator : ActivationListener
      {
        /// <summary> Owning graphic insets </summary>
        private GraphicInsets owner;
        public virtual void occurred(ActivationEvent e) {
          #region implementation
          Iterator iterator=owner.insets.iterator();
          while(iterator.hasNext()){
            DataSet dataset=(DataSet)iterator.next();

            // On reset, activations no longer in the event are detached before new ones are bound.
            if(e.isReset() && owner.inset2activations(dataset) != (List)(null)){
              List bound=owner.inset2activations(dataset);
              Viewer.Activation [] activationarray=(Viewer.Activation [])bound.toArray(new Viewer.Activation [0]);

              for(int k=0;k<activationarray.Length;++k){
                Viewer.Activation activation=activationarray[k];

                if(!e.activations().contains(activation)){
                  owner.bind(dataset,false,activation);
                }
              }
            }

            Iterator i=e.activations().iterator();

            while(i.hasNext()){
              Viewer.Activation activation = (Viewer.Activation)i.next();
              owner.bind(dataset,true,activation);
            }
          }
          #endregion implementation
        }
        public InsetActivator(GraphicInsets owner) {
          this.owner=owner;
        }
      }
    }
    #endregion GraphicInsets implementation
    #region Port sinks implementation
    /// <summary> Port listener for {@link #ModelPort} </summary>
    public class ModelPortSink : Portal.Listener {
      private ViewerCore viewer;
      public virtual void connected(Pin pin) {
        DataSet dataset=(DataSet)pin.wire();
        if(dataset==(DataSet)(null)) {return;}

        // The model dataset is completed with the viewer template before it is watched.
        dataset.complete(Viewer.Model.viewerTemplate,Preference.getCompletionTags());
        viewer.model.setDataSet(dataset); viewer.model.relay(viewer.contextFactory);
      }
      public virtual void disconnected(Pin pin) {
        viewer.model.setDataSet(null);
        if(viewer.layout!=(LayoutEngine)(null)){viewer.layout.removeListener(viewer.layoutSink); viewer.layout=(LayoutEngine)(null);}
        // On disconnect, insets are cleared and the renderer is unbound.
        viewer.winman.consultInsets(viewer.contextFactory,null);
        viewer.unbindRenderer();
      }
      public ModelPortSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    /// <summary> Port listener for {@link #InteractorManagerPort} </summary>
    public class InteractorManagerPortSink : Portal.Listener {
      private ViewerCore viewer;
      public virtual void connected(Pin pin) {
        viewer.interactorManager=(InteractorManager)pin.wire();
      }
      public virtual void disconnected(Pin pin) {
        viewer.interactorManager=(InteractorManager)(null);
      }
      public InteractorManagerPortSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    /// <summary> Port listener for {@link #InteractorArbitratorPort} </summary>
    public class InteractorArbitratorPortSink : Portal.Listener {
      private ViewerCore viewer;
      public virtual void connected(Pin pin) {
        viewer.manager().setInteractorArbitrator((InteractorArbitrator)pin.wire());
      }
      public virtual void disconnected(Pin pin) {
        viewer.manager().setInteractorArbitrator(null);
      }
      public InteractorArbitratorPortSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    /// <summary> Listener for the viewer-model's 'ports' </summary>
    public class DataPortSink : Portal.Listener {
      private ViewerCore viewer;
      public virtual void connected(Pin pin) {
        // The pin role is published only for the first data pin and cleared when the last leaves.
        if(pin.port().count()==1 && viewer.currency!=(DataSet)(null)){
          viewer.currency.beginUpdate();
          viewer.currency.setAt(TAG_PIN_ROLE,0,pin.port().role());
          viewer.currency.endUpdate();
        }
      }
      public virtual void disconnected(Pin pin) {
        if(pin.port().count()==0 && viewer.currency!=(DataSet)(null)){
          viewer.currency.beginUpdate();
          viewer.currency.setAt(TAG_PIN_ROLE,0,(Object)(null));
          viewer.currency.endUpdate();
        }

        viewer.pointers.remove(pin);
      }
      public DataPortSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    #endregion Port sinks implementation
    #region Model sinks implementation
    /// <summary> Selects the viewer model datasets the sentry watches </summary>
    public class ModelQualifier : DataDomainSentry.Qualifier {
      public virtual bool belongs(DataSet candidate,DataSet parent) {
        String name=candidate.name();
        bool result;

        if(name.Equals("viewer:Currency")){
          result=true;
        }else if(name.Equals(Viewer.Model.Property.Name)){
          result=true;
        }else if(name.Equals("viewer:Layout")){
          result=true;
        }else if(name.Equals("viewer:InsetSite")){
          result=true;
        }else{
          result=false;
        }

        return result;
      }
      public ModelQualifier() {
      }
    }
    /// <summary> State change listener for the viewer model, consults each changed part once </summary>
    public class ModelSink : StateChangeListener {
      private ViewerCore viewer;
      public virtual void occurred(Object source,StateChangeEvent e) {
        bool rendererDone=false;
        bool propertiesDone=false;
        bool currencyDone=false;
        bool layoutDone=false;
        bool insetsDone=false;

        // Each consult runs at most once per event even if several related tags changed.
        for(int i=0;i<e.size();++i){
          if(e.get(i) is AttributeStateChange){
            int tag=((ContentStateChange)e.get(i)).tag();

            switch(tag){
              case TAG_VIEWER_INDEX:
                viewer.index=viewer.getViewerIndex(viewer.index);
                break;
              case TAG_RENDERER:
                if(!rendererDone){viewer.consultRenderer(); rendererDone=true;}
                break;
              case TAG_PROPERTY_ITEM:
              case TAG_VIEWER:
              case TAG_PROPERTY:
                if(!propertiesDone){viewer.consultProperties(); propertiesDone=true;}
                break;
              case TAG_CURRENCY:
              case TAG_PIN_ROLE:
              case TAG_CELL_INDEX:
              case TAG_CELL_HAS_FOCUS:
                if(!currencyDone){viewer.consultCurrency(); currencyDone=true;}
                break;
              case TAG_LAYOUT:
              case TAG_LAYOUT_OUTLINE:
                if(!layoutDone){viewer.consultLayout(); layoutDone=true;}
                break;
              case TAG_INSET_SITE:
                // Added insets are refreshed, so they take up what their data sets already hold.
                if(!insetsDone){viewer.winman.consultInsets(viewer.contextFactory,viewer.model.getDataSet()); viewer.winman.refreshInsets(); insetsDone=true;}
                break;
            }
          }else if(e.get(i) is AspectStateChange){
            int tag=((ContentStateChange)e.get(i)).tag();

            // A new layout aspect may change both renderer and layout, so both are consulted.
            if(tag==TAG_LAYOUT_ASPECT){
              if(!rendererDone){viewer.consultRenderer(); rendererDone=true;}
              if(!layoutDone){viewer.consultLayout(); layoutDone=true;}
            }
          }
        }
      }
      public ModelSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    #endregion Model sinks implementation
    #region Layout sinks implementation
    /// <summary> Layout resizer which deposits the cell rectangles into the cell map </summary>
    public class CellResizer : LayoutEngine.Resizer {
      private ViewerCore viewer;
      public virtual void resize(LayoutEngine engine,String cell,Rectangle rc) {
        // Rectangles are keyed by cell name; resize later replaces them with panes.
        viewer.cellmap.put(cell,rc);
      }
      public CellResizer(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    /// <summary> Layout change sink, relayouts the viewer </summary>
    public class LayoutSink : LayoutEngine.ChangeListener {
      private ViewerCore viewer;
      public virtual void occurred(LayoutEngine engine) {
        // Any layout change triggers a full reconfiguring resize.
        viewer.resize(true);
      }
      public LayoutSink(ViewerCore viewer) {
        this.viewer=viewer;
      }
    }
    #endregion Layout sinks implementation
  }
}
