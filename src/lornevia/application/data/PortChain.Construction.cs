namespace lornevia.application.data {
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataSet = lornevia.data.model.DataSet;
	using Log = lornevia.application.core.utilities.Log;
	using Port = lornevia.core.Port;
	using Portal = lornevia.core.Portal;
	
	/// <summary>
	/// The chain's construction and the wiring of a destination to the wire of its connection.
	/// </summary>
	public partial class PortChain {
		/// <summary>
		/// The model port takes one data set; the portal port takes the components of the chain,
		/// each on a pin named as the model's elements name it.
		/// </summary>
		public PortChain() : base(new Port.Definition[]{
			new Port.Definition(MODEL, true, 1, new java.lang.Class[]{java.lang.Class.FromType(typeof(DataSet))}),
			new Port.Definition(PORTAL, false, Port.Definition.Unlimited, new java.lang.Class[]{java.lang.Class.FromType(typeof(Portal))})}) {
			logger = Log.getLogger(this);
			logger.info((object) "PortChain instantiation started.");
			model = new DataDomainSentry(new PortChain.AcceptAllQualifier(this));
			modelSink = new PortChain.ModelChangeListener(this);
			modelPortSink = new PortChain.ModelPortListener(this);
			portalPortSink = new PortChain.PortalPortListener(this);
			// The root connection has no name, portal or port; its destinations are the top
			// elements of the model.
			rootConnection = new PortChain.Connection(null, null, "", "", "");
			model.addListener(modelSink);
			port(MODEL).addListener(modelPortSink);
			port(PORTAL).addListener(portalPortSink);
			logger.info((object) "PortChain instantiation completed.");
		}
		
		private partial class Connection {
			/// <summary>
			/// Connects this connection's current wire to the destination's port, on the
			/// destination's pin when it names one. The root connection, with no name, wires
			/// nothing, and neither does a connection without a wire or a destination without a
			/// portal.
			/// </summary>
			private void connectDestination(PortChain.Connection destination) {
				object wire = this.wire();
				if (this.name() != null && !this.name().Equals("") && wire != null && destination.portal() != null) {
					Port port = destination.portal().port(destination.port());
					if (destination.pin().Equals("")) {
						if (!port.containsWire(wire)) {
							port.connect(wire);
						}
					}
					else {
						port.connect(destination.pin(), wire);
					}
				}
			}
		}
	}
}
