namespace lornevia.util
{
   /// <summary>
   /// Models the ability to post event (delegates) to a UI-subsystem.
   /// </summary>
   /// 
   /// <remarks>
   /// For example, supports events to Windows Forms MCG mechanism by
   /// posting event delegates via a #Control#::BeginInvoke() mechanism.
   /// </remarks>
   public interface Postable
   {
      void post(java.lang.Runnable @event);

      /// <remarks>
      /// <code>msec</code> constitutes time between invoked delegates in
      /// milliseconds.
      /// </remarks>
      void post(java.lang.Runnable @event, int msec);

      /// <summary>
      /// Waits for arbitrary result.
      /// </summary>
      /// 
      void wait(AsyncResult result, int msec, bool blockUI);

      /// <summary>
      /// Allows modal waiting for resource to become available.
      /// </summary>
      void wait(int msec, bool blockUI);
   }
}
