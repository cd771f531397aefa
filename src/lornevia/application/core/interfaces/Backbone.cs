/*
 * Declares a contract that is initialized with a factory, either given directly or obtained from a
 * provider, and keeps listeners; factories build objects from string identifiers.
 */
using System;

namespace lornevia.application.core.interfaces
{
	public interface Backbone
	{
		
		void  initialize(FactoryProvider provider);
		void  initialize(Factory factory);
		
		void  addListener(Listener listener);
		void  removeListener(Listener listener);
		
		public interface FactoryProvider
		{
			Factory getFactory();
		}
		public interface Factory
		{
			System.Object construct(System.String identifier);
		}
		
		public interface Listener
		{
			bool occurred(System.String singleton);
		}
	}
}
