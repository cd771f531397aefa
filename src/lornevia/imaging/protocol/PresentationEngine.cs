/*
 * Keeps a live set of components, attachments and composites in step with the description list of
 * a protocol data set that arrives on the "#ProtocolPort" port. ActorSink hands the connected wire
 * to setModel and tears everything down on disconnect. ProtocolSink reacts to later changes: a
 * changed description attribute reruns a diff against the elements seen before, and
 * componentInstance aspect changes either attach an instance to its wires and window managers or
 * remove the component. Components and composites are indexed by name in hash maps, and
 * attachments are indexed by both source name and target name, so lookups and teardown work by
 * name. Instances live as aspects on their data sets, keyed by this engine, and public accessors
 * read and write them through the maps or by querying a given model.
 */
namespace lornevia.imaging.protocol
{
    public partial class PresentationEngine : lornevia.core.PortalImpl, lornevia.imaging.protocol.Binder, lornevia.data.model.Context, lornevia.core.Portal, lornevia.core.Actor
    {
        /// <summary>
        /// When true, attachmentAdded records an attachment in the name maps but skips the
        /// attachment(element, true) call; the constructor starts it false.
        /// </summary>
        private bool synchronizing;
        /// <summary>
        /// Starts false and is only exposed through getFastDispose and setFastDispose here.
        /// </summary>
        private bool fastDispose;
        /// <summary>
        /// The protocol data set received on the protocol port, or null while none is connected;
        /// reconcileProtocolIn, finalReconcile and getAttachments test it before doing any work.
        /// </summary>
        private lornevia.data.model.DataSet protocolModel;
        /// <summary>
        /// ActorSink.disconnected removes protocolSink from this sentry, so it must be assigned
        /// before a protocol disconnect arrives.
        /// </summary>
        private PresentationEngine.ProtocolDomainSentry protocolSentry;
        private static readonly lornevia.util.Logger logger;
        /// <summary>
        /// Null until the first isDebug call, after which it holds the cached preference value.
        /// </summary>
        private static java.lang.Boolean trace;
        /// <summary>
        /// Maps each composite name to a value that is cast to WindowManager when read; every
        /// component add and remove is mirrored into each manager held here.
        /// </summary>
        private readonly java.util.HashMap compositemap;
        /// <summary>
        /// Maps each component name to its protocol:Component data set; componentAdded puts entries
        /// and componentRemoved removes them.
        /// </summary>
        private readonly java.util.HashMap components;
        /// <summary>
        /// Maps each composite name to its composite data set, for the name-based window control
        /// accessors.
        /// </summary>
        private readonly java.util.HashMap composites;
        /// <summary>
        /// Maps each name to the set of attachment data sets that use it as source; a key is
        /// dropped once its set becomes empty.
        /// </summary>
        private readonly java.util.HashMap attachmentSources;
        /// <summary>
        /// Same as attachmentSources, but keyed by target name.
        /// </summary>
        private readonly java.util.HashMap attachmentTargets;
        public readonly lornevia.core.ContextAspectFactory _context;
        public static readonly lornevia.core.Port.Definition[] CONFORMANCE;
        private lornevia.core.Portal.Listener actorSink;
        private lornevia.data.model.StateChangeListener protocolSink;
        /// <summary>
        /// Description elements seen at the last synchElements run, diffed against the next list to
        /// find additions and removals.
        /// </summary>
        private java.util.HashSet currentSet;
        private static readonly lornevia.data.model.DataSet _template;
        private static readonly java.util.HashMap _definitions;
        private static readonly lornevia.data.model.DataSet[] unwired;
        private static readonly lornevia.core.Port.Definition[] _undefined;

        public static bool isDebug()
        {
            // The preference is read on the first call only; later changes to it are not seen by
            // this cache.
            if (PresentationEngine.trace == null)
            {
                PresentationEngine.trace = !lornevia.util.Preference.getBoolean(java.lang.Class.FromType(typeof(PresentationEngine)), "trace", false) ? java.lang.Boolean.@FALSE : java.lang.Boolean.@TRUE;
            }

            return PresentationEngine.trace.booleanValue();
        }

        public virtual lornevia.data.model.Context context()
        {
            return this._context;
        }

        public PresentationEngine()
            : this("#ImagingContext")
        {
        }

        /// <summary>
        /// Resolves the context by name through ContextBroker and casts the result, so a bound
        /// object of another type fails the cast here.
        /// </summary>
        public PresentationEngine(string context)
            : this((lornevia.core.ContextAspectFactory)lornevia.core.ContextBroker.bindToObject(context))
        {
        }

        public static void init()
        {
        }

