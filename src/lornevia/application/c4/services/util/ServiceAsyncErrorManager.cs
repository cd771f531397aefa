/*
 * Reports asynchronous service errors, each with a sender, some text and an error object, to the
 * Handler objects that have been registered.
 */
using System;

namespace lornevia.application.c4.services.util
{
	
	public interface ServiceAsyncErrorManager
	{
		void  report(System.Object sender, System.String info, System.Object error);
		void  addHandler(Handler handler);
		void  removeHandler(Handler handler);
		
		[com.ms.vjsharp.cor.JavaInterface]
		[com.ms.vjsharp.cor.JavaFlags(1545)]
		public interface Handler
		{
			void  notify(ServiceAsyncErrorManager manager, System.Object sender, System.String info, System.Object error);
		}
	}
}
