using lornevia.core;
using lornevia.data.model;

namespace lornevia.services
{
 public partial class Daemon
 {
	   /// <summary>
	   /// Creates the service a configuration entry names (its class takes this context and the
	   /// entry), keeps it with the entry and starts it when it is startable.
	   /// </summary>
	   /// <returns>false when the service could not be created.</returns>
	   public virtual bool addService(DataSet service)
	   {
		   try
		   {
			   string klass = service.getStringAt(this.tagClass, 0);
			   Service instance = (Service) ContextBroker.construct(klass, new object[]{this, service});
			   if (instance == null)
				   return false;
			   service.setAspect(this, 1074221059, instance);
			   if (instance is Startable)
				   ((Startable) instance).start();
			   return true;
		   }
		   catch (System.Exception e)
		   {
			   logger.error(e);
			   return false;
		   }
	   }

	   /// <summary>
	   /// Stops and disposes the service kept with a configuration entry.
	   /// </summary>
	   public virtual void removeService(DataSet service)
	   {
		   object instance = service.aspects(this).get(1074221059);
		   if (instance is Startable)
			   ((Startable) instance).stop();
		   if (instance is Disposable)
			   ((Disposable) instance).dispose();
		   service.aspects(this).remove(1074221059);
	   }
 }
}
