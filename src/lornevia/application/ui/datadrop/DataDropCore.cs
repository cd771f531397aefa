using System;
using System.Collections;
using System.Collections.Generic;

using lornevia.data;
using lornevia.data.model;
using lornevia.imaging.viewer;
using lornevia.core;
using lornevia.application.ui.thumbnailbar;
using lornevia.application.core.interfaces;
using lornevia.application.core;
using lornevia.application.interop;

namespace lornevia.application.ui.datadrop
{
	public partial class DataDropCore: PortalImpl, DataDrop, Actor
	{

		#region Models, Sentries and Listeners
		private Portal.Listener modelPortSink;
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener tnbarPortSink;
		private Portal.Listener viewerPortSink;
		#endregion

		#region Private Fields
		private readonly Logger logger;
		/// <summary>
		/// Keyed by viewer; holds the DataPortListener added to that viewer's data port so
		/// removeViewer can detach the same instance.
		/// </summary>
		java.util.HashMap viewerPortListenerMap;
		/// <summary>
		/// Keyed by data view; holds the listener attached to it so a later disconnect can remove
		/// it.
		/// </summary>
		java.util.HashMap dvListenerMap;
		java.util.HashMap currencyListenerMap = new java.util.HashMap();
		public ThumbnailBar thumbnailBar;
		#endregion

		#region Public Methods (interfaces)

		public virtual void dataViewChanged(Viewer viewer)
		{
		}
		/// <summary>
		/// Returns true when the output on the viewer's output pin allows every input pin declared
		/// by the thumbnail the dropped data belongs to. E.g. allowed {A,B,C} and thumbnail {A,C}
		/// passes; thumbnail {A,D} fails.
		/// </summary>
		public virtual bool validData(Viewer viewer, DataSource ds)
		{
			//Is the data valid for the output pin specified by the viewer's output pin?
			//For e.g. is a PD Macula thumbnail data allowed to be output on the Cfp output pin
			String outpin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			DataSet vOutputSet = this.getOutput(outpin);
			if (vOutputSet == null)
			{ return false;
			}

			DataAttribute att = vOutputSet.get(ThumbnailBar.Model.Output.inputPin);
			ArrayList allowedPinArray = this.getArray((StringAttribute)att);
			// An output with no allowed-pin list accepts any data, even data that cannot be traced
			// to a thumbnail.
			if (allowedPinArray == null || allowedPinArray.Count == 0)
			{ return true;	       //if null or empty, it means all is allowed
			}
			DataSet tnModel = this.getThumbnailModel(ds);
			if (tnModel == null)
			{ return false;
			}
			att = tnModel.get(ThumbnailBar.Model.Thumbnail.inputPin);
			ArrayList tnInpinArray = this.getArray((StringAttribute)att);
	  
			if (tnInpinArray == null || tnInpinArray.Count == 0)
			{ 
				logger.warning("No input pins specified for the Thumbnail");
				return false;	       //should not happen for a defined Thumbnail
			}
			// A shortcut only: a thumbnail listing more pins than the output allows cannot be a
			// subset, assuming the thumbnail list has no duplicates.
			if (tnInpinArray.Count > allowedPinArray.Count)
			{ return false;	 //there is more input pins than allowed
			}
			// Comparison is exact and case-sensitive, unlike the pin lookups elsewhere in this
			// class.
			for (int i = 0; i < tnInpinArray.Count; i++) 
			{
				String pin = (String)(tnInpinArray[i]);
				if (!allowedPinArray.Contains(pin))
				{//if the tnInpinArray pin is not allowed
					return false;
				}
			}
			//if we are here then the thumbnail's pins list is a subset of the allowed list
			return true;
		}

