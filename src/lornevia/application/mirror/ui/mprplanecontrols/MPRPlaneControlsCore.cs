/*
 * Runs the plane-control logic behind a UI. It keeps a portal with model, viewer and input ports,
 * and a data sentry over whatever model is connected. It applies a chosen plane index to every
 * connected viewer. Listeners that the constructor attaches to the model and input ports react to
 * connects and disconnects. The input listener also subscribes to change events on the connected
 * data source. Input connects, disconnects and source changes all end in reset, which asks the UI
 * to return to the first plane, and the UI then calls setMPRPlane when its selection changes.
 */
using System;
using com.ms.vjsharp.cor;
using lornevia.application.imaging.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;

namespace lornevia.application.mirror.ui.mprplanecontrols
{
	[JavaInterfaces("1;lornevia/application/mirror/ui/mprplanecontrols/MPRPlaneControls;")]
	public class MPRPlaneControlsCore : MPRPlaneControls
	{
		
		/// <summary>
		/// Assigned once in the constructor. reset() does nothing when it is null.
		/// </summary>
		private MPRPlaneControlsUI ui;
		/// <summary>
		/// Remembers the source wired to the input port so its change listener can be removed again
		/// on disconnect. It is null while nothing is connected.
		/// </summary>
		private DataSource inputDataSource;
		
		private readonly PortalImpl portal;
		/// <summary>
		/// Three ports: model, viewers to drive, and the data source whose changes reset the plane.
		/// </summary>
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[]{new Port.Definition(MPRPlaneControls.MODEL, typeof(DataSet), Port.SINGULAR, 0), new Port.Definition(MPRPlaneControls.VIEWER, typeof(Viewer), Port.COLLECTIVE, 0), new Port.Definition(MPRPlaneControls.INPUT, typeof(DataSource), Port.SINGULAR, 0), };
		private Portal.Listener modelPortSink;
		
		/// <summary>
		/// Fed by ModelPortListener, which passes in the connected data set on connect and null on
		/// disconnect.
		/// </summary>
		private readonly DataSentry model;
		private DataSource.ChangeListener inputDataSourceChanged;
		private Portal.Listener inputPortSink;
		
		/// <summary>
		/// The ui argument is also cast to Portal below, so it must implement Portal as well as
		/// MPRPlaneControlsUI, or construction throws an InvalidCastException.
		/// </summary>
		public MPRPlaneControlsCore(MPRPlaneControlsUI ui)
		{
			// The listener objects are created before the portal, so they already exist when they
			// are attached to its ports. Each one holds this core and calls into its private
			// members.
			modelPortSink = new ModelPortListener(this);
			model = new DataDomainSentry(new ModelQualifier(this));
			inputDataSourceChanged = new InputChangeListener(this);
			inputPortSink = new InputPortListener(this);
			this.ui = ui;
			// The portal is owned by the UI control, so listeners see the control, not the core,
			// as the portal.
			this.portal = new PortalImpl((Portal) ui, PORT_DEFINITIONS);
			// Only the model and input ports get listeners. The viewer port is read on demand in
			// setMPRPlane.
			this.portal.port(MPRPlaneControls.MODEL).addListener(modelPortSink);
			this.portal.port(MPRPlaneControls.INPUT).addListener(inputPortSink);
		}
		
		/// <summary>
		/// These pass straight to the portal, so lookups and listener registration act on the ports
		/// from PORT_DEFINITIONS plus any added through addPort.
		/// </summary>
		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}
		
		public virtual Port port(System.String name)
		{
			return portal.port(name);
		}
		
