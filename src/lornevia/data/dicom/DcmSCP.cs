using System;
using System.Collections;
using System.Runtime.CompilerServices;
using lornevia.data.dicom;

namespace lornevia.data.dicom
{
	/**
	 * This class represents a generic DICOM Service Class Provider.
	 * It handles the generic functionality of accepting incoming
	 * associations on behalf of the subclass.
	 * @since 4.0.0
	 */
	public abstract partial class DcmSCP
	{
		/**
		 * Interface definition required for outside classes to listen for DICOM messages.
		 */
		public interface MessageListener
		{
			void incomingMessage ( DcmMsgIndication msg );
		}

		/**
		 * This inner class exists to support multiple DcmSCP objects attached to a single
		 * DcmListener. It allows the function of the group of objects to
		 * be transparent.
		 */
		private partial class ListenerRelay : DcmListener.AcceptListener
		{
			/**
			 * Individual relays are stored here against the AETitle of the DcmListener.
			 */
			private static Hashtable relays = new Hashtable ();

			/** The DcmListener that this object relays attachments to. */
			private DcmListener listener;

			/** A list of DcmSCP objects that have attached to this relay. */
			private ArrayList services;

			/** The number of services that have been activated on this relay. */
			private int activeCount;

			/** A mutex object to allow synchronised access. */
			private readonly object mutex = new Object();

			/**
			 * Attach a service to a listening parent.
			 * This is a static call, because the target object has to be found by
			 * searching the relays for a listener whose AETitle matches the given
			 * target service.
			 * If a listener doesn't already exist, it is created.
			 * @param service The service object to attach
			 */
			public static ListenerRelay addService ( DcmSCP service )
			{
				ListenerRelay relay = null;
				string aeTitle = service.getServiceInfo().getAETitle();
				// The key joins the AE title and the context name, for example
				// "STORE\DicomDefault". Services share one listener only when both parts match.
				String where = aeTitle+"\\"+service.context.name;
				// The check and the insert happen under one lock, so two services with the same
				// key can never create two listeners.
				lock(relays)
				{
					relay = (ListenerRelay)relays[where];
					if ( relay == null )
					{
						relay = new ListenerRelay (aeTitle, service.context);
						relays.Add (where, relay);
					}
				}
				// Attaching happens outside the registry lock, because attach holds its own lock
				// on the service list.
				relay.attach (service);
				return (relay);
			}

			/**
			 * Construct the ListenerRelay object.
			 * This consists of creating a DcmListener and making it call the
			 * onNewAssociation method.
			 * @param aeTitle The AE Title that messages will be sent to
			 * @param ctx The DicomContext
			 */
			private ListenerRelay ( string aeTitle, DicomContext ctx )
			{
				services = new ArrayList ();
				activeCount = 0;
				listener = new DcmListener (ctx, aeTitle);
				listener.setAcceptListener (this);
			}

			/**
			 * Add an SCP object to this ListenerRelay.
			 * @param scp The DcmSCP object to attach to here
			 */
			private void attach ( DcmSCP scp )
			{
				lock(services)
				{
					// A service attached twice stays in the list only once, so it is never offered
					// the same association twice.
					if ( services.Contains (scp) )
					{
						return;
					}
					services.Add (scp);
				}
			}

			/**
			 * This method is called for each new association arriving at the
			 * DcmListener.
			 * Since DcmSCP objects will use the IndicationListener they have to
			 * setup as the listener for the association, these calls will need
			 * to be appropriately relayed to the right objects.
			 * This method declares a new IndicationListener for the new
			 * DicomAssociation that relays all incoming indication events to the
			 * inner class ListenerRelay.AssocRelay.
			 * @param assoc The newly created DicomAssociation
			 */
			public void onNewAssociation ( DicomAssociation assoc )
			{
				// Each association gets its own relay object, which holds that association for
				// every indication that later arrives on it.
				assoc.subscribe (new AssocRelay (this, assoc));
			}

			/**
			 * Decrement the "active" count and close down the DcmListener if
			 * it is no longer needed.
			 */
			public void stop ()
			{
				lock(mutex)
				{
					// The count never drops below zero. A stop with no matching activate still
					// reaches the zero check below, which stops the listener.
					if ( activeCount > 0 )
					{
						activeCount--;
					}
					if ( activeCount == 0 )
					{
						/* no more users, so close the listener down */
						listener.stop ();
					}
				}
			}

			/**
			 * This inner class is used by the "AssocRelay" to pass an
			 * association indication on to every active service attached
			 * to the relay.
			 */
			private class AssocIndHandler : DcmMsgIndication.IndicationProcessor
			{
				/** The relay whose services receive the indication. */
				private readonly ListenerRelay parent;

				public AssocIndHandler ( ListenerRelay parent )
				{
					this.parent = parent;
				}