		/** 
	 * We can initiate the datapin connection of the viewer to the output
	 * dataview(s) when the viewer is connected on the outputPin
	 */
		void connectOutput(String outputPin)
		{
			// Runs when a thumbnail-bar output pin gets wired; every viewer whose model names that
			// output pin gets the new data connected.
			java.util.List viewerPorts = port("#ViewerPort").pins();
			java.util.Iterator iterator = viewerPorts.iterator();
			while (iterator.hasNext())
			{
				Pin pin = (Pin)(iterator.next());
				Object viewerObj = pin.wire();
				if (!(viewerObj is Viewer)) 
				{
					continue;
				}
				// Non-viewer wires are skipped before this call because getPin compares viewers by
				// reference.
				if (!getPin((Viewer)viewerObj, DataDrop.Model.Viewer.outputPin).Equals(outputPin))
				{
					continue;
				}
				connectOutputData((Viewer)viewerObj);
			}
		}
		
		/// <summary>
		/// Mirror of connectOutput: viewers on this output pin lose the connection on their own
		/// data pin.
		/// </summary>
		void disconnectOutput(String outputPin)
		{
			java.util.List viewerPorts = port("#ViewerPort").pins();
			java.util.Iterator iterator = viewerPorts.iterator();
			while (iterator.hasNext())
			{
				Pin pin = (Pin)(iterator.next());
				Object viewerObj = pin.wire();
				if (!(viewerObj is Viewer)) 
				{
					continue;
				}
				if (!getPin((Viewer)viewerObj, DataDrop.Model.Viewer.outputPin).Equals(outputPin))
				{
					continue;
				}
				((Viewer)viewerObj).port("#DataPort").disconnect(
					getPin((Viewer)viewerObj, DataDrop.Model.Viewer.dataPin));
			}
		}

		/** 
	 *  Establishes the data connection between the viewer and the data provide
	 * For e.g viewer's output is connected to a Thumbnail in the bar,
	 * Drag a thumbnail connected to an ND viewer to the MD viewer.
	 */
		public virtual void connectData(Viewer viewer, DataSource ds, String dataPin) 
		{
			if (ds == null)
			{   //sanity
				return;
			}
			// An existing connection to the same source is kept untouched so listeners do not see
			// a spurious disconnect/connect pair; a different source is swapped out.
			if (viewer.port("#DataPort").contains(dataPin))
			{
				DataSource oldDS = (DataSource)
					viewer.port("#DataPort").pin(dataPin).wire();
				if (oldDS.Equals(ds))
				{//same data, lets not do anything to it
					return;
				}
				//remove the existing connection
				viewer.port("#DataPort").disconnect(dataPin);

			}
			//set a new connection
			viewer.port("#DataPort").connect(dataPin, ds);
		}

		public virtual void connectOutputData(DataSet viewerModel, Viewer viewer) 
		{
			if (viewer == null || viewerModel == null)
			{
				return;
			}
			// Both the output pin and the data pin must be named in the viewer model; an empty
			// value means the viewer takes no output data.
			String outputPin = viewerModel.getStringAt(DataDrop.Model.Viewer.outputPin, 0, "");
			if (outputPin.Equals(""))
			{
				return;
			}
			String viewerDataPin = viewerModel.getStringAt(DataDrop.Model.Viewer.dataPin, 0, "");
			if (viewerDataPin.Equals(""))
			{
				return;
			}
			// May be null when the bar or its output pin is absent; connectData then does nothing.
			DataSource outputData = this.getOutputData(outputPin);
			connectData(viewer, outputData, viewerDataPin);

		}

