/*
 * Keeps a colour bar in step with two sources: the data set wired to its model port and the colour
 * maps of the viewers attached to it. A port listener passes the connected data set to a
 * DataDomainSentry, and a state listener watches that sentry for changes to the visible attribute.
 * attached and detached keep a per-viewer map and a list of distinct colour-map copies. A
 * colour-map listener routes viewer map changes into viewerColourMapChanged. Every change is
 * reported to registered Listener objects as a ColourBarEvent subclass, and map events carry the
 * affected position in the list.
 */
namespace lornevia.application.ui.colourbar
{
	using com.ms.vjsharp.cor;
	using lornevia.data.model;
	using lornevia.util;
	using lornevia.core;
	using lornevia.application.data;
	using lornevia.imaging.viewer;
	using lornevia.application.imaging.utilities;
	using lornevia.application.core.utilities;

	using com.ms.vjsharp.lang;
	using java.util;
	
	[JavaInterfaces("1;lornevia/application/ui/colourbar/ColourBar;")]
	public class ColourBarCore : PortalImpl, ColourBar
	{
		private Portal.Listener modelPortSink;
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private readonly ViewerColourMap.Listener viewerColourMapSink;
		/// <summary>
		/// Null whenever no listener is registered: addListener creates it and removeListener drops
		/// it once it is empty, so raiseEvent only has to check for null.
		/// </summary>
		private EventMulticaster multicaster;
		/// <summary>
		/// Each attached Viewer is keyed to the ViewerColourMap built for it in attached; detached
		/// and viewerColourMapChanged query its values to learn whether any viewer still uses a
		/// map.
		/// </summary>
		private java.util.Map viewerColourMaps;
		/// <summary>
		/// Copies of the colour maps the bar shows; positions in this list are the indices carried
		/// by map events and accepted by getColourMap.
		/// </summary>
		private java.util.List colourMaps;

