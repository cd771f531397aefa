using System;
using System.Collections;

namespace lornevia.data.dicom
{
	public abstract partial class DcmSCP
	{
		/**
		 * Called for each association request the service is offered, after the
		 * presentation contexts of all services were added and before they are
		 * negotiated. A subclass may accept or reject it here.
		 * @param indication The association indication
		 */
		public virtual void onAssociation ( DcmAssocInd indication )
		{
		}

		private partial class ListenerRelay
		{
			/**
			 * Increment the "active" count; the first service activated starts the
			 * DcmListener.
			 */
			public void activate ()
			{
				lock(mutex)
				{
					if ( activeCount == 0 )
					{
						listener.start ();
					}
					activeCount++;
				}
			}
		}
	}
}