		/** connect viewers to proper output - this is called if the
		 * viewer or the thumbnailbar gets connected
		 */
		public virtual void connectOutputData() 
		{
			if (getModel() == null)
			{
				return;
			}
			
			DataAttribute viewerAttribute = getModel().get(DataDrop.Model.viewer);
			if (viewerAttribute == null)
			{
				return;
			}
			for (int i = 0; i < viewerAttribute.size(); i++) 
			{
				DataSet viewerModel = (DataSet)(viewerAttribute.getAt(i));
				String viewerPin = viewerModel.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (viewerPin.Equals(""))
				{
					continue;
				}
				if (port("#ViewerPort") == null)
				{
					continue;
				}
				if (port("#ViewerPort").pin(viewerPin) == null)
				{
					continue;
				}
				Viewer viewer = (Viewer)port("#ViewerPort").pin(viewerPin).wire();
				connectOutputData(viewerModel, viewer);
			}

		}
		/// <summary>
		/// Same walk as the parameterless overload but only for the model entries wired to this
		/// viewer (by reference).
		/// </summary>
		public virtual void connectOutputData(Viewer viewer) 
		{
			if (getModel() == null)
			{
				return;
			}
			DataAttribute viewerAttribute = getModel().get(DataDrop.Model.viewer);
			if (viewerAttribute == null)
			{
				return;
			}
			for (int i = 0; i < viewerAttribute.size(); i++) 
			{
				DataSet viewerModel = (DataSet)(viewerAttribute.getAt(i));
				String viewerPin = viewerModel.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				if (viewerPin.Equals(""))
				{
					continue;
				}
				if (port("#ViewerPort") == null)
				{
					continue;
				}
				if (port("#ViewerPort").pin(viewerPin) == null)
				{
					continue;
				}
				Viewer curV = (Viewer)port("#ViewerPort").pin(viewerPin).wire();
				if (curV != viewer)
				{
					continue;
				}
				connectOutputData(viewerModel, viewer);

			}
		}

		/** 
		 * Return the value of the tag attribute from the viewer model
		 * of the given viewer
		 */

		public virtual String getPin(Viewer viewer, int tag) {
			DataSet viewersModel = getModel();
			if (!viewersModel.contains(DataDrop.Model.viewer)) {
				return "";
			}
			int size = viewersModel.get(DataDrop.Model.viewer).size();
			for (int i = 0; i < size; i++) 
			{
				DataSet viewerDataModel = viewersModel.getDataSetAt(DataDrop.Model.viewer, i);
				String viewerPin = viewerDataModel.getStringAt(DataDrop.Model.Viewer.viewerPin, 0, "");
				// Entries whose viewer pin is empty or not present on the viewer port are ignored
				// rather than treated as errors.
				if (viewerPin.Equals("") || !port("#ViewerPort").contains(viewerPin)) 
				{
					continue;
				}
				Viewer viewerCom = (Viewer)port("#ViewerPort").pin(viewerPin).wire();
				if (viewerCom == viewer) 
				{
					return viewerDataModel.getStringAt(tag, 0, "");				
				}
			}
			return "";
		}

		/// <summary>
		/// Order matters: existing data views are hooked first, then the port listener catches
		/// later connects, so no data view goes unwatched.
		/// </summary>
		public virtual void addViewer(Viewer viewer) 
		{
			//is there any data on it
			this.updateAndWatchAllPins(viewer);

			//any data set/unset from now on track
			DataPortListener dataPortListener = new DataPortListener(this, viewer);
			viewer.port("#DataPort").addListener(dataPortListener);
			viewerPortListenerMap.put(viewer, dataPortListener);

			//connect data view of this viewer to proper output
			CurrencyListener curListener = new CurrencyListener(this, viewer);
			// Takes the first currency node; this assumes the viewer model always has one.
			DataSet currency = (DataSet)(viewer.getModel().select( "./viewer:currency/viewer:Currency")[0]);
			currency.addListener(curListener);
			currencyListenerMap.put(viewer, curListener);
			// Reacting to currency changes starts now; the output is connected after the listener
			// is in place.
			connectOutputData(viewer);
		}
		
		/// <summary>
		/// Detaches the data-port, currency and data-view listeners added for this viewer.
		/// </summary>
		public virtual void removeViewer(Viewer viewer) 
		{
			if (currencyListenerMap.containsKey(viewer))
			{
				DataSet currency = (DataSet)(viewer.getModel().select( "./viewer:currency/viewer:Currency")[0]);
				currency.removeListener((CurrencyListener)currencyListenerMap.get(viewer));
				currencyListenerMap.remove(viewer);
			}
			java.util.Iterator iterator = viewer.port("#DataPort").pins().iterator();
			while (iterator.hasNext())
			{
				Object dvObj = ((Pin)iterator.next()).wire();
				if (dvObj is DataView && dvListenerMap.containsKey(dvObj))
				{
					((DataView)dvObj).removeListener((DataViewListener)dvListenerMap.get(dvObj));
					dvListenerMap.remove(dvObj);
				}
			}
			if (viewerPortListenerMap.containsKey(viewer)) 
			{
				DataPortListener dataPortListener = (DataPortListener)
					viewerPortListenerMap.get(viewer);
				viewer.port("#DataPort").removeListener(dataPortListener);
				viewerPortListenerMap.remove(viewer);

			}
		}
		