				public void onIndication (DcmMsgIndication indication)
				{
					// The list is locked only long enough to read one entry, so a service attached
					// during the walk is still picked up. Callbacks into a service then run
					// without the lock held.
					for ( int i = 0 ; ; i++ )
					{
						DcmSCP svc = null;
						lock(parent.services)
						{
							if ( i < parent.services.Count )
							{
								svc = (DcmSCP)parent.services[i];
							}
							else
							{
								svc = null;
							}
						}
						if ( svc == null ) break;
						if ( svc.isActive() )
						{
							// The cast assumes this handler is only ever given the DcmAssocInd
							// built for a connect.
							svc.onAssociation ((DcmAssocInd)indication);
						}
					}
				}

				public void onCancelIndication ( DcmMsgIndication indication ) {}
			}

			/**
			 * The purpose of this class is to relay indications on a DicomAssociation
			 * to the right parent object.
			 */
			private class AssocRelay : DicomAssociation.IndicationListener
			{
				/**
				 * In this inner class we need to store a reference to the DicomAssociation.
				 * It is declared "final" because it is quite likely that objects will
				 * refer to it in inner classes (such as that used in this method)
				 * and we want it to be accessible to such classes.
				 */
				private readonly DicomAssociation assoc;

				/** The relay whose services receive the indications. */
				private readonly ListenerRelay parent;

				public AssocRelay ( ListenerRelay parent, DicomAssociation assoc )
				{
					this.parent = parent;
					this.assoc = assoc;
				}

				/**
				 * Indication listener object for a DicomAssociation object.
				 * It forms the method of controlling message passing for connect
				 * association request acceptances, pdata reads, or release requests
				 * to the right place.
				 */
				public DicomAssociation.TransportListener onIndication ( int type, String sopClassUID )
				{
					/* this will be returned from this method! */
					DcmMsgIndication ind = null;

					// Type 2 marks an incoming connect. Every attached service, active or not, is
					// offered the one DcmAssocInd, and each active service adds its own
					// presentation contexts to it. Several services sharing a listener can
					// therefore all accept formats on a single association.
					if ( type == 2 )	/* connect */
					{
						/* first, create an assoc ind object */
						DcmAssocInd assind = new DcmAssocInd (assoc, new AssocIndHandler(parent));
						/* go through the list of attached services until a taker is found for the
						* presentation context. */
						for ( int i = 0 ; ; i++ )
						{
							DcmSCP svc = null;
							lock(parent.services)
							{
								if ( i < parent.services.Count )
								{
									svc = (DcmSCP)parent.services[i];
								}
								else
								{
									svc = null;
								}
							}
							if ( svc == null ) break;
							svc.setupAssociation (assind);
						}
						/* this is returned to this method, which then returns it to the
						 * DicomAssociation that made the call to this object
						 */
						ind = assind;
					}
					else if ( type == 52 )	/* release */
					{
						ind = new DcmReleaseInd (assoc);
					}
					else if ( type == 22 )	/* echo */
					{
						ind = new DcmEchoInd (assoc);
					}
					/* we want to allow the sub-classes a chance to intercept the assoc before the
					 * user gets any indications!!!
					 */
					for ( int i = 0 ; ind == null ; i++ )
					{
						DcmSCP svc = null;
						lock(parent.services)
						{
							if ( i < parent.services.Count )
							{
								svc = (DcmSCP)parent.services[i];
							}
							else
							{
								svc = null;
							}
						}
						if ( svc == null ) break;
						// Inactive services are skipped here but still count for the index, so
						// later services are still reached.
						if ( svc.isActive() == false ) continue;
						ind = svc.indication (type, assoc, sopClassUID);
					}
					return (ind);
				}
			}
		}	// end of ListenerRelay

		/**
		 * The service name, which is used for obtaining the details from
		 * the DicomContext object.
		 */
		public readonly string serviceName;

		/** Indicates whether the service is active. */
		public bool active;

		/** DicomContext to which this SCP object belongs. */
		public DicomContext context;

		/** The ListenerRelay object matching the AE title, if an object exists. */
		private ListenerRelay relay;

		/** MessageListener to pass new DICOM messages to. */
		public MessageListener messageListener;
		/** MessageListener to pass post-data-read (last packet of PDATA) to. */
		public MessageListener postDataReadMessageListener;

		/* ---------- end of state variables ---------- */

		/**
		 * Constructor requiring an association indication listener.
		 * @param ctx The context that this object will operate within
		 * @param serviceName The name of the service that the SCP will provide
		 */
		public DcmSCP (DicomContext ctx, String serviceName)
		{
			active = false;
			this.serviceName = serviceName;
			if ( ctx == null )
			{
				// A null context falls back to the context named "DicomDefault". The relay key and
				// the service lookup then both use that context.
				context = DicomContext.getContext ("DicomDefault");
			}
			else
			{
				context = ctx;
			}
			// The service is attached to the shared relay as soon as it is built, but it receives
			// nothing until activate sets active.
			relay = ListenerRelay.addService (this);
		}

		/**
		 * Set the message listener.
		 * @param listener New message listener to use
		 */
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public virtual void setMessageListener ( MessageListener listener )
		{
			messageListener = listener;
		}

