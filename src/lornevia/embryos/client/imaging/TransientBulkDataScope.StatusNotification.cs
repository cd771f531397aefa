using System;
using com.ms.vjsharp.cor;

namespace lornevia.embryos.client.imaging{

	public partial class TransientBulkDataScope{
		private readonly Absorber absorber;

		/// <summary>Tells every status listener that a reconcile pass has finished.</summary>
		private void  notifyStatus(){
			java.util.EventListener[] listeners = multicaster.invocations();
			for (int i = 0; i < listeners.Length; i++)
				((StatusListener) listeners[i]).finished();
		}
	}
}
