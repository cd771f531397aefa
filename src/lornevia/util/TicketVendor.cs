namespace lornevia.util
{
   /// <summary>
   /// Interface for ticket holding object.
   /// </summary>
   public interface TicketHolder
   {
      /// <summary>
      /// Called when the vendor grants the ticket to this holder.
      /// </summary>
      void admit(TicketVendor vendor, int ticket, object data);
      /// <summary>
      /// Called when the ticket is revoked.
      /// </summary>
      void eject(TicketVendor vendor, int ticket, object data);
   }

   /// <summary>
   /// Interface describing a ticket holding object. A <code>TicketHolder</code>
   /// object must provide an <code>admit</code> and an <code>eject</code> 
   /// notification. Multiple patrons are allowed. All patrons are notified when
   /// a ticket is created or revoked.
   /// </summary>
   public interface TicketVendor
   {
      /// <summary>
      /// Purchases a ticket for the specified <code>TicketHolder</code>.
      /// </summary>
      /// <param name="patron"> the new patron</param>
      /// <returns>unique, non zero, ticket identifier</returns>
      int purchase(TicketHolder patron, int duration, object ticketData);

      /// <summary>
      /// Retrieves the patron associated with given ticket.
      /// </summary>
      /// <param name="ticket">the ticket identifier</param>
      /// <returns>the corresponding patron</returns>
      TicketHolder getPatron(int ticket);

      /// <summary>
      /// Gives back the ticket, which leads to the holder's eject notification.
      /// </summary>
      void remit(int ticket);

      /// <summary>
      /// Capacity limits how many tickets may be active at once.
      /// </summary>
      int getCapacity();
      void setCapacity(int capacity);

      int getCount();
      /// <summary>
      /// Pending and waiting count requests that do not yet hold a ticket.
      /// </summary>
      int getPending();
      int getWaiting();
   }
}
