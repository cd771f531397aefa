using com.ms.vjsharp.cor;
using static com.ms.vjsharp.lang.ObjectImpl;

namespace lornevia.application.ui.login
{
    [JavaInterfaces("1;lornevia/application/ui/login/Login;")]
	public class LoginCore : Login {
		/// <summary>
		/// Builds a portal with a model port for a DataSet and a host port for a Host, then
		/// attaches listeners; the listeners exist before they are added.
		/// </summary>
		public LoginCore(lornevia.application.ui.login.LoginUI ui) 
		{
			lornevia.core.Port.Definition[] defn=new lornevia.core.Port.Definition[2];
			defn[0]=new lornevia.core.Port.Definition(Login.MODEL,true,1,new java.lang.Class[]{ java.lang.Class.FromType( typeof(lornevia.data.model.DataSet) ) });
			defn[1]=new lornevia.core.Port.Definition(Login.HOST,true,1,new java.lang.Class[]{ java.lang.Class.FromType( typeof(lornevia.c4.Host) ) });
			this.portal=new lornevia.core.PortalImpl(this,defn);
			modelPortSink=new ModelPortListener(this);
			hostPortSink=new HostPortListener(this);
			this.model=new lornevia.data.model.DataDomainSentry(new ModelQualifier(this));
			modelSink=new ModelStateListener(this);
			this.ui=ui;
			this.portal.port(Login.MODEL).addListener(modelPortSink);
			this.portal.port(Login.HOST).addListener(hostPortSink);
			this.model.addListener(modelSink);
			// Makes sure the Login infoset type has been initialized before model events arrive.
			Login.Infoset.init();
		} /*new*/

		private void reconfigure()
		{
			ui.reconfigure();
		} /*reconfigure*/

		/// <summary>
		/// Returns the resolved ID from the authentication service, or an empty string when no host
		/// has supplied the service yet.
		/// </summary>
		private string validateUser(string userID,string password)/* throws java.lang.Exception*/
		{
			string resultID;
			if(authenticationService!=null)
			{
				resultID=lornevia.c4.utilities.Result.resolveAsString(authenticationService.authenticate(userID,password));				
			} else
			{
				resultID="";
			}
			return(resultID);
		} /*validateUser*/

		/// <summary>
		/// Authenticates the user with the host's authentication service and, when accepted,
		/// puts the user, the access token and the action (login or shutdown) into the model.
		/// Returns false when the user is refused or no service answers.
		/// </summary>
		public virtual bool setAction(string userID,string password,string action)
		{
			string token;
			try
			{
				token=validateUser(userID,password);
			} catch(System.Exception)
			{
				token=null;
			}
			if(token==null || token.Length==0)
				return(false);
			lornevia.data.model.DataSet model=this.getModel();
			if(model!=null)
			{
				model.setAt(Login.Model.userID,0,userID);
				model.setAt(Login.Model.accessToken,0,token);
				model.setAt(Login.Model.action,0,action);
			}
			return(true);
		} /*setAction*/

		public virtual java.util.Iterator ports()
		{
			return portal.ports();
		} /*ports*/

		public virtual lornevia.core.Port port(string name)
		{
			return portal.port(name);
		} /*port*/

		public virtual void addPort(lornevia.core.Port.Definition defn)
		{
			portal.addPort(defn);
		} /*addPort*/

		public virtual bool containsPort(string role)
		{
			return portal.containsPort(role);
		} /*containsPort*/

		public virtual void clear()
		{
			portal.clear();
		} /*clear*/

		public virtual void addListener(lornevia.core.Portal.Listener listener)
		{
			portal.addListener(listener);
		} /*addListener*/

		public virtual void removeListener(lornevia.core.Portal.Listener listener)
		{
			portal.removeListener(listener);
		} /*removeListener*/

		public virtual lornevia.data.model.DataSet getModel()
		{
			lornevia.core.Port port=this.port(Login.MODEL);
			// The model is the wire of the first pin; returns null when nothing is connected.
			return (port.count()>0 ? (lornevia.data.model.DataSet) port.pin(0).wire() : null);
		} /*getModel*/

		/// <summary>
		/// Swaps the connected model; the same instance does nothing, and null only disconnects the
		/// old one.
		/// </summary>
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet old=this.getModel();
			// Reference equality: an equal but separate DataSet still counts as a swap.
			if(old==model)
				return;
			if(old!=null)
				this.port(Login.MODEL).disconnect(old);
			if(model!=null)
				this.port(Login.MODEL).connect(model);
		} /*setModel*/

        /// <summary>
        /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
        /// </summary>
        public virtual new object MemberwiseClone()
        {
            clone(this);
            return base.MemberwiseClone();
        } /*MemberwiseClone*/

