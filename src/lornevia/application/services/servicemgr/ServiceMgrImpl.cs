/*
 * Implements the service manager by delegating every Portal operation to a PortalImpl that owns
 * one DataSet-typed model port. Wiring a DataSet into that port makes ModelPortListener complete
 * it against the Model template, hand it to a DataDomainSentry and call Reconfigure; unwiring
 * clears the sentry and reconfigures again. ModelStateListener also calls Reconfigure on each
 * state change the sentry reports, so model edits and model swaps both end in Reconfigure.
 * setModel and getModel read and rewire the port rather than the sentry.
 */
namespace lornevia.application.services.servicemgr {
    [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/application/services/servicemgr/ServiceMgr;")]
    public partial class ServiceMgrImpl : ServiceMgr {
        /// <summary>
        /// Owns the ports; ports, port, addPort, containsPort, clear and the listener methods all
        /// pass straight through to it.
        /// </summary>
        private lornevia.core.PortalImpl portal;
        private lornevia.core.Portal.Listener modelPortSink;
        /// <summary>
        /// Holds whichever DataSet is wired into the model port, set and cleared from
        /// ModelPortListener; its qualifier admits every DataSet.
        /// </summary>
        private readonly lornevia.data.model.DataSentry model;
        private readonly lornevia.data.model.StateChangeListener modelSink;

        public ServiceMgrImpl() {
            lornevia.core.Port.Definition[] definitions;
            // One port, named as ServiceMgr.MODEL, whose definition lists DataSet as its only
            // class.
            definitions = new lornevia.core.Port.Definition[] {
                new lornevia.core.Port.Definition("#ModelPort", true, 1, new java.lang.Class[] {
                    java.lang.Class.FromType(typeof(lornevia.data.model.DataSet))
                })
            };
            portal = new lornevia.core.PortalImpl(this, definitions);
            modelPortSink = new ServiceMgrImpl.ModelPortListener(this);
            model = new lornevia.data.model.DataDomainSentry(new ServiceMgrImpl.AnyDataQualifier(this));
            modelSink = new ServiceMgrImpl.ModelStateListener(this);
            // Listeners are attached only after every field is assigned, so a callback fired
            // during registration already finds model and modelSink in place.
            portal.port("#ModelPort").addListener(modelPortSink);
            model.addListener(modelSink);
            ServiceMgr.Infoset.init();
        }

        public virtual java.util.Iterator ports() {
            return portal.ports();
        }

        public virtual lornevia.core.Port port(string name) {
            return portal.port(name);
        }

        public virtual void addPort(lornevia.core.Port.Definition defn) {
            portal.addPort(defn);
        }

        public virtual bool containsPort(string role) {
            return portal.containsPort(role);
        }

        public virtual void clear() {
            portal.clear();
        }

        public virtual void addListener(lornevia.core.Portal.Listener listener) {
            portal.addListener(listener);
        }

        public virtual void removeListener(lornevia.core.Portal.Listener listener) {
            portal.removeListener(listener);
        }

        public virtual lornevia.data.model.DataSet getModel() {
            lornevia.core.Port modelPort;
            lornevia.data.model.DataSet dataSet;
            modelPort = port("#ModelPort");
            // Reads only pin 0: with no pins the result is null, otherwise the first pin's wire
            // cast to DataSet.
            dataSet = modelPort.count() <= 0 ? null : (lornevia.data.model.DataSet)(object)modelPort.pin(0).wire();
            return dataSet;
        }

        /// <summary>
        /// Only rewires the port; the sentry and Reconfigure are updated by ModelPortListener, not
        /// here. Passing null disconnects the current model and connects nothing.
        /// </summary>
        public virtual void setModel(lornevia.data.model.DataSet model) {
            lornevia.data.model.DataSet current;
            current = getModel();
            // The same instance, including null when nothing is connected, leaves the port
            // untouched, so no connect or disconnect is issued.
            if ((object)current == (object)model) {
            }
            else {
                if ((object)current != null) {
                    // Disconnect comes before connect, so within this call the port never holds
                    // the old and new model together.
                    port("#ModelPort").disconnect((object)current);
                }
                if ((object)model != null) {
                    port("#ModelPort").connect((object)model);
                }
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(4227077)]
        [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
        public virtual object MemberwiseClone() {
            object clone;
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            clone = base.MemberwiseClone();
            return clone;
        }

        [com.ms.vjsharp.cor.JavaFlags(4227073)]
        public override string ToString() {
            return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
        }

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        public class ModelPortListener : lornevia.core.Portal.Listener {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ServiceMgrImpl owner;

            public virtual void connected(lornevia.core.Pin pin) {
                lornevia.data.model.DataSet dataSet;
                // A pin without a DataSet wire is ignored, leaving the sentry and configuration as
                // they were.
                dataSet = (lornevia.data.model.DataSet)(object)pin.wire();
                if ((object)dataSet == null) {
                    return;
                }
                // Completes the DataSet against a fresh template copy before the sentry sees it,
                // so Reconfigure works on completed data; the template may be null when none is
                // found.
                dataSet.complete(ServiceMgr.Model.template());
                owner.model.setDataSet(dataSet);
                owner.Reconfigure();
            }

            public virtual void disconnected(lornevia.core.Pin pin) {
                // Clears the sentry whichever pin was disconnected, then reconfigures with no
                // model.
                owner.model.setDataSet((lornevia.data.model.DataSet)null);
                owner.Reconfigure();
            }

            public ModelPortListener(ServiceMgrImpl owner) {
                this.owner = owner;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        [com.ms.vjsharp.cor.JavaFlags(32)]
        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        public class AnyDataQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            private ServiceMgrImpl owner;

            /// <summary>
            /// Accepts every candidate regardless of parent, so the sentry's domain is the whole
            /// DataSet.
            /// </summary>
            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent) {
                return true;
            }

            public AnyDataQualifier(ServiceMgrImpl owner) {
                this.owner = owner;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            public virtual object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }

        [com.ms.vjsharp.cor.InnerAttribute]
        [com.ms.vjsharp.cor.JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [com.ms.vjsharp.cor.JavaFlags(32)]
        public class ModelStateListener : lornevia.data.model.StateChangeListener {
            [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
            [com.ms.vjsharp.cor.JavaFlags(32770)]
            private ServiceMgrImpl owner;

            /// <summary>
            /// Any state change, whatever its source or event, triggers a full Reconfigure.
            /// </summary>
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e) {
                owner.Reconfigure();
            }

            public ModelStateListener(ServiceMgrImpl owner) {
                this.owner = owner;
            }

            [com.ms.vjsharp.cor.JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [com.ms.vjsharp.cor.JavaFlags(4227077)]
            public virtual object MemberwiseClone() {
                object clone;
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                clone = base.MemberwiseClone();
                return clone;
            }

            [com.ms.vjsharp.cor.JavaFlags(4227073)]
            public override string ToString() {
                return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
            }
        }
    }
}
