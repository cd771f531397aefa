/*
 * DbsProvider keeps endpoints and messages in a database and rebuilds the in-memory state from it
 * at start. bootstrap must run before any other call, because it creates the connection every
 * later command uses. Each command runs asynchronously and is waited on through wait, which turns
 * a timeout or failure into IllegalStateException. newEndpoint and bootstrap let exceptions
 * escape, while store and complete log them and go on. Status and priority are saved as their
 * names and read back with fromString, posted as dateFormat text, and the body as UTF-8 XML bytes.
 */
namespace lornevia.services.messaging.provider
{
    using System;
    using com.ms.vjsharp.cor;
    using java.lang;
    using lornevia.data.dbs;
    using lornevia.data.model;
    using lornevia.util;
    using lornevia.services.messaging;
    using lornevia.toolkit.database;

    /// <summary>
    /// DbsProvider keeps endpoints in the database Endpoint table before they are registered in
    /// memory.
    /// </summary>
    public class DbsProvider : Provider
    {
        /// <summary>
        /// The logger is used only by store and complete, which swallow their exceptions after
        /// logging them.
        /// </summary>
        static readonly Logger logger = Logger.getLogger(java.lang.Class.FromType(typeof(DbsProvider)));
        /// <summary>
        /// These attribute definitions serve two roles: they name the columns that RetrieveCommand
        /// fetches, and they are the definitions attribute() builds values from.
        /// </summary>
        static readonly AttributeDefinition nameDef = Bus.infoset.getAttributeDefinition("name");
        static readonly AttributeDefinition klassDef = Bus.infoset.getAttributeDefinition("klass");
        static readonly AttributeDefinition rightsDef = Bus.infoset.getAttributeDefinition("rights");
        static readonly AttributeDefinition descriptionDef = Bus.infoset.getAttributeDefinition("description");
        static readonly AttributeDefinition msgidDef = Bus.infoset.getAttributeDefinition("msgid");
        static readonly AttributeDefinition targetDef = Bus.infoset.getAttributeDefinition("target");
        static readonly AttributeDefinition statusDef = Bus.infoset.getAttributeDefinition("status");
        static readonly AttributeDefinition priorityDef = Bus.infoset.getAttributeDefinition("priority");
        static readonly AttributeDefinition postedDef = Bus.infoset.getAttributeDefinition("posted");
        static readonly AttributeDefinition completedDef = Bus.infoset.getAttributeDefinition("completed");
        static readonly AttributeDefinition bodyDef = Bus.infoset.getAttributeDefinition("body");
        /// <summary>
        /// connection is null until bootstrap assigns it.
        /// </summary>
        DatabaseConnection connection;
        /// <summary>
        /// The postmaster is created here and started in bootstrap, and every database result is
        /// waited on through it.
        /// </summary>
        DbsMaster postmaster;
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public DbsProvider(DataSet config) : base(config)
        {
            this.postmaster = new DbsMaster();
        }
        [JavaFlags(4)]
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public override Endpoint newEndpoint(DataSet host)
        {
            // The syncRoot lock is held across both the database write and the in-memory
            // registration.
            object __lock = syncRoot();
            lock (__lock)
            {
            // The connection is not assigned in this constructor, so it must be set before any
            // endpoint is created.
            Schema.Table table = this.connection.schema.table("Endpoint");
            StoreCommand store = new StoreCommand(table);
            // The endpoint's name attribute is copied as is into the stored row.
            DataAttribute da = host.get(Endpoint.Model.name);
            // A name is required; klass, rights and description are stored only when they are
            // present.
            if (da != null) store.set(da); else throw new java.lang.IllegalArgumentException("endpoint \'name\' is not specified");
            if ((da = (DataAttribute)host.get(Endpoint.Model.klass)) != null) store.set(da);
            if ((da = (DataAttribute)host.get(Endpoint.Model.rights)) != null) store.set(da);
            if ((da = (DataAttribute)host.get(Endpoint.Model.description)) != null) store.set(da);
            // The database row is written and waited on first, so an endpoint is registered in
            // memory only after its row has been stored.
            this.wait(store.store(null));
            // The endpoint returned is the one addEndpoint registers in memory.
            return addEndpoint(host);
            }
        }
        /// <summary>
        /// Opens the database named by the configuration (service address, root and schema),
        /// then registers the endpoints kept in the Endpoint table and queues their messages
        /// that are not completed yet.
        /// </summary>
        [JavaThrownExceptions("1;java/lang/Exception;")]
        public override void bootstrap(DataSet config)
        {
            // The postmaster is started before the connection is built, because the connection is
            // given it.
            this.postmaster.start();
            // The data source defaults to localhost:5204. The driver attribute gives the root, and
            // the reader attribute names a schema file.
            string dsn = config.getStringAt(Provider.Model.dsn, 0, "localhost:5204");
            string root = config.getStringAt(Provider.Model.driver, 0, null);
            string schema = config.getStringAt(Provider.Model.reader, 0, null);
            // When a schema path is given, the file is opened with a FileReader and handed to the
            // connection.
            this.connection = new DatabaseConnection(dsn, this.postmaster, root, schema == null ? null : new java.io.FileReader(schema));
            Schema.Table endpoints = this.connection.schema.table("Endpoint");
            // With no criteria, the select returns every Endpoint row.
            SelectCommand.Result rows = new SelectCommand(endpoints).select();
            this.wait(rows);
            for (java.util.Iterator i = rows.iterator(); i.hasNext(); )
            {
                // Only name, klass, rights and description are retrieved for each row.
                RetrieveCommand.Result values = new RetrieveCommand(endpoints).add(nameDef).add(klassDef).add(rightsDef).add(descriptionDef).retrieve((Record)i.next());
                this.wait(values);
                DataSet host = Bus.infoset.createDataSet(Endpoint.Model.def);
                // Each retrieved attribute is copied as is into a new Endpoint data set.
                for (java.util.Iterator v = values.values().values().iterator(); v.hasNext(); )
                    host.set((DataAttribute)v.next());
                // A name that is already registered is skipped, so the endpoint already in memory
                // is kept.
                if (this.endpoint(host.getStringAt(Endpoint.Model.name, 0)) == null)
                    addEndpoint(host);
            }
            Schema.Table messages = this.connection.schema.table("Message");
            rows = new SelectCommand(messages).select();
            this.wait(rows);
            for (java.util.Iterator i = rows.iterator(); i.hasNext(); )
            {
                // Each message row is read with its id, target, status, priority, posted time and
                // body.
                RetrieveCommand.Result values = new RetrieveCommand(messages).add(msgidDef).add(targetDef).add(statusDef).add(priorityDef).add(postedDef).add(bodyDef).retrieve((Record)i.next());
                this.wait(values);
                // A missing status gives null text, which fromString maps to unknown, so such rows
                // are queued again.
                Message.Status status = Message.Status.fromString(text(values.get(statusDef)));
                if (status == Message.Status.completed)
                    continue;
                DataAttribute body = values.get(bodyDef);
                // A row with no body cannot be rebuilt, so it is skipped.
                if (body == null || body.size() == 0)
                    continue;
                // The bytes are decoded as UTF-8, which matches how attribute(dad, DataSet)
                // encoded them.
                string xml = com.ms.vjsharp.lang.StringImpl.createString((sbyte[])body.inner(), "UTF-8");
                DataSet message = this.read(new lornevia.xml.XmlReader(new java.io.StringReader(xml)));
                // Messages whose target is not among the registered endpoints are skipped.
                Endpoint target = this.endpoint(text(values.get(targetDef)));
                if (target == null)
                    continue;
                DataAttribute posted = values.get(postedDef);
                // A posted value has the dateFormat pattern. When it is absent, the message counts
                // as posted now.
                long at = (posted == null || posted.size() == 0) ? java.lang.System.currentTimeMillis() : Message.dateFormat.parse(posted.getAt(0).ToString()).getTime();
                // An absent priority maps to normal through Priority.fromString.
                this.post(target, new Envelope(message, at, Message.Priority.fromString(text(values.get(priorityDef))), status));
            }
        }

