/*
 * Wraps an Infospace and its Infosets so that each overridden operation runs while holding a
 * private lock object, serializing concurrent callers. Every override in the infospace except
 * newInfoset calls the base implementation inside lock(mutex). newInfoset hands out the nested
 * SynchronizedInfoset, which guards its own members with a separate lock object. Because the two
 * lock objects differ, a call on an infoset does not wait for a call on the infospace, or the
 * reverse. reconfigure also takes the monitor of the infospace instance before mutex, and
 * reconcile locks the passed dictionary after the infoset's mutex.
 */
using System;

namespace lornevia.data.model {

    /// <summary>
    /// basic thread safety for the Infospace/Infoset
    /// </summary>
    public class SynchronizedInfospace : Infospace {

        /// <summary>
        /// Private lock object rather than this, so outside code cannot hold or contend for the
        /// lock that guards these calls; only reconfigure also locks the instance itself.
        /// </summary>
        private readonly Object mutex = new Object();

        public SynchronizedInfospace() {
        }

        public override string getNamespace(string prefix) {
            lock (mutex) {
                return base.getNamespace(prefix);
            }
        }

        public override string getPrefix(string uri) {
            lock (mutex) {
                return base.getPrefix(uri);
            }
        }

        public override int size() {
            lock (mutex) {
                return base.size();
            }
        }

        public override lornevia.data.model.Infoset get(int index) {
            lock (mutex) {
                return base.get(index);
            }
        }

        public override lornevia.data.model.Infoset get(String uri) {
            lock (mutex) {
                return base.get(uri);
            }
        }

        public override bool contains(lornevia.data.model.Infoset infoset) {
            lock (mutex) {
                return base.contains(infoset);
            }
        }

        public override java.util.Iterator iterator() {
            lock (mutex) {
                return base.iterator();
            }
        }

        /// <summary>
        /// Factory override that returns the nested synchronized wrapper bound to this infospace;
        /// it takes no lock because it only constructs a new object and reads no shared state of
        /// this class.
        /// </summary>
        public override Infoset newInfoset(String urn) {
            return new SynchronizedInfoset(this, urn);
        }

        /// <summary>
        /// Creation and loading run under the same mutex as lookups, so a concurrent
        /// getInfosetByPrefix or getInfosetByNamespace waits until a create or load on this
        /// infospace has returned.
        /// </summary>
        public override Infoset createInfoset(String prefix, String urn) {
            lock (mutex) {
                return base.createInfoset(prefix, urn);
            }
        }

        public override Infoset loadInfoset(String prefix, String urn) {
            lock (mutex) {
                return base.loadInfoset(prefix, urn);
            }
        }

        public override Infoset getInfosetByNamespace(String uri) {
            lock (mutex) {
                return base.getInfosetByNamespace(uri);
            }
        }

        public override Infoset getInfosetByPrefix(String prefix) {
            lock (mutex) {
                return base.getInfosetByPrefix(prefix);
            }
        }

        public override String getPrefix(Infoset infoset) {
            lock (mutex) {
                return base.getPrefix(infoset);
            }
        }

        public override AttributeDefinition getAttributeDefinition(int tag) {
            lock (mutex) {
                return base.getAttributeDefinition(tag);
            }
        }

        /// <summary>
        /// Holding mutex across the namespace change keeps lookups by uri or prefix on other
        /// threads from running in the middle of the update.
        /// </summary>
        public override void updateNamespace(Infoset infoset, String newUri) {
            lock (mutex) {
                base.updateNamespace(infoset, newUri);
            }
        }

        /// <summary>
        /// Takes the instance monitor first and then mutex; external code that locks this infospace
        /// and then calls another override acquires the two in the same order, so the nesting stays
        /// consistent.
        /// </summary>
        public override void reconfigure(java.util.Map attributes) {
            lock(this){
                lock (mutex) {
                    base.reconfigure(attributes);
                }
            }
        }

        /// <summary>
        /// basic thread safety for the Infospace/Infoset
        /// </summary>
        private class SynchronizedInfoset : Infoset {

            /// <summary>
            /// One lock per infoset, distinct from the owning infospace's mutex, so separate
            /// infosets can be used at the same time; every override in this class holds only this
            /// lock, except reconcile, which also locks the dictionary.
            /// </summary>
            private readonly Object mutex = new Object();