        public PresentationEngine(lornevia.core.ContextAspectFactory context)
            : base(PresentationEngine.CONFORMANCE)
        {
            this.synchronizing = false;
            this.fastDispose = false;
            this.protocolModel = null;
            this.compositemap = new java.util.HashMap(3);
            this.components = new java.util.HashMap();
            this.composites = new java.util.HashMap(3);
            this.attachmentSources = new java.util.HashMap();
            this.attachmentTargets = new java.util.HashMap();
            this.actorSink = new PresentationEngine.ActorSink(this);
            this.protocolSink = new PresentationEngine.ProtocolSink(this);
            this.currentSet = new java.util.HashSet();
            this._context = context;
            // Registering actorSink is what routes connections on the protocol port to setModel
            // and disconnections to teardown.
            this.addListener(this.actorSink);
        }

        private void reconcileProtocolIn()
        {
            // Elements are synchronized first, so that finalReconcileIn sees every component now
            // described and attaches those that already hold an instance.
            if (this.protocolModel != null)
            {
                this.synchElements();
            }

            this.finalReconcileIn();
        }

        private void reconcileProtocolOut()
        {
            // Components with an instance are torn down first; clearing currentSet afterwards
            // makes the next synchElements treat every described element as newly added.
            this.finalReconcileOut();
            this.currentSet.clear();
        }

        public virtual lornevia.data.model.DataSet getModel()
        {
            return this.protocolModel;
        }

        private void synchElements()
        {
            // A null description means the model has no list at all, which takes the else branch
            // and removes everything seen before.
            lornevia.data.model.SequenceAttribute description = (lornevia.data.model.SequenceAttribute)this.protocolModel.@get(PresentationEngine.Model.description);
            if (description != null)
            {
                java.util.HashSet present = new java.util.HashSet();
                int count = description.size();
                java.util.ArrayList added = new java.util.ArrayList(count);
                for (int index = 0; index < count; index++)
                {
                    lornevia.data.model.DataSet element = description.@get(index);
                    // Null list entries are skipped and never tracked.
                    if (element == null)
                    {
                        continue;
                    }

                    // Removing from currentSet tests membership and leaves behind only elements
                    // that are no longer described. Example: with currentSet {A, B} and
                    // description [B, C], B is removed from currentSet and C goes to added; A
                    // remains, so A is reported as removed, C as added, and currentSet becomes {B,
                    // C}.
                    if (!this.currentSet.@remove(element))
                    {
                        added.@add(element);
                    }

                    present.@add(element);
                }

                // Removals run before additions, so a component dropped and another added under
                // the same name in one update is torn down before the new one is put into
                // components; the reverse order would let the removal delete the new entry.
                java.util.Iterator removedElements = this.currentSet.iterator();
                while (removedElements.hasNext())
                {
                    this.protocolElementRemoved((lornevia.data.model.DataSet)removedElements.next());
                }

                java.util.Iterator addedElements = added.iterator();
                while (addedElements.hasNext())
                {
                    this.protocolElementAdded((lornevia.data.model.DataSet)addedElements.next());
                }

                // present replaces currentSet instead of reusing it, since currentSet now holds
                // only the removed elements.
                this.currentSet = present;
            }
            else
            {
                java.util.Iterator elements = this.currentSet.iterator();
                while (elements.hasNext())
                {
                    this.protocolElementRemoved((lornevia.data.model.DataSet)elements.next());
                }

                this.currentSet.clear();
            }
        }

        private lornevia.data.model.DataSet getComponent(string name)
        {
            return (lornevia.data.model.DataSet)this.components.@get(name);
        }

        private object getInstance(string name, int tag)
        {
            lornevia.data.model.DataSet component = this.getComponent(name);
            // Null when no component has this name; otherwise the aspect stored under tag for this
            // engine, which may itself be null.
            return component != null ? component.aspects(this).@get(tag) : null;
        }

        private object[] getInstances(int tag)
        {
            // The values array is reused, and each component is replaced in place by its aspect
            // for tag, in whatever order the HashMap yields its values.
            object[] instances = this.components.values().toArray();
            for (int index = 0; index < instances.Length; index++)
            {
                instances[index] = ((lornevia.data.model.DataSet)instances[index]).getAspect(this, tag);
            }

            return instances;
        }

        private object getWidgetParent(string name)
        {
            object parent = null;
            java.util.Iterator keys = this.compositemap.keySet().iterator();
            // Asks each window manager in turn and stops at the first non-null parent; if several
            // managers know the name, which one answers depends on HashMap order.
            while (keys.hasNext() && parent == null)
            {
                WindowManager manager = (WindowManager)this.compositemap.@get(keys.next());
                parent = manager.getParent(name);
            }

            return parent;
        }

        public virtual object nameBind(string name, object[] @params)
        {
            return this.bindComponentInstance(name, @params);
        }

        private void setObjectModel(object obj, lornevia.data.model.DataSet parent)
        {
            if (obj is lornevia.core.Actor)
            {
                lornevia.core.Actor actor = (lornevia.core.Actor)obj;
                actor.setModel(parent);
            }
        }

        private string nameOf(string pin)
        {
            return pin != null ? pin : "-";
        }