        /// <summary>
        /// Keeps a message received by an endpoint in the Message table.
        /// </summary>
        public override void store(Envelope envelope)
        {
            try
            {
                // Each call writes a new Message row built from the envelope's fields.
                StoreCommand store = new StoreCommand(this.connection.schema.table("Message"));
                // target() reads the payload with no fallback, so the envelope must wrap a
                // payload.
                store.set(attribute(msgidDef, envelope.msgid()));
                store.set(attribute(targetDef, envelope.target()));
                // Status and priority are stored as their names, so bootstrap can parse them back.
                store.set(attribute(statusDef, envelope.status().ToString()));
                store.set(attribute(priorityDef, envelope.priority().ToString()));
                // posted() holds milliseconds, which are turned into a Date and then into
                // dateFormat text.
                store.set(attribute(postedDef, Message.dateFormat.format(new java.util.Date(envelope.posted()))));
                store.set(attribute(bodyDef, envelope.message()));
                this.wait(store.store(null));
            }
            catch (java.lang.Exception e)
            {
                // Failures are only logged, so the caller goes on as if the message had been kept.
                logger.error(e);
            }
        }

        /// <summary>
        /// Marks the message completed in the Message table.
        /// </summary>
        public override void complete(Envelope envelope)
        {
            try
            {
                Schema.Table table = this.connection.schema.table("Message");
                // The row is found by matching the envelope's msgid.
                SelectCommand.Result rows = new SelectCommand(table).select(attribute(msgidDef, envelope.msgid()));
                this.wait(rows);
                java.util.Iterator i = rows.iterator();
                // When no row matches, the method returns without changing anything.
                if (!i.hasNext())
                    return;
                StoreCommand store = new StoreCommand(table);
                store.set(attribute(statusDef, Message.Status.completed.ToString()));
                store.set(attribute(completedDef, Message.dateFormat.format(new java.util.Date())));
                // Only the first matching row is updated, with status set to completed and
                // completed set to the current time. This store passes that record, whereas the
                // inserts elsewhere pass null.
                this.wait(store.store((Record)i.next()));
            }
            catch (java.lang.Exception e)
            {
                logger.error(e);
            }
        }

