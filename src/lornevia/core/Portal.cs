namespace lornevia.core
{
   /// <summary>
   /// Models the ability to connect ports according to predefined
   /// roles & channels by way of pins.
   /// </summary>
   public interface Portal
   {
      /// <summary>
      /// Ports are looked up by name, while containsPort checks by role.
      /// </summary>
      java.util.Iterator  ports();
      Port      port(string name);
      /// <summary>
      /// Ports are declared from definitions and not passed in as built instances.
      /// </summary>
      void      addPort(Port.Definition defn);
      bool      containsPort(string role);

      void      clear();

      /// <summary>
      /// Listeners are told when a pin connects or disconnects.
      /// </summary>
      void      addListener(Listener listener);
      void      removeListener(Listener listener);

      /// <summary>
      /// Listener for change events.
      /// </summary>
      public interface Listener : java.util.EventListener {
         void connected(Pin pin);
         void disconnected(Pin pin);
      }
   }

   /// <summary>
   /// Delegate form of Listener; the connected flag chooses between the two callbacks.
   /// </summary>
   public delegate void PortChangedEventHandler(Pin pin, bool connected);
}
