/*
 * Abstract base for a portal of viewing controls that listens on four ports (a model data set, a
 * viewer, a map of view-page objects and a worklist) and turns what arrives on them into calls of
 * the abstract refresh methods with a Change kind. Port listeners store each wired object in a
 * field. Scheme models are watched through DataDomainSentry instances whose listeners filter
 * attribute changes before calling refresh. On the viewer side, an interaction scheme and a
 * demographics scheme come in through the viewer's arbitrator and any-port pins. Getters and
 * setters read and write the viewer's renderer, layout and colour-scheme data sets. The worklist's
 * items are kept as an array with a current index that next and previous cycle through.
 */
namespace lornevia.application.ui.viewingcontrols
{
	using System;
	using System.Windows.Forms;
	using com.ms.vjsharp.cor;
	using com.ms.vjsharp.lang;
	using java.util;
	using lornevia.application.core;
	using lornevia.application.core.interfaces;
	using lornevia.application.data;
	using lornevia.application.imaging.interactors;
	using lornevia.application.imaging.utilities;
	using lornevia.c4;
	using lornevia.core;
	using lornevia.data;
	using lornevia.data.model;
	using lornevia.util;

	[JavaInterfaces("1;lornevia/core/Actor;")]
	public abstract partial class ViewingControls : PortalImpl, Actor
	{
		/// <summary>
		/// Names of this portal's own ports as declared in DEFN; MODEL is also read directly by
		/// getModel and setModel.
		/// </summary>
		public const String MODEL = "#ModelPort";
		public const String VIEWER = "#ViewerPort";
		public const String VIEWPAGE_OBJECTS = "#ViewpageObjectsPort";
		/// <summary>
		/// Ports looked up on the connected viewer rather than on this portal; viewerDisconnected
		/// removes the any-port and arbitrator listeners from them.
		/// </summary>
		private const String ANY_PORT = "#Any";
		private const String ARBITRATOR_PORT = "#Arbitrator";
		public const String WORKLIST = "#WorklistPort";
		/// <summary>
		/// The sync scroller's link policies (its model's policy): by registration, by image position
		/// (in-plane only), by viewer (with the slice-location difference).
		/// </summary>
		public const int LINK_REGISTRATION = 0;
		public const int LINK_IMAGE_POSITION = 1;
		public const int LINK_VIEWER = 2;
		/// <summary>
		/// Viewer port whose pin count is inputCount and whose pin names are written into the
		/// renderer's select attribute by setInput.
		/// </summary>
		private const String DATA_PORT = "#DataPort";
		/// <summary>
		/// Attribute tags read and written directly: NAME_TAG and VALUE_TAG on config properties
		/// and on the interaction scheme set, SCHEME_MAP_LIST_TAG on the colour scheme, LAYOUT_TAG
		/// on the layout model, and OPERATION_TAG and SELECT_TAG on the renderer model.
		/// </summary>
		private const int NAME_TAG = 1074221056;
		private const int VALUE_TAG = 1074221060;
		private const int SCHEME_MAP_LIST_TAG = 1074221063;
		private const int LAYOUT_TAG = 1074221073;
		private const int OPERATION_TAG = 1074221569;
		private const int SELECT_TAG = 1074221570;
		private Portal.Listener modelPortSink;
		private Portal.Listener viewerPortSink;
		private Portal.Listener arbitratorPortSink;
		private Portal.Listener anyPortSink;
		/// <summary>
		/// Sentry for the data set wired to the MODEL port; ModelPortListener points it at each
		/// newly connected set and detaches it with null on disconnect.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		/// <summary>
		/// Sentries whose data set is switched at run time with setDataSet, null meaning "watch
		/// nothing"; each keeps the same listener for the portal's whole life.
		/// </summary>
		private DataSentry interactionSchemeSentry;
		private StateChangeListener interactionSchemeSink;
		private DataSentry demographicsSchemeSentry;
		private readonly DataSentry colourSchemeModelSentry;
		private StateChangeListener demographicsSchemeSink;
		private readonly StateChangeListener colourSchemeModelSink;
		private Portal.Listener viewpageObjectsPortSink;
		/// <summary>
		/// Public listener that, once registered with a data source, stops cine on empty content,
		/// refreshes data and reloads the annotation level.
		/// </summary>
		public DataSource.ChangeListener dataSourceChange;
		/// <summary>
		/// One model, one viewer, one map of the view page's objects and one worklist.
		/// </summary>
		private static readonly Port.Definition[] DEFN = new Port.Definition[] {
			new Port.Definition( MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType( typeof( DataSet))}),
			new Port.Definition( VIEWER, true, 1, new java.lang.Class[] { java.lang.Class.FromType( typeof( lornevia.imaging.viewer.Viewer))}),
			new Port.Definition( VIEWPAGE_OBJECTS, true, 1, new java.lang.Class[] { java.lang.Class.FromType( typeof( Map))}),
			new Port.Definition( WORKLIST, true, 1, new java.lang.Class[] { java.lang.Class.FromType( typeof( Worklist))})};
		private static DataSet fusionGraft;
		/// <summary>
		/// Key under which the view-page objects map holds the CineControlCore.
		/// </summary>
		const System.String VIEWPAGE_OBJECTS_CINECONTROLCORE = "CineControlCore";
		/// <summary>
		/// Holds the current viewer; getViewer returns null through it while no viewer is
		/// connected.
		/// </summary>
		private ViewerInfo viewerInfo;
		private DataView currentDataView = null;
		private InteractionScheme interactionScheme = null;
		/// <summary>
		/// Name of the arbitrator pin that last delivered an interaction scheme; getGroupScheme and
		/// updateUiNeeded use it to pick the group.
		/// </summary>
		private String viewerPinName = null;
		private Map viewpageObjectMap = null;
		private CineControlCore cineCore = null;
		private DemographicsScheme demographicsScheme = null;
		private List demographicsUpdateList = new ArrayList();
		private VolumePanRotateController panrotateController = new VolumePanRotateController();
		private Worklist worklistObject = null;
		/// <summary>
		/// Item array taken from the worklist model, the index into it and the last granularity
		/// seen, which starts as "all" to match the default read in worklistGranularityChanged.
		/// </summary>
		private String[] worklist = null;
		private int currentWorkItem = 0;
		private String worklistGranularity = "all";
		private Portal.Listener worklistPortSink;
		private readonly StateChangeListener worklistControlModelSink;

