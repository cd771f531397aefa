namespace lornevia.application.services.servicemgr {
    public partial class ServiceMgrImpl {
        /// <summary>
        /// Binds each service that the model lists under its name in the context broker: the object
        /// that the static method of its class returns, or, with no method named, the class itself,
        /// which the broker constructs when the service is first asked for. Entries without a name
        /// or a class are skipped.
        /// </summary>
        private void Reconfigure() {
            lornevia.data.model.DataSet modelData = model.getDataSet();
            if ((object)modelData == null || !modelData.contains(ServiceMgr.Model.service)) {
                return;
            }
            lornevia.data.model.SequenceAttribute services = (lornevia.data.model.SequenceAttribute)modelData.get(ServiceMgr.Model.service);
            for (int i = 0; i < services.size(); i++) {
                lornevia.data.model.DataSet service = services.get(i);
                string name = service.getStringAt(ServiceMgr.Model.Service.name, 0, null);
                string klass = service.getStringAt(ServiceMgr.Model.Service.klass, 0, null);
                string method = service.getStringAt(ServiceMgr.Model.Service.staticMethod, 0, null);
                if (name == null || klass == null) {
                    continue;
                }
                java.lang.Class serviceClass = lornevia.util.Platform.getClass(klass);
                if (method == null || method.Length == 0) {
                    lornevia.core.ContextBroker.supersede(name, serviceClass);
                }
                else {
                    lornevia.core.ContextBroker.supersede(name, serviceClass.getMethod(method, new java.lang.Class[0]).invoke(null, new object[0]));
                }
            }
        }
    }
}
