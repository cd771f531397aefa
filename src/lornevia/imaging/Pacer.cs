using java.util;
using lornevia.util;
//
//  Pacer.java
//
//  Implements a TicketHolder that occupies a ticket booth long enough to
//  request that the associated canvas be modified.  Once the ticket is
//  admitted, the client is asked to apply its changes, and the hold on
//  the ticket booth is released.  In this way, it's possible for several
//  requests for changes to be made within a short period of time, while
//  the conveyed object's visual appearance is only updated once.

namespace lornevia.imaging
{
	/// <summary>
	/// Collapses repeated touch() calls into one purchased ticket; the client's applyChanges runs
	/// once per admitted ticket, not once per touch.
	/// </summary>
	public class Pacer : TicketHolder
	{
		private TicketVendor vendor;
		private Paceable client;
        private bool purchased;
		private List tickets;

        private const int timeoutms = 500;  //  Half a second.

        public Pacer(TicketBooth vendor, Paceable client)
		{
            //  The client is the canvas this class will consolidate the
            //  suggested-changes for, into a single change. The false
            //  value means that no attempts have yet been made to access
            //  the booth (ie; no suggested changes).
            purchased = false;
			tickets = new ArrayList();
            this.vendor = vendor;
            this.client = client;
        }

        //  Either asks the booth for a ticket on behalf of the client,
        //  or does nothing at all, as a request is already pending.
        public virtual void  touch()
		{
			// While a purchase is pending, further touches are dropped, so a burst of changes
			// within the wait yields a single update.
			if (purchased)
				return ;
			
            //  Record that we have had a suggested change attempt, and ask
            //  for the booth to schedule a time for the change, timeoutms
            //  milliseconds from now.
			purchased = true;
			// The wait is timeoutms (500 ms) from the first touch of a burst, not from the latest
			// one.
			vendor.purchase(this, timeoutms, null);
		}
		
        //  When the ticket-vendor permits the change to be actually applied
        //  to the client's object, this method is invoked by the ticket vendor.
        //  This particular implementation is really what makes the class
        //  useful (as opposed to just a TicketHolder).
        public virtual void  admit(TicketVendor vendor, int ticket, System.Object unused)
		{
            int val = ticket;
			
			// Admitted tickets are kept so eject() can tell its own tickets from others and
			// reset() can remit them.
			tickets.add(new java.lang.Integer(val));
			
			// Cleared before applyChanges so that a touch made during or after the update starts a
			// new purchase.
			purchased = false;
			client.applyChanges();
		}
		
        //  This method is called if for some reason our admitted ticket is
        //  ejected by the vendor, so that the change is not in force.
        public virtual void  eject(TicketVendor vendor, int ticket, System.Object unused)
		{
            int val = ticket;
			
			//  Locate the ticket that was admitted to us by the vendor.
			int n = tickets.indexOf(new java.lang.Integer(val));
			// An ejected ticket that was never admitted here (or was already remitted by reset) is
			// ignored, and the client is not told.
			if (n < 0)
				return ;

			//  If the ticket was located, then remove it from our list.
            tickets.remove((int)n);
			
            //  Lastly, notify the client that any change it made, will not be
            //  permitted by this reservation, and is therefore not in force.
			client.denyChanges();
		}
		
        //  Called to remit all outstanding tickets to the ticket booth.
        public virtual void  reset()
		{
			// Every admitted ticket is remitted, then the list and the pending flag are cleared; a
			// ticket admitted later starts a new list.
			Iterator i = tickets.iterator();
            while (i.hasNext())
            {
                //  Remit each outstanding ticket to the booth.
                vendor.remit(((java.lang.Integer) i.next()).intValue());
            }
            //  Clear the purchased flag.
			purchased = false;
			tickets.clear();
		}
	}
}
