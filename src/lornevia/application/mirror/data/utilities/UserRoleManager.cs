using System;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.core;
using lornevia.data.model;
using lornevia.data.xml;
using lornevia.util;
namespace lornevia.application.mirror.data.utilities
{
	
	public partial class UserRoleManager : Actor, Portal
	{
		private static System.String DRAW_MEASUREMENTS = "drawMeasurements";
		private static System.String EDIT_OWN_MEASUREMENTS = "editOwnMeasurements";
		private static System.String EDIT_OTHER_MEASUREMENTS = "editOtherMeasurements";
		private static System.String VIEW_OTHER_MEASUREMENTS = "viewOtherMeasurements";
		private static bool DEFAULT_DRAW_MEASUREMENTS = true;
		private static bool DEFAULT_EDIT_OWN_MEASUREMENTS = true;
		private static bool DEFAULT_EDIT_OTHER_MEASUREMENTS = false;
		private static bool DEFAULT_VIEW_OTHER_MEASUREMENTS = true;
		private static System.String DEFAULT_ROLE = "Default";
		private lornevia.application.core.interfaces.Logger logger;
		public DataSet model = null;
		public PortalImpl portal;
		public Portal.Listener modelPortSink;
		public sealed class Ports{
			public const System.String MODEL = "#ModelPort";
		}
		
		///<summary>
		/// Infoset declaration for application tier model.
		///</summary>
		
		public sealed class Infoset{
			public static readonly lornevia.data.model.Infoset instance = new lornevia.data.xml.XmlInfoset(new System.Resources.ResourceManager("UserRoleManager_InfosetStrings", System.Reflection.Assembly.GetExecutingAssembly()));
			
			///<summary>
			/// Prefix to be given to all attribute names in data set.
			///</summary>
			
			public static System.String prefix()
			{
				System.String prefix = "userrolemanager";
				return prefix;
			}
			
			///<summary>
			/// System class of model.
			///</summary>
			
			
			///<returns>
			///java.lang.Class
			///</returns>
			
			
			public static java.lang.Class klass()
			{
				java.lang.Class klass = java.lang.Class.FromType(typeof(UserRoleManager.Infoset));
				return klass;
			}
			
			
			///<returns>
			///int
			///</returns>
			
			
			public static int getTag(System.String name)
			{
				int tag = Infoset.instance.getAttributeDefinition(name).getTag();
				return tag;
			}
		}
		
		///<summary>
		/// Data Set declaration for application tier model.
		///</summary>
		
		public sealed class Model{
			
			///<summary>
			/// Returns a copy of the template DataSet for this infoset,
			/// that will be a template data set for this model. Application-
			/// provided graft and preferences names are used to retrieve the
			/// the preferences from the preference file UserRoleDefaults.xml
			///</summary>
			
			public static lornevia.data.model.DataSet template()
			{
				// The array itself is the lock, so the reference never changes while its single
				// slot is filled lazily on first call.
				System.Object lock1 = Model._template;
				
				lock (lock1)
				{
					// Only the first caller loads the template from preferences; later callers
					// reuse the cached one.
					if (Model._template[0] == null)
					{
						Model._template[0] = Preference.getTemplate(UserRoleManager.Infoset.klass(), "UserRoleManager.template", "UserRoleManager.graft", "UserRoleDefaults.xml");
					} // if
				} // lock
				
				// Each caller gets its own copy, so edits to a model never alter the shared
				// template.
				lornevia.data.model.DataSet value = (lornevia.data.model.DataSet)Model._template[0].copy();
				return value;
			}
			
			
			/// <summary>
			/// Tags are looked up by attribute name when the class initializes, so a name missing
			/// from the infoset fails here rather than at first use.
			/// </summary>
			public static readonly int role = UserRoleManager.Infoset.getTag("role");
			public static readonly int currentUser = UserRoleManager.Infoset.getTag("currentUser");
			public static readonly int currentRole = UserRoleManager.Infoset.getTag("currentRole");
			public static readonly int drawMeasurements = UserRoleManager.Infoset.getTag("drawMeasurements");
			public static readonly int editOwnMeasurements = UserRoleManager.Infoset.getTag("editOwnMeasurements");
			public static readonly int viewOtherMeasurements = UserRoleManager.Infoset.getTag("viewOtherMeasurements");
			public static readonly int editOtherMeasurements = UserRoleManager.Infoset.getTag("editOtherMeasurements");

			///<summary>
			/// Tags of a role entry (a data set of the role attribute): the role's config:name,
			/// its users with, index for index, their passwords, and its capabilities under the
			/// model's own capability names.
			///</summary>
			public sealed class RoleData
			{
				public const int name = lornevia.data.Config.name;
				public static readonly int user = UserRoleManager.Infoset.getTag("user");
				public static readonly int password = UserRoleManager.Infoset.getTag("password");
			}

