/*
 * Drives the colour maps of viewers from one model DataSet connected to the MODEL port. Each
 * Viewer that attaches to this actor gets a ViewerColourMap, which is kept in viewerColourMaps.
 * When the model is connected, or one of its entries with tag 1074221060 changes, every stored
 * viewer is reapplied. Applying reads the active scheme name from the model and looks up a
 * property entry of that name. If the model lacks those colours, it falls back to the schemes held
 * by the shared ColourManager. The DataDomainSentry holds the model and feeds its change events to
 * WhenDataModified.
 */
using System ;

using lornevia.core ;
using lornevia.data.model ;
using lornevia.data ;
using lornevia.imaging.viewer;

using lornevia.application.core ;
using lornevia.application.core.utilities;
using lornevia.application.core.interfaces;
using lornevia.application.services.colourmgr;


namespace lornevia.application.imaging.utilities
{
  /// Aggregation of colour mappings for viewers
  ///
  /// This handles an LorneVia DataSet to modify viewer ColourMaps
  /// This {@link lornevia.core.Actor Actor} only has one {@link lornevia.core.Port Port}
  /// which must be connected to a single DataSet.
  /// One specific virtual DataSet (name==Inherit) can be used to define the inherit flag.
  ///
  /// Each viewer can have its colour adjusted independantly using a DataSet. The viewer
  /// must be connected to the [this] Port
  ///
  public class ColourScheme : PortalImpl, Actor, Attachable
  {
    public const string MODEL = "#Model" ;
    public sealed class Model { }

    public ColourScheme() : base(PORTS)
    {
      sentry = new DataDomainSentry(new ColourScheme.Qualifier(this));
      onModelChanged = new ColourScheme.WhenDataModified(this);
      seeker = new ColourScheme.Search(this);
      modelPortSink = new ColourScheme.WhenModelConnected(this);
      port(MODEL).addListener(modelPortSink);
      logger = Log.getLogger(this);
      viewerColourMaps = new java.util.HashMap();
      sentry.addListener(onModelChanged);
    }

    private static ColourManager manager()
    {
      lock(ColourScheme._manager)
      {
        if (ColourScheme._manager[0] == null)
        { 
          if (ContextBroker.isBound("@Application.ColourManager")) {
            ColourScheme._manager[0] = 
              (ColourManager)ContextBroker.bindToObject("@Application.ColourManager");}
          else {
            ColourScheme._manager[0] = new ColourMgr();}
        }
      }
      return ColourScheme._manager[0];
    }

    private static ColourManager[] _manager = new ColourManager[1];

    /// <summary>
    /// The scheme model needs no completion: every entry it lacks (active, inherit, fusion) has
    /// its default where it is read.
    /// </summary>
    private DataSet complete(DataSet model)
    {
      return model;
    }

    private DataSet active()
    {
      return sentry.getDataSet() == null? (DataSet)null: 
        (DataSet)sentry.getDataSet().traverse(seeker, "#scheme.active");
    }

    /// <summary>
    /// Unlike active and fusion, inherit and current do not check for a missing model. apply only
    /// reaches them after active has returned a scheme, and that needs a model.
    /// </summary>
    private DataSet inherit()
    { 
      return (DataSet)sentry.getDataSet().traverse(seeker, "#scheme.inherit");
    }

    private DataSet fusion()
    { 
      return sentry.getDataSet() == null? (DataSet)null: 
        (DataSet)sentry.getDataSet().traverse(seeker, "#scheme.fusion");
    }

    private DataSet current(string name)
    {
      return (DataSet)sentry.getDataSet().traverse(seeker, name); 
    }

    public virtual DataSet getModel()
    {DataSet result;
      result = port(MODEL).count() <= 0? (DataSet)null: 
        (DataSet)port(MODEL).pin(0).wire();
      return result;
    }

    /// <summary>
    /// Passing the current instance does nothing. Otherwise the old model is disconnected before
    /// the new one is connected, and passing null only disconnects.
    /// </summary>
    public virtual void setModel(DataSet model)
    { 
      DataSet oldTmp = getModel();
      if (oldTmp == model)
      {
      }
      else
      {
        if (oldTmp != null)
          port(MODEL).disconnect(oldTmp);
        if (model != null)
          port(MODEL).connect(model);
      }
    }

    /// <summary>
    /// Only Viewer actors get a colour map. The fusion operations are read from the model once, at
    /// attach time, and the new viewer is coloured straight away.
    /// </summary>
    public virtual void attached(Pin pin)
    {
      Portal portal = pin.port().actor;
      if (portal is Viewer)
      {
        Viewer viewer = (Viewer)portal;
        viewerColourMaps.put(viewer, new ViewerColourMap(viewer, getFusionOperations()));
        add(viewer);
      }
    }

    public virtual void detached(Pin pin)
    {
      Portal portal = pin.port().actor;
      if (portal is Viewer)
      {
        Viewer viewer = (Viewer)portal;
        viewerColourMaps.remove(viewer);
      }
    }