		void updateAndWatchAllPins(Viewer viewer) 
		{
			//is there any data on it
			java.util.List viewerPorts = viewer.port("#DataPort").pins();
			java.util.Iterator iterator = viewerPorts.iterator();
			while (iterator.hasNext())
			{
				Pin pin = (Pin)(iterator.next());
				if (!(pin.wire() is DataView))
				{
					continue;
				}
				DataView curDv = (DataView)pin.wire();
				//any dataview change on it
				DataViewListener curlistener = new DataViewListener(this, viewer);
				curDv.addListener(curlistener);
				dvListenerMap.put(curDv, curlistener);
			}			
		}

		#region DataDrop Interface





		#region Actor Interface

		public virtual DataSet getModel() 
		{
			Port modelPort = port("#ModelPort");
			// An unconnected model port yields null rather than throwing.
			return  modelPort.count() > 0 ? (DataSet)modelPort.pin(0).wire() : null;
		}

		public virtual void setModel(DataSet model) 
		{
			DataSet currentModel = getModel();
			// Reference comparison: setting the same instance again is a no-op and fires no port
			// events.
			if (currentModel == model) 
			{
				return;
			}
			if (currentModel != null) 
			{
				port("#ModelPort").disconnect(currentModel);
			}
			if (model != null) 
			{
				port("#ModelPort").connect(model);
			}
		}
		#endregion Actor Interface

		#endregion DataDrop Interface
		#endregion Public Methods (interfaces)
		#region private Methods

		/// <summary>
		/// Name of the data-port pin wired to the given data view, or "" if none.
		/// </summary>
		private String getPin(Viewer viewer, DataView dv) 
		{
			object[] viewerPorts = viewer.port("#DataPort").pins().toArray();
			for (int rnd = 0; rnd < viewerPorts.Length; rnd++)
			{
				Pin pin = (Pin)(viewerPorts[rnd]);
				if (!(pin.wire() is DataView)) 
				{
					continue;
				}
				if (((DataView)pin.wire()).Equals(dv)) 
				{
					return pin.name();
				}
			}
			return "";
		}

		/** 
		 * return DataSet from the Model.Thumbnail.thumbnailPin
		 */
	private DataSet getThumbnailModel(String thumbnailPin) 
	{
			// Null or empty pin names never match a thumbnail.
			if (thumbnailBar == null ||
				thumbnailPin == null || thumbnailPin.Equals(""))
			{
				return null;
			}
       		DataSet thumbnailBarModel = thumbnailBar.getModel();

			if (!thumbnailBarModel.contains(ThumbnailBar.Model.thumbnail))
 		    {
				return null;
			}

			for (int rnd = 0; rnd < thumbnailBarModel.get(ThumbnailBar.Model.thumbnail).size(); rnd++) 
			{
				DataSet output = thumbnailBarModel.getDataSetAt(ThumbnailBar.Model.thumbnail, rnd);
				String pin = output.getStringAt(ThumbnailBar.Model.Thumbnail.thumbnailPin, 0, "");

				// Pin names are matched case-insensitively.
				if (String.Compare(pin, thumbnailPin, true) == 0)
				{
					return output;
				}
			}
			return null;
	}

		/** 
		 * return DataSet from the Model.Thumbnail that the dragged DataSource
		 * connected to
		 */
		private DataSet getThumbnailModel(DataSource ds) 
		{
			if (ds == null)
			{
				return null;
			}
			String pin = this.getThumbnailPin(ds);
			return this.getThumbnailModel(pin);
		}