			/// <summary>
			/// Array of DataSets used to find, intern, and cache the
			/// template data set across all instances of the model class.
			/// Because it is defined as an array rather than an object
			/// reference, it can be accessed by the template() method in an
			/// also-synchronized way, without causing a null hit for a template
			/// that is being initialized elsewhere.
			/// </summary>
			
			private static readonly lornevia.data.model.DataSet[] _template = new  lornevia.data.model.DataSet[]{null};
		}
		
		public class ModelPortListener : Portal.Listener
		{
			public ModelPortListener(UserRoleManager p)
			{
				this.outer = p;
			}
			public virtual void connected(Pin pin)
			{
				// The wired object is cast to DataSet, matching the single type the port is
				// defined to accept.
				lornevia.data.model.DataSet data = (lornevia.data.model.DataSet)pin.wire();
				if (data != null)
				{
					// Fills in any attributes the incoming data set lacks from the template before
					// it becomes the model.
					data.complete(UserRoleManager.Model.template());
					this.outer.model = data;
				} // if
			}
			public virtual void disconnected(Pin pin)
			{
				// After a disconnect the model is null, and every method that reads or writes the
				// model would fail until a new one is connected.
				this.outer.model = null;
			}
			
			private UserRoleManager outer;
		}
		
		public UserRoleManager()
		{
			model = null;
			portal = null;
			modelPortSink = new UserRoleManager.ModelPortListener(this);
			logger = (Log.getLogger(this));
			java.lang.Class[] types = new java.lang.Class[] { java.lang.Class.FromType(typeof(lornevia.data.model.DataSet)) };
			// One model port of type DataSet; getModel reads only pin 0 of it.
			Port.Definition[] definitions = new Port.Definition[] { new Port.Definition("#ModelPort", true, 1, types) };
			this.portal = new PortalImpl(this, definitions);
			this.portal.port("#ModelPort").addListener(this.modelPortSink);
		}
		public virtual java.util.Iterator ports()
		{
			return this.portal.ports();
		}
		public virtual Port port(System.String name)
		{
			return this.portal.port(name);
		}
		public virtual void addPort(Port.Definition defn)
		{
			this.portal.addPort(defn);
		}
		public virtual bool containsPort(System.String role)
		{
			return this.portal.containsPort(role);
		}
		public virtual void clear()
		{
			this.portal.clear();
		}
		public virtual void addListener(Portal.Listener listener)
		{
			this.portal.addListener(listener);
		}
		public virtual void removeListener(Portal.Listener listener)
		{
			this.portal.removeListener(listener);
		}
		public virtual void setModel(lornevia.data.model.DataSet model)
		{
			lornevia.data.model.DataSet current = this.getModel();
			
			// Reconnecting the same data set is skipped so listeners do not see a spurious
			// disconnect and connect.
			if (current == model)
			{
				return;
			} // if
			// The old model is disconnected before the new one is connected, so the port never
			// holds two models at once.
			if (current != null)
			{
				this.port("#ModelPort").disconnect(current);
			}
			if (model != null)
			{
				this.port("#ModelPort").connect(model);
			} // if
		}
		///<returns>
		///lornevia.data.model.DataSet
		///</returns>
		
		
		public virtual lornevia.data.model.DataSet getModel()
		{
			Port port = this.port("#ModelPort");
			// Returns null when nothing is connected rather than failing on an empty port.
			lornevia.data.model.DataSet data = port.count()>0?(lornevia.data.model.DataSet)port.pin(0).wire():null;
			return data;
		}
		///<summary>
		/// Return false if a user was specified on the command line 
		/// and was unable to log in with the specified role. If the 
		/// user is authenticated, log the user in; otherwise, do nothing.
		///</summary>
		
		public virtual bool attemptCommandLineLogin()
		{
			// With no user or no password given at startup, there is nothing to check and startup
			// proceeds, hence true.
			if (this.userInfoSpecifiedOnCommandLine())
			{
				System.String user = this.getCommandLineUser();
				System.String password = this.getCommandLinePassword();
				System.String role = this.getCommandLineRole();
				if (this.authenticate(user, password, role))
				{
					this.login(user, role);
					return true;
				}
				// False here means credentials were supplied but rejected, which the caller can
				// treat as a failed startup.
				return false;
			}
			return true;
		}
		///<summary>
		/// Return true if the specified user ID and password are valid.
		///</summary>
		
		public virtual bool authenticate(System.String user,System.String password)
		{
			return this.authenticate(user, password, null);
		}
		///<summary>
		/// Return true only if the given user ID and password are valid, and the 
		/// specified role is valid.  Role may be null or blank, in which case only 
		/// user and password are checked.
		///</summary>
		
		
		///<param name="password">
		///String
		///</param>
		
		
		///<param name="role">
		///String
		///</param>
		
