using System;
using lornevia.data.model;
namespace lornevia.application.mirror.data.utilities
{
	public partial class UserRoleManager
	{
		///<summary>
		/// Adds to passwords and roles what the model's role entries (UserRoleDefaults.xml and the
		/// site's graft) hold for the user: for each entry listing the user, the password given
		/// beside that user and the role's name.
		///</summary>
		public virtual void retrieveLoginData(System.String user, java.util.List passwords, java.util.List roles)
		{
			DataSet model = this.getModel();
			int count = model == null ? 0 : model.sizeOf(Model.role, 0);
			for (int i = 0; i < count; i++)
			{
				DataSet role = model.getDataSetAt(Model.role, i);
				for (int j = 0; j < role.sizeOf(Model.RoleData.user, 0); j++)
				{
					if (role.getStringAt(Model.RoleData.user, j, "").Equals(user))
					{
						passwords.add(role.getStringAt(Model.RoleData.password, j, ""));
						roles.add(role.getStringAt(Model.RoleData.name, 0, ""));
					}
				}
			}
		}

		///<summary>
		/// Sets the model's capabilities to those of the role's entry; a capability the entry
		/// leaves out, or a role without an entry, takes its default.
		///</summary>
		public virtual void setUserCapabilities(System.String user, System.String role)
		{
			DataSet entry = null;
			for (int i = 0; entry == null && i < this.model.sizeOf(Model.role, 0); i++)
			{
				DataSet candidate = this.model.getDataSetAt(Model.role, i);
				if (candidate.getStringAt(Model.RoleData.name, 0, "").Equals(role))
				{
					entry = candidate;
				}
			}
			this.setCapability(entry, DRAW_MEASUREMENTS, DEFAULT_DRAW_MEASUREMENTS);
			this.setCapability(entry, EDIT_OWN_MEASUREMENTS, DEFAULT_EDIT_OWN_MEASUREMENTS);
			this.setCapability(entry, EDIT_OTHER_MEASUREMENTS, DEFAULT_EDIT_OTHER_MEASUREMENTS);
			this.setCapability(entry, VIEW_OTHER_MEASUREMENTS, DEFAULT_VIEW_OTHER_MEASUREMENTS);
			this.logger.info("User " + user + " works in role " + role + (entry == null ? " (default capabilities)." : "."));
		}

		private void setCapability(DataSet entry, System.String name, bool defaultValue)
		{
			int tag = Infoset.getTag(name);
			bool value = entry == null ? defaultValue : entry.getBooleanAt(tag, 0, defaultValue);
			// Stored as the strings "true" and "false", as logout writes them.
			this.model.setAt(tag, 0, value ? "true" : "false");
		}
	}
}
