/*
 * Manages the daemon's ports, which are held as data sets in the port sequence of the
 * configuration. configurePorts drops each entry that is null or that addPort rejects. getPort and
 * removePort find an entry by name under the config lock and work with the Transport stored among
 * its aspects.
 */
using System;
namespace lornevia.services
{
	using lornevia.data.model;
	using lornevia.services.messaging;
	using java.io;
	using java.net;
	
	public partial class Broker:Daemon
	{
		private lornevia.services.messaging.Provider busbar;
		private java.net.URI Domain;
		/// <exception cref="java.lang.Exception">Thrown
		/// </exception>
		public Broker(java.io.Reader reader):this(reader, null)
		{
		}
		/// <exception cref="java.lang.Exception">Thrown
		/// </exception>
		public Broker(java.io.Reader reader, Infospace infospace):base(reader, infospace)
		{
		}
		/// <returns> returns true if at least one port was configured.</returns>
		public virtual bool configurePorts()
		{
          SequenceAttribute    ports = (SequenceAttribute) config.get(tagPort);
			if (ports == null)
				return false;
			java.util.Iterator iterator = ports.iterator();
			while (iterator.hasNext())
            {
                DataSet     next = (DataSet) iterator.next();
				if (next != null && addPort(next))
					continue;
				// Removing through the iterator keeps the walk valid, so the result counts only
				// ports that were added.
				iterator.remove();
			}
			return ports.size() > 0;
		}
		public virtual Transport getPort(System.String name)
		{
			lock (config)
			{
				SequenceAttribute ports = (SequenceAttribute) config.get(tagPort);
				if (ports == null)
					return null;
				java.util.Iterator iterator = ports.iterator();
				while (iterator.hasNext())
				{
					DataSet     next = (DataSet) iterator.next();
					// name must not be null, since Equals is called on it; the first entry with a
					// matching name wins.
					if (name.Equals(next.getStringAt(tagName, 0, null)))
						return (Transport) next.aspects(this).get(1074221059);
				}
				return null;
			}
		}
		public virtual DataSet removePort(System.String name)
		{
			lock (config)
			{
				SequenceAttribute ports = (SequenceAttribute) config.get(tagPort);
				if (ports == null)
					return null;
				java.util.Iterator iterator = ports.iterator();
				while (iterator.hasNext())
				{
					DataSet port = (DataSet) iterator.next();
					if (!name.Equals(port.getStringAt(tagName, 0, null)))
						continue;
					// The entry goes to the other removePort overload first. Its Transport aspect
					// and its place in the sequence are then dropped, and the detached data set is
					// returned.
					removePort(port);
					port.aspects(this).remove(1074221059);
					iterator.remove();
					return port;
				}
				return null;
			}
		}

		public override java.net.URI domain()
		{
			return Domain;
		}
	}
}