		public virtual bool authenticate(System.String user,System.String password,System.String role)
		{
			java.util.ArrayList passwords = new java.util.ArrayList();
			java.util.ArrayList roles = new java.util.ArrayList();
			this.retrieveLoginData(user, passwords, roles);
			// The password must match one of those returned for the user; a user unknown to
			// retrieveLoginData has none and so fails here.
			if (!passwords.contains(password))
			{
				return false;
			}
			// A null or whitespace-only role skips the role check, so user and password alone
			// decide the result.
			if (role != null && role.Trim().Length > 0 && !roles.contains(role))
			{
				return false;
			}
			return true;
		}
		///<summary>
		/// Return true only if a command-line user and 
		/// password are specified.
		///</summary>
		
		public virtual bool userInfoSpecifiedOnCommandLine()
		{
			System.String user = this.getCommandLineUser();
			System.String password = this.getCommandLinePassword();
			// A role is not required; only user and password must both be present.
			return user != null && password != null;
		}
		///<returns>
		///java.lang.String
		///</returns>
		
		
		public virtual System.String getCommandLineUser()
		{
			return Platform.getSystemProperty("lornevia/application/iresponse/userName");
		}
		///<returns>
		///java.lang.String
		///</returns>
		
		
		public virtual System.String getCommandLineRole()
		{
			return Platform.getSystemProperty("lornevia/application/iresponse/userRole");
		}
		///<returns>
		///java.lang.String
		///</returns>
		
		
		public virtual System.String getCommandLinePassword()
		{
			return Platform.getSystemProperty("lornevia/application/iresponse/password");
		}
		///<returns>
		///java.lang.String
		///</returns>
		
		public virtual System.String getCurrentUser()
		{
			// Yields an empty string when no user is set, as after logout.
			System.String user = model.getStringAt(Model.currentUser, 0, "");
			return user;
		}
		///<returns>
		///java.lang.String
		///</returns>
		
		
		public virtual System.String getCurrentRole()
		{
			System.String role = model.getStringAt(Model.currentRole, 0, "");
			return role;
		}
		///<returns>
		///java.util.List
		///</returns>
		///<summary>
		/// Return the roles associated with the current user.
		///</summary>
		
		public virtual java.util.List getRoles()
		{
			java.util.List roles = this.getRoles(this.getCurrentUser());
			return roles;
		}
		///<param name="userID">
		///java.lang.String
		///</param>
		
		///<returns>
		///java.util.List
		///</returns>
		
		
		public virtual java.util.List getRoles(System.String userID)
		{
			java.util.List roles = new java.util.ArrayList();
			java.util.List passwords = new java.util.ArrayList();
			this.retrieveLoginData(userID, passwords, roles);
			return roles;
		}
		///<summary>
		/// Login the specified user in the specified role, if the specified user
		/// has access to the specified role. Otherwise, login the user in his default role.
		///</summary>
		
		public virtual void login(System.String user,System.String role)
		{
			// The requested role is replaced by a permitted one before anything is written, so an
			// unknown role falls back rather than being stored.
			role = this.validateUserRole(user, role);
			// Grouping the writes in one update lets listeners see user, role and capabilities
			// change together; finally ensures the update is always closed even if a write throws.
			this.model.beginUpdate();
			try
			{
				this.model.setAt(Model.currentUser, 0, user);
				this.model.setAt(Model.currentRole, 0, role);
				this.setUserCapabilities(user, role);
			}
			finally
			{
				this.model.endUpdate();
			}
		}
		///<summary>
		/// Set the current user to null and the current role to null.
		///</summary>
		
		public virtual void logout()
		{
			// All permissions are reset along with user and role so no capability survives into
			// the next session.
			this.model.beginUpdate();
			try
			{
				this.model.setAt(Model.currentUser, 0, null);
				this.model.setAt(Model.currentRole, 0, null);
				// Permissions are stored as the strings "true" and "false", not as booleans.
				this.model.setAt(Model.drawMeasurements, 0, "false");
				this.model.setAt(Model.editOtherMeasurements, 0, "false");
				this.model.setAt(Model.editOwnMeasurements, 0, "false");
				this.model.setAt(Model.viewOtherMeasurements, 0, "false");
			}
			finally
			{
				this.model.endUpdate();
			}
		}
		///<summary>
		/// Attempt to assign the appropriate role for this userID. If no role is 
		/// requested and exactly one role is available, validate that as the role.
		/// If the requested role is available, validate it. Otherwise, return the default role.
		///</summary>
		
		
		///<param name="userID">
		///java.lang.String
		///to identify the user for which we want to attempt to ascertain the role
		///</param>
		
		
		///<param name="role">
		///java.lang.String
		///to identify the role that's being requested
		///</param>
		
		public virtual System.String validateUserRole(System.String userID,System.String role)
		{
			// Starts from the default role, which is returned when nothing below matches.
			System.String validatedRole = DEFAULT_ROLE;
			java.util.List roles = this.getRoles(userID);
			if (role == null || role.Equals(""))
			{
				// With no role requested, a user's only role is chosen; with zero or several roles
				// the default is kept.
				if (roles.size() == 1)
				{
					validatedRole = (System.String) (roles.get(0));
				}
			}
			else if (roles.contains(role))
			{
				validatedRole = role;
			}
			return validatedRole;
		}
	}
}
