using System;
namespace lornevia.services
{
	using lornevia.data.model;
	using lornevia.services.messaging;

	public partial class Broker
	{
		/// <summary>
		/// Opens the transport a port entry names (its class takes the broker's provider and the
		/// entry) and keeps it with the entry; the provider is made from the broker's
		/// configuration with the first port.
		/// </summary>
		/// <returns>false when the port could not be opened.</returns>
		public virtual bool addPort(DataSet port)
		{
			try
			{
				if (busbar == null)
					busbar = Provider.newInstance(config);
				string klass = port.getStringAt(tagClass, 0);
				Transport transport = (Transport) lornevia.core.ContextBroker.construct(klass, new object[]{busbar, port});
				if (transport == null)
					return false;
				port.setAspect(this, 1074221059, transport);
				transport.start();
				return true;
			}
			catch (System.Exception e)
			{
				logger.error(e);
				return false;
			}
		}

		/// <summary>
		/// Closes the transport kept with a port entry.
		/// </summary>
		public virtual void removePort(DataSet port)
		{
			Transport transport = (Transport) port.aspects(this).get(1074221059);
			if (transport != null)
				transport.stop();
		}
	}
}
