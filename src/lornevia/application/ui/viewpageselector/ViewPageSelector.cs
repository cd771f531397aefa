/*
 * Keeps a DataSentry pointed at the model of one attached view page and exposes that model's
 * protocol list, current protocol and current composite as strings. The first ViewPage passed to
 * attached becomes the tracked one, and when detached removes it, the next ViewPage still in the
 * attachment list takes over. ModelListener turns attribute changes on the tracked model into
 * calls to the abstract currentProtocolChanged or protocolListChanged. ViewPageModelPortListener
 * rebinds the model when the page's model port connects or disconnects. Protocols are found by
 * matching one string attribute of each protocol data set, either its identifier or its display
 * name.
 */
using System;
using System.ComponentModel;
using lornevia.core;
using lornevia.application.imaging.viewpage;
using lornevia.data.model;
using PresentationModel = lornevia.imaging.protocol.PresentationEngine.Model;

namespace lornevia.application.ui.viewpageselector
{
	/// <summary>
	/// Tracks the protocols and composites of the view page it is attached to.
	/// </summary>
	public abstract class ViewPageSelector : Attachable
	{
		/// <summary>
		/// Tag of a protocol's identifier attribute; getProtocolName and getCompositeNames search
		/// by it, and setProtocolByName reads it back as the value to store.
		/// </summary>
		private const int PROTOCOL_ID_TAG = 1074221056;
		/// <summary>
		/// Tag of the sequence in the view page model whose entries are the protocol data sets that
		/// getProtocolDataSet scans.
		/// </summary>
		private const int PROTOCOL_DATA_SETS_TAG = 1074221062;

		public ViewPageSelector()
		{
			this.model = new DataSentry();
			this.modelSink = new ModelListener(this);
			this.viewPageModelPortSink = new ViewPageModelPortListener(this);
			this.viewPage = null;
			this.attachments = new java.util.ArrayList();
			// This listener stays registered while setViewPage and the port listener swap the data
			// set the sentry watches.
			model.addListener(modelSink);
		}
	
		/// <summary>
		/// Returns the protocol identifiers held in the model's protocols attribute, or an empty
		/// array when no model is bound or the attribute is absent.
		/// </summary>
		public virtual string[] getProtocols()
		{
			DataSet vmodel  = model.getDataSet();

			if ( vmodel != null ) 
			{
				DataAttribute vprotocols = vmodel.get(ViewPage.Model.protocols);
			
				if ( vprotocols != null ) 
				{
					return (string[])vprotocols.toArray(new string[0]);
				}
			}
			
			return new String[0];
		}

		/// <summary>
		/// Maps an identifier to a display name by finding the protocol data set with that
		/// identifier and reading its name; null, empty or unknown identifiers give an empty
		/// string.
		/// </summary>
		public virtual string getProtocolName(String protocol)
		{
			if ( protocol != null && !protocol.Equals("") )
			{
				DataSet protocolDataSet = getProtocolDataSet( PROTOCOL_ID_TAG, protocol);

				if ( protocolDataSet != null ) 
				{
					return protocolDataSet.getStringAt( PresentationModel.Component.name, 0, "");
				}
			}

			return "";
		}

		public virtual string getProtocol()
		{
			DataSet vmodel = model.getDataSet();
			if ( vmodel != null )
			{
				return vmodel.getStringAt(ViewPage.Model.protocol, 0, "");
			}

            return "";
		}

		public virtual void setProtocol(string protocol)
        {
			DataSet vmodel = model.getDataSet();
			if ( vmodel != null ) 
			{
				vmodel.setAt(ViewPage.Model.protocol, 0, protocol);
			}
		}

		/// <summary>
		/// Inverse of getProtocolName: finds the protocol by display name and stores its identifier
		/// as the current protocol. With duplicate names the first match in the sequence wins, and
		/// an unknown name leaves the current protocol unchanged.
		/// </summary>
		public virtual void setProtocolByName(string name)
		{
			if ( name != null && !name.Equals("") )
			{
				DataSet protocolDataSet = getProtocolDataSet( PresentationModel.Component.name, name);

				if ( protocolDataSet != null ) 
				{
					setProtocol(protocolDataSet.getStringAt(PROTOCOL_ID_TAG, 0, ""));
				}
			}
		}

		public virtual string getCompositeName()
		{
			DataSet dataSet = model.getDataSet();
			if ( dataSet != null )
			{
				return dataSet.getStringAt(ViewPage.Model.composite, 0, "");
			}

            return "";
		}

		public virtual DataSet getModel()
		{
		    return model.getDataSet();
		}

		/// <summary>
		/// The select call only sizes the result; the names come from walking the description
		/// sequence and keeping entries named Protocol:Composite, ignoring case. For example,
		/// descriptions Composite A, Other, Composite B give a count of 2, and the walk fills A and
		/// then B.
		/// </summary>
		public virtual string[] getCompositeNames(string protocol)
		{
			if ( protocol != null && !protocol.Equals("") )
			{
				DataSet protocolDataSet = getProtocolDataSet(PROTOCOL_ID_TAG, protocol);
                if (protocolDataSet != null)
                {
                    DataEntity[] compositeDescriptions = protocolDataSet.select("./protocol:description/protocol:Composite");
                    if (compositeDescriptions.Length > 0)
                    {
                        String[] compositeNames = new String[compositeDescriptions.Length];
                        SequenceAttribute protocolDescription = (SequenceAttribute)protocolDataSet.get(PresentationModel.description);
                        int compositesFound = 0;
                        java.util.Iterator iterator = protocolDescription.iterator();
                        while (iterator.hasNext())
                        {
                            DataSet compositeDescription = (DataSet)iterator.next();
                            if (String.Equals(compositeDescription.name(), "Protocol:Composite", StringComparison.OrdinalIgnoreCase))
                            {
                                compositeNames[compositesFound] = compositeDescription.getStringAt(PresentationModel.Component.name, 0, "");
                                compositesFound++;
                                // Stops once the array is full, so a longer sequence cannot index
                                // past its end.
                                if (compositesFound >= compositeDescriptions.Length)
                                {
                                    break;
                                }
                            }
                        }
                        return compositeNames;
                    }
                }
			}

			return new String[0];			
		}
	    