        private void compositeRemoved(lornevia.data.model.DataSet composite)
        {
            // Drops the window manager aspect first, then forgets the composite under its first
            // name value in both maps.
            composite.aspects(this).@remove(PresentationEngine.Model.Context.windowManagerInstance);
            string name = composite.getStringAt(PresentationEngine.Model.Composite.name, 0);
            this.composites.@remove(name);
            this.compositemap.@remove(name);
        }

        private void componentRemoved(lornevia.data.model.DataSet component)
        {
            string name = component.getStringAt(PresentationEngine.Model.Component.name, 0);
            object instance = component.aspects(this).@get(PresentationEngine.Model.Context.componentInstance);
            // A portal instance is cleared of all its attachments before the reference walk below.
            if (instance is lornevia.core.Portal)
            {
                ((lornevia.core.Portal)instance).clear();
                if (PresentationEngine.isDebug())
                {
                    PresentationEngine.logger.debug((object)new java.lang.StringBuffer().append("All attachments from ").append(name).append(" removed.").ToString());
                }
            }

            // Only the source side is walked: each attachment in which this component is the
            // source goes to the callback, together with the name and the instance being removed.
            this.traverseAttachmentReferences(name, new PresentationEngine.TraverseAttachmentReferenceEx(this, name, instance), null);
            // The component is taken out of every window manager before it leaves the components
            // map.
            java.util.Iterator keys = this.compositemap.keySet().iterator();
            while (keys.hasNext())
            {
                WindowManager manager = (WindowManager)this.compositemap.@get(keys.next());
                manager.removeChild(name);
            }

            this.components.@remove(name);
            // The wire attachments are parsed again from the component's wires attribute, and each
            // one goes through attachmentRemoved.
            lornevia.data.model.DataSet[] attachments = this.wires(component);
            for (int index = 0; index < attachments.Length; index++)
            {
                this.attachmentRemoved(attachments[index]);
            }

            // Disposal comes last, after the instance has been detached from portals, managers and
            // attachments.
            if (instance is System.IDisposable)
            {
                ((System.IDisposable)instance).Dispose();
            }
        }

        private static bool isAnonymous(string role, lornevia.core.Port.Definition[] conformance, bool _default)
        {
            // Returns the anonymous flag of the first conformance entry whose role equals the
            // given role, compared case-sensitively, or _default when no entry matches.
            for (int index = 0; index < conformance.Length; index++)
            {
                if (com.ms.vjsharp.lang.StringImpl.equals(conformance[index].role, (object)role))
                {
                    return conformance[index].anonymous;
                }
            }

            return _default;
        }

        private static string validateWire(string single)
        {
            // Trims the entry and logs one warning if whitespace remains inside it, which points
            // to two entries run together; the trimmed value is returned either way, e.g. " a b "
            // gives "a b" plus a warning.
            string trimmed = com.ms.vjsharp.lang.StringImpl.trim(single);
            for (int index = 0; index < com.ms.vjsharp.lang.StringImpl.length(trimmed); index++)
            {
                if (java.lang.Character.isWhitespace(com.ms.vjsharp.lang.StringImpl.charAt(trimmed, index)))
                {
                    PresentationEngine.logger.warn((object)new java.lang.StringBuffer().append("invalid wire specification [").append(trimmed).append("] ... string separator missing?").ToString());
                    break;
                }
            }

            return trimmed;
        }

        private static lornevia.data.model.DataSet[] wires(lornevia.data.model.DataSet component, lornevia.core.Port.Definition[] conformance)
        {
            // An empty table falls back to fixed triples in bestguess. Otherwise entries are read
            // as source and port, plus a pin only when the port's role is not anonymous. Example:
            // entries [s1, p1, x1, s2, q] with q anonymous give s1/p1 with pin x1, then s2/q with
            // none. A role missing from the table counts as not anonymous, so an entry is consumed
            // as its pin.
            if (conformance.Length == 0)
            {
                return PresentationEngine.bestguess(component);
            }

            java.util.ArrayList attachments = new java.util.ArrayList();
            lornevia.data.model.StringAttribute specification = (lornevia.data.model.StringAttribute)component.@get(PresentationEngine.Model.Component.wires);
            // The target is the component's own trimmed name, so every attachment made here points
            // at that component.
            string target = PresentationEngine.validateWire(com.ms.vjsharp.lang.StringImpl.trim(component.getStringAt(PresentationEngine.Model.Component.name, 0)));
            int index = 0;
            while (index < specification.size())
            {
                string source = PresentationEngine.validateWire(specification.@get(index++));
                string port = PresentationEngine.validateWire(specification.@get(index++));
                lornevia.data.model.DataSet attachment = PresentationEngine.Infoset.instance.createDataSet("Attachment");
                attachment.setAt(PresentationEngine.Model.Attachment.target, 0, (object)target);
                attachment.setAt(PresentationEngine.Model.Attachment.source, 0, (object)source);
                attachment.setAt(PresentationEngine.Model.Attachment.port, 0, (object)port);
                if (!PresentationEngine.isAnonymous(port, conformance, false))
                {
                    string pin = PresentationEngine.validateWire(specification.@get(index++));
                    // A pin that is empty after trimming is not stored, so the attachment has no
                    // pin value.
                    if (pin != null && com.ms.vjsharp.lang.StringImpl.length(pin) > 0)
                    {
                        attachment.setAt(PresentationEngine.Model.Attachment.pin, 0, (object)pin);
                    }
                }

                attachments.@add(attachment);
            }

            // Passing unwired to toArray supplies the DataSet[] element type of the result.
            return (lornevia.data.model.DataSet[])attachments.toArray(PresentationEngine.unwired);
        }