    /// <summary>
    /// Inheritance defaults to true, both when the model has no inherit entry and when that entry
    /// holds no value. The value is compared ignoring case.
    /// </summary>
    private bool inherits()
    {
      DataSet inherit = this.inherit();
      return inherit != null? 
        "true".Equals(inherit.getStringAt(1074221060, 0, "true"), StringComparison.OrdinalIgnoreCase): 
        true;
    }

    private string[] getFusionOperations()
    {
      DataSet fusion = this.fusion();
      // Without a fusion entry, a single default operation is used.
      return fusion != null? (string[])fusion.get(1074221060).toArray(): 
        new string[]{"fusopex"} ;
    }

    private void add(Viewer viewer)
    {
      apply(viewer);
    }

    private void apply()
    {
      java.util.Iterator e = viewerColourMaps.keySet().iterator();
      while (e.hasNext()) apply((Viewer)e.next());
    }

    /// <summary>
    /// The viewer's colours come first from the model's own entry named by the active scheme. The
    /// manager's scheme of the same name is used if that entry is missing and inheritance is on, or
    /// if it is present but has no colours. A missing active entry leaves the viewer untouched. An
    /// empty scheme name, or a lookup that finds nothing, passes an empty list to the viewer's map.
    /// </summary>
    private void apply(Viewer viewer)
    {
      java.util.Map schemes = manager().getSchemes() ;
      string[] colourMap = new System.String[0] ;
      DataSet activeScheme = active();

      if (activeScheme == null)
        return;

      string schemeName = activeScheme.getStringAt(1074221060, 0, "") ;
      if (schemeName.Equals("") == false)
      {
        bool doInherit = false ;
        DataSet scheme = current(schemeName);
        if (scheme == null)
          doInherit = inherits();
        else 
        {
          if (scheme.contains(1074221060))
            colourMap = (string[])scheme.get(1074221060).toArray() ;

          if (colourMap == null || colourMap.Length == 0)
            doInherit = true ;
        }

        if (doInherit && schemes.containsKey(schemeName))
          colourMap = (string[])schemes.get(schemeName) ;

        if (colourMap.Length == 0)
          logger.warning("Could not find colour scheme [" + schemeName + "]") ;
      }

      ViewerColourMap viewerColMap = (ViewerColourMap)viewerColourMaps.get(viewer);
      viewerColMap.setColourMap(colourMap) ;
    }

    private readonly DataSentry sentry;
    private readonly Logger logger;
    private java.util.Map viewerColourMaps;
    private readonly DataEntity.TraverseHandler seeker;
    private StateChangeListener onModelChanged;
    private Portal.Listener modelPortSink;

    private const string ACTIVE = "#scheme.active" ;
    private const string INHERIT = "#scheme.inherit" ;
    private const string FUSION = "#scheme.fusion" ;

    private static readonly Port.Definition[] PORTS =
    {
      new Port.Definition(MODEL, typeof(DataSet), Port.SINGULAR, Port.OPTIONAL)
    };

    public class Qualifier : DataDomainSentry.Qualifier
    {
      private ColourScheme owner;

      /// <summary>
      /// Every dataset is accepted into the sentry's domain.
      /// </summary>
      public virtual bool belongs(DataSet candidate, DataSet parent)
      {
        return true;

      }

      public Qualifier(ColourScheme owner)
      {
        this.owner = owner;
      }
    }

    public class WhenDataModified : StateChangeListener
    {
      private ColourScheme owner;

      /// <summary>
      /// Each attribute change with tag 1074221060 reapplies all viewers, so an event with several
      /// such changes reapplies them several times.
      /// </summary>
      public virtual void occurred(object source, StateChangeEvent e)
      {
        for (int i = 0; i < e.size(); ++i)
        {
          if (e.get(i) is AttributeStateChange)
          {
            AttributeStateChange stateChange = (AttributeStateChange)e.get(i);

            if (stateChange == null)
              continue;

            if (stateChange.tag() == 1074221060)
            {
              owner.apply();
            }
          }
        }
      }

      public WhenDataModified(ColourScheme owner)
      {
        this.owner = owner;
      }
    }

    public class Search : DataEntity.TraverseHandler
    {
      private ColourScheme owner;

      /// <summary>
      /// Matches property entries whose string at tag 1074221056 equals the name passed as relay;
      /// any other entity yields null.
      /// </summary>
      public virtual object handle(DataEntity candidate, object relay, java.util.List path)
      {
        if (candidate.name().Equals(Config.Property))
        {
          string name = ((DataSet)candidate).getStringAt(1074221056, 0, "");
          if (name.Equals(relay))
            return candidate;
        }
        return null;
      }

      public Search(ColourScheme owner)
      {
        this.owner = owner;
      }
    }

    public class WhenModelConnected : Portal.Listener
    {
      private ColourScheme owner;

      public virtual void connected(Pin pin)
      {
        owner.sentry.setDataSet(owner.complete((DataSet)pin.wire()));
        owner.apply();
      }

      /// <summary>
      /// Clearing the dataset does not reapply, so viewers keep the maps they last had.
      /// </summary>
      public virtual void disconnected(Pin pin)
      {
        owner.sentry.setDataSet((DataSet)null);
      }

      public WhenModelConnected(ColourScheme owner)
      {
        this.owner = owner;
      }
    }
  }
}