		/**
		 * Set the post-data-read message listener.
		 * @param listener New post-data message listener to use
		 */
		[MethodImplAttribute(MethodImplOptions.Synchronized)]
		public virtual void setPostDataReadMessageListener ( MessageListener listener )
		{
			postDataReadMessageListener = listener;
		}

		/**
		 * Retrieve the ServiceInfo associated with this DcmSCP.
		 */
		public virtual DicomContext.ServiceInfo getServiceInfo ()
		{
			// This lookup runs on every call, so a missing service configuration shows up as an
			// IllegalStateException at the time of use, not at construction.
			DicomContext.ServiceInfo svc = context.getMessagingService (serviceName);

			if ( svc == null )
			{
				throw new java.lang.IllegalStateException ("Service configuration not found in context for "+serviceName);
			}

			return (svc);
		}
		
		
		/**
		 * Start the SCP, which will cause "onStart" to be called.
		 */
		public virtual void activate ()
		{
			if ( active == true )
			{
				/* we've already been started */
				return;
			}
			// onStart runs before active is set. If onStart throws, the service stays inactive and
			// the relay count is not raised.
			onStart ();
			active = true;
			// Each successful activate must be matched by one stop, since the relay closes the
			// listener when its active count reaches zero.
			relay.activate ();
		}

		/**
		 * Check if the object has been activated.
		 */
		public virtual bool isActive ()
		{
			return (active);
		}
		
		/**
		 * Called to start the SCP object.
		 */
		public abstract void onStart();
		
		/**
		 * Called to stop the SCP object.
		 */
		public virtual void onStop ()
		{
		}

		/**
		 * Stop the SCP, which will cause "onStop" to be called.
		 */
		public virtual void stop ()
		{
			if ( active == false )
			{
				/* we haven't been started, so nothing to do */
				return;
			}
			// onStop runs before active is cleared and the relay is told. If onStop throws, the
			// service stays active and the relay count is left unchanged.
			onStop ();
			active = false;
			relay.stop ();			// indicate to the relay that we are shutting down
		}

		/**
		 * This method is called by the relay to see if the service is
		 * willing to accept a connect indication for the calling AE title.
		 * It is given an association indication object and will add presentation
		 * contexts to it if it can.
		 * @param ai The DcmAssocInd object to add presentation contexts to
		 */
		private void setupAssociation ( DcmAssocInd ai )
		{
			// Inactive services add no presentation contexts, so their formats are never offered
			// to the caller.
			if ( active == false )
			{
				/* don't let events through if not active */
				return;
			}
			DicomContext.ServiceInfo svc = getServiceInfo ();
			java.util.Iterator interator = svc.getPresContexts().iterator ();
			while ( interator.hasNext() )
			{
				DicomContext.ServiceInfo.PresentationContext pc = (DicomContext.ServiceInfo.PresentationContext)interator.next ();
				ai.addPresContext (pc);
			}
		}

		/**
		 * Find a presentation context that matches the abstract syntax.
		 * @param abstractSyntax The abstract syntax we want to find a PC for
		 */
		public virtual DicomContext.ServiceInfo.PresentationContext getPC(String abstractSyntax)
		{
			DicomContext.ServiceInfo svc = getServiceInfo ();
			java.util.Iterator iterator = svc.getPresContexts().iterator ();
			while ( iterator.hasNext() )
			{
				DicomContext.ServiceInfo.PresentationContext pc = (DicomContext.ServiceInfo.PresentationContext)iterator.next ();
				// The match is ordinal and case-sensitive, and the first matching presentation
				// context in configuration order is returned. Null means none matched.
				if ( String.CompareOrdinal (pc.abstractSyntax, abstractSyntax) == 0 )
				{
					return (pc);
				}
			}
			return (null);
		}

		/**
		 * Provides the next Indication object for the given DICOM message type.
		 * The object is built by constructIndication and is given the message
		 * listeners of this service.
		 * @param type One of the message types defined in the DcmMsgRequest class
		 * @param assoc The DicomAssociation on which the message arrived
		 * @param sopClassUID The abstract syntax for the message (if it is a DIMSE message)
		 */
		private DcmMsgIndication indication( int type, DicomAssociation assoc, String sopClassUID)
		{
			DcmMsgIndication ind = constructIndication (type, assoc, sopClassUID);
			if ( ind != null )
			{
				// A listener is only set when it is non-null, so a null listener never replaces
				// anything constructIndication already attached.
				if ( messageListener != null )
				{
					ind.setMessageListener (messageListener);
				}
				if ( postDataReadMessageListener != null )
				{
					ind.setPostDataReadMessageListener (postDataReadMessageListener);
				}
			}
			return (ind);
		}

		/// <summary>
		/// Subclasses return null for message types they do not handle, which lets the relay try
		/// the next active service.
		/// </summary>
		abstract public DcmMsgIndication constructIndication ( int type, DicomAssociation assoc, String sopClassUID );
	}
}