        /// <summary>
        /// The helper returns null for an absent or empty attribute, and otherwise the text of its
        /// first value.
        /// </summary>
        private static string text(DataAttribute da)
        {
            return (da == null || da.size() == 0) ? null : da.getAt(0).ToString();
        }

        private void wait(AsyncResult res)
        {
            // This waits up to 180000 ms, that is 3 minutes; a timeout and a failure both surface
            // as IllegalStateException.
            this.postmaster.wait(res, 180000, false);
            if (!res.isCompleted()) throw new java.lang.IllegalStateException("no response from database.");
            // A failed command leaves an exception as its state, and its text becomes the message
            // of the exception thrown here.
            if (res.state() is java.lang.Exception) throw new java.lang.IllegalStateException(res.state().ToString());
        }
        private DataAttribute attribute(AttributeDefinition dad, string value)
        {
            // The new attribute holds the single string value passed in.
            DataAttribute result = Bus.infoset.createDataAttribute(dad, 256);
            result.set(value);
            return result;
        }
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private DataAttribute attribute(AttributeDefinition dad, DataSet message)
        {
            // The message body is held as one byte value.
            DataAttribute result = Bus.infoset.createDataAttribute(dad, 1);
            // The message is stored as UTF-8 bytes of its navigator's text form.
            result.set(com.ms.vjsharp.lang.StringImpl.getBytes(message.navigator().ToString(), "UTF-8"));
            return result;
        }
    }
}