		/** retrieve the DataNodes of the dataset in an array list */
		private ArrayList getImages(DataSource source) 
		{
			ArrayList ret = new ArrayList();
			if (source == null)
			{
				return ret;
			}
			java.util.Iterator iter = source.content().iterator();
			while (iter.hasNext())
			{
				ret.Add((DataNode)iter.next());
			}
			return ret;
		}

		/** check if the array list have the sam elements in both arrays */
		private bool isEqual(ArrayList array1, ArrayList array2) 
		{
			if ((array1 == null && array2 != null) ||
				(array2 == null && array1 != null) ||
				(array1.Count != array2.Count))
			{
				return false;
			}

			for (int rnd = 0; rnd < array1.Count; rnd++)
			{
				if (!array2.Contains(array1[rnd]))
				{
					return false;
				}
			}
			return true;
		}

		/** 
		 * Return the pin name of the Thumbnail that the wave data is dropped on
		 */
		private String getThumbnailPin(DataSource ds) 
		{
			if (thumbnailBar == null)
			{
				return "";
			}
			Port thumbnail = thumbnailBar.port("#ThumbnailPort");
			if (thumbnail == null)
			{
				return null;
			}
			java.util.List thumbnailPins = thumbnail.pins();
			for (int i = 0; i < thumbnailPins.size(); i++)
            {
				String pinName = ((Pin)thumbnailPins.get(i)).name(); 
				// Identity comparison: the dragged source must be the very object wired to the
				// pin.
				if (thumbnail.pin(pinName).wire() == ds) 
				{
					return pinName;
				}
			}

			//hmm maybe this is wierd, but the for some reason a itk drop does 
			//not work against the dragging dataset/dataview
			// which is part of a ND volume, but in that volume's coordinate. 
			//So reslice it does not work on the target
			//so, the src volume is connected to the pin on the output port not the thumbnail
			Port output = thumbnailBar.port("#OutputPort");
			if (output == null)
			{
				return "";
			}
			java.util.List outputPins = output.pins();
			String opin = "";
			for (int rnd = 0; rnd < outputPins.size(); rnd++)
			{
				String pinName = ((Pin)outputPins.get(rnd)).name(); 
				if (output.pin(pinName).wire() == ds) 
				{
					opin = pinName;
					break;
				}
			}
			if (opin.Equals(""))
			{
				logger.error("Unable to find a pin that the dragged data is connected to the Thumbnail's OUTPUT port on");
				// Null, not "", so callers can tell a failed lookup apart from a missing bar.
				return null;
			}
			//what thumbnail is this output connected to?
			DataSet outputM = thumbnailBar.getOutputModelForPin(opin);
			
			return outputM.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
		}



		public virtual void setActive(Viewer viewer, String active) 
		{		   
			//set the output model active attribute
			String viewerOutputPin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			DataSet outputModel = this.getOutput(viewerOutputPin);
			if (outputModel == null)
			{
				return;
			}
			// An output without an active flag counts as false, so setting false on it causes no
			// write.
			String curActive = outputModel.getStringAt(ThumbnailBar.Model.Output.active, 0, java.lang.Boolean.FALSE.ToString());
			// Writes only on a real change, compared case-insensitively, to avoid firing model
			// change events needlessly.
			if (String.Compare(curActive, active, true) != 0)				
			{
				outputModel.setAt(ThumbnailBar.Model.Output.active, 0, active);
			}
		}

		/** 
		 * Allow specification of only 1 thumbnail output per thumbnail.
		 * If a Data is dropped on the viewer which has the output to the 
		 * Thumbnail then reset the thumbnailpin attribute of the output model to the
		 * one found on the outputvlume set 
		 */
		public virtual void updateOutputThumbnailPin(Viewer viewer, DataSource ds) 
		{	
			if (thumbnailBar == null)
			{
				return;
			}
			// A null pin means the dragged data came from no thumbnail or output, so the model is
			// left as is.
			String thumbnailPin = this.getThumbnailPin(ds);
			if (thumbnailPin == null)
			{
				return;	
			}
			
			if (thumbnailBar != null && thumbnailBar.getModel() != null) 
			{
				//user may actually want multipleoutputs per thumbnail i.e. a new output when dropped.
				String mOutputAllowed = thumbnailBar.getModel().getStringAt(ThumbnailBar.Model.multipleOutputsPerThumbnail, 0, "Y");
				if (String.Compare(mOutputAllowed, "N", true) == 0)
				{
					// Must run before the write below, otherwise the output just set would be
					// cleared as well.
					this.clearOutput(thumbnailPin); //set all outputs that have this outputpin to null
				}
			}
			String viewerOutputPin = getPin(viewer, DataDrop.Model.Viewer.outputPin);
			DataSet outputModel = this.getOutput(viewerOutputPin);
			if (outputModel == null)
			{
				return;
			}
			outputModel.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, thumbnailPin);
		}