        /// <summary>
        /// Groups every three entries as source, port, pin. For example, 6 entries give (6+1)/3 = 2
        /// groups, and 8 entries give 3 groups; a last source without a port is left out. The pin
        /// is taken only while entries remain.
        /// </summary>
        private static lornevia.data.model.DataSet[] bestguess(lornevia.data.model.DataSet component)
        {
            int count = component.sizeOf(PresentationEngine.Model.Component.wires, 0);
            int groups = (count + 1) / 3;
            lornevia.data.model.StringAttribute specification = (lornevia.data.model.StringAttribute)component.@get(PresentationEngine.Model.Component.wires);
            // Unlike the table-driven path, source, port, pin and target are only trimmed here,
            // with no whitespace warning.
            string target = com.ms.vjsharp.lang.StringImpl.trim(component.getStringAt(PresentationEngine.Model.Component.name, 0));
            lornevia.data.model.DataSet[] attachments = new lornevia.data.model.DataSet[groups];
            int index = 0;
            for (int group = 0; group < groups; group++)
            {
                attachments[group] = PresentationEngine.Infoset.instance.createDataSet("Attachment");
                attachments[group].setAt(PresentationEngine.Model.Attachment.target, 0, (object)target);
                attachments[group].setAt(PresentationEngine.Model.Attachment.source, 0, (object)com.ms.vjsharp.lang.StringImpl.trim(specification.@get(index++)));
                attachments[group].setAt(PresentationEngine.Model.Attachment.port, 0, (object)com.ms.vjsharp.lang.StringImpl.trim(specification.@get(index++)));
                if (index < count)
                {
                    string pin = com.ms.vjsharp.lang.StringImpl.trim(specification.@get(index++));
                    if (pin != null && com.ms.vjsharp.lang.StringImpl.length(pin) > 0)
                    {
                        attachments[group].setAt(PresentationEngine.Model.Attachment.pin, 0, (object)pin);
                    }
                }
            }

            return attachments;
        }

        private lornevia.data.model.DataSet[] wires(lornevia.data.model.DataSet component)
        {
            // A component with no wire entries returns the shared unwired array without consulting
            // conformance.
            if (component.sizeOf(PresentationEngine.Model.Component.wires, 0) == 0)
            {
                return PresentationEngine.unwired;
            }

            return PresentationEngine.wires(component, this.conformance(component));
        }

        private void componentAdded(lornevia.data.model.DataSet component)
        {
            string name = component.getStringAt(PresentationEngine.Model.Component.name, 0);
            // The component is registered before binding or wiring, so bindComponentInstance and
            // the attachments below can find it by name.
            this.components.put((object)name, (object)component);
            java.util.Iterator keys = this.compositemap.keySet().iterator();
            while (keys.hasNext())
            {
                WindowManager manager = (WindowManager)this.compositemap.@get(keys.next());
                // Each window manager learns the name with no instance yet; the instance reaches
                // the managers through addChild in componentInstanceAdded.
                manager.setComponent(name, null);
            }

            // lazyInstantiation defaults to "true". An instance is bound right away only when the
            // value is "false" in any letter case, or when an already recorded attachment names
            // this component as its source or target.
            string lazy = component.getStringAt(PresentationEngine.Model.Component.lazyInstantiation, 0, "true");
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(lazy, "false") || this.attachmentTargets.containsKey((object)name) || this.attachmentSources.containsKey((object)name))
            {
                this.bindComponentInstance(name, null);
            }

            // Each wire attachment is then added, which also binds the instances at both of its
            // ends.
            lornevia.data.model.DataSet[] attachments = this.wires(component);
            for (int index = 0; index < attachments.Length; index++)
            {
                this.attachmentAdded(attachments[index]);
            }
        }

        private void addAttachmentData(java.util.Map attachments, string name, lornevia.data.model.DataSet element)
        {
            // Multimap insert: the set for a name is created on first use.
            java.util.Set entries = (java.util.Set)attachments.@get(name);
            if (entries == null)
            {
                entries = new java.util.HashSet();
                attachments.put(name, entries);
            }

            entries.@add(element);
        }

        private void removeAttachmentData(java.util.Map attachments, string name, lornevia.data.model.DataSet element)
        {
            java.util.Set entries = (java.util.Set)attachments.@get(name);
            if (entries != null)
            {
                entries.@remove(element);
                // Emptied sets are removed, so containsKey on these maps means at least one
                // attachment still refers to the name.
                if (entries.size() == 0)
                {
                    attachments.@remove(name);
                }
            }
        }

