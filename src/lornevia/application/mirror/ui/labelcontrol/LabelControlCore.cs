/*
 * Implements LabelControl by keeping its ports in a PortalImpl built from the UI and one
 * model-port definition, and by following whichever DataSet is wired to that port. When a pin
 * connects, ModelPortListener completes the DataSet against the LabelControl model template, gives
 * it to a DataDomainSentry and resets the UI; a disconnect sets the sentry's data set to null.
 * ModelStateListener is registered on that sentry and resets the UI on every state change it
 * reports, while ModelQualifier lets every candidate data set into the domain. getModel and
 * setModel read and rewire the model port's first pin rather than keeping their own field.
 */
using System;
using com.ms.vjsharp.lang;

namespace lornevia.application.mirror.ui.labelcontrol
{


	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using data_model_DataSentry = lornevia.data.model.DataSentry;
	using data_model_DataSet = lornevia.data.model.DataSet;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using Port = lornevia.core.Port;
	using PortalImpl = lornevia.core.PortalImpl;
	using Pin = lornevia.core.Pin;
	using java_util_Iterator = java.util.Iterator;

	[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/mirror/ui/labelcontrol/LabelControl;")]
	public class LabelControlCore : LabelControl
	{
		/// <summary>
		/// The three helper objects are created first because the port listener and the sentry
		/// listener must exist before they are attached below.
		/// </summary>
		public LabelControlCore(LabelControlUI ui)
		{
			modelPortSink = new LabelControlCore.ModelPortListener(this);
			model = new DataDomainSentry(new LabelControlCore.ModelQualifier(this));
			modelSink = new LabelControlCore.ModelStateListener(this);
			this.portal = new PortalImpl((lornevia.core.Portal)(object)ui, PORT_DEFINITIONS);
			// This lookup finds the port only because PORT_DEFINITIONS was passed to the
			// PortalImpl on the previous line, and only while the literal "#ModelPort" equals
			// LabelControl.MODEL.
			this.port("#ModelPort").addListener(this.modelPortSink);
			// ui is assigned after the port listener is attached; reset() skips a null ui, so a
			// reset reached before this line does nothing.
			this.ui = ui;
			this.model.addListener(this.modelSink);
		}

		/// <summary>
		/// These Portal members forward unchanged to the PortalImpl, which owns the ports and their
		/// listeners.
		/// </summary>
		public virtual java_util_Iterator ports()
		{
			java_util_Iterator iterator = this.portal.ports();
			return iterator;
		}

		public virtual Port port(String name)
		{
			Port port = this.portal.port(name);
			return port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.portal.addPort(defn);
		}

		public virtual bool containsPort(String role)
		{
			return this.portal.containsPort(role);
		}

		public virtual void clear()
		{
			this.portal.clear();
		}

		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			this.portal.addListener(listener);
		}

		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			this.portal.removeListener(listener);
		}

		/// <summary>
		/// The model is whatever the first pin of the model port is wired to, cast to DataSet; with
		/// no pins the result is null.
		/// </summary>
		public virtual data_model_DataSet getModel()
		{
			Port port = this.port("#ModelPort");
			data_model_DataSet dataSet = (port.count() > 0L) ? (data_model_DataSet)port.pin(0).wire() : null;
			return dataSet;
		}

		/// <summary>
		/// Identity comparison: passing the current model does nothing, and passing null only
		/// disconnects the old one. The old model is disconnected before the new one is connected,
		/// and the port listener reacts to each of these steps.
		/// </summary>
		public virtual void setModel(data_model_DataSet model)
		{
			if (this.getModel() == model)
			{
				;
			}
			else
			{
				if (this.getModel() != null)
				{
					this.port("#ModelPort").disconnect(this.getModel());
				}
				if (model != null)
				{
					this.port("#ModelPort").connect(model);
				}
			}
		}

		/// <summary>
		/// Called from both listeners; the null check covers calls made while ui is not yet set.
		/// </summary>
		private void reset()
		{
			if (this.ui != null)
			{
				this.ui.Reset();
			}
		}