		/// <summary>
		/// Implemented by subclasses to update the UI for one kind of change; the two-argument form
		/// carries a name, such as a demographics level or an interactor name.
		/// </summary>
		public abstract void refresh( Change content);

		public abstract void refresh( Change content, String name);

		/// <summary>
		/// Every listener object is created before any is added, so a port or sentry never holds a
		/// null listener. The scheme sentries start with no data set and are pointed at models only
		/// when schemes arrive.
		/// </summary>
		public ViewingControls ( Portal owner) : base( owner, DEFN)
		{
			modelPortSink = new ModelPortListener( this);
			viewerPortSink = new ViewerPortListener( this);
			model = new DataDomainSentry( new ModelQualifier());
			modelSink = new ModelChangeListener( this);
			colourSchemeModelSentry = new DataDomainSentry( new ColourSchemeQualifier());
			colourSchemeModelSink = new ColourSchemeChangeListener( this);
			arbitratorPortSink = new ArbitratorPortListener( this);
			interactionSchemeSentry = new DataDomainSentry( new InteractionSchemeQualifier());
			interactionSchemeSink = new InteractionSchemeChangeListener( this);
			anyPortSink = new AnyPortListener( this);
			demographicsSchemeSentry = new DataDomainSentry( new DemographicsSchemeQualifier());
			demographicsSchemeSink = new DemographicsSchemeChangeListener( this);
			viewpageObjectsPortSink = new ViewpageObjectsPortListener( this);
			worklistPortSink = new WorklistPortListener( this);
			worklistControlModelSink = new WorklistModelChangeListener( this);
			dataSourceChange = new DataSourceChangeListener( this);
			// Initialize viewerInfo
			viewerInfo = new ViewerInfo(null);
			// viewerInfo is created above first, since getViewer, used by the port listeners,
			// reads through it.
			port( MODEL).addListener( modelPortSink);
			port( VIEWER).addListener( viewerPortSink);
			port( VIEWPAGE_OBJECTS).addListener( viewpageObjectsPortSink);
			// Set up the worklist listener
			port( WORKLIST).addListener( worklistPortSink);
			// Handle changes in the model
			model.addListener( modelSink);
			colourSchemeModelSentry.addListener( colourSchemeModelSink);
			demographicsSchemeSentry.addListener( demographicsSchemeSink);
			interactionSchemeSentry.addListener( interactionSchemeSink);
			ViewingControls.Infoset.init();
		}

		/// <summary>
		/// Besides storing the map, hands it to the pan-rotate controller and looks up the cine
		/// core under VIEWPAGE_OBJECTS_CINECONTROLCORE. The cine model is bound to the viewer only
		/// when one is connected; a null map or a map without that key leaves cineCore null.
		/// </summary>
		private void objectsMapConnected( Map newMap)
		{
			viewpageObjectMap = newMap;
			panrotateController.setViewpageObjectMap( newMap);
			// CineControl
			if (viewpageObjectMap != null && viewpageObjectMap.containsKey( VIEWPAGE_OBJECTS_CINECONTROLCORE))
			{
				cineCore = ( CineControlCore) viewpageObjectMap.get( VIEWPAGE_OBJECTS_CINECONTROLCORE);
				if (getCineCore() != null && getViewer() != null)
					cineCore.setCineModel( getViewer());
			}
			else
				cineCore = null;
			refresh( Change.ViewingObjects);
		}

		private void objectsMapDisconnected()
		{
			// Only the map reference is cleared here before the refresh.
			viewpageObjectMap = null;
			refresh( Change.ViewingObjects);
		}

		/**
		 * Get the map containing the default ViewingObjects.
		 * 
		 * To enable the Cine control, make sure to add an entry with key=CineControlCore value=the CineControlCore. 
		 */
		public virtual Map getViewpageObjects()
		{
			return viewpageObjectMap;
		}

		/// <summary>
		/// Rebuilds the item array from the worklist attribute, resets the index to 0 and writes
		/// the first item back as the current work item. If the attribute is absent the old array
		/// and index stay; an empty list gives an empty array and nothing is written. Needs
		/// worklistObject to be connected.
		/// </summary>
		public virtual void worklistChanged()
		{
			DataSet worklistModel = worklistObject.getModel();
			DataAttribute items = worklistModel.get( Worklist.Model.worklist);
			if (items != null)
			{
				worklist = ( String[]) items.toArray( new String[ 0]);
				currentWorkItem = 0;
				if (worklist.Length > 0)
				{
					String item = worklist[ currentWorkItem];
					worklistModel.setAt( Worklist.Model.currentWorkItem, 0, item);
				}
			}
		}

