/*
 * Declares a shutdown gate: blockers, each with a name and reasons, are added or removed,
 * listeners hear status changes, and canShutdown answers whether shutdown may proceed.
 */
using System;

namespace lornevia.application.core.interfaces
{
	public interface ShutdownManager
	{
		
		void  addListener(Listener listener);
		void  removeListener(Listener listener);
		
		void  addBlocker(Blocker blocker);
		void  removeBlocker(Blocker blocker);
		Blocker[] getBlockers();
		
		bool canShutdown(bool notify);
		
		public interface Listener
		{
			
			void  statusChanged(bool canShutdown);
		}
		
		public interface Blocker
		{
			
			System.String getName();
			
			System.String[] getReasons();
		}
	}
}