		// VJ++ constructs a MemberwiseClone() method for java.lang.Object
		[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
		[com.ms.vjsharp.cor.JavaFlags(4227077)]
		public virtual Object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		[com.ms.vjsharp.cor.JavaFlags(4227073)]
		public override String ToString()
		{
			return ObjectImpl.jloToString(this);
		}

		private LabelControlUI ui;
		private PortalImpl portal;
		/// <summary>
		/// The single port definition, for the LabelControl.MODEL role and typed to DataSet.
		/// </summary>
		[com.ms.vjsharp.cor.JavaFlags(25)]
		private static readonly Port.Definition[] PORT_DEFINITIONS = new Port.Definition[]{new Port.Definition(LabelControl.MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(data_model_DataSet))})};
		private lornevia.core.Portal.Listener modelPortSink;
		/// <summary>
		/// Receives the connected DataSet; its state changes reach modelSink, which resets the UI.
		/// </summary>
		private data_model_DataSentry model;
		private StateChangeListener modelSink;
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		[com.ms.vjsharp.cor.JavaFlags(32)]
		public class ModelPortListener : lornevia.core.Portal.Listener
		{
			/// <summary>
			/// A pin whose wire is null is ignored. The data set is completed from the model
			/// template before the sentry sees it, so the sentry and the reset UI read the
			/// completed attributes.
			/// </summary>
			public virtual void connected(Pin pin)
			{
				data_model_DataSet dataSet = (data_model_DataSet)pin.wire();
				if (dataSet != null)
				{
					dataSet.complete(LabelControl.Model.template());
					this.outer.model.setDataSet(dataSet);
					this.outer.reset();
				}
			}

			/// <summary>
			/// Clears the sentry for any pin that disconnects; no reset is done here.
			/// </summary>
			public virtual void disconnected(Pin pin)
			{
				this.outer.model.setDataSet(null);
			}

			public ModelPortListener(LabelControlCore outer)
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private LabelControlCore outer;

			// VJ++ constructs a MemberwiseClone() method for java.lang.Object
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		} // End of LabelControlCore.ModelPortListener

		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ModelQualifier : DataDomainSentry.Qualifier
		{
			/// <summary>
			/// Accepts every candidate, whatever its parent.
			/// </summary>
			public virtual bool belongs(data_model_DataSet candidate, data_model_DataSet parent)
			{
				return true;
			}

			public ModelQualifier(LabelControlCore outer)
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private LabelControlCore outer;

			// VJ++ constructs a MemberwiseClone() method for java.lang.Object
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override String ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		} // End of LabelControlCore.ModelQualifier

		[com.ms.vjsharp.cor.JavaFlags(32)]
		[com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		[com.ms.vjsharp.cor.InnerAttribute]
		public class ModelStateListener : StateChangeListener
		{
			/// <summary>
			/// Every state change reported by the sentry leads to a full UI reset, whatever its
			/// source or event.
			/// </summary>
			public virtual void occurred(Object source, StateChangeEvent e)
			{
				this.outer.reset();
			}

			public ModelStateListener(LabelControlCore outer)
			{
				this.outer = outer;
				if (outer == null)
				{
					ObjectImpl.getClass(outer);
				}
			}

			[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
			[com.ms.vjsharp.cor.JavaFlags(32770)]
			private LabelControlCore outer;

			// VJ++ constructs a MemberwiseClone() method for java.lang.Object
			[com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
			[com.ms.vjsharp.cor.JavaFlags(4227077)]
			public virtual Object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			[com.ms.vjsharp.cor.JavaFlags(4227073)]
			public override string ToString()
			{
				String string1 = ObjectImpl.jloToString(this);
				return string1;
			}
		} // End of LabelControlCore.ModelStateListener
	} // End of labelcontrol/LabelControlCore.cs
} // End of namespace lornevia.application.mirror.ui.labelcontrol