		public virtual void addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}
		
		public virtual void clear()
		{
			portal.clear();
		}
		
		public virtual void addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}
		
		public virtual void removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
		
		
		public virtual DataSet getModel()
		{
			Port modelPort = port(MPRPlaneControls.MODEL);
			// Only the first pin on the model port counts as the model. It returns null when
			// nothing is connected.
			return modelPort.count() > 0?(DataSet) modelPort.pin(0).wire():null;
		}
		
		public virtual void setModel(DataSet model)
		{
			DataSet existing = getModel();
			// Setting the same model again does nothing. A null argument only disconnects the
			// existing model.
			if ((System.Object) existing == (System.Object) model)
				return ;
			// Disconnecting before connecting leaves at most one model on the port, and that is
			// the one getModel reads at pin 0.
			if ((System.Object) existing != null)
				port(MPRPlaneControls.MODEL).disconnect(existing);
			if ((System.Object) model != null)
				port(MPRPlaneControls.MODEL).connect(model);
		}
		
		/// <summary>
		/// Reached from the input listeners on connect, on disconnect and on each source change.
		/// </summary>
		private void  reset()
		{
			if (this.ui != null)
				ui.reset();
		}
		
		/// <summary>
		/// The combo index is applied as the offset on every connected viewer, so all of them
		/// switch together.
		/// </summary>
		public virtual void  setMPRPlane(int index)
		{
			// The viewer count is read again on each pass, and with no viewers connected nothing
			// happens. For example, choosing Axial passes 2, so a fresh DataIndexer on each viewer
			// gets offset 2.
			for (int i = 0; i < port(MPRPlaneControls.VIEWER).count(); i++)
			{
				Pin source = port(MPRPlaneControls.VIEWER).pin(i);
				Viewer viewer = (Viewer) source.wire();
				DataIndexer dataIndexer = new DataIndexer(viewer);
				dataIndexer.setOffset(index);
			}
		}
		
		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[JavaFlags(4227077)]
		public virtual System.Object MemberwiseClone()
		{
			com.ms.vjsharp.lang.ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}
		
		[JavaFlags(4227073)]
		public override System.String ToString()
		{
			return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
		}
		
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute()]
		public class ModelPortListener : Portal.Listener
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MPRPlaneControlsCore outer;
			
			/// <summary>
			/// A connect that carries a null wire leaves the sentry as it was, while any disconnect
			/// clears it.
			/// </summary>
			public virtual void  connected(Pin pin)
			{
				DataSet act = (DataSet) pin.wire();
				if (act != null)
					outer.model.setDataSet(act);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				outer.model.setDataSet(null);
			}
			
			/// <summary>
			/// A null owner is rejected at construction, so every callback can use outer without a
			/// check. The other listener constructors do the same.
			/// </summary>
			public ModelPortListener(MPRPlaneControlsCore outer)
			{
				this.outer = outer;
				if (outer == null)
					throw new System.NullReferenceException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[InnerAttribute()]
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			[JavaFlags(32770)]
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			private MPRPlaneControlsCore outer;
			
			/// <summary>
			/// Accepts every candidate, so the model sentry covers the whole data set.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
			
			public ModelQualifier(MPRPlaneControlsCore outer)
			{
				this.outer = outer;
				if (outer == null)
					throw new System.NullReferenceException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		[InnerAttribute()]
		public class InputChangeListener : DataSource.ChangeListener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private MPRPlaneControlsCore outer;
			
			/// <summary>
			/// The event itself is not examined. Any change reported by the source resets the
			/// plane.
			/// </summary>
			public virtual void  occurred(DataSource sender, DataSource.ChangeEvent @event)
			{
				outer.reset();
			}
			
			public InputChangeListener(MPRPlaneControlsCore outer)
			{
				this.outer = outer;
				if (outer == null)
					throw new System.NullReferenceException();
			}
			
			[JavaFlags(4227077)]
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		
		[JavaFlags(32)]
		[JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[InnerAttribute()]
		public class InputPortListener : Portal.Listener
		{
			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[JavaFlags(32770)]
			private MPRPlaneControlsCore outer;
			
			public virtual void  connected(Pin pin)
			{
				// The change listener is added before reset, so later source changes also reset
				// the plane.
				outer.inputDataSource = (DataSource) pin.wire();
				// The pin must carry a non-null DataSource here. A null wire throws a
				// NullReferenceException on this call.
				outer.inputDataSource.addListener(outer.inputDataSourceChanged);
				outer.reset();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// A null guard lets a disconnect without a prior connect pass through without
				// effect.
				if ((System.Object) outer.inputDataSource != null)
				{
					outer.inputDataSource.removeListener(outer.inputDataSourceChanged);
					// The field is cleared before reset, so a second disconnect finds null and
					// does nothing.
					outer.inputDataSource = null;
					outer.reset();
				}
			}
			
			public InputPortListener(MPRPlaneControlsCore outer)
			{
				this.outer = outer;
				if (outer == null)
					throw new System.NullReferenceException();
			}
			
			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[JavaFlags(4227077)]
			public virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			[JavaFlags(4227073)]
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
