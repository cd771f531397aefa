/*
 * Event raised by an SuvManager, which serves as the event source, carrying a type string that
 * listeners read back through getSuvType.
 */
using System;
using lornevia.application.core.exceptions;

namespace lornevia.application.core.interfaces
{
	public class SuvChangeEvent:java.util.EventObject
	{
		
		private System.String suvType;
		
		
		public SuvChangeEvent(SuvManager suvManager, System.String type):base((System.Object) suvManager)
		{
			suvType = type;
		}
		
		public virtual System.String getSuvType()
		{
			return suvType;
		}
	}
}