		public virtual void setCompositeByName(string compositeName)
		{
			DataSet dataSet = model.getDataSet();
			if ( dataSet != null ) 
			{
				dataSet.setAt(ViewPage.Model.composite, 0, compositeName);
			}
		}

		private ViewPage getViewPage()
		{
			return viewPage;
		}

		/// <summary>
		/// Moves the model-port listener from the old page to the new one, points the sentry at the
		/// new page's model or at null, then rebuilds the list. Passing the current page does
		/// nothing, so the listener is not added twice.
		/// </summary>
		private void setViewPage(ViewPage viewPage)
		{
			if (viewPage != this.viewPage)
			{
				if (this.viewPage != null)
				{
					(this.viewPage).port("#ModelPort").removeListener(viewPageModelPortSink);					
				}
				this.viewPage = viewPage;
				if (this.viewPage != null)
				{
					model.setDataSet(this.viewPage.getModel());
					(this.viewPage).port("#ModelPort").addListener(viewPageModelPortSink);
				}
				else 
				{
					model.setDataSet(null);
				}
				protocolListChanged();
			}
		}
	    
		/// <summary>
		/// Linear search for the first protocol data set whose string at nameTag equals
		/// protocolName exactly. A missing attribute reads as an empty string, so an empty
		/// protocolName can match; the callers shown reject empty names first. Returns null when
		/// nothing matches or no model is bound.
		/// </summary>
		public virtual DataSet getProtocolDataSet(int nameTag, String protocolName)
		{
			DataSet viewPageModel = model.getDataSet();

			if ( viewPageModel != null ) 
			{
				SequenceAttribute protocols = (SequenceAttribute)viewPageModel.get(PROTOCOL_DATA_SETS_TAG);

				if ( protocols != null )
				{
					for ( int i = 0; i < protocols.size(); i++ )
					{
						DataSet protocol = protocols.get(i);
						if ( protocol != null )
						{
							String name = protocol.getStringAt(nameTag, 0, "");
							if ( name.Equals(protocolName) )
							{
								return protocol;
							}
						}
					}
				}
			}

			return null;
		}
	 
		/// <summary>
		/// Every attached actor is recorded, but a ViewPage is tracked only when none is tracked
		/// yet; later pages wait in the list as fallbacks.
		/// </summary>
		public virtual void attached(Pin pin)
		{			
			Portal attachment = pin.port().actor;
			attachments.add(attachment);
			if ( (attachment is ViewPage) && getViewPage() == null)
			{
				setViewPage((ViewPage) attachment);
			} 
		}

		public virtual void detached(Pin pin)
		{
			Portal attachment = pin.port().actor;
			attachments.remove(attachment);
			// Only losing the tracked page causes a switch: the first remaining ViewPage in
			// attachment order takes over, or null if none is left.
			if ( (object)getViewPage() == attachment)
			{
				ViewPage nextViewPage = null;
				java.util.Iterator i = attachments.iterator();
				while (i.hasNext()) 
				{
					object o = i.next();
					if (o is ViewPage)
					{
						nextViewPage = (ViewPage) o;
						break;
					}
				}
				setViewPage(nextViewPage);
			}			
		}

        /** Current protocol or composite changed */
		public abstract void currentProtocolChanged();

        /** List of protocol and composite names changed */
		public abstract void protocolListChanged();
		
		
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Portal.Listener viewPageModelPortSink;
		private ViewPage viewPage;
		private java.util.List attachments;

		public class ModelListener : StateChangeListener
		{
			public ModelListener(ViewPageSelector selector)
			{
				this.selector = selector;
			}

			/// <summary>
			/// One event can carry several changes, and each matching change makes its own call, so
			/// a change to both protocol and composite calls currentProtocolChanged twice.
			/// </summary>
			public virtual void occurred(object source, StateChangeEvent e)
			{
				for ( int i = 0; i < e.size(); i++ )
				{
					if ( e.get(i) is AttributeStateChange )
					{
						int tag = ((AttributeStateChange)e.get(i)).tag();
						if ( tag == ViewPage.Model.protocol || tag == ViewPage.Model.composite )
						{
							selector.currentProtocolChanged();
						}
						else if ( tag == ViewPage.Model.protocols )
						{
							selector.protocolListChanged();
						}
					}
				}
			}

			private readonly ViewPageSelector selector;
		}

		public class ViewPageModelPortListener : Portal.Listener
		{
			public ViewPageModelPortListener(ViewPageSelector selector)
			{
				this.selector = selector;
			}

			public virtual void connected(Pin pin)
			{
				// On connection the port's wire is taken as the page model, replacing the data set
				// set from getModel in setViewPage.
				selector.model.setDataSet((DataSet)pin.wire());
				selector.protocolListChanged();
			}

			public virtual void disconnected(Pin pin)
			{
				selector.model.setDataSet(null);
				selector.protocolListChanged();
			}

			private readonly ViewPageSelector selector;
		}
	}
}