		/** 
		 * Set all thumbnailpin attribute for all the output for this
		 * specific thumbnail pin to empty.
		 */
		private void clearOutput(String thumbnailPin) 
		{
			if (thumbnailBar == null)
			{
				return;	
			}
			DataSet thumbnailBarModel = thumbnailBar.getModel();
			if (!thumbnailBarModel.contains(ThumbnailBar.Model.output))
			{
				return;
			}
			int nOutput = thumbnailBarModel.get(ThumbnailBar.Model.output).size();
			for (int i = 0; i < nOutput; i++) 
			{
				DataSet output = thumbnailBarModel.getDataSetAt(ThumbnailBar.Model.output, i);
				String pin = output.getStringAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				// Exact, case-sensitive match, whereas getOutput and getThumbnailModel compare
				// case-insensitively.
				if (pin.Equals(thumbnailPin))
				{
					output.setAt(ThumbnailBar.Model.Output.thumbnailPin, 0, "");
				}
			}
		}

		/** 
		 * Return the output dataset for the outputPin
		 */
		private DataSet getOutput(String outputPin) 
		{
			if (thumbnailBar == null)
			{
				return null;	
			}
			DataSet thumbnailBarModel = thumbnailBar.getModel();
			if (!thumbnailBarModel.contains(ThumbnailBar.Model.output))
			{
				return null;
			}
			for (int rnd = 0; rnd < thumbnailBarModel.get(ThumbnailBar.Model.output).size(); rnd++) 
			{
				DataSet output = thumbnailBarModel.getDataSetAt(ThumbnailBar.Model.output, rnd);
				String pin = output.getStringAt(ThumbnailBar.Model.Output.outputPin, 0, "");

				// First output whose pin matches wins, ignoring case.
				if ((String.Compare(pin, outputPin, true) == 0))
				{
					return output;
				}
			}
			return null;
		}

		/** 
		 * Return the output data (dataview or dataset model) for the outPin
		 */
		private DataSource getOutputData(String outputPin) 
		{
			if (thumbnailBar == null)
			{
				return null;	
			}
			if (thumbnailBar.port("#OutputPort") == null ||
                thumbnailBar.port("#OutputPort").pin(outputPin) == null)
			{
				return null;
			}
			return (DataSource)(thumbnailBar.port("#OutputPort").pin(outputPin).wire());
		}

		/** 
	     * Convert the Array to an ArrayList
	     */
		private ArrayList getArray(StringAttribute att) 
		{
			ArrayList ret = new ArrayList();
			// Always returns a list, never null; a missing attribute gives an empty one.
			if (att == null || att.size() == 0)
			{
				return ret;
			}
			for (int rnd = 0; rnd < att.size(); rnd++)
			{
				ret.Add((String)att.getAt(rnd));
			}
			return ret;
		}
		#region Nested type: DataPortListener

			public class DataPortListener: Portal.Listener  
		{
			Viewer viewer;
			/// <summary>
			/// One DataViewListener is shared by every data view on this viewer, so the map entries
			/// all point to the same instance.
			/// </summary>
			DataViewListener listener;
			DataDropCore outer;
			
			public DataPortListener(DataDropCore outer, Viewer viewer) 
			{
				this.outer = outer;
				this.viewer = viewer;
				listener = new DataViewListener(outer, this.viewer);
			}
			
