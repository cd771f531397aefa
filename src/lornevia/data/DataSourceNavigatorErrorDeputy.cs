using System;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using lornevia.util;

namespace lornevia.data {
	/// <summary>
	/// This class works as a wrapper of DataSourceNavigatorErrorHandler delegate.
	/// 
	/// It delegates the ErrorHandler function to the target DataSourceNavigatorErrorHandler,
	/// so that DataSourceNavigator can report exceptions to it.
	/// </summary>
	[JavaInterfaces("1;lornevia/data/DataSourceNavigator+ErrorHandler;")]
	public class DataSourceNavigatorErrorDeputy : AbstractEventDeputy, DataSourceNavigator.ErrorHandler {
		public DataSourceNavigatorErrorDeputy(DataSourceNavigatorErrorHandler handler) : base(handler) {
		}

		/// <summary>
		/// Returns the handler delegate's result unchanged; the handler must be a
		/// DataSourceNavigatorErrorHandler or the cast throws.
		/// </summary>
		public virtual bool handle(java.lang.Exception e) {
			return ((DataSourceNavigatorErrorHandler)this.handler).Invoke(e);
		}
	}
}
