/*
 * Adapts Connection listener callbacks to handler delegates: each deputy casts the handler held by
 * its base class to the matching delegate type and forwards the call, the invoke path turning the
 * StringBuffer options into a string and returning the handler's result.
 */
using lornevia.util;

using java.util;
using com.ms.vjsharp.cor;

namespace lornevia.toolkit {
	public class ConnectionInvokeDeputy : AbstractEventDeputy, Connection.InvokeListener {

		public ConnectionInvokeDeputy(ConnectionInvokeHandler handler) : base(handler) {}

		#region Connection.InvokeListener Members

		public virtual string notify(Connection connection, java.lang.StringBuffer options) {
			return ((ConnectionInvokeHandler) handler).Invoke(connection, options.ToString());
		}

		#endregion
	}

	public class ConnectionTraceDeputy : AbstractEventDeputy, Connection.TraceListener {

		public ConnectionTraceDeputy(ConnectionTraceHandler handler) : base(handler) {}

		#region Connection.TraceListener Members

		public virtual void trace(sbyte[] message, int ofs, int len, bool outgoing) {
			((ConnectionTraceHandler) handler)(message, ofs, len, outgoing);
		}

		#endregion
	}
}
