namespace lornevia.util
{
   /// <summary>
   /// Encapsulates values of asynchronous request by an
   /// application. The result may be subscribed for eventual
   /// notifications.
   /// </summary>
   public interface AsyncResult
   {
      /// <summary>
      /// state carries properties chosen by the caller; identity names the request.
      /// </summary>
      object state();          // may be used to store properties
      object identity();

      bool isCompleted();

      /// <summary>
      /// Registers a listener to be called on completion.
      /// </summary>
      void notify(Listener listener) ;

      /// <summary>
      /// Notification delegate.
      /// </summary>
      public interface Listener : java.util.EventListener
      {
         void completed(AsyncResult result) ;
      }
   }

   public delegate void AsyncResultEventHandler(AsyncResult sender);
}