        private void attachmentAdded(lornevia.data.model.DataSet element)
        {
            string target = element.getStringAt(PresentationEngine.Model.Attachment.target, 0);
            string source = element.getStringAt(PresentationEngine.Model.Attachment.source, 0);
            // Both indexes are updated first, so a component added later under either name sees
            // the reference in componentAdded and binds eagerly.
            this.addAttachmentData(this.attachmentSources, source, element);
            this.addAttachmentData(this.attachmentTargets, target, element);
            if (!this.synchronizing)
            {
                this.attachment(element, true);
            }

            // Both ends are bound after the attachment has been recorded and, unless
            // synchronizing, applied.
            this.bindComponentInstance(target, null);
            this.bindComponentInstance(source, null);
        }

        private void attachmentRemoved(lornevia.data.model.DataSet element)
        {
            string target = element.getStringAt(PresentationEngine.Model.Attachment.target, 0);
            string source = element.getStringAt(PresentationEngine.Model.Attachment.source, 0);
            this.removeAttachmentData(this.attachmentSources, source, element);
            this.removeAttachmentData(this.attachmentTargets, target, element);
            // Removal undoes both indexes and calls attachment(element, false) whatever the
            // synchronizing flag is.
            this.attachment(element, false);
        }

        private void protocolElementAdded(lornevia.data.model.DataSet element)
        {
            string kind = element.name();
            // Kinds are compared ignoring case, so Model's "protocol:Component" matches this
            // literal; elements of any other kind are ignored.
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Component"))
            {
                this.componentAdded(element);
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Attachment"))
            {
                this.attachmentAdded(element);
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Composite"))
            {
                this.addComposite(element);
            }
        }

        private void protocolElementRemoved(lornevia.data.model.DataSet element)
        {
            string kind = element.name();
            // Dispatch mirrors protocolElementAdded, with the same case-insensitive names and
            // silent skipping of other kinds.
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Component"))
            {
                this.componentRemoved(element);
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Attachment"))
            {
                this.attachmentRemoved(element);
            }
            else if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(kind, "Protocol:Composite"))
            {
                this.compositeRemoved(element);
            }
        }

        private java.util.Set getAttachments(string type, string name)
        {
            if (this.protocolModel == null)
            {
                // With no model this returns an empty set, but with a model a name that has no
                // attachments gives null, so callers test for null.
                return new java.util.HashSet();
            }

            // Any type other than "target", ignoring case, reads the source index.
            if (com.ms.vjsharp.lang.StringImpl.equalsIgnoreCase(type, "target"))
            {
                return (java.util.Set)this.attachmentTargets.@get(name);
            }

            return (java.util.Set)this.attachmentSources.@get(name);
        }

        private void traverseAttachmentReferences(string name, PresentationEngine.TraverseAttachmentReference functionSource, PresentationEngine.TraverseAttachmentReference functionTarget)
        {
            java.util.Set attachments;
            java.util.Iterator elements;
            // Target-side attachments are visited before source-side ones, and a null callback
            // skips its side entirely.
            if (functionTarget != null)
            {
                attachments = this.getAttachments("target", name);
                if (attachments != null)
                {
                    elements = attachments.iterator();
                    while (elements.hasNext())
                    {
                        functionTarget.action((lornevia.data.model.DataSet)elements.next());
                    }
                }
            }

            if (functionSource != null)
            {
                attachments = this.getAttachments("source", name);
                if (attachments != null)
                {
                    elements = attachments.iterator();
                    while (elements.hasNext())
                    {
                        functionSource.action((lornevia.data.model.DataSet)elements.next());
                    }
                }
            }
        }

        private void componentInstanceAdded(lornevia.data.model.DataSet component)
        {
            string name = component.getStringAt(PresentationEngine.Model.Component.name, 0);
            // One AttachTraverseReference serves both sides, so it receives the attachments where
            // this component is the target and those where it is the source.
            PresentationEngine.TraverseAttachmentReference reference = new PresentationEngine.AttachTraverseReference(this);
            this.traverseAttachmentReferences(name, reference, reference);
            // The instance is read from this engine's aspects and added as a child under the
            // component name in every window manager.
            object instance = component.aspects(this).@get(PresentationEngine.Model.Context.componentInstance);
            java.util.Iterator keys = this.compositemap.keySet().iterator();
            while (keys.hasNext())
            {
                WindowManager manager = (WindowManager)this.compositemap.@get(keys.next());
                manager.addChild(name, instance);
            }
        }

        private void componentInstanceRemoved(lornevia.data.model.DataSet component)
        {
            // Losing an instance tears down the whole component through componentRemoved, which
            // also drops it from the components map.
            this.componentRemoved(component);
        }

        private void finalReconcile(bool @in)
        {
            if (this.protocolModel == null)
            {
                return;
            }

            // Names are copied to an array because the outgoing direction removes entries from
            // components while looping, which a live HashMap key iterator would reject.
            object[] names = this.components.keySet().toArray();
            for (int index = 0; index < names.Length; index++)
            {
                // Names already gone from the map are skipped; only components that hold an
                // instance aspect are attached or torn down.
                lornevia.data.model.DataSet component = (lornevia.data.model.DataSet)this.components.@get(names[index]);
                if (component != null && component.aspects(this).contains(PresentationEngine.Model.Context.componentInstance))
                {
                    if (@in)
                    {
                        this.componentInstanceAdded(component);
                    }
                    else
                    {
                        this.componentInstanceRemoved(component);
                    }
                }
            }
        }

        private void finalReconcileIn()
        {
            this.finalReconcile(true);
        }

        private void finalReconcileOut()
        {
            this.finalReconcile(false);
        }

        private string buildCompositeQuery(string name)
        {
            // Builds a path that selects a composite under protocol:description by name; the name
            // is inserted between double quotes exactly as given.
            return new java.lang.StringBuffer().append("protocol:description/protocol:Composite[protocol:name=\"").append(name).append("\"]").ToString();
        }

        public virtual void setWindowControl(string name, object control)
        {
            lornevia.data.model.DataSet composite = (lornevia.data.model.DataSet)this.composites.@get(name);
            if (composite == null)
            {
                // Unlike setComponentControl, an unknown name throws here without any message.
                throw new java.lang.IllegalArgumentException();
            }

            composite.aspects(this).@set(PresentationEngine.Model.Context.compositeInstance, control);
        }

        public virtual object getWindowControl(string name)
        {
            lornevia.data.model.DataSet composite = (lornevia.data.model.DataSet)this.composites.@get(name);
            return composite == null ? null : composite.aspects(this).@get(PresentationEngine.Model.Context.compositeInstance);
        }

        public virtual void setWindowControl(lornevia.data.model.DataSet model, string name, object control)
        {
            // The model overloads query the given model instead of the name maps, so they work on
            // any protocol data set and not only the connected one.
            string query = this.buildCompositeQuery(name);
            this.setControl(model, control, query, PresentationEngine.Model.Context.compositeInstance);
        }

        public virtual object getWindowControl(lornevia.data.model.DataSet model, string name)
        {
            string query = this.buildCompositeQuery(name);
            return this.getControl(model, query, PresentationEngine.Model.Context.compositeInstance);
        }

        private string buildComponentQuery(string name)
        {
            return new java.lang.StringBuffer().append("protocol:description/protocol:Component[protocol:name=\"").append(name).append("\"]").ToString();
        }

        public virtual void setComponentControl(string name, object control)
        {
            lornevia.data.model.DataSet component = (lornevia.data.model.DataSet)this.components.@get(name);
            if (component == null)
            {
                // Unknown names throw, with the name in the message.
                throw new java.lang.IllegalArgumentException(new java.lang.StringBuffer().append("unknown name [").append(name).append("]").ToString());
            }

            // A replaced instance is first taken off the ports of its targets, which would
            // otherwise still hold it when its successor is attached.
            object old = component.aspects(this).@get(PresentationEngine.Model.Context.componentInstance);
            if (old != null && old != control)
            {
                this.traverseAttachmentReferences(name, new PresentationEngine.TraverseAttachmentReferenceEx(this, name, old), null);
            }

            // Storing the control as this engine's aspect is what getComponentControl and
            // getInstances read back.
            component.aspects(this).@set(PresentationEngine.Model.Context.componentInstance, control);
        }

        public virtual object getComponentControl(string name)
        {
            lornevia.data.model.DataSet component = (lornevia.data.model.DataSet)this.components.@get(name);
            return component == null ? null : component.aspects(this).@get(PresentationEngine.Model.Context.componentInstance);
        }

        public virtual java.util.Set getCompositeNames()
        {
            // These are read-only views of the live key sets, so they follow later additions and
            // removals.
            return java.util.Collections.unmodifiableSet(this.composites.keySet());
        }

        public virtual java.util.Set getComponentNames()
        {
            return java.util.Collections.unmodifiableSet(this.components.keySet());
        }

        public virtual object[] getComponentControls()
        {
            // One entry per registered component, built as described at getInstances.
            return this.getInstances(PresentationEngine.Model.Context.componentInstance);
        }

        public virtual void setComponentControl(lornevia.data.model.DataSet model, string name, object control)
        {
            string query = this.buildComponentQuery(name);
            this.setControl(model, control, query, PresentationEngine.Model.Context.componentInstance);
        }

        public virtual object getComponentControl(lornevia.data.model.DataSet model, string name)
        {
            string query = this.buildComponentQuery(name);
            return this.getControl(model, query, PresentationEngine.Model.Context.componentInstance);
        }

        private void setControl(lornevia.data.model.DataSet model, object control, string query, int tag)
        {
            // A null model or a query with no match makes this a no-op, and only the first match
            // is written.
            if (model == null)
            {
                return;
            }

            lornevia.data.model.DataEntity[] matches = model.select(query);
            if (matches.Length > 0)
            {
                lornevia.data.model.DataSet match = (lornevia.data.model.DataSet)matches[0];
                match.aspects(this).@set(tag, control);
            }
        }

        private object getControl(lornevia.data.model.DataSet model, string query, int tag)
        {
            // Returns null for a null model or no match; otherwise it returns the first match's
            // aspect for tag.
            if (model == null)
            {
                return null;
            }

            object control = null;
            lornevia.data.model.DataEntity[] matches = model.select(query);
            if (matches.Length > 0)
            {
                lornevia.data.model.DataSet match = (lornevia.data.model.DataSet)matches[0];
                control = match.aspects(this).@get(tag);
            }

            return control;
        }

        public virtual bool getFastDispose()
        {
            return this.fastDispose;
        }

        public virtual void setFastDispose(bool val)
        {
            this.fastDispose = val;
        }

        /// <summary>
        /// Decides which data sets belong to the protocol domain: only direct children of the
        /// engine's current protocolModel, compared by reference, whose name exactly equals one of
        /// the Attachment, Component or Composite element names in Model.
        /// </summary>
        private class ProtocolDomainSentry : lornevia.data.model.DataDomainSentry
        {
            private PresentationEngine engine;

            public ProtocolDomainSentry(PresentationEngine engine, lornevia.data.model.DataSet host)
                : base(host, null)
            {
                this.engine = engine;
            }

            public override bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
            {
                bool belongs = false;
                string name = candidate.name();
                if ((object)parent == (object)this.engine.protocolModel)
                {
                    belongs = com.ms.vjsharp.lang.StringImpl.equals(name, (object)PresentationEngine.Model.Attachment.Name)
                        || com.ms.vjsharp.lang.StringImpl.equals(name, (object)PresentationEngine.Model.Component.Name)
                        || com.ms.vjsharp.lang.StringImpl.equals(name, (object)PresentationEngine.Model.Composite.Name);
                }

                return belongs;
            }
        }

        /// <summary>
        /// Constants for the protocol infoset. The attribute tags are resolved by name through
        /// Infoset.tag during class initialization, so those lookups must succeed before Model can
        /// be used.
        /// </summary>
        public sealed class Model
        {
            public const string PROTOCOL = "#ProtocolPort";
            public static readonly int description = PresentationEngine.Infoset.tag("description");
            public static readonly int foregroundColor = PresentationEngine.Infoset.tag("foregroundColor");
            public static readonly int backgroundColor = PresentationEngine.Infoset.tag("backgroundColor");
            public static readonly int macros = PresentationEngine.Infoset.tag("macros");
            public static readonly int properties = PresentationEngine.Infoset.tag("properties");

            /// <summary>
            /// Returns what copy() yields from the shared template instead of handing out _template
            /// itself.
            /// </summary>
            public static lornevia.data.model.DataSet template()
            {
                return (lornevia.data.model.DataSet)PresentationEngine._template.copy();
            }

            public Model()
            {
            }

            /// <summary>
            /// Aspect keys under which instances are stored on data sets for this engine; unlike
            /// the tags, they are fixed constants.
            /// </summary>
            public sealed class Context
            {
                public const int compositeInstance = 1074352129;
                public const int componentInstance = 1074352131;
                public const int windowManagerInstance = 1074352135;

                public Context()
                {
                }
            }

            public sealed class Attachment
            {
                /// <summary>
                /// Exact-case element names: ProtocolDomainSentry compares against them with
                /// equals, while protocolElementAdded and protocolElementRemoved ignore case.
                /// </summary>
                public static readonly string Name = "protocol:Attachment";
                public static readonly int target = PresentationEngine.Infoset.tag("target");
                public static readonly int source = PresentationEngine.Infoset.tag("source");
                public static readonly int port = PresentationEngine.Infoset.tag("port");
                public static readonly int pin = PresentationEngine.Infoset.tag("pin");

                public Attachment()
                {
                }
            }

            public sealed class Component
            {
                public static readonly string Name = "protocol:Component";
                public static readonly int name = PresentationEngine.Infoset.tag("name");
                public static readonly int klass = PresentationEngine.Infoset.tag("class");
                public static readonly int lazyInstantiation = PresentationEngine.Infoset.tag("lazyInstantiation");
                public static readonly int wires = PresentationEngine.Infoset.tag("wires");

                public Component()
                {
                }
            }

            public sealed class Composite
            {
                public static readonly string Name = "protocol:Composite";
                public static readonly int name = PresentationEngine.Infoset.tag("name");
                public static readonly int klass = PresentationEngine.Infoset.tag("class");
                public static readonly int layout = PresentationEngine.Infoset.tag("layout");
                public static readonly int member = PresentationEngine.Infoset.tag("member");
                public static readonly int surface = PresentationEngine.Infoset.tag("surface");
                public static readonly int content = PresentationEngine.Infoset.tag("content");

                public Composite()
                {
                }

                public sealed class Surface
                {
                    public static readonly string Name = "protocol:Surface";
                    public static readonly int unit = PresentationEngine.Infoset.tag("unit");
                    public static readonly int location = PresentationEngine.Infoset.tag("location");
                    public static readonly int size = PresentationEngine.Infoset.tag("size");
                    public static readonly int flocation = PresentationEngine.Infoset.tag("flocation");
                    public static readonly int fsize = PresentationEngine.Infoset.tag("fsize");
                    public static readonly int title = PresentationEngine.Infoset.tag("title");

                    public Surface()
                    {
                    }
                }
            }
        }

        public sealed class Infoset
        {
            /// <summary>
            /// Resolved once from the global infospace by the "protocol" prefix, and every tag in
            /// Model depends on it.
            /// </summary>
            public static readonly lornevia.data.model.Infoset instance = lornevia.core.ContextBroker.infospace().getInfosetByPrefix(PresentationEngine.Infoset.prefix());

            public static string prefix()
            {
                return "protocol";
            }

            public static int tag(string name)
            {
                // Maps an attribute name to the integer tag used with get, setAt and sizeOf on
                // data sets.
                return PresentationEngine.Infoset.instance.getAttributeDefinition(name).getTag();
            }

            public static java.lang.Class klass()
            {
                return java.lang.Class.FromType(typeof(PresentationEngine.Infoset));
            }

            public static void init()
            {
            }

            public Infoset()
            {
            }
        }

        /// <summary>
        /// Callback for traverseAttachmentReferences: action receives each attachment data set
        /// found, and name and obj start as the empty string and null for subclasses to fill in.
        /// </summary>
        public abstract class TraverseAttachmentReference
        {
            public string name;
            public object obj;
            private PresentationEngine engine;

            public abstract void action(lornevia.data.model.DataSet d);

            public TraverseAttachmentReference(PresentationEngine engine)
            {
                this.engine = engine;
                this.name = "";
                this.obj = null;
            }
        }

        public class ActorSink : lornevia.core.Portal.Listener
        {
            private PresentationEngine engine;

            public virtual void connected(lornevia.core.Pin connection)
            {
                // Only connections whose port role is "#ProtocolPort", the value of
                // Model.PROTOCOL, carry the protocol model; other roles are ignored.
                if (com.ms.vjsharp.lang.StringImpl.equals("#ProtocolPort", (object)connection.port().role()))
                {
                    this.engine.setModel((lornevia.data.model.DataSet)connection.wire());
                }
            }

            public virtual void disconnected(lornevia.core.Pin connection)
            {
                if (com.ms.vjsharp.lang.StringImpl.equals("#ProtocolPort", (object)connection.port().role()))
                {
                    // The sink is detached first so no further change events reach the engine
                    // during teardown. reconcileProtocolOut must run before protocolModel is
                    // nulled, because finalReconcile does nothing once the model is null.
                    this.engine.protocolSentry.removeListener(this.engine.protocolSink);
                    this.engine.reconcileProtocolOut();
                    this.engine.protocolModel = null;
                }
            }

            public ActorSink(PresentationEngine engine)
            {
                this.engine = engine;
            }
        }

        public class ProtocolSink : lornevia.data.model.StateChangeListener
        {
            private PresentationEngine engine;

            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent @event)
            {
                // The event source is cast to DataDomainSentry, and its origin is the data set on
                // which the changes happened.
                lornevia.data.model.DataDomainSentry sentry = (lornevia.data.model.DataDomainSentry)source;
                lornevia.data.model.DataSet origin = sentry.origin();
                // Changes are handled one by one in event order, so several description changes in
                // one event rerun synchElements each time.
                for (int index = 0; index < @event.size(); index++)
                {
                    lornevia.data.model.StateChange change = @event.@get(index);
                    if (change is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange attributeChange = (lornevia.data.model.AttributeStateChange)change;
                        if (attributeChange.definition().getTag() == PresentationEngine.Model.description)
                        {
                            this.engine.synchElements();
                        }
                    }
                    else if (change is lornevia.data.model.AspectStateChange)
                    {
                        lornevia.data.model.AspectStateChange aspectChange = (lornevia.data.model.AspectStateChange)change;
                        // Only the componentInstance aspect matters here: Added and Modified both
                        // attach the instance, and Removed tears the whole component down through
                        // componentInstanceRemoved.
                        if (aspectChange.tag() == PresentationEngine.Model.Context.componentInstance)
                        {
                            if (change.transition() == lornevia.data.model.StateTransition.Added)
                            {
                                this.engine.componentInstanceAdded(origin);
                            }
                            else if (change.transition() == lornevia.data.model.StateTransition.Modified)
                            {
                                this.engine.componentInstanceAdded(origin);
                            }
                            else if (change.transition() == lornevia.data.model.StateTransition.Removed)
                            {
                                this.engine.componentInstanceRemoved(origin);
                            }
                        }
                    }
                }
            }

            public ProtocolSink(PresentationEngine engine)
            {
                this.engine = engine;
            }
        }
    }
}