			public virtual void connected(Pin pin) 
			{
				// Role compared by reference with !=; this relies on the role strings being the
				// same interned instance.
				if (pin.port().role() != "#DataPort")
				{
					return;
				}
				// The active pin is marked before the listener is attached.
				outer.setActivePin(viewer, pin.name());
				if (!(pin.wire() is DataView))
				{
					return;
				}
				DataView dv = (DataView)pin.wire();
				dv.addListener(listener);
				outer.dvListenerMap.put(dv, listener);
			}

			public virtual void disconnected(Pin pin) 
			{
				outer.removeActivePin(viewer, pin.name());
				if (!(pin.wire() is DataView))
				{
					return;
				}
				DataView dv = (DataView)pin.wire();
				DataViewListener dvl = (DataViewListener)outer.dvListenerMap.get(dv);
				dv.removeListener(dvl != null ? dvl : listener);
				outer.dvListenerMap.remove(dv);
			}
		} // class DataPortListener

		#endregion Nested type: DataPortListener

		#region Nested type: DataViewListener

		
			public class DataViewListener: DataSource.ChangeListener 
		{
	
			Viewer viewer;
			DataDropCore outer;

			public DataViewListener(DataDropCore outer, Viewer viewer) 
			{
				this.outer = outer;
				this.viewer = viewer;
			}

			/// <summary>
			/// A change on any watched data view makes its pin the active one for the viewer.
			/// </summary>
			public virtual void occurred(DataSource sender, DataSource.ChangeEvent e) 
			{
				outer.dataViewChanged(viewer);
				DataView source = (DataView)sender;
				String pin = outer.getPin(viewer, source);
				outer.setActivePin(viewer, pin);
			}
		} // class DataViewListener

		#endregion Nested type: DataViewListener

		#region Nested type: CurrencyListener

		public class CurrencyListener : StateChangeListener
        {
			private const int CURRENCY_TAG = 1074221068;
			Viewer viewer;
			DataDropCore outer;
			public	CurrencyListener(DataDropCore outer, Viewer inV)
			{
				this.outer = outer;
				viewer = inV;
			}
			public virtual void occurred(Object source, StateChangeEvent e) 
			{
				for (int rnd = 0; rnd < e.size(); rnd++)
				{
					if (!(e.get(rnd) is AttributeStateChange))
					{
						continue;
					}
					AttributeStateChange asc = (AttributeStateChange)e.get(rnd);
					if (asc.tag() != CURRENCY_TAG)
					{
						continue;
					}
					// A currency of -1 or less means the viewer has no current item, and its
					// output is marked inactive; otherwise active.
					int current = ((DataSet)source).getIntAt(CURRENCY_TAG, 0, -1);
					//not yet connected to a viewer
					if (current >= 0)
				   {
					   outer.setActive(viewer, java.lang.Boolean.TRUE.ToString());
				   }
				   else
				   {
					   outer.setActive(viewer, java.lang.Boolean.FALSE.ToString());
				   }
				}
			}

		} // class CurrencyListener

		#endregion Nested type: CurrencyListener

		#region Nested type: OutputPortListener

			public class OutputPortListener: Portal.Listener  
		{
			DataDropCore outer;
	
			public virtual void connected(Pin pin) 
			{
				outer.connectOutput(pin.name());
			}

			public virtual void disconnected(Pin pin) 
			{
				outer.disconnectOutput(pin.name());
			}

			public OutputPortListener(DataDropCore outer)
			{
				this.outer = outer;
			}
		} // class OutputPortListener

		#endregion Nested type: OutputPortListener

		#region Nested type: ModelPortListener

			public class ModelPortListener: Portal.Listener  
		{
			DataDropCore outer;

			#region Portal.Listener Interface

			public virtual void connected(Pin pin) 
			{
				outer.logger.info("Model set.");
				DataSet model = (DataSet)pin.wire();
				if (model == null)
				{
					return;
				}
				// Fills in missing model defaults before the sentry sees the model and before
				// viewers are reconnected from it.
				model.complete(DataDrop.Model.template());
				outer.model.setDataSet(model);
				outer.connectOutputData(); //reconnect data views according to the model
			}

