/*
 * Mirrors wires between portals according to a tree of connections described by the data set wired
 * on the model port. reconfigure first prunes Connection nodes whose configuration element has
 * vanished, then adds nodes for new elements. Each Connection binds to the portal wired on the
 * portal port under its name and watches one port, and one pin when a pin name is given. When a
 * wire appears or disappears there, it calls connectDestination or disconnectDestination for each
 * child that has a portal. ModelPortListener and ModelChangeListener call reconfigure, and
 * PortalPortListener rebinds nodes to portals by name.
 */
namespace lornevia.application.data {
	using DataAttribute = lornevia.data.model.DataAttribute;
	using DataDomainSentry = lornevia.data.model.DataDomainSentry;
	using DataEntity = lornevia.data.model.DataEntity;
	using DataSentry = lornevia.data.model.DataSentry;
	using DataSet = lornevia.data.model.DataSet;
	using AttributeStateChange = lornevia.data.model.AttributeStateChange;
	using SequenceAttribute = lornevia.data.model.SequenceAttribute;
	using StateChangeEvent = lornevia.data.model.StateChangeEvent;
	using StateChangeListener = lornevia.data.model.StateChangeListener;
	using Logger = lornevia.application.core.interfaces.Logger;
	using Log = lornevia.application.core.utilities.Log;
	using Actor = lornevia.core.Actor;
	using Port = lornevia.core.Port;
	using Pin = lornevia.core.Pin;
	using Portal = lornevia.core.Portal;
	using PortalImpl = lornevia.core.PortalImpl;
	using ArrayList = java.util.ArrayList;
	using Iterator = java.util.Iterator;
	using List = java.util.List;
	