        public override string ToString()
        {
            return jloToString(this);
        } /*ToString*/ 

        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        [InnerAttribute]
        public class ModelPortListener : lornevia.core.Portal.Listener {
            /// <summary>
            /// On connect, the incoming DataSet is filled out from a fresh template copy, installed
            /// in the sentry, and the UI is reconfigured.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {
                lornevia.data.model.DataSet model=(lornevia.data.model.DataSet)pin.wire();
                if(model==null)
                    return; // not anticipated or required
                // prepare and install a singular Login.Model-conforming DataSet
                model.complete(Login.Model.template());
                // Completion runs before install, so the sentry and listeners never see a partly
                // shaped model.
                this.outer.model.setDataSet(model);
                this.outer.reconfigure();
            } /*connected*/

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                // Drops the model from the sentry and refreshes the UI so it stops showing stale
                // state.
                this.outer.model.setDataSet(null);
                this.outer.reconfigure();
            } /*disconnected*/

            public ModelPortListener(LoginCore outer) 
            :
            base()
            {
                this.outer=outer;
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public virtual new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            } /*MemberwiseClone*/

            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/ 
            /// <summary>
            /// The unadorned version of the owning scope instance reference.
            /// </summary>
            [JavaFlags(32770)]
            private LoginCore outer;
        }
        [InnerAttribute]
        [JavaInterfaces("1;lornevia/core/Portal+Listener;")]
        [JavaFlags(32)]
        public class HostPortListener : lornevia.core.Portal.Listener {
            /// <summary>
            /// Picks up the authentication service from a newly wired host; a null host is treated
            /// as a disconnect.
            /// </summary>
            public virtual void connected(lornevia.core.Pin pin)
            {
                lornevia.c4.Host host=(lornevia.c4.Host)pin.wire();
                if(host==null)
                {
                    this.disconnected(null);
                    return;
                }
                lornevia.c4.Service s=(lornevia.c4.Service)lornevia.c4.utilities.Result.resolve(host.getService("AuthenticationService", null));
                // If the host has no such service, the earlier reference is kept.
                if(s!=null)
                    this.outer.authenticationService=(lornevia.c4.services.AuthenticationService)s;
            } /*connected*/

            public virtual void disconnected(lornevia.core.Pin pin)
            {
                this.outer.authenticationService=null;
            } /*disconnected*/

            public HostPortListener(LoginCore outer) 
            :
            base()
            {
                this.outer=outer;
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public virtual new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            } /*MemberwiseClone*/

            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/ 
            /// <summary>
            /// The unadorned version of the owning scope instance reference.
            /// </summary>
            [JavaFlags(32770)]
            private LoginCore outer;
        }
        /// <summary>
        /// Accepts every candidate DataSet into the domain without checking it.
        /// </summary>
        [JavaInterfaces("1;lornevia/data/model/DataDomainSentry+Qualifier;")]
        [InnerAttribute]
        [JavaFlags(32)]
        public class ModelQualifier : lornevia.data.model.DataDomainSentry.Qualifier {
            public virtual bool belongs(lornevia.data.model.DataSet candidate, lornevia.data.model.DataSet parent)
            {
                return true;
            } /*belongs*/

            public ModelQualifier(LoginCore outer) 
            :
            base()
            {
                this.outer=outer;
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public virtual new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            } /*MemberwiseClone*/

            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/ 
            /// <summary>
            /// The unadorned version of the owning scope instance reference.
            /// </summary>
            [JavaFlags(32770)]
            private LoginCore outer;
        }
        [JavaInterfaces("1;lornevia/data/model/StateChangeListener;")]
        [InnerAttribute]
        [JavaFlags(32)]
        public class ModelStateListener : lornevia.data.model.StateChangeListener {
            /// <summary>
            /// Reconfigures only on attribute changes whose tag is backgroundImage, once per
            /// matching change in the event.
            /// </summary>
            public virtual void occurred(object source, lornevia.data.model.StateChangeEvent e)
            {
                for(int ix=0;ix<e.size();ix++)
                {
                    if(e.get(ix) is lornevia.data.model.AttributeStateChange)
                    {
                        lornevia.data.model.AttributeStateChange asc=(lornevia.data.model.AttributeStateChange)e.get(ix);
                        if(asc.tag()==Login.Model.backgroundImage)
                        {
                            this.outer.reconfigure();
                        }
                    }
                }
            } /*occurred*/

            public ModelStateListener(LoginCore outer) 
            :
            base()
            {
                this.outer=outer;
            }
            /// <summary>
            /// Creates a new generic "MemberwiseClone" that is the same type as the calling object
            /// </summary>
            public virtual new object MemberwiseClone()
            {
                clone(this);
                return base.MemberwiseClone();
            } /*MemberwiseClone*/

            public override string ToString()
            {
                return jloToString(this);
            } /*ToString*/ 
            /// <summary>
            /// The unadorned version of the owning scope instance reference.
            /// </summary>
            [JavaFlags(32770)]
            private LoginCore outer;
        }

	    #region fields

	    [JavaFlags(4)]
	    private LoginUI ui;
	    [JavaFlags(4)]
	    private lornevia.core.PortalImpl portal;
	    readonly private lornevia.core.Portal.Listener modelPortSink;
	    readonly private lornevia.core.Portal.Listener hostPortSink;
	    [JavaFlags(4)]
	    private lornevia.c4.services.AuthenticationService authenticationService=null;
	    readonly private lornevia.data.model.DataSentry model;
	    readonly private lornevia.data.model.StateChangeListener modelSink;

	    #endregion
	}
}