		public virtual void worklistGranularityChanged()
		{
			DataSet worklistModel = worklistObject.getModel();
			// Missing granularity reads as "all". The comparison ignores case, so "ALL" after
			// "all" causes no refresh.
			String granularity = worklistModel.getStringAt( Worklist.Model.granularity, 0, "all");
			if (!StringImpl.equalsIgnoreCase( granularity, worklistGranularity))
			{
				worklistGranularity = granularity;
				refresh( Change.WorklistGranularity);
			}
		}

		/// <summary>
		/// Empty hook called by WorklistModelChangeListener when the current work item changes,
		/// including the write made by worklistChanged.
		/// </summary>
		public virtual void currentWorkItemChanged()
		{
		}

		public virtual String getWorklistGranularity()
		{
			return worklistGranularity;
		}

		/// <summary>
		/// Wraps forward: with three items the index goes 2 to 3, which resets to 0. Requires a
		/// connected worklist with at least one item; the chosen item is written to the worklist
		/// model.
		/// </summary>
		public virtual void nextWorkItem()
		{
			currentWorkItem++;
			if (currentWorkItem >= worklist.Length)
				currentWorkItem = 0;
			String item = worklist[ currentWorkItem];
			worklistObject.getModel().setAt( Worklist.Model.currentWorkItem, 0, item);
		}

		/// <summary>
		/// Wraps backward: with three items the index goes 0 to -1, which becomes 2. Same
		/// precondition as nextWorkItem.
		/// </summary>
		public virtual void previousWorkItem()
		{
			currentWorkItem--;
			if (currentWorkItem < 0)
				currentWorkItem = worklist.Length - 1;
			String item = worklist[ currentWorkItem];
			worklistObject.getModel().setAt( Worklist.Model.currentWorkItem, 0, item);
		}

		/// <summary>
		/// The listeners are removed from the viewer's ports before setViewer(null), since
		/// getViewer still has to return the old viewer here. All three scheme sentries are then
		/// detached and a full refresh is sent.
		/// </summary>
		private void viewerDisconnected()
		{
			getViewer().port( ANY_PORT).removeListener( anyPortSink);
			getViewer().port( ARBITRATOR_PORT).removeListener( arbitratorPortSink);
			viewerInfo.setViewer(null);
			colourSchemeModelSentry.setDataSet( null);
			demographicsSchemeSentry.setDataSet( null);
			interactionSchemeSentry.setDataSet( null);
			refresh( Change.All);
		}

		/// <summary>
		/// Attribute tags for the portal's own model, resolved by name through Infoset, plus the
		/// base data set that template copies from.
		/// </summary>
		public sealed class Model
		{
			public static readonly int resetDemographicsLevel = ViewingControls.Infoset.tag( "resetDemographicsLevel");
			public static readonly int hideControls = ViewingControls.Infoset.tag( "hide");
			public static readonly int disableControls = ViewingControls.Infoset.tag( "disable");
			static readonly DataSet of = new DataSet(lornevia.core.ContextBroker.infospace().nullDataSet);

			/// <summary>
			/// Returns of.copy() on each call; ModelPortListener completes every connected model
			/// against it.
			/// </summary>
			public static DataSet template()
			{
				return ( ( DataSet) of.copy());
			}
		}

