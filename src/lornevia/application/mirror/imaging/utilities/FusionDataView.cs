/*
 * Mirrors another DataView. Each image of the DataView wired to the input port is stored here with
 * a copy of its presentation, from which two graphic sequences are removed. Connecting the input
 * subscribes a change listener and rebuilds. Any later change of the input rebuilds again.
 * Disconnecting unsubscribes, drops the reference and rebuilds to an empty view. A DataSet wired
 * to the model port is handed to a DataDomainSentry whose qualifier admits every candidate. The
 * Portal methods are forwarded to an internal PortalImpl.
 */
using System;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data;
using lornevia.data.model;
using System.Collections;
using Logger = lornevia.application.core.interfaces.Logger;

namespace lornevia.application.mirror.imaging.utilities
{
	/// <summary>  This implementation of {@link DataView} is a passive dataview in that
	/// it receives relevant signals from the input signal instead of originating
	/// Signals itself as it was the case, for instance, with the
	/// <code>AbstractDataView</code> (s. the java sources).
	/// </summary>
	public class FusionDataView : DataViewlet , Portal, Actor
	{
	    public const String MODEL = "#ModelPort";
		public const String INPUT = "#InputPort";
		private const int GRAPHIC_ANNOTATION_SEQUENCE = 7340033;
		private const int GRAPHIC_LAYER_SEQUENCE = 7340128;

		private PortalImpl portal;
		private Logger logger;
		private DataView inputDataView;
		private readonly DataSentry model;
		
		private Portal.Listener modelPortSink;
		private DataSource.ChangeListener dataViewChanged;
		private Portal.Listener inputPortSink;
		
		public FusionDataView()
		{
		    // Declares the two ports: the model port accepts a DataSet and the input port accepts
		    // a DataView.
		    portal = new PortalImpl(this, new Port.Definition[]{new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))}), new Port.Definition(INPUT, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(lornevia.data.DataView))})});
		    model = new DataDomainSentry(new FusionDataView.DomainQualifier(this));
			modelPortSink = new FusionDataView.ModelPortListener(this);
			dataViewChanged = new FusionDataView.InputChangeListener(this);
			inputPortSink = new FusionDataView.InputPortListener(this);
			logger = Log.getLogger(this);
			// The listeners are attached only after all three listener fields exist, so any
			// connection event finds them ready.
			portal.port(INPUT).addListener(inputPortSink);
			portal.port(MODEL).addListener(modelPortSink);
			inputDataView = null;
		}
		
		/// <seealso cref="Portal.ports()">
		/// </seealso>
		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		}
		
		/// <seealso cref="Portal.port(String)">
		/// </seealso>
		public virtual Port port(System.String name)
		{
			return portal.port(name);
		}
		
		/// <seealso cref="Portal.addPort(Port.Definition)">
		/// </seealso>
		public virtual void  addPort(Port.Definition defn)
		{
			portal.addPort(defn);
		}
		
		/// <seealso cref="Portal.containsPort(String)">
		/// </seealso>
		public virtual bool containsPort(System.String role)
		{
			return portal.containsPort(role);
		}
		
		public override void  clear()
		{
			portal.clear();
		}
		
		/// <seealso cref="Portal.addListener(Portal.Listener)">
		/// </seealso>
		public virtual void  addListener(Portal.Listener listener)
		{
			portal.addListener(listener);
		}
		
		/// <seealso cref="Portal.removeListener(Portal.Listener)">
		/// </seealso>
		public virtual void  removeListener(Portal.Listener listener)
		{
			portal.removeListener(listener);
		}
		
		public virtual DataSet getModel()
		{
			Port modelPort = port(MODEL);
			// Returns the wire of the first pin, or null when nothing is connected.
			return (modelPort.count() > 0?(DataSet) modelPort.pin(0).wire():null);
		}
		
		public virtual void  setModel(DataSet model)
		{
			DataSet old = getModel();
			// Passing the current model does nothing. Otherwise the old model is disconnected
			// first, and null only disconnects. The port listener then updates the sentry.
			if (old == model)
				return ;
			if (old != null)
				port(MODEL).disconnect(old);
			if (model != null)
				port(MODEL).connect(model);
		}
		
		private void  reconfigure()
		{
			// Removes every current entry before the null check, so a missing input leaves the
			// view empty.
			java.util.ArrayList empty = new java.util.ArrayList(content());
			remove(empty);
			if (inputDataView == null)
				return ;
			// Brackets all the puts of the rebuild between beginUpdate and endUpdate.
			beginUpdate();
			// Walks dimension 0 of the input, using each index as a DataPoint to fetch an image.
			for (int i = 0; i < inputDataView.length(0); i++)
			{
				DataNode image = inputDataView.image(new DataPoint(i));
				DataNode originalPresentation = inputDataView.presentation(image);
				// Works on a copy so the removals below do not change the presentation held by the
				// input view.
				DataNode presentation = (DataNode) originalPresentation.copy();
				presentation.remove(GRAPHIC_ANNOTATION_SEQUENCE);
				presentation.remove(GRAPHIC_LAYER_SEQUENCE);
				put(image, presentation);
			}
			endUpdate();
		}
		
		public class DomainQualifier : DataDomainSentry.Qualifier
		{
			private FusionDataView enclosingFusionView;
			
			public DomainQualifier(FusionDataView enclosingFusionView)
			{
				this.enclosingFusionView = enclosingFusionView;
			}
			
			/// <summary>
			/// Admits every candidate, whatever its parent.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}
		}
		
		public class ModelPortListener : Portal.Listener
		{
			private FusionDataView enclosingFusionView;
			
			public ModelPortListener(FusionDataView enclosingFusionView)
			{
				this.enclosingFusionView = enclosingFusionView;
			}
			
			public virtual void  connected(Pin pin)
			{
				DataSet modelForAssoc = (DataSet) pin.wire();
				// A null wire is ignored, so the sentry keeps its previous data set.
				if (modelForAssoc == null)
					return ;
				enclosingFusionView.model.setDataSet(modelForAssoc);
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// Any disconnect clears the sentry's data set.
				enclosingFusionView.model.setDataSet(null);
			}
		}
		
		public class InputChangeListener : DataSource.ChangeListener
		{
			private FusionDataView enclosingFusionView;
			
			public InputChangeListener(FusionDataView enclosingFusionView)
			{
				this.enclosingFusionView = enclosingFusionView;
			}
			
			public virtual void  occurred(DataSource sender, DataSource.ChangeEvent e)
			{
				// Every change event rebuilds the whole view, whatever its kind.
				enclosingFusionView.reconfigure();
			}
		}
		
		public class InputPortListener : Portal.Listener
		{
			private FusionDataView enclosingFusionView;
			
			public InputPortListener(FusionDataView enclosingFusionView)
			{
				this.enclosingFusionView = enclosingFusionView;
			}
			
			public virtual void  connected(Pin pin)
			{
				enclosingFusionView.inputDataView = (DataView) pin.wire();
				// The listener is added before the rebuild, so changes made after the rebuild are
				// also caught.
				enclosingFusionView.inputDataView.addListener(enclosingFusionView.dataViewChanged);
				enclosingFusionView.reconfigure();
			}
			
			public virtual void  disconnected(Pin pin)
			{
				// This guard makes a second disconnect do nothing.
				if (enclosingFusionView.inputDataView != null)
				{
					enclosingFusionView.inputDataView.removeListener(enclosingFusionView.dataViewChanged);
					enclosingFusionView.inputDataView = null;
					enclosingFusionView.reconfigure();
				}
			}
		}
	}
}