            /// <summary>
            /// Passes the owning infospace and namespace unchanged to the base constructor.
            /// </summary>
            public SynchronizedInfoset(Infospace infospace, String @namespace) : base(infospace, @namespace) {
            }
            /// <summary>
            /// Each add overload holds mutex across the base insertion, so two threads adding
            /// definitions to the same infoset run one after the other; this overload returns
            /// whatever the base add reports.
            /// </summary>
            public override bool add(AttributeDefinition dad) {
                lock(mutex) {
                    return base.add(dad);
                }
            }
            public override void add(ModuleDefinition module) {
                lock(mutex) {
                    base.add(module);
                }
            }
            public override void add(ExtendedDataSetDefinition @object) {
                lock(mutex) {
                    base.add(@object);
                }
            }
            public override void add(ModalityDefinition modality) {
                lock(mutex) {
                    base.add(modality);
                }
            }
            public override void add(Infoset infoset) {
                lock(mutex) {
                    base.add(infoset);
                }
            }
            public override void add(SchemaDefinition schema) {
                lock(mutex) {
                    base.add(schema);
                }
            }
            /// <summary>
            /// reconfigure and isConfigured share mutex with the add methods, so isConfigured
            /// cannot run while a reconfiguration or an addition on this infoset is in progress.
            /// </summary>
            public override void reconfigure() {
                lock(mutex){
                    base.reconfigure();
                }
            }
            public override bool isConfigured() {
                lock(mutex) {
                    return base.isConfigured();
                }
            }
            /// <summary>
            /// Listener registration and removal are serialized with each other and with the other
            /// calls on this infoset.
            /// </summary>
            public override void addListener(Infoset.Listener listener) {
                lock(mutex) {
                    base.addListener(listener);
                }
            }
            public override void removeListener(Infoset.Listener listener) {
                lock(mutex) {
                    base.removeListener(listener);
                }
            }
            /// <summary>
            /// Locks the infoset's mutex first and then the dictionary object; other code that
            /// holds both locks should take them in this same order to avoid deadlock.
            /// </summary>
            public override void reconcile(lornevia.data.dicom.Dictionary dictionary) {
                lock (mutex) {
                    lock (dictionary) {
                        base.reconcile(dictionary);
                    }
                }
            }
            public override AttributeDefinition getAttributeDefinition(String name) {
                lock(mutex) {
                    return base.getAttributeDefinition(name);
                }
            }
            public override AttributeDefinition getAttributeDefinition(int tag) {
                lock(mutex) {
                    return base.getAttributeDefinition(tag);
                }
            }
            public override ModuleDefinition getModuleDefinition(String name) {
                lock(mutex) {
                    return base.getModuleDefinition(name);
                }
            }
            public override DataSetDefinition getDataSetDefinition(String name) {
                lock(mutex) {
                    return base.getDataSetDefinition(name);
                }
            }
            public override ModalityDefinition getModalityDefinition(String sopClass) {
                lock(mutex) {
                    return base.getModalityDefinition(sopClass);
                }
            }
            public override SchemaDefinition getSchemaDefinition(String name) {
                lock(mutex) {
                    return base.getSchemaDefinition(name);
                }
            }
            /// <summary>
            /// Each collection getter holds mutex only while the base method runs and returns the
            /// collection that method supplies.
            /// </summary>
            public override java.util.Collection getAttributeDefinitions() {
                lock(mutex) {
                    return base.getAttributeDefinitions();
                }
            }
            public override java.util.Collection getDataSetDefinitions() {
                lock(mutex) {
                    return base.getDataSetDefinitions();
                }
            }
            public override java.util.Collection getModuleDefinitions() {
                lock(mutex) {
                    return base.getModuleDefinitions();
                }
            }
            public override java.util.Collection getModalityDefinitions() {
                lock(mutex) {
                    return base.getModalityDefinitions();
                }
            }
            public override java.util.Collection getReferences() {
                lock(mutex) {
                    return base.getReferences();
                }
            }
            public override java.util.Collection getSchemas() {
                lock(mutex) {
                    return base.getSchemas();
                }
            }
            /// <summary>
            /// The mandatory-attribute lookup for a SOP class UID is computed under mutex, so it
            /// does not overlap with adds or reconfiguration on this infoset.
            /// </summary>
            public override java.util.Hashtable mandatoryAttributes(String sopClassUID) {
                lock(mutex) {
                    return base.mandatoryAttributes(sopClassUID);
                }
            }
        }
    }
}