		/// <summary>
		/// Handles the MODEL port: a connected data set is completed against the template and
		/// watched by the model sentry. Disable and Hide are refreshed at once when those
		/// attributes already exist. A null wire is ignored.
		/// </summary>
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		class ModelPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				DataSet model = ( DataSet) pin.wire();
				if (model == null)
					return ;
				model.complete( ViewingControls.Model.template());
				owner.model.setDataSet( model);
				// trigger event manually as no attribute change event will be triggered on connect
				if (model.contains( ViewingControls.Model.disableControls))
					owner.refresh( Change.Disable);
				if (model.contains( ViewingControls.Model.hideControls))
					owner.refresh( Change.Hide);
			}

			public virtual void disconnected( Pin pin)
			{
				// Only detaches the sentry; no refresh is sent on disconnect.
				owner.model.setDataSet( null);
			}

			public ModelPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Forwards viewer connect and disconnect to the owner's viewerConnected and
		/// viewerDisconnected.
		/// </summary>
		class ViewerPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				owner.viewerConnected( ( lornevia.imaging.viewer.Viewer) pin.wire());
			}

			public virtual void disconnected( Pin pin)
			{
				owner.viewerDisconnected();
			}

			public ViewerPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Accepts every candidate; the colour, interaction and demographics qualifiers below
		/// behave the same way.
		/// </summary>
		class ModelQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs( DataSet candidate, DataSet parent)
			{
				return ( true);
			}
		}

		/// <summary>
		/// Walks every entry of the event and refreshes only for attribute changes whose tag is
		/// disableControls or hideControls. Each matching entry gives its own refresh, so two such
		/// entries in one event refresh twice.
		/// </summary>
		class ModelChangeListener : StateChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get( i) is AttributeStateChange)
					{
						int tag = ( ( AttributeStateChange) e.get( i)).tag();
						if (tag == ViewingControls.Model.disableControls)
							owner.refresh( Change.Disable);
						else if (tag == ViewingControls.Model.hideControls)
							owner.refresh( Change.Hide);
					}
				}
			}

			public ModelChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		class ColourSchemeQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs( DataSet candidate, DataSet parent)
			{
				return ( true);
			}
		}

		/// <summary>
		/// Refreshes ColourScheme for any event from the colour-scheme sentry, without looking at
		/// its entries.
		/// </summary>
		class ColourSchemeChangeListener : StateChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( Object source, StateChangeEvent e)
			{
				owner.refresh( Change.ColourScheme);
			}

			public ColourSchemeChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Takes only InteractionScheme wires. It records the scheme and the pin name, then
		/// re-targets the sentry and refreshes only when the scheme object changed or the new pin
		/// maps to a different group. updateUiNeeded runs after the new scheme is stored, so the
		/// group check asks the new scheme; when the scheme object changed it is not called at all.
		/// </summary>
		class ArbitratorPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				if (pin.wire() != null && pin.wire() is InteractionScheme)
				{
					InteractionScheme oldScheme = owner.interactionScheme;
					owner.interactionScheme = ( InteractionScheme) pin.wire();
					String oldViewerPinName = owner.viewerPinName;
					owner.viewerPinName = pin.name();
					if (owner.interactionScheme != oldScheme || owner.updateUiNeeded( owner.viewerPinName, oldViewerPinName))
					{
						DataSet schemeModel = null;
						if (owner.interactionScheme != null)
							schemeModel = owner.interactionScheme.getModel();
						owner.interactionSchemeSentry.setDataSet( schemeModel);
						owner.refresh( Change.InteractionScheme);
					}
				}
			}

			public virtual void disconnected( Pin pin)
			{
				// Only a disconnect of the scheme currently held clears it; other pins'
				// disconnects are ignored. No refresh follows.
				if (pin.wire() != null && pin.wire() == owner.interactionScheme)
				{
					owner.interactionScheme = null;
					owner.interactionSchemeSentry.setDataSet( null);
				}
			}

			public ArbitratorPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		class InteractionSchemeQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs( DataSet dataset, DataSet parent)
			{
				return ( true);
			}
		}

		/// <summary>
		/// Watches the viewer's any-port for a DemographicsScheme, stores it, points the
		/// demographics sentry at its model and refreshes; other wire types are ignored.
		/// </summary>
		class AnyPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				if (pin.wire() != null && pin.wire() is DemographicsScheme)
				{
					owner.demographicsScheme = ( DemographicsScheme) pin.wire();
					owner.demographicsSchemeSentry.setDataSet( owner.demographicsScheme.getModel());
					owner.refresh( Change.DemographicsScheme);
				}
			}

			public virtual void disconnected( Pin pin)
			{
				// Clears the scheme only when the departing wire is the one held, mirroring the
				// arbitrator listener.
				if (pin.wire() != null && pin.wire() == owner.demographicsScheme)
				{
					owner.demographicsScheme = null;
					owner.demographicsSchemeSentry.setDataSet( null);
				}
			}

			public AnyPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		class DemographicsSchemeQualifier : DataDomainSentry.Qualifier
		{
			public virtual bool belongs( DataSet dataset, DataSet parent)
			{
				return ( true);
			}
		}

		/// <summary>
		/// Ignores events not raised by a DataDomainSentry and reads the new value from that
		/// sentry's origin. When the context attribute changes to a non-empty level it refreshes
		/// DemographicsLevel with that level; an empty value is skipped.
		/// </summary>
		class DemographicsSchemeChangeListener : StateChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( Object source, StateChangeEvent @event)
			{
				if (!(source is DataDomainSentry))
					return ;
				DataSet set = ( ( DataDomainSentry) source).origin();
				for (int i = 0; i < @event.size(); ++i)
				{
					StateChange entry = @event.get( i);
					if (entry is AttributeStateChange)
					{
						int tag = ( ( AttributeStateChange) entry).tag();
						if (tag == DemographicsScheme.Model.DemographicsSchemeAttribute.context)
						{
							String level = set.getStringAt( tag, 0, "");
							if (level.Length > 0)
								owner.refresh( Change.DemographicsLevel, level);
						}
					}
				}
			}

			public DemographicsSchemeChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// A null wire on connect is ignored, while disconnect always clears the stored map.
		/// </summary>
		class ViewpageObjectsPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				if (pin.wire() != null)
					owner.objectsMapConnected( ( Map) pin.wire());
			}

			public virtual void disconnected( Pin pin)
			{
				owner.objectsMapDisconnected();
			}

			public ViewpageObjectsPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		class WorklistPortListener : Portal.Listener
		{
			private ViewingControls owner;
			public virtual void connected( Pin pin)
			{
				if (pin.wire() != null && pin.wire() is Worklist)
				{
					// The listener is added before worklistChanged runs, so the current-item write
					// made there reaches WorklistModelChangeListener.
					owner.worklistObject = ( Worklist) pin.wire();
					owner.worklistObject.getModel().addListener( owner.worklistControlModelSink);
					owner.worklistChanged();
				}
			}

			public virtual void disconnected( Pin pin)
			{
				// Unsubscribes from the departing worklist's model and resets items and index; the
				// last granularity is kept.
				owner.worklistObject.getModel().removeListener( owner.worklistControlModelSink);
				owner.worklistObject = null;
				owner.worklist = null;
				owner.currentWorkItem = 0;
			}

			public WorklistPortListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Dispatches each attribute change in the worklist model by tag to the matching owner
		/// method; other tags and non-attribute entries are skipped.
		/// </summary>
		class WorklistModelChangeListener : StateChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( Object source, StateChangeEvent e)
			{
				for (int i = 0; i < e.size(); i++)
				{
					if (e.get( i) is AttributeStateChange)
					{
						AttributeStateChange change = ( AttributeStateChange) e.get( i);
						if (change.tag() == Worklist.Model.worklist)
							owner.worklistChanged();
						else if (change.tag() == Worklist.Model.granularity)
							owner.worklistGranularityChanged();
						else if (change.tag() == Worklist.Model.currentWorkItem)
							owner.currentWorkItemChanged();
					}
				}
			}

			public WorklistModelChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		/// <summary>
		/// Cine is stopped before the Data refresh when the current view holds no content. After
		/// the refresh the annotation level is reloaded only if the view has content, so an empty
		/// view keeps its level.
		/// </summary>
		class DataSourceChangeListener : DataSource.ChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( DataSource sender, DataSource.ChangeEvent e)
			{
				if (owner.currentDataView != null && owner.currentDataView.content().size() == 0 && owner.cineCore != null)
					owner.cineCore.stopCine();
				owner.refresh( Change.Data);
				if (owner.currentDataView != null && owner.currentDataView.content().size() > 0)
					owner.loadDemographicsLevelFromUserPref();
			}

			/// <summary>
			/// Node-level notifications are accepted and ignored.
			/// </summary>
			public virtual void occurred( DataSource sender, DataNode node)
			{
			}

			public DataSourceChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		public virtual lornevia.application.imaging.utilities.ViewerInfo getViewerInfo()
		{
			ViewerInfo returnViewerInfo = viewerInfo;
			return ( returnViewerInfo);
		}

		/// <summary>
		/// Null while no viewer is connected; the model getters below depend on this.
		/// </summary>
		public virtual lornevia.imaging.viewer.Viewer getViewer()
		{
			return ( viewerInfo.getViewer());
		}

		private DataSet getViewerModel()
		{
			if (getViewer() != null)
				return (getViewer().getModel());
			else
				return ( null);
		}

		/// <summary>
		/// Takes the first result of selecting viewer:Renderer under the viewer model, or null
		/// without a viewer; getLayoutModel does the same for viewer:Layout.
		/// </summary>
		private DataSet getRendererModel()
		{
			if (getViewerModel() != null)
				return ( ( DataSet) getViewerModel().select( ".//viewer:Renderer")[ 0]);
			else
				return ( null);
		}

		public virtual DataSet getLayoutModel()
		{
			if (getViewerModel() != null)
				return ( ( DataSet) getViewerModel().select( ".//viewer:Layout")[ 0]);
			else
				return ( null);
		}

		private DataSet getColourSchemeModel()
		{
			return colourSchemeModelSentry.getDataSet();
		}

		/// <summary>
		/// Reads the wire of the MODEL port's first pin rather than the sentry, so it reflects what
		/// is actually connected; null when the port has no pins.
		/// </summary>
		public override DataSet getModel()
		{
			Port modelPort = port( MODEL);
			return ( modelPort.count() == 0 ? null : ( DataSet) modelPort.pin( 0).wire());
		}

		/**
		 * @param model
		 * 		the model to connect
		 */
		public override void setModel( DataSet model)
		{
			// Passing the model already connected does nothing. Otherwise the old one is
			// disconnected before the new one is connected, and null only disconnects. The port
			// listeners then move the model sentry.
			DataSet currentModel = getModel();
			if (currentModel == model)
				return ;
			if (currentModel != null)
				port( MODEL).disconnect( currentModel);
			if (model != null)
				port( MODEL).connect( model);
		}

		public virtual InteractionScheme getInteractionScheme()
		{
			return interactionScheme;
		}

		public virtual lornevia.application.imaging.interactors.InteractionScheme.Group getGroupScheme()
		{
			// Needs an interaction scheme to be present; the group is picked by the arbitrator pin
			// name stored when it connected.
			InteractionScheme.Group returnGroup = interactionScheme.getGroupScheme( viewerPinName);
			return ( returnGroup);
		}

		public virtual bool updateUiNeeded( String viewerPinName, String oldViewerPinName)
		{
			// Names equal apart from case never need an update, for example "Left" and "left".
			// Otherwise the current scheme decides whether the two pins belong to different
			// groups.
			if (StringImpl.equalsIgnoreCase( viewerPinName, oldViewerPinName))
				return ( false);
			return interactionScheme.isGroupDifferent( viewerPinName, oldViewerPinName);
		}

		/// <summary>
		/// Refreshes CurrentInteractor when the scheme's current attribute changes. When enableUI
		/// changes it reads the name from the sentry's origin and refreshes InteractorAvailability
		/// with it, skipping an empty name.
		/// </summary>
		class InteractionSchemeChangeListener : StateChangeListener
		{
			private ViewingControls owner;
			public virtual void occurred( Object source, StateChangeEvent @event)
			{
				if (!(source is DataDomainSentry))
					return ;
				DataDomainSentry pSentry = ( DataDomainSentry) source;
				DataSet set = pSentry.origin();
				for (int i = 0; i < @event.size(); ++i)
				{
					StateChange entry = @event.get( i);
					if (entry is AttributeStateChange)
					{
						int tag = ( ( AttributeStateChange) entry).tag();
						if (tag == InteractionScheme.Model.current)
						{
							owner.refresh( Change.CurrentInteractor);
						}
						else
						if (tag == InteractionScheme.Model.enableUI)
						{
							String attributeValue = set.getStringAt( NAME_TAG, 0, "");
							if (attributeValue.Length > 0)
								owner.refresh( Change.InteractorAvailability, attributeValue);
						}
					}
				}
			}

			public InteractionSchemeChangeListener( ViewingControls owner)
			{
				this.owner = owner;
			}
		}

		public virtual CineControlCore getCineCore()
		{
			return cineCore;
		}

		public virtual String[] getDemographics()
		{
			// The demographics getters return null while no demographics scheme is connected; the
			// name/context lookups also return null for a null argument.
			return ( demographicsScheme == null ? null : demographicsScheme.getDemographics());
		}

		public virtual String[] getDemographicNames()
		{
			return ( demographicsScheme == null ? null : demographicsScheme.getDemographicNames());
		}

		public virtual System.String getDemographicName( System.String context)
		{
			if (demographicsScheme == null || context == null)
				return ( null);
			return demographicsScheme.getDemographicName( context);
		}

		public virtual System.String getDemographicContext( System.String name)
		{
			if (demographicsScheme == null || name == null)
				return ( null);
			return demographicsScheme.getDemographicContext( name);
		}

		public virtual System.String getDemographicsContext()
		{
			return ( demographicsScheme == null ? null : demographicsScheme.getCurrentContext());
		}

		/**
		 * change the context from the requesting application
		 * @param bForced
		 * 		toggle regardless of the old level
		 */
		public virtual void changeDemographicsLevel( System.String demoLevel, bool bForced)
		{
			// Guards in order: an empty or null level is ignored; the same level as now is ignored
			// unless forced; and without a scheme model nothing, not even the preference, is
			// written. For example, with context "Basic", a request for "Basic" returns early
			// unless bForced is true, and then it is saved and refreshed again.
			if (demoLevel == null || demoLevel.Length == 0)
				return ;
			String oldContext = getDemographicsContext();
			if (!bForced && oldContext != null && oldContext.Equals( demoLevel))
				return ;
			if (demographicsScheme == null || demographicsScheme.getModel() == null)
				return ;
			// keep the annotation level when switching from one image to another
			Preference.setString( java.lang.Class.FromType( typeof(Root)), "AnnotLevel", demoLevel);
			demographicsScheme.getModel().set( DemographicsScheme.Model.DemographicsSchemeAttribute.context, demoLevel);
			refresh( Change.DemographicsLevel, demoLevel);
		}

		/**
		 * Load the saved the demographics level from the user preferences.
		 * If there's no saved the demographics level from the user preferences
		 * or the user preferences are set to revert to the default annotation level set demographics accordingly
		 */
		public virtual void loadDemographicsLevelFromUserPref()
		{
			// determine if we should reset the annotation level to the saved level
			// sometimes control is changed and we dont want to duplicate an overlay
			if (getResetDemographicsLevel())
			{
				String savedAnnotLevel = getSavedDemographicsLevelFromUserPref();
				if (savedAnnotLevel.Equals( "") && demographicsScheme != null && demographicsScheme.getModel() != null)
					savedAnnotLevel = demographicsScheme.getModel().getStringAt( DemographicsScheme.Model.DemographicsSchemeAttribute.context
						, 0, "Basic");
				changeDemographicsLevel( savedAnnotLevel, true);
			}
		}

		public virtual String getSavedDemographicsLevelFromUserPref()
		{
			// Reads the same "AnnotLevel" preference, keyed by the Root class, that
			// changeDemographicsLevel writes; "" when it has never been saved.
			return Preference.getString( java.lang.Class.FromType( typeof(Root)), "AnnotLevel", "");
		}

		public virtual bool getResetDemographicsLevel()
		{
			// With no model or no attribute the answer is true. The value is lower-cased before
			// comparing, so "TRUE" gives true and "yes" gives false.
			DataSet resetModel = getModel();
			String includeAnnotAnimation = resetModel == null ? "true" : resetModel.getStringAt( Model.resetDemographicsLevel, 0, "true");
			return includeAnnotAnimation.ToLower().Equals("true");
		}

		public virtual String[] getDisabledControls()
		{
			// Needs a connected model; returns null when the disableControls attribute is absent.
			// getHiddenControls follows the same pattern for hideControls.
			String[] disabledList = null;
			if (getModel().contains( Model.disableControls))
				disabledList = ( String[]) getModel().get( Model.disableControls).toArray();
			return disabledList;
		}

		public virtual String[] getHiddenControls()
		{
			String[] hideList = null;
			if (getModel().contains( Model.hideControls))
				hideList = ( String[]) getModel().get( Model.hideControls).toArray();
			return hideList;
		}

		/// <summary>
		/// Loads this portal's attribute definitions from ViewingControlsInfoset.xml under the
		/// "viewingcontrols" prefix. tag then maps an attribute name to its numeric tag, as Model's
		/// fields do.
		/// </summary>
		public sealed class Infoset
		{
			public static readonly lornevia.data.model.Infoset instance = lornevia.data.xml.XmlInfoset.load(klass(), prefix(), "ViewingControlsInfoset.xml");

			public static String prefix()
			{
				return ( "viewingcontrols");
			}

			public static void init()
			{
			}

			static java.lang.Class klass()
			{
				return ( java.lang.Class.FromType( typeof(ViewingControls.Infoset)));
			}

			public static int tag( String name)
			{
				return ( Infoset.instance.getAttributeDefinition( name).getTag());
			}

		}

		/// <summary>
		/// Codes used by getInput and setInput: 0 first input alone, 1 second input alone, 2 "RG"
		/// fusion, 3 "ColorBlend" fusion.
		/// </summary>
		public class Fusion
		{
			public const int Primary = 0;
			public const int Secondary = 1;
			public const int Fusion_RG = 2;
			public const int Fusion_ColorBlend = 3;
		}

		/// <summary>
		/// Kinds of change passed to refresh, numbered 0 to 13.
		/// </summary>
		public sealed class Change : IntEnum
		{
			public static readonly Change All = new Change("All", 0);
			public static readonly Change InteractionScheme = new Change("InteractionScheme", 1);
			public static readonly Change ColourScheme = new Change("ColourScheme", 2);
			public static readonly Change InteractorAvailability = new Change("InteractorAvailability", 3);
			public static readonly Change CurrentInteractor = new Change("CurrentInteractor", 4);
			public static readonly Change DemographicsScheme = new Change("DemographicsScheme", 5);
			public static readonly Change DemographicsLevel = new Change("DemographicsLevel", 6);
			public static readonly Change ViewingObjects = new Change("ViewingObjects", 7);
			public static readonly Change WorklistGranularity = new Change("WorklistGranularity", 8);
			public static readonly Change Input = new Change("Input", 9);
			public static readonly Change Data = new Change("Data", 10);
			public static readonly Change Layout = new Change("Layout", 11);
			public static readonly Change Disable = new Change("Disable", 12);
			public static readonly Change Hide = new Change("Hide", 13);

			private Change( String name, int value) : base( name, value)
			{
			}
		}

		/// <summary>
		/// Derives the input code from the renderer model. Two selected names with operation "RG"
		/// give 2, and with "ColorBlend" give 3. One selected name equal to the second data pin's
		/// name, with at least two inputs, gives 1. Any other case gives 0, as does a missing
		/// renderer model or select attribute.
		/// </summary>
		public virtual int getInput()
		{
			DataSet viewerModel = getRendererModel();
			if (viewerModel != null)
			{
				DataAttribute inputAttribute = viewerModel.get( SELECT_TAG);
				if (inputAttribute != null)
				{
					int n;
					String[] inputs = ( String[]) inputAttribute.toArray( new String[ 0]);
					if (inputs.Length > 1 && viewerModel.getStringAt( OPERATION_TAG, 0, "").Equals( "RG"))
						n = 2;
					else if (inputs.Length > 1 && viewerModel.getStringAt( OPERATION_TAG, 0, "").Equals( "ColorBlend"))
						n = 3;
					else if (inputs.Length == 1 && inputCount() > 1 && inputs[ 0].Equals( 
							getViewer().port( DATA_PORT).pin( 1).name()))
						n = 1;
					else n = 0;
					return ( n);
				}
			}
			return 0;
		}

		/**
		 * @param input
		 * 		the input to set
		 */
		public virtual void setInput( int input)
		{
			// Setting the current code is a no-op. Codes 0 and 1 clear the operation and select
			// one pin, falling back to pin 0 and then to "" when fewer pins exist. Any other code
			// with two or more inputs selects both pins, and only 2 gives "RG", so 3 or 7 gives
			// "ColorBlend".
			if (getInput() == input)
				return ;
			DataSet viewerModel = getRendererModel();
			if (viewerModel != null)
			{
				if (input == 0)
				{
					viewerModel.setAt( OPERATION_TAG, 0, "");
					if (inputCount() > 0)
						viewerModel.set( SELECT_TAG, new String[] {getViewer().port( DATA_PORT).pin( 0).name()});
					else
						viewerModel.set( SELECT_TAG, new String[] {""});
				}
				else if (input == 1)
				{
					viewerModel.setAt( OPERATION_TAG, 0, "");
					if (inputCount() > 1)
						viewerModel.set( SELECT_TAG, new String[] {getViewer().port( DATA_PORT).pin( 1).name()});
					else if (inputCount() > 0)
						viewerModel.set( SELECT_TAG, new String[] {getViewer().port( DATA_PORT).pin( 0).name()});
					else
						viewerModel.set( SELECT_TAG, new String[] {""});
				}
				else if (inputCount() > 1)
				{
					viewerModel.setAt( OPERATION_TAG, 0, input == 2 ? "RG" : "ColorBlend");
					viewerModel.set( SELECT_TAG, new String[] {getViewer().port( DATA_PORT).pin( 0).name(), getViewer().port( DATA_PORT).pin( 1).name()});
				}
				else
				{
					// A fusion code with fewer than two inputs falls back to the primary
					// selection. The Input refresh below is sent even when no renderer model
					// exists.
					viewerModel.setAt( OPERATION_TAG, 0, "");
					if (inputCount() > 0)
						viewerModel.set( SELECT_TAG, new String[] {getViewer().port( DATA_PORT).pin( 0).name()});
					else
						viewerModel.set( SELECT_TAG, new String[] {""});
				}
			}
			refresh( Change.Input);
		}

		/// <summary>
		/// Counts pins on the viewer's data port; 0 without a viewer.
		/// </summary>
		public virtual int inputCount()
		{
			if (getViewer() != null)
				return ( getViewer().port( DATA_PORT).count());
			return 0;
		}

		public virtual String[] getLayouts()
		{
			return ( new String[] {"1x1", "1x2", "1x3", "1x4", "2x1", "2x2", "3x1", "3x3", "4x1", "4x4", "5x5"});
		}

		/// <summary>
		/// The layout is stored as grid plus "/" plus a number, and only the part before the first
		/// "/" is returned: "2x2/0" gives "2x2". Returns "" when unset or when there is no layout
		/// model.
		/// </summary>
		public virtual String getLayout()
		{
			DataSet layoutModel = getLayoutModel();
			if (layoutModel != null)
			{
				String layout = layoutModel.getStringAt( LAYOUT_TAG, 0, "");
				if (!layout.Equals( ""))
					return ( layout.Substring( 0, layout.IndexOf( '/')));
			}
			return ( "");
		}

		public virtual bool layoutChangeAllowed()
		{
			// False without a viewer. Otherwise allowed unless the viewer model's fixedLayout
			// reads "true" in any case.
			return ( getViewerModel() == null ? false : !getViewerModel().getStringAt( DataDictionary.Attributes.fixedLayout, 0, "false").ToLower().Equals("true"));
		}

		/**
		 * @param layout
		 * 		the layout to set
		 */
		public virtual void setLayout( String layout)
		{
			// Stores the grid with "/0" appended, so "1x2" is written as "1x2/0" and getLayout
			// reads it back as "1x2". Null or empty layouts and a missing layout model write
			// nothing, but Layout is still refreshed.
			if (getLayout().Equals( layout))
				return ;
			DataSet layoutModel = getLayoutModel();
			if (layoutModel != null && layout != null && !layout.Equals( ""))
				layoutModel.setAt( LAYOUT_TAG, 0, layout + "/0");
			refresh( Change.Layout);
		}

		/// <summary>
		/// Collects map names from the scheme's list and skips the three "#scheme." control
		/// entries. An inherit entry whose value is "false" stops the colour manager's schemes from
		/// being appended. Listed names are added as they come, while manager names are added only
		/// if not already present. For example, list [Hot, Grey] plus manager {Grey, Bone} gives
		/// Hot, Grey, Bone. With no scheme the result is empty.
		/// </summary>
		public virtual String[] getColourMaps()
		{
			List maps = new ArrayList();
			DataSet scheme = getColourSchemeModel();
			if (scheme != null)
			{
				bool allowNone = true;
				SequenceAttribute maplist = ( SequenceAttribute) scheme.get( SCHEME_MAP_LIST_TAG);
				if (maplist != null)
				{
					int i = 0;
					for (; i < maplist.size(); ++i)
					{
						DataSet map = maplist.get( i);
						String mapName = map.getStringAt( NAME_TAG, 0, "");
						if (mapName.Equals( "#scheme.inherit"))
						{
							if (map.getStringAt( VALUE_TAG, 0, "true").Equals( "false"))
								allowNone = false;
							continue;
						}
						else
						if (mapName.Equals( "#scheme.active"))
							continue;
						else
						if (mapName.Equals( "#scheme.fusion"))
							continue;
						maps.add( mapName);
					}
				}
				if (allowNone)
				{
					// The manager is looked up by name through ContextBroker; if none is bound,
					// only the listed names are returned.
					ColourManager manager = ( ColourManager) ContextBroker.bindToObject( "@Application.ColourManager");
					if (manager != null)
					{
						Map schemes = manager.getSchemes();
						Iterator schemeNames = schemes.keySet().iterator();
						while (schemeNames.hasNext())
						{
							String scheme_name = ( String) schemeNames.next();
							if (!maps.contains( scheme_name))
								maps.add( scheme_name);
						}
					}
				}
			}
			return ( ( String[]) maps.toArray( new String[ 0]));
		}

		/// <summary>
		/// The active map is the value of the first config Property named "#scheme.active"; "" when
		/// there is no scheme or no such property.
		/// </summary>
		public virtual String getColourMap()
		{
			DataSet scheme = getColourSchemeModel();
			if (scheme != null)
			{
				DataEntity[] maps = scheme.select( ".//config:Property[config:name='#scheme.active']");
				if (maps.Length > 0)
					return ( ( DataSet) maps[ 0]).getStringAt( VALUE_TAG, 0, "");
			}
			return ( "");
		}

		public virtual bool colourMapChangeAllowed()
		{
			// Allowed exactly when the colour-scheme sentry currently has a data set.
			return ( getColourSchemeModel() != null ? true : false);
		}

		/**
		 * @param colourMap
		 * 		the colourmap to set
		 */
		public virtual void setColourMap( String colourMap)
		{
			// Writes the new name into the active property's value. Nothing is written without a
			// scheme or active property, and unlike setLayout no refresh is called here.
			if (getColourMap().Equals( colourMap))
				return ;
			DataSet scheme = getColourSchemeModel();
			if (scheme != null)
			{
				DataEntity[] maps = scheme.select( ".//config:Property[config:name='#scheme.active']");
				if (maps.Length > 0)
				{
					DataSet activeMap = ( DataSet) maps[ 0];
					activeMap.setAt( VALUE_TAG, 0, colourMap);
				}
			}
		}
	}
}