			public virtual void disconnected(Pin pin) 
			{
				outer.logger.info("Model unset.");
				outer.model.setDataSet(null);
			}
			#endregion Portal.Listener Interface

			public ModelPortListener(DataDropCore outer)
			{
				this.outer = outer;
			}
        } // class ModelPortListener

		#endregion Nested type: ModelPortListener

		#region Nested type: ModelSentryQualifier

		public class ModelSentryQualifier: DataDomainSentry.Qualifier 
		{
			DataDropCore outer;
			
			#region DataDomainSentry.Qualifier Interface

			public virtual bool belongs(DataSet candidate, DataSet parent)
			{
				// Accepts every candidate.
				return true;
			}
			#endregion DataDrop.Model.Sentry.Qualifier Interface

			public ModelSentryQualifier(DataDropCore outer)
			{
				this.outer = outer;
			}
		} // class ModelSentryQualifier

		#endregion Nested type: ModelSentryQualifier

		#region Nested type: ModelSentryListener

			public class ModelSentryListener: StateChangeListener 
		{
			DataDropCore outer;
	
			#region ModelSentry.Listener Interface

			public virtual void occurred(Object source, StateChangeEvent e) 
			{
				
				for (int rnd = 0; rnd < e.size(); rnd++)
				{
					if (!(e.get(rnd) is AttributeStateChange))
					{
						continue;
					}
					AttributeStateChange attChange = (AttributeStateChange)e.get(rnd);
					if (attChange.tag() != DataDrop.Model.viewer)
					{
						continue;
					}
				}
			}
			#endregion ModelSentry.Listener Interface

			public ModelSentryListener(DataDropCore outer)
			{
				this.outer = outer;
			}
        } // class ModelSentryListener

		#endregion

		#region Nested type: ThumbnailBarListener

			public class ThumbnailBarListener: Portal.Listener 
		{
			DataDropCore outer;

			#region Portal.Listener Interface

			public virtual void connected(Pin pin) 
			{
				outer.logger.info("Thumbnail Bar connected.");
				Object thumbnailBarObj = pin.wire();
				if (thumbnailBarObj == null || !(thumbnailBarObj is ThumbnailBar))
				{
					return;
				}
				// The output-port listener must be added before connectOutputData so later output
				// changes also reach the viewers.
				outer.thumbnailBar = (ThumbnailBar)thumbnailBarObj;
				if (outer.thumbnailBar.port("#OutputPort") != null) 
				{
                    outer.thumbnailBar.port("#OutputPort").
						addListener(new OutputPortListener(outer));
				}
				outer.connectOutputData();
			}

			public virtual void disconnected(Pin pin) 
			{
				outer.logger.info("Thumbnail Bar disconnected.");
				// Listeners added to the old bar's output port are not removed here.
				outer.thumbnailBar = null;
			}
			#endregion Portal.Listener Interface

			public ThumbnailBarListener(DataDropCore outer)
			{
				this.outer = outer;
			}
        } // class ThumbnailBarListener

		#endregion Nested type: ThumbnailBarListener

			#region Nested type: ViewerPortListener

			public class ViewerPortListener: Portal.Listener 
		{
			DataDropCore outer;

			#region Portal.Listener Interface

			public virtual void connected(Pin pin) 
			{
				outer.logger.info("Viewer connected on pin [" + pin.name() + "].");
				Object viewerObj = pin.wire();
				if (viewerObj == null || !(viewerObj is Viewer))
				{
					return;
				}
				outer.addViewer((Viewer)viewerObj);
			}


			public virtual void disconnected(Pin pin) 
			{
				outer.logger.info("Viewer disconnected.");
				Object viewerObj = pin.wire();
				outer.removeViewer((Viewer)viewerObj);
			}
			#endregion Portal.Listener Interface

			public ViewerPortListener(DataDropCore outer)
			{
				this.outer = outer;
			}
		} // class ViewerPortListener

		#endregion Nested type: ViewerPortListener

		#endregion private Methods
	} // class DataDropCore

} // lornevia.application.ui.datadrop
