/*
 * Connects an MPR controls UI to data through two ports, and reads and writes numeric or string
 * attributes on the images of connected input views. The constructor builds a portal with a model
 * port carrying one DataSet and an input port carrying DataView objects, and hooks nested listener
 * objects to each. When an input is connected, the core subscribes to its changes, adds it to the
 * inputs list and asks the UI to reconfigure; later changes to that view trigger the same
 * reconfigure. setProperty writes to every input, while getProperty reads only the first image of
 * the first input. Both resolve a tag through get, which sends some tags to nested geometry or
 * volume data sets.
 */
using System;
using System.ComponentModel;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using lornevia.data;
using lornevia.data.model;
using lornevia.core;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;

namespace lornevia.application.telleren.net.ui.mprcontrols
{
	/// <summary>
	/// MPR Controls core
	/// </summary>

	[JavaInterfaces("1;lornevia/application/telleren/net/ui/mprcontrols/MPRControls;")]
	public class MPRControlsCore : MPRControls
	{

		/// <summary>
		/// Keeps the sentry's data set in step with the model port: a connected DataSet becomes the
		/// sentry's data set, and any disconnect sets it to null.
		/// </summary>
		[InnerAttribute, JavaFlags(32), JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class ModelPortListener : Portal.Listener
		{


			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private MPRControlsCore owner;

			public virtual void connected(Pin pin)
			{
				// The wire is cast to DataSet, the type the model port is defined to carry; a null
				// wire leaves the sentry as it was.
				DataSet dataSet = (DataSet)pin.wire();
				if (dataSet == null)
				{
					return;
				}
				owner.model.setDataSet(dataSet);
				return;
			}

			public virtual void disconnected(Pin pin)
			{
				// Clears the sentry without checking which pin was disconnected, since getModel
				// treats the model port as holding a single wire.
				owner.model.setDataSet(null);
				return;
			}

            [JavaFlags(32)]
			public ModelPortListener(MPRControlsCore owner)
            {
				
                // The owner reference lets this nested listener reach the core's private fields.
                this.owner = owner;
                if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>
			/// Returns a string representation of this object. As a general convention the
			/// return value should be equivalent to the following Sharp!J expression: <br>
			/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
			/// </summary>
			/// <returns>returns a <code>String</code> representation of <code>this</code>
			/// object.</returns>
            [JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Given to the DataDomainSentry in the constructor; it answers true for every candidate
		/// and parent pair, so it rejects no data set.
		/// </summary>
		[InnerAttribute, JavaFlags(32), JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
		public class AnyDataSetQualifier : DataDomainSentry.Qualifier
		{
			

			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private MPRControlsCore owner;

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				return true;
			}

            [JavaFlags(32)]
			public AnyDataSetQualifier(MPRControlsCore owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>
			/// Returns a string representation of this object. As a general convention the
			/// return value should be equivalent to the following Sharp!J expression: <br>
			/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
			/// </summary>
			/// <returns>returns a <code>String</code> representation of <code>this</code>
			/// object.</returns>
            [JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Registered on the model sentry in the constructor; it visits each change in the event in
		/// order.
		/// </summary>
		[InnerAttribute, JavaFlags(32), JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
		public class ModelChangeListener : StateChangeListener
		{


			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private MPRControlsCore owner;

			public virtual void occurred(object source, StateChangeEvent e)
			{
				int count = 0;
				// Changes that are neither attribute nor aspect changes are stepped over.
				while (count < e.size())
				{
					if (e.get(count) is AttributeStateChange)
					{
						AttributeStateChange attributeStateChange = (AttributeStateChange)e.get(count);
						int tag = attributeStateChange.tag();
					}
					else if (e.get(count) is AspectStateChange)
					{
						AspectStateChange aspectStateChange = (AspectStateChange)e.get(count);
						int tag = aspectStateChange.tag();
					}
					count++;
				}
				return;
			}

            [JavaFlags(32)]
			public ModelChangeListener(MPRControlsCore owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>
			/// Returns a string representation of this object. As a general convention the
			/// return value should be equivalent to the following Sharp!J expression: <br>
			/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
			/// </summary>
			/// <returns>returns a <code>String</code> representation of <code>this</code>
			/// object.</returns>
            [JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Tracks views on the input port: each connected view is subscribed to, added to inputs
		/// and triggers a UI reconfigure.
		/// </summary>
		[InnerAttribute, JavaFlags(32), JavaInterfaces("1;lornevia/core/Portal+Listener;")]
		public class InputPortListener : Portal.Listener
		{
			

			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private MPRControlsCore owner;

			public virtual void connected(Pin pin)
			{
				DataView dv = (DataView)pin.wire();
				if (dv == null)
				{
					return;
				}
				// Subscribing first means later edits to this view also reach reconfigure through
				// InputChangeListener, not only this initial connection.
				dv.addListener(owner.inputDataSourceChanged);
				this.owner.inputs.add(dv);
				owner.reconfigure(dv);
				return;
			}

			public virtual void disconnected(Pin pin)
			{
				// Undoes connected in reverse: stop listening, then drop the view from inputs so
				// setProperty and getProperty no longer use it; the UI is not reconfigured here.
				DataView dv = (DataView)pin.wire();
				if (dv == null)
				{
					return;
				}
				dv.removeListener(owner.inputDataSourceChanged);
				this.owner.inputs.remove(dv);
				return;
			}

            [JavaFlags(32)]
			public InputPortListener(MPRControlsCore owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>
			/// Returns a string representation of this object. As a general convention the
			/// return value should be equivalent to the following Sharp!J expression: <br>
			/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
			/// </summary>
			/// <returns>returns a <code>String</code> representation of <code>this</code>
			/// object.</returns>
            [JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		/// <summary>
		/// Fires on any change to a subscribed input. The source is cast to DataView because this
		/// listener is only registered on views taken from the input port.
		/// </summary>
		[InnerAttribute, JavaFlags(32), JavaInterfaces("1;lornevia/data/DataSource+ChangeListener;")]
		public class InputChangeListener : DataSource.ChangeListener
		{
			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private MPRControlsCore owner;

			public virtual void occurred(DataSource source, DataSource.ChangeEvent @event)
			{
				owner.reconfigure((DataView)source);
				return;
			}

            [JavaFlags(32)]
			public InputChangeListener(MPRControlsCore owner)
			{
				this.owner = owner;
				if (owner == null)
				{
					ObjectImpl.getClass(owner);
				}
			}

			[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
			public virtual object MemberwiseClone()
			{
				ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}

			/// <summary>
			/// Returns a string representation of this object. As a general convention the
			/// return value should be equivalent to the following Sharp!J expression: <br>
			/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
			/// </summary>
			/// <returns>returns a <code>String</code> representation of <code>this</code>
			/// object.</returns>
            [JavaFlags(4227073)]
			public override string ToString()
			{
				return ObjectImpl.jloToString(this);
			}
		}

		private readonly MPRControlsUI ui;

		private PortalImpl portal;

		/// <summary>
		/// Views currently wired to the input port, in connection order; getProperty looks only at
		/// the first entry.
		/// </summary>
		private ArrayList inputs;

		private Logger logger;

		private Portal.Listener modelPortSink;

		/// <summary>
		/// Sentry for the data set wired to the model port; modelPortSink sets it, and modelSink
		/// listens to it.
		/// </summary>
		private readonly DataSentry model;

		private readonly StateChangeListener modelSink;

		private Portal.Listener inputPortSink;

		private DataSource.ChangeListener inputDataSourceChanged;

		public MPRControlsCore(MPRControlsUI ui)
		{
			// The listener objects are created first because the port and sentry registrations
			// below need them.
			this.modelPortSink = new ModelPortListener(this);
			this.model = new DataDomainSentry(new AnyDataSetQualifier(this));
			this.modelSink = new ModelChangeListener(this);
			this.inputPortSink = new InputPortListener(this);
			this.inputDataSourceChanged = new InputChangeListener(this);

			this.ui = ui;
			// The UI object must also implement Portal, or this cast throws; it is passed to
			// PortalImpl along with the port definitions.
			Portal portal = (Portal)this.ui;
			Port.Definition[] definition = new Port.Definition[2];

			// Model port carrying DataSet wires; getModel reads only its first pin.
			definition[0] = new Port.Definition("#ModelPort", true, 1, new Class[] { Class.FromType(typeof(DataSet)) });

			// Input port carrying DataView wires, with int.MaxValue where the model port has 1.
			definition[1] = new Port.Definition("#InputPort", false, int.MaxValue, new Class[] { Class.FromType(typeof(DataView)) });

			this.portal = new PortalImpl(portal, definition);

			this.portal.port("#ModelPort").addListener(this.modelPortSink);
			this.portal.port("#InputPort").addListener(this.inputPortSink);

			this.model.addListener(this.modelSink);

			this.logger = Log.getLogger(this);
			this.inputs = new ArrayList();
		}

		/// <summary>
		/// These Portal members forward straight to the PortalImpl built in the constructor.
		/// </summary>
		public virtual Iterator ports()
		{
			Iterator iterator = this.portal.ports();
			return iterator;
		}

		public virtual Port port(string name)
		{
			Port port = this.portal.port(name);
			return port;
		}

		public virtual void addPort(Port.Definition defn)
		{
			this.portal.addPort(defn);
		}

		public virtual bool containsPort(string role)
		{
			bool flag = this.portal.containsPort(role);
			return flag;
		}

		public virtual void clear()
		{
			this.portal.clear();
		}

		public virtual void addListener(Portal.Listener listener)
		{
			this.portal.addListener(listener);
		}

		public virtual void removeListener(Portal.Listener listener)
		{
			this.portal.removeListener(listener);
		}

		/// <summary>
		/// Returns the wire on the model port's first pin, or null when the port has no pins.
		/// </summary>
		public virtual DataSet getModel()
		{
			Port port = this.port("#ModelPort");
			DataSet dataSet = (port.count() <= 0 ? null : (DataSet)port.pin(0).wire());
			return dataSet;
		}

		/// <summary>
		/// Returns at once when the same instance is already set, including null and null.
		/// Otherwise the old model is disconnected before the new one is connected, and passing
		/// null only disconnects. For example, going from A to B disconnects A, which sets the
		/// sentry to null, then connects B, which sets the sentry to B.
		/// </summary>
		public virtual void setModel(DataSet model)
		{
			DataSet dataSet = this.getModel();
			if (dataSet == model)
			{
				return;
			}
			if (dataSet != null)
			{
				this.port("#ModelPort").disconnect(dataSet);
			}
			if (model != null)
			{
				this.port("#ModelPort").connect(model);
			}
			return;
		}

		/// <summary>
		/// Reached both when an input is connected and when a connected input changes.
		/// </summary>
		private void reconfigure(DataView dv)
		{
			this.ui.Reconfigure();
			return;
		}

		/// <summary>
		/// Writes the same value to every connected input, one after another in connection order.
		/// </summary>
		public virtual void setProperty(int tag, string value)
		{
			Iterator iterator = this.inputs.iterator();
			while (iterator.hasNext())
			{
				DataView dataView = (DataView)iterator.next();
				this.setProperty(dataView, tag, value);
			}
			return;
		}

		/// <summary>
		/// Walks the view's first dimension, from index 0 to length(0) minus 1, and skips positions
		/// that have no image. For a double attribute the string is parsed with the
		/// java.lang.Double(String) constructor, so a non-numeric value throws
		/// NumberFormatException and leaves earlier images already changed. A string attribute
		/// takes the value as it is. A null attribute or any other attribute type is left
		/// unchanged.
		/// </summary>
		public virtual void setProperty(DataView dv, int tag, string value)
		{
			for (int index = 0; index < dv.length(0); index++)
			{
				DataSet dataSet = dv.image(new DataPoint(index));
				if (dataSet == null)
				{
					continue;
				}
				DataAttribute dataAttribute = this.get(dataSet, tag);
				if (dataAttribute is DoubleAttribute)
				{
					dataAttribute.set(new java.lang.Double(value));
				}
				else if (dataAttribute is StringAttribute)
				{
					dataAttribute.set(value);
				}
			}
			return;
		}

		/// <summary>
		/// Reads from the first image of the first input only. No inputs, an empty view, a missing
		/// image or a missing attribute each give the empty string; otherwise the result is the
		/// string form of the attribute's value at index 0.
		/// </summary>
		public virtual string getProperty(int tag)
		{
			string str = "";
			string str1;
			if (this.inputs.size() == 0)
			{
				str1 = str;
			}
			else
			{
				DataView item = (DataView)this.inputs.get(0);
				if (item.length(0) == 0)
				{
					str1 = str;
				}
				else
				{
					DataSet dataSet = item.image(new DataPoint(0));
					if (dataSet == null)
					{
						str1 = str;
					}
					else
					{
						DataAttribute dataAttribute = this.get(dataSet, tag);
						str1 = (dataAttribute == null ? str : dataAttribute.getAt(0).ToString());
					}
				}
			}
			return str1;
		}

		/// <summary>
		/// Two tags are looked up in the geometry subset and two in the volume subset; any other
		/// tag is read directly from the image. A missing subset gives null through attribute.
		/// </summary>
		private DataAttribute get(DataSet image, int tag)
		{
			DataAttribute dataAttribute;
			switch (tag)
			{
				case 537350407:
				case 537350405:
					dataAttribute = MPRControlsCore.attribute(MPRControlsCore.geometry(image), tag);
					break;
				case 537350416:
				case 537350754:
					dataAttribute = MPRControlsCore.attribute(MPRControlsCore.volume(image), tag);
					break;
				default:
					dataAttribute = image.get(tag);
					break;
			}
			return dataAttribute;
		}

		/// <summary>
		/// Looks up the tag on a set that may be null, so a missing subset gives null and does not
		/// throw.
		/// </summary>
		private static DataAttribute attribute(DataSet set, int tag)
		{
			DataAttribute dataAttribute = (set == null ? null : set.get(tag));
			return dataAttribute;
		}

		private static DataSet volume(DataSet image)
		{
			DataSet dataSet = MPRControlsCore.subset(image, 537350403);
			return dataSet;
		}

		private static DataSet geometry(DataSet image)
		{
			DataSet dataSet = MPRControlsCore.subset(image, 537350402);
			return dataSet;
		}

		/// <summary>
		/// Follows a two-level path: the first data set under a fixed container tag on the image,
		/// then the first data set under the requested tag inside it. If either level is missing,
		/// the result is null.
		/// </summary>
		private static DataSet subset(DataSet image, int tag)
		{
			DataSet dataSetAt = image.getDataSetAt(537350401, 0, null);
			
			DataSet dataSetAt1 = (dataSetAt == null ? null : dataSetAt.getDataSetAt(tag, 0, null));
			
			return dataSetAt1;
		}

		[JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")][JavaFlags(4227077)]
		public virtual object MemberwiseClone()
		{
			ObjectImpl.clone(this);
			return base.MemberwiseClone();
		}

		/// <summary>
		/// Returns a string representation of this object. As a general convention the
		/// return value should be equivalent to the following Sharp!J expression: <br>
		/// <t> <c>(getClass() + '@' + Integer.toHexString(hashCode()))</c>. </br>
		/// </summary>
		/// <returns>returns a <code>String</code> representation of <code>this</code>
		/// object.</returns>
		[JavaFlags(4227073)]
		public override string ToString()
		{
			return ObjectImpl.jloToString(this);
		}
	}
}
