/*
 * Binds a protocol data model to live objects. setModel swaps the watched model, reconciling the
 * old model's elements out and the new one's in. Components become instances on first request,
 * built by ContextBroker from their class name and cached as an aspect of the component for this
 * engine, so later requests get the same object. Attachments connect a source instance onto a port
 * of a target Portal, and each composite gets a window manager that learns of every component
 * known so far. Port definitions are read per class by reflection once and kept in a static map
 * guarded by a lock.
 */
namespace lornevia.imaging.protocol
{
    public partial class PresentationEngine
    {
        static PresentationEngine()
        {
            PresentationEngine.logger = lornevia.util.Logger.getLogger("protocol");
            // Declares the engine's own port under the PROTOCOL name, taking DataSet values. It
            // has the same public static CONFORMANCE form that conformance looks up on component
            // classes.
            PresentationEngine.CONFORMANCE = new lornevia.core.Port.Definition[] { new lornevia.core.Port.Definition(PresentationEngine.Model.PROTOCOL, true, 1, new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) }) };
            // Cache of port definitions keyed by trimmed class name, filled only by conformance.
            PresentationEngine._definitions = new java.util.HashMap();
            PresentationEngine.unwired = new lornevia.data.model.DataSet[0];
            // Shared empty result for classes without definitions, so conformance never returns
            // null.
            PresentationEngine._undefined = new lornevia.core.Port.Definition[0];
            PresentationEngine._template = PresentationEngine.Infoset.instance.createDataSet("Protocol");
        }

        /// <summary>
        /// A new protocol model is watched for its description elements; the elements of the
        /// previous one are reconciled out first. While the elements of the new model are read,
        /// wiring is left to the final reconcile of the instances.
        /// </summary>
        public override void setModel(lornevia.data.model.DataSet model)
        {
            // Setting the same model again does nothing, so the listener is not added twice and
            // nothing is reconciled again.
            if (model == this.protocolModel)
            {
                return;
            }

            if (this.protocolModel != null)
            {
                // The old sentry stops reporting to the sink before its elements are reconciled
                // out, so that teardown is not delivered as change events.
                this.protocolSentry.removeListener(this.protocolSink);
                this.reconcileProtocolOut();
            }

            // A null model leaves the engine without a model once the old one has been reconciled
            // out.
            this.protocolModel = model;
            if (model != null)
            {
                this.protocolSentry = new PresentationEngine.ProtocolDomainSentry(this, model);
                this.protocolSentry.addListener(this.protocolSink);
                this.synchronizing = true;
                try
                {
                    this.reconcileProtocolIn();
                }
                finally
                {
                    // The finally clears the flag even when reconcileProtocolIn throws, so it
                    // never stays set after a failed load.
                    this.synchronizing = false;
                }
            }
        }

        /// <summary>
        /// The instance of a named component, made on first request from the component's class
        /// (a class name or a moniker) with the given arguments. Storing it as the component's
        /// instance aspect wires it and hands it to the window managers.
        /// </summary>
        private object bindComponentInstance(string name, object[] @params)
        {
            lornevia.data.model.DataSet component = this.getComponent(name);
            if (component == null)
            {
                return null;
            }

            // A cached instance is returned as it is, so the params count only on the first call.
            // A later call with other arguments still gets the first object.
            object instance = component.aspects(this).@get(PresentationEngine.Model.Context.componentInstance);
            if (instance != null)
            {
                return instance;
            }

            string klass = component.getStringAt(PresentationEngine.Model.Component.klass, 0, null);
            if (klass == null)
            {
                PresentationEngine.logger.warn((object)new java.lang.StringBuffer().append("component [").append(name).append("] names no class").ToString());
                return null;
            }

            // A construct that yields null is not cached, so the next request for the component
            // tries again.
            instance = lornevia.core.ContextBroker.construct(com.ms.vjsharp.lang.StringImpl.trim(klass), @params);
            if (instance == null)
            {
                return null;
            }

            // The instance gets its model before it is stored as an aspect, so it already has its
            // model when the store wires it.
            this.setObjectModel(instance, component);
            if (PresentationEngine.isDebug())
            {
                PresentationEngine.logger.debug((object)new java.lang.StringBuffer().append("Component ").append(name).append(" bound to ").append(klass).ToString());
            }

            component.aspects(this).@set(PresentationEngine.Model.Context.componentInstance, instance);
            return instance;
        }

        /// <summary>
        /// The port definitions of a component's class (its public static CONFORMANCE), read once
        /// per class; a class without them gets none.
        /// </summary>
        private lornevia.core.Port.Definition[] conformance(lornevia.data.model.DataSet component)
        {
            string klass = component.getStringAt(PresentationEngine.Model.Component.klass, 0, null);
            if (klass == null)
            {
                // A component with no class gets no definitions, and nothing is cached for it.
                return PresentationEngine._undefined;
            }

            klass = com.ms.vjsharp.lang.StringImpl.trim(klass);
            // The lock keeps concurrent first lookups of one class from reading and storing it
            // twice.
            lock (PresentationEngine._definitions)
            {
                lornevia.core.Port.Definition[] definitions = (lornevia.core.Port.Definition[])PresentationEngine._definitions.@get(klass);
                if (definitions == null)
                {
                    // This default stays when the field is missing, is null or cannot be read. It
                    // is cached like a found array, so a failing class is logged once and not
                    // retried.
                    definitions = PresentationEngine._undefined;
                    try
                    {
                        System.Type type = java.lang.Class.ToType(lornevia.core.ContextBroker.getClass(klass));
                        // FlattenHierarchy also finds a CONFORMANCE field declared on a base class
                        // of the component's class.
                        System.Reflection.FieldInfo field = type.GetField("CONFORMANCE", System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy);
                        if (field != null && field.GetValue(null) != null)
                        {
                            definitions = (lornevia.core.Port.Definition[])field.GetValue(null);
                        }
                    }
                    catch (java.lang.Exception e)
                    {
                        PresentationEngine.logger.warn((object)new java.lang.StringBuffer().append("no conformance for ").append(klass).append(": ").append(e.ToString()).ToString());
                    }

                    PresentationEngine._definitions.put(klass, definitions);
                }

                return definitions;
            }
        }

        /// <summary>
        /// Connects (or disconnects) the source component's instance on the named port of the
        /// target component's instance, under the attachment's pin when it has one. Nothing
        /// happens until both instances exist.
        /// </summary>
        private void attachment(lornevia.data.model.DataSet element, bool attach)
        {
            string target = element.getStringAt(PresentationEngine.Model.Attachment.target, 0);
            string source = element.getStringAt(PresentationEngine.Model.Attachment.source, 0);
            string port = element.getStringAt(PresentationEngine.Model.Attachment.port, 0);
            string pin = element.getStringAt(PresentationEngine.Model.Attachment.pin, 0, null);
            object targetInstance = this.getInstance(target, PresentationEngine.Model.Context.componentInstance);
            object sourceInstance = this.getInstance(source, PresentationEngine.Model.Context.componentInstance);
            // Nothing happens while either instance is still unbuilt, or when the target is not a
            // Portal.
            if (!(targetInstance is lornevia.core.Portal) || sourceInstance == null)
            {
                return;
            }

            lornevia.core.Port p = ((lornevia.core.Portal)targetInstance).port(port);
            if (p == null)
            {
                PresentationEngine.logger.warn((object)new java.lang.StringBuffer().append("no port [").append(port).append("] on ").append(target).ToString());
                return;
            }

            if (attach)
            {
                // The containsWire check keeps a repeated attach from wiring the same source
                // twice. A detach likewise disconnects only an existing wire.
                if (!p.containsWire(sourceInstance))
                {
                    if (pin == null)
                    {
                        p.connect(sourceInstance);
                    }
                    else
                    {
                        // With a pin, the source is connected under that pin of the port.
                        p.connect(pin, sourceInstance);
                    }
                }
            }
            else if (p.containsWire(sourceInstance))
            {
                p.disconnect(sourceInstance);
            }

            if (PresentationEngine.isDebug())
            {
                PresentationEngine.logger.debug((object)new java.lang.StringBuffer().append(attach ? "Attached " : "Detached ").append(source).append(" -> ").append(target).append(".").append(port).append("(").append(this.nameOf(pin)).append(")").ToString());
            }
        }

        /// <summary>
        /// A composite gets the window manager of its class (FormsManager unless it names
        /// another), made for this engine as context and binder; the manager learns of the
        /// components known so far.
        /// </summary>
        private void addComposite(lornevia.data.model.DataSet composite)
        {
            string name = composite.getStringAt(PresentationEngine.Model.Composite.name, 0);
            // A composite that names no class falls back to FormsManager's class name.
            string klass = composite.getStringAt(PresentationEngine.Model.Composite.klass, 0, java.lang.Class.FromType(typeof(FormsManager)).getName());
            // The engine is passed twice, first and last, with the composite between them.
            WindowManager manager = (WindowManager)lornevia.core.ContextBroker.construct(com.ms.vjsharp.lang.StringImpl.trim(klass), new object[] { this, composite, this });
            if (manager == null)
            {
                // When no manager is made, the composite is not registered in either map and gets
                // no aspect.
                return;
            }

            // A composite whose name is already used replaces the earlier entry in both maps.
            this.composites.put(name, composite);
            this.compositemap.put(name, manager);
            composite.aspects(this).@set(PresentationEngine.Model.Context.windowManagerInstance, manager);
            manager.setModel(composite);
            object[] names = this.components.keySet().toArray();
            for (int index = 0; index < names.Length; index++)
            {
                // Every known component is announced, built or not. Only those already holding an
                // instance are added as children.
                manager.setComponent((string)names[index], null);
                object instance = this.getInstance((string)names[index], PresentationEngine.Model.Context.componentInstance);
                if (instance != null)
                {
                    manager.addChild((string)names[index], instance);
                }
            }
        }
    }
}
