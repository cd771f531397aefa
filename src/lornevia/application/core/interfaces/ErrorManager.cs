using System;

namespace lornevia.application.core.interfaces
{
	/// <summary> Clients should implement the ErrorManager interface to receive errors sent to 
	/// LorneVia from client-originating code like loggers, exception mechanisms and 
	/// user interface widgets. 
	/// </summary>
	public interface ErrorManager
	{
		/// <summary>
		/// Registers an error receiver under a name. unRegister takes the same name.
		/// </summary>
		void  register(System.String name, System.Object o);
		
		void  unRegister(System.String name);
	}
}
