namespace lornevia.c4.utilities.context {

	/// <summary>*
	/// Provides initialization and access to a &lt;code&gt;User&lt;/code&gt; context.
	/// &lt;p&gt;
	/// All attributes defined in this context are &lt;i&gt;Unfixed&lt;/i&gt; attributes and as such are locally
	/// defined, for further details refer to the &lt;code&gt;Context&lt;/code&gt; class.
	/// @version 2001.0125
	/// </summary>
	public class UserContext {
		/*
		* The User attribute for the Id. This attribute specifies the host wide unique attribute allocated
		* to a user's login name.
		* @since C4-1.1
		*/
		public const System.String ID = "User.Id";
		/*
		* The User attribute for the user's name. This attribute specifies the networkl wide unique attribute
		* allocated to a user.
		* @since C4-1.1
		*/
		public const System.String NAME = "User.Name";
	}
}
