namespace lornevia.services.utility
{
    using com.ms.vjsharp.lang;
    using lornevia.services.messaging;
    using Bus = lornevia.services.messaging.Bus;

    public partial class ConnectionCache
    {
        private partial class Channel
        {
            /// <summary>
            /// The scheduled restore: every address without a connection gets one (and its
            /// listener, if any, starts listening). When the connector is not reachable, another
            /// attempt follows in a second.
            /// </summary>
            public virtual void run()
            {
                bool retry = false;
                lock (this.connections)
                {
                    this.scheduled = false;
                    java.util.Iterator it = this.connections.values().iterator();
                    while (it.hasNext())
                    {
                        Tuple tuple = (Tuple)it.next();
                        if (tuple.connection != null)
                        {
                            continue;
                        }
                        try
                        {
                            tuple.connection = this.connector.newConnection(tuple.address);
                            if (tuple.listener != null)
                            {
                                tuple.connection.addListener(tuple.listener);
                            }
                        }
                        catch (System.Exception e)
                        {
                            tuple.connection = null;
                            lornevia.util.Logger.getLogger(java.lang.Class.FromType(typeof(ConnectionCache))).debug(e);
                            retry = true;
                        }
                    }
                    if (retry)
                    {
                        this.restore(1000);
                    }
                }
            }

            /// <summary>
            /// The connector went down: its connections are dropped and made anew as soon as it
            /// can be reached again.
            /// </summary>
            public virtual void closed(Connector sender)
            {
                lock (this.connections)
                {
                    java.util.Iterator it = this.connections.values().iterator();
                    while (it.hasNext())
                    {
                        ((Tuple)it.next()).connection = null;
                    }
                    this.connector.removeListener(this);
                    this.connector = Connector.register(this.uri);
                    this.connector.addListener(this);
                    if (this.connections.size() > 0)
                    {
                        this.restore(1000);
                    }
                }
            }
        }
    }
}
