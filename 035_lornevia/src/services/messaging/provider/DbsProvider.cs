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
        static readonly Logger logger;
        static readonly AttributeDefinition nameDef;
        static readonly AttributeDefinition klassDef;
        static readonly AttributeDefinition rightsDef;
        static readonly AttributeDefinition descriptionDef;
        static readonly AttributeDefinition msgidDef;
        static readonly AttributeDefinition targetDef;
        static readonly AttributeDefinition statusDef;
        static readonly AttributeDefinition priorityDef;
        static readonly AttributeDefinition postedDef;
        static readonly AttributeDefinition completedDef;
        static readonly AttributeDefinition bodyDef;
        DatabaseConnection connection;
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
            object __lock = syncRoot();
            lock (__lock)
            {
            // The connection is not assigned in this constructor, so it must be set before any
            // endpoint is created.
            Schema.Table table = this.connection.schema.table("Endpoint");
            StoreCommand store = new StoreCommand(table);
            DataAttribute da = (DataAttribute)host.get(Endpoint.Model.name);
            // A name is required; klass, rights and description are stored only when they are
            // present.
            if (da != null) store.set(da); else throw new java.lang.IllegalArgumentException("endpoint \'name\' is not specified");
            if ((da = (DataAttribute)host.get(Endpoint.Model.klass)) != null) store.set(da);
            if ((da = (DataAttribute)host.get(Endpoint.Model.rights)) != null) store.set(da);
            if ((da = (DataAttribute)host.get(Endpoint.Model.description)) != null) store.set(da);
            // The database row is written and waited on first, so an endpoint is registered in
            // memory only after its row has been stored.
            this.wait(store.store((Record)null));
            return addEndpoint(host);
            }
        }
        private void wait(AsyncResult res)
        {
            // This waits up to 180000 ms, that is 3 minutes; a timeout and a failure both surface
            // as IllegalStateException.
            this.postmaster.wait(res, 180000, false);
            if (!res.isCompleted()) throw new java.lang.IllegalStateException("no response from database.");
            if (res.state() is java.lang.Exception) throw new java.lang.IllegalStateException(res.state().ToString());
        }
        private DataAttribute attribute(AttributeDefinition dad, string value)
        {
            DataAttribute result = Bus.infoset.createDataAttribute(dad, 256);
            result.set(value);
            return result;
        }
        [JavaThrownExceptions("1;java/lang/Exception;")]
        private DataAttribute attribute(AttributeDefinition dad, DataSet message)
        {
            DataAttribute result = Bus.infoset.createDataAttribute(dad, 1);
            // The message is stored as UTF-8 bytes of its navigator's text form.
            result.set(com.ms.vjsharp.lang.StringImpl.getBytes(message.navigator().ToString(), "UTF-8"));
            return result;
        }
    }
}