		/// <summary>
		/// A colour bar on a model port; the viewers it is attached to give the distinct colour maps
		/// that it shows.
		/// </summary>
		public ColourBarCore(Portal owner)
			: base(owner, new Port.Definition[] {
				new Port.Definition(ColourBar.MODEL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(DataSet)) }) })
		{
			viewerColourMaps = new java.util.HashMap();
			colourMaps = new java.util.ArrayList();
			modelPortSink = new ModelPortListener(this);
			model = new DataDomainSentry(new ModelQualifier(this));
			modelSink = new ModelStateListener(this);
			viewerColourMapSink = new ColourMapListener(this);
			// Connecting or disconnecting a data set on this port reaches ModelPortListener, which
			// hands it to the sentry; the sentry's state changes then reach ModelStateListener.
			port(ColourBar.MODEL).addListener(modelPortSink);
			model.addListener(modelSink);
		}

		public virtual void addListener(Listener listener) {
			// A null listener is ignored, so it never forces the multicaster into existence.
			if (listener != null) {
				if ((multicaster == null)) {
					multicaster = new EventMulticaster();
				}
				multicaster.add(listener);
			}
		}
		
		public virtual void removeListener(Listener listener) {
			if ((listener != null 
						&& multicaster != null)) {
				multicaster.remove(listener);
				// Dropping the empty multicaster puts the bar back in its no-listener state, where
				// raiseEvent does nothing.
				if (multicaster.isEmpty()) {
					multicaster = null;
				}
			}
		}
		
		/// <summary>
		/// Delivers the event synchronously to each listener the multicaster yields, casting each
		/// one to this class's Listener interface.
		/// </summary>
		private void raiseEvent(ColourBarEvent e) {
			if (multicaster != null) {
				System.Collections.IEnumerator iterator = multicaster.invocations().GetEnumerator();
				while (iterator.MoveNext()) {
					EventListener listener = ((EventListener)(iterator.Current));
					((Listener)listener).occurred(e);
				}
			}
		}
		
		[JavaFlags(1057)]
		[InnerAttribute]
		public abstract class ColourBarEvent : EventObject
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			public ColourBarEvent(ColourBarCore outer)  : base(outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public override object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
		}

		[InnerAttribute]
		[JavaFlags(33)]
		public class ColourBarAppearanceChanged : ColourBarEvent
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			public ColourBarAppearanceChanged(ColourBarCore outer)  : base(outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
		}
		
		/// <summary>
		/// Reads the visible attribute from the connected model and treats any non-zero value as
		/// visible; with no model connected, the bar reports itself as not visible.
		/// </summary>
		public virtual bool getVisible() {
			bool value;
			if (getModel() != null) {
				value = getModel().getIntAt(DataDictionary.Attributes.visible, 0, 1) != 0;
			}
			else {
				value = false;
			}
			return value;
		}
		
		[JavaFlags(32)]
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class ModelPortListener : Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			/// <summary>
			/// The wire on the pin is cast to DataSet. A null wire returns early, and no appearance
			/// event is raised for it.
			/// </summary>
			public virtual void connected(Pin pin) {
				DataSet model = ((DataSet)(pin.wire()));
				if (model == null) {
					return ;
				}
				// Fills the data set from the colour bar model template before the sentry and the
				// listeners see it.
				model.complete(ColourBar.Model.template());
				owner.model.setDataSet(model);
				owner.raiseEvent(new ColourBarAppearanceChanged(owner));
			}
			
			/// <summary>
			/// The sentry is cleared and an appearance event is raised, so listeners re-read
			/// getVisible, which then reads from getModel.
			/// </summary>
			public virtual void disconnected(Pin pin) {
				owner.model.setDataSet(null);
				owner.raiseEvent(new ColourBarAppearanceChanged(owner));
			}
			
			public ModelPortListener(ColourBarCore outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[InnerAttribute]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[JavaFlags(32)]
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			/// <summary>
			/// Accepts every candidate, so the sentry does no filtering of data sets.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent) {
				return true;
			}
			
			public ModelQualifier(ColourBarCore outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ModelStateListener : StateChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			/// <summary>
			/// Scans every change in the batch and raises one appearance event for each
			/// visible-attribute change; a batch with two such changes raises two events, and other
			/// attributes raise none.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e) {
				for (int i = 0; i < e.size(); i++) {
					if (e.get(i) is AttributeStateChange) {
						AttributeStateChange asc = ((AttributeStateChange)(e.get(i)));
						int tag = asc.tag();
						if (tag == DataDictionary.Attributes.visible) {
							owner.raiseEvent(new ColourBarAppearanceChanged(owner));
						}
					}
				}
			}
			
			public ModelStateListener(ColourBarCore outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}
		
		[InnerAttribute]
		[JavaFlags(33)]
		public class ColourBarColourMapChanged : ColourBarMapEvent {
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			public ColourBarColourMapChanged(ColourBarCore outer, int index)  : base(outer, index)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
		}
		
		public virtual int getNumMaps() {
			return colourMaps.size();
		}
		
		[InnerAttribute]
		[JavaFlags(33)]
		public class ColourBarColourMapAdded : ColourBarMapEvent {
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ColourBarCore owner;
			public ColourBarColourMapAdded(ColourBarCore outer, int index)  : base(outer, index)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
		}
		
		[InnerAttribute]
		[JavaFlags(33)]
		public class ColourBarColourMapRemoved : ColourBarMapEvent {
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ColourBarCore owner;
			public ColourBarColourMapRemoved(ColourBarCore outer, int index)  : base(outer, index)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
		}
		
		[JavaFlags(1057)]
		[InnerAttribute]
		public abstract class ColourBarMapEvent : ColourBarEvent {
			/// <summary>
			/// Position in colourMaps at the time of the event; for a removal, this is the position
			/// the map held before it was removed.
			/// </summary>
			private int mapIndex;
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private ColourBarCore owner;
			public ColourBarMapEvent(ColourBarCore outer, int index)  : base(outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
				mapIndex = index;
			}
			
			public virtual int index() {
				return mapIndex;
			}
			
		}
		
		/// <summary>
		/// Returns null for an out-of-range index: with two maps, indices 0 and 1 return map
		/// contents, and -1 or 2 return null.
		/// </summary>
		public virtual string[] getColourMap(int index)  {
			string[] map;
			if (index < 0 
						|| index >= colourMaps.size()) {
				map = null;
			}
			else {
				ColourMap cm = ((ColourMap)(colourMaps.get(index)));
				map = cm.getColourMap();
			}
			return map;
		}
		
		/// <summary>
		/// Only a Viewer actor is tracked. Any other actor on the pin is ignored.
		/// </summary>
		public virtual void attached(Pin pin) {
			Portal a = pin.port().actor;
			if (a is Viewer) {
				Viewer viewer = ((Viewer)(a));
				ViewerColourMap cm = new ViewerColourMap(viewer);
				viewerColourMaps.put(viewer, cm);
				// A colour map is listed only if no equal entry exists yet. Its copy is appended,
				// so the Added event's index is the new last position, for example 2 when the list
				// grows from two entries to three.
				if (!colourMaps.contains(cm)) {
					colourMaps.add(new ColourMap(cm.getColourMap()));
					this.raiseEvent(new ColourBarCore.ColourBarColourMapAdded(this, colourMaps.size() - 1));
				}
				// The listener is registered even when the map was already listed, so changes from
				// every attached viewer reach viewerColourMapChanged.
				cm.addListener(viewerColourMapSink);
			}
			
		}
		
		public virtual void detached(Pin pin) {
			Portal a = pin.port().actor;
			if (a is Viewer) {
				Viewer viewer = ((Viewer)(a));
				// The map is looked up and removed before the check below, so containsValue sees
				// only the viewers that remain.
				ViewerColourMap cm = ((ViewerColourMap)(viewerColourMaps.get(viewer)));
				viewerColourMaps.remove(viewer);
				cm.removeListener(viewerColourMapSink);
				// The listed entry is removed only when no remaining viewer holds an equal map,
				// and the Removed event carries the index the entry had.
				if (!viewerColourMaps.containsValue(cm)) {
					int index = colourMaps.indexOf(cm);
					colourMaps.remove(index);
					this.raiseEvent(new ColourBarCore.ColourBarColourMapRemoved(this, index));
				}
			}
		}
		
		/// <summary>
		/// The first pin's wire on the model port is the model. A port with no pins gives null.
		/// </summary>
		public virtual DataSet getModel() {
			Port modelPort = port("#ModelPort");
			return modelPort.count() <= 0 ? null : ((DataSet)(modelPort.pin(0).wire()));
		}
		
		/// <summary>
		/// Passing the data set that is already connected does nothing. Otherwise the old data set
		/// is disconnected before the new one is connected, and passing null just disconnects.
		/// </summary>
		public virtual void setModel(DataSet model) {
			DataSet pinModel = getModel();
			if (pinModel == model) {
				return ;
			}
			if (pinModel != null) {
				port("#ModelPort").disconnect(pinModel);
			}
			if (model != null) {
				port("#ModelPort").connect(model);
			}
		}

		/// <summary>
		/// When no viewer keeps oldMap and newMap is not yet listed, the old entry is updated in
		/// place and a Changed event is raised at its index. When no viewer keeps oldMap and newMap
		/// is already listed, the old entry is removed and a Removed event is raised. When another
		/// viewer still keeps oldMap, a copy of newMap is appended with an Added event, unless it
		/// is already listed. Example: two viewers share map A and one switches to B, so A stays
		/// and B is appended.
		/// </summary>
		private void viewerColourMapChanged(ColourMap oldMap, ColourMap newMap) {
			if (!viewerColourMaps.containsValue(oldMap)) {
				if (!colourMaps.contains(newMap)) {
					int index = colourMaps.indexOf(oldMap);
					ColourMap cm = ((ColourMap)(colourMaps.get(index)));
					cm.setColourMap(newMap.getColourMap());
					this.raiseEvent(new ColourBarCore.ColourBarColourMapChanged(this, index));
				}
				else {
					int index = colourMaps.indexOf(oldMap);
					colourMaps.remove(index);
					this.raiseEvent(new ColourBarCore.ColourBarColourMapRemoved(this, index));
				}
			}
			else if (!colourMaps.contains(newMap)) {
				colourMaps.add(new ColourMap(newMap.getColourMap()));
				this.raiseEvent(new ColourBarCore.ColourBarColourMapAdded(this, colourMaps.size() - 1));
			}
		}

		[InnerAttribute]
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/application/imaging/utilities/ViewerColourMap+Listener;")]
		public class ColourMapListener : ViewerColourMap.Listener
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private ColourBarCore owner;
			/// <summary>
			/// Hands the event's old and new maps to the owning bar, which decides between change,
			/// add and remove.
			/// </summary>
			public virtual void occurred(ViewerColourMap.ViewerColourMapEvent e) {
				owner.viewerColourMapChanged(e.getOldColourMap(), e.getNewColourMap());
			}
			
			public ColourMapListener(ColourBarCore outer)
			{
				this.owner = outer;
				if (outer == null) {
					ObjectImpl.getClass(outer);
				}
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Implemented by observers of the bar, and called once for each event raised.
		/// </summary>
		[JavaFlags(1545)]
		[JavaInterface]
		[JavaInterfaces("1;java/util/EventListener;")]
		public interface Listener : EventListener {
			void occurred(ColourBarEvent e);
		}
	}
}
