/*
 * Implements the authentication service. The constructor builds an inner ServiceImpl, and the
 * context, host and name calls are handed to it. authenticate looks up the user role manager by
 * name through ContextBroker, checks the credentials synchronously and wraps the outcome in an
 * already completed result. ServiceImpl answers getName with one completed result that it makes
 * when it is constructed.
 */
using System.ComponentModel;
using com.ms.vjsharp.cor;
using lornevia.c4;
using lornevia.c4.services;
using lornevia.c4.utilities;
using lornevia.application.plugin;

namespace lornevia.application.mirror.services.authentication
{
	[JavaInterfaces("1;lornevia/c4/services/AuthenticationService;")]
	public class IRAuthenticateService : AuthenticationService
	{
		private ServiceBase serviceBase = null;

		public IRAuthenticateService()
		{
			// The delegate is created once per service and keeps a back reference to this
			// instance.
			this.serviceBase = new IRAuthenticateService.ServiceImpl(this);
		}

		public virtual AsyncResult getContext()
		{
			return this.serviceBase.getContext();
		}

		public virtual AsyncResult setContext(lornevia.c4.Context context)
		{
			return this.serviceBase.setContext(context);
		}

		public virtual AsyncResult getHost()
		{
			return this.serviceBase.getHost();
		}

		public virtual AsyncResult setHost(Host newHost)
		{
			return this.serviceBase.setHost(newHost);
		}

		public virtual AsyncResult getName()
		{
			return this.serviceBase.getName();
		}

		/// <summary>
		/// Checks the user and password against the product's user roles (its "#UserRoleManager"):
		/// an accepted user gets its id as token, a refused one none (null).
		/// </summary>
		public virtual AsyncResult authenticate(string userID, string password)
		{
			// The cast throws InvalidCastException if the object bound under that name is not a
			// UserRoleManager.
			lornevia.application.mirror.data.utilities.UserRoleManager manager = (lornevia.application.mirror.data.utilities.UserRoleManager) lornevia.core.ContextBroker.bindToObject("#UserRoleManager");
			string token = manager.authenticate(userID, password) ? userID : null;
			// The result is completed before it is returned, so callers can read the token at
			// once.
			return new CompletedResult(this, token);
		}

		[InnerAttribute, JavaFlags(32)]
		public class ServiceImpl : ServiceBase
		{
			private AsyncResult result = null;

			[EditorBrowsable(EditorBrowsableState.Never), JavaFlags(32770)]
			private IRAuthenticateService owner = null;

			public override AsyncResult getName()
			{
				AsyncResult result = this.result;
				return result;
			}

			public ServiceImpl(IRAuthenticateService owner)
			{
				this.owner = owner;
				// A single name result is built here and shared by every getName call.
				this.result = new CompletedResult(this, "AuthenticationService");
			}
		}
	}
}