	public partial class PortChain:PortalImpl, Actor {
		/// <summary>
		/// Port names: getModel and setModel use MODEL, and fillConnections and PortalPortListener
		/// look up portals by connection name on PORTAL.
		/// </summary>
		public const string MODEL = "#ModelPort";
		public const string PORTAL = "#PortalPort";
		private Portal.Listener modelPortSink;
		private Portal.Listener portalPortSink;
		/// <summary>
		/// ModelPortListener gives this sentry the data set wired on the model port, or null once
		/// it is unwired.
		/// </summary>
		private readonly DataSentry model;
		private readonly StateChangeListener modelSink;
		private Logger logger;
		/// <summary>
		/// Root of the connection tree: trimConnections and fillConnections start here, and
		/// PortalPortListener walks from here.
		/// </summary>
		private PortChain.Connection rootConnection;
		/// <summary>
		/// Trim runs before fill so stale branches are removed, and their destinations
		/// disconnected, before missing ones are added. With no model, every top-level child is
		/// pruned and fill adds nothing.
		/// </summary>
		private void reconfigure() {
			this.trimConnections(this.rootConnection, this.getModel());
			this.fillConnections(this.rootConnection, this.getModel());
		}
		/// <summary>
		/// Each child is looked up by its name, port and pin in the given data set; a child with no
		/// match is pruned with its subtree, and a child with a match is trimmed recursively
		/// against it.
		/// </summary>
		private void trimConnections(PortChain.Connection connection, DataSet connectionDataSet) {
			// Children are collected first and removed after the loop, so the destinations list is
			// not changed while its iterator walks it.
			ArrayList pruneList = new ArrayList();
			for (Iterator i = connection.iterator(); i.hasNext(); ) {
				PortChain.Connection child = (PortChain.Connection)i.next();
				DataSet tmpStore = this.getConnectionDataSet(connectionDataSet, child.name(), child.port(), child.pin());
				if (tmpStore == null) {
					pruneList.add(child);
				}
				else {
					this.trimConnections(child, tmpStore);
				}
			}
			for (Iterator i = pruneList.iterator(); i.hasNext(); ) {
				connection.removeDestination((PortChain.Connection) i.next());
			}
		}
		private void fillConnections(PortChain.Connection connection, DataSet connectionDataSet) {
			if (connectionDataSet != null) {
				// Each item of this sequence attribute is a data set describing one destination,
				// which may hold nested destinations of its own.
				SequenceAttribute attribute = (SequenceAttribute) connectionDataSet.get(1074221062);
				if (attribute != null) {
					for (int i = 0; i < attribute.size(); i++) {
						DataSet dataSet = attribute.get(i);
						if (dataSet != null) {
							// A missing value reads as "". Name and port are required. An empty
							// pin makes the connection follow the first pin of its port.
							string name = dataSet.getStringAt(1074221056, 0, "");
							string port = dataSet.getStringAt(1074221065, 0, "");
							string pin = dataSet.getStringAt(1074221066, 0, "");
							if (!name.Equals("") && !port.Equals("")) {
								// An existing child with the same name, port and pin is reused, so
								// repeated reconfigures do not duplicate nodes.
								PortChain.Connection child = connection.getDestination(name, port, pin);
								if (child == null) {
									// If a portal is already wired under this name, it becomes the
									// child's portal. Otherwise the child starts without one, and
									// PortalPortListener binds it later through
									// setConnectionPortal.
									if (this.port(PORTAL).contains(name)) {
										child = new PortChain.Connection(connection, (Portal) this.port(PORTAL).pin(name).wire(), name, port, pin);
									}
									else {
										child = new PortChain.Connection(connection, null, name, port, pin);
									}
									connection.addDestination(child);
								}
								// Recursion also runs for reused children, so nested elements
								// added later still get nodes.
								this.fillConnections(child, dataSet);
							}
							else {
								// An entry missing its name or port is logged and skipped,
								// together with any nested destinations it holds.
								logger.error((object) ("Invalid connection [" + name + "," + port + "," + pin + "]."));
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Walks the whole tree depth-first and sets the portal on every node with this name, not
		/// only the first, so several nodes can share one portal.
		/// </summary>
		private void setConnectionPortal(PortChain.Connection root, string name, Portal portal) {
			if (root.name().Equals(name)) {
				root.setPortal(portal);
			}
			for (Iterator i = root.iterator(); i.hasNext(); ) {
				PortChain.Connection child = (PortChain.Connection)i.next();
				this.setConnectionPortal(child, name, portal);
			}
		}
		/// <summary>
		/// Example: name "A", port "out" and pin "" give the filter "[config:name='A' and
		/// config:port='out']", and a non-empty pin adds a third clause. Only the first match is
		/// returned, and only when it is a DataSet; otherwise the result is null, as it also is for
		/// a null parent.
		/// </summary>
		private DataSet getConnectionDataSet(DataSet parent, string name, string port, string pin) {
			DataSet found;
			if (parent != null) {
				DataEntity[] entities;
				if (pin.Equals("")) {
					entities = parent.select("config:element/config:Element[" + "config:name" + "='" + name + "' and " + "config:port" + "='" + port + "']");
				}
				else {
					entities = parent.select("config:element/config:Element[" + "config:name" + "='" + name + "' and " + "config:port" + "='" + port + "' and " + "config:pin" + "='" + pin + "']");
				}
				if (entities.Length > 0 && entities[0] is DataSet) {
					found = (DataSet) entities[0];
				}
				else {
					found = null;
				}
			}
			else {
				found = null;
			}
			return found;
		}
		public virtual DataSet getModel() {
			Port port = this.port(MODEL);
			// The model is the wire on the first pin of the model port, or null when the port has
			// no pins.
			DataSet current = port.count() <= 0 ? null : (DataSet) port.pin(0).wire();
			return current;
		}
		/// <summary>
		/// The same instance is a no-op. The old model is disconnected before the new one is
		/// connected, so through this method the port holds at most one model.
		/// </summary>
		public virtual void setModel(DataSet model) {
			DataSet oldModel = this.getModel();
			if (oldModel == model) {
				return;
			}
			if (oldModel != null) {
				this.port(MODEL).disconnect(oldModel);
			}
			if (model != null) {
				this.port(MODEL).connect(model);
			}
		}
		private partial class Connection {
			/// <summary>
			/// Each Connection is one node of the tree: it names a portal, a port and an optional
			/// pin, and owns its child destinations.
			/// </summary>
			private Logger logger;
			private PortChain.Connection parentConnection;
			private Portal currentPortal;
			private string connectionName;
			private string portName;
			private string pinName;
			private List destinations;
			/// <summary>
			/// Created first in the constructor, because setPortal at the end of the constructor
			/// sends events to it and registers it.
			/// </summary>
			private Portal.Listener portalListenerSink;
			public Connection(PortChain.Connection parent, Portal portal, string name, string port, string pin) {
				portalListenerSink = new PortChain.Connection.PortalListener(this);
				logger = Log.getLogger(this);
				logger.info((object) ("PortChain Connection instantiation started for [" + name + "], port=[" + port + "], pin=[" + pin + "]."));
				parentConnection = parent;
				connectionName = name;
				portName = port;
				pinName = pin;
				destinations = new ArrayList();
				this.setPortal(portal);
				logger.info((object) "PortChain Connection instantiation completed.");
			}
			public virtual PortChain.Connection parent() {
				return parentConnection;
			}
			public virtual Portal portal() {
				return currentPortal;
			}
			public virtual string name() {
				return connectionName;
			}
			public virtual string port() {
				return portName;
			}
			public virtual string pin() {
				return pinName;
			}
			/// <summary>
			/// Setting the current portal again does nothing. For the old portal, a disconnected
			/// event is sent for the watched pin, the listener is removed, and the parent
			/// disconnects this node. For the new portal, the parent connects this node first, then
			/// a connected event is sent for a pin that is already wired, and finally the listener
			/// is added so later wire changes are followed.
			/// </summary>
			public virtual void setPortal(Portal portal) {
				if (portal == currentPortal) {
					return;
				}
				if (currentPortal != null) {
					if (pin().Equals("")) {
						if (currentPortal.port(port()).count() > 0) {
							portalListenerSink.disconnected(currentPortal.port(port()).pin(0));
						}
					}
					else if (currentPortal.port(port()).contains(pin())) {
						portalListenerSink.disconnected(currentPortal.port(port()).pin(pin()));
					}
					currentPortal.port(port()).removeListener(portalListenerSink);
					if (parentConnection != null) {
						parentConnection.disconnectDestination(this);
					}
				}
				currentPortal = portal;
				if (currentPortal != null) {
					if (parentConnection != null) {
						parentConnection.connectDestination(this);
					}
					if (pin().Equals("")) {
						if (currentPortal.port(port()).count() > 0) {
							portalListenerSink.connected(currentPortal.port(port()).pin(0));
						}
					}
					else if (currentPortal.port(port()).contains(pin())) {
						portalListenerSink.connected(currentPortal.port(port()).pin(pin()));
					}
					currentPortal.port(port()).addListener(portalListenerSink);
				}
			}
			/// <summary>
			/// A destination already in the list is ignored; a new one is connected at once through
			/// connectDestination.
			/// </summary>
			public virtual void addDestination(PortChain.Connection d) {
				if (!destinations.contains(d)) {
					destinations.add(d);
					connectDestination(d);
				}
			}
			/// <summary>
			/// The subtree of d is emptied first, depth-first, so each descendant is disconnected
			/// before d itself is removed and disconnected.
			/// </summary>
			public virtual void removeDestination(PortChain.Connection d) {
				if (destinations.contains(d)) {
					d.removeAllDestinations();
					destinations.remove(d);
					this.disconnectDestination(d);
				}
			}
			public virtual void removeAllDestinations() {
				// Works on a copy, because removeDestination changes the destinations list.
				ArrayList removeList = new ArrayList(destinations);
				for (Iterator i = removeList.iterator(); i.hasNext(); ) {
					removeDestination((PortChain.Connection) i.next());
				}
				removeList.clear();
			}
			/// <summary>
			/// Linear search for an exact match on name, port and pin; returns null when none
			/// matches.
			/// </summary>
			public virtual PortChain.Connection getDestination(string name, string port, string pin) {
				for (Iterator i = destinations.iterator(); i.hasNext(); ) {
					PortChain.Connection d = (PortChain.Connection)i.next();
					if (d.name().Equals(name) && d.port().Equals(port) && d.pin().Equals(pin)) {
						return d;
					}
				}
				return null;
			}
			public virtual Iterator iterator() {
				return destinations.iterator();
			}
			private void disconnectDestination(PortChain.Connection destination) {
				// Does nothing when this node's name is null or empty or the destination has no
				// portal. An empty destination pin clears the destination's whole port; a named
				// pin is disconnected only if present.
				if (this.name() != null &&!this.name().Equals("") && destination.portal() != null) {
					if (destination.pin().Equals("")) {
						destination.portal().port(destination.port()).clear();
					}
					else if (destination.portal().port(destination.port()).contains(destination.pin())) {
						destination.portal().port(destination.port()).disconnect(destination.pin());
					}
				}
			}
			/// <summary>
			/// Returns the wire on the watched pin of this node's portal: the first pin when the
			/// pin name is empty, or the named pin. Returns null when there is no portal or no such
			/// pin.
			/// </summary>
			private object wire() {
				object result;
				if (portal() != null) {
					if (pin().Equals("")) {
						if (portal().port(port()).count() > 0) {
							result = portal().port(port()).pin(0).wire();
						}
						else {
							result = null;
						}
					}
					else if (portal().port(port()).contains(pin())) {
						result = portal().port(port()).pin(pin()).wire();
					}
					else {
						result = null;
					}
				}
				else {
					result = null;
				}
				return result;
			}
			public class PortalListener:Portal.Listener {
				private PortChain.Connection connection;
				public virtual void connected(Pin pin) {
					// An empty pin name accepts an event on any pin of the port; pin "B" accepts
					// only events for the pin named "B".
					if (connection.pin().Equals("") || pin.name().Equals(connection.pin())) {
						connection.logger.debug((object) ("Wire connected to [" + connection.port() + ", " + connection.pin() + "], mirroring..."));
						for (Iterator i = connection.destinations.iterator(); i.hasNext(); ) {
							PortChain.Connection d = (PortChain.Connection)i.next();
							// Destinations without a portal are skipped; they are connected
							// through connectDestination once setPortal gives them one.
							if (d.portal() != null) {
								connection.connectDestination(d);
							}
						}
					}
				}
				public virtual void disconnected(Pin pin) {
					if (connection.pin().Equals("") || pin.name().Equals(connection.pin())) {
						connection.logger.debug((object) ("Wire disconnected from [" + connection.port() + ", " + connection.pin() + "], unmirroring..."));
						for (Iterator i = connection.destinations.iterator(); i.hasNext(); ) {
							PortChain.Connection d = (PortChain.Connection)i.next();
							if (d.portal() != null) {
								connection.disconnectDestination(d);
							}
						}
					}
				}
				public PortalListener(PortChain.Connection a) {
					connection = a;
				}
			}
		}
		public class ModelPortListener:Portal.Listener {
			private PortChain chain;
			public virtual void connected(Pin pin) {
				DataSet set = (DataSet) pin.wire();
				// A connect event with a null wire is ignored. A disconnect event always clears
				// the sentry and reconfigures.
				if (set == null) {
					return;
				}
				chain.model.setDataSet(set);
				chain.reconfigure();
			}
			public virtual void disconnected(Pin pin) {
				chain.model.setDataSet((DataSet) null);
				chain.reconfigure();
			}
			public ModelPortListener(PortChain a) {
				chain = a;
			}
		}
		public class PortalPortListener:Portal.Listener {
			private PortChain chain;
			public virtual void connected(Pin pin) {
				// The pin name is matched against connection names, so a portal wired under "A"
				// binds every node named "A".
				chain.setConnectionPortal(chain.rootConnection, pin.name(), (Portal) pin.wire());
			}
			public virtual void disconnected(Pin pin) {
				chain.setConnectionPortal(chain.rootConnection, pin.name(), null);
			}
			public PortalPortListener(PortChain a) {
				chain = a;
			}
		}
		public class AcceptAllQualifier:DataDomainSentry.Qualifier {
			private PortChain chain;
			/// <summary>
			/// Accepts every candidate, whatever its parent.
			/// </summary>
			public virtual bool belongs(DataSet candidate, DataSet parent) {
				return true;
			}
			public AcceptAllQualifier(PortChain a) {
				chain = a;
			}
		}
		public class ModelChangeListener:StateChangeListener {
			private PortChain chain;
			public virtual void occurred(object source, StateChangeEvent e) {
				// Reconfigures once for each attribute change in the event, so an event with three
				// attribute changes reconfigures three times.
				for (int i = 0; i < e.size(); i++) {
					if (e.get(i) is AttributeStateChange) {
						chain.reconfigure();
					}
				}
			}
			public ModelChangeListener(PortChain a) {
				chain = a;
			}
		}
	}
}
