namespace lornevia.c4.utilities.context {

	/// <summary>*
	/// Provides initialization and access to an application context.
	/// &lt;p&gt;
	/// All attributes defined in this context are &lt;i&gt;Unfixed&lt;/i&gt; attributes and as such are locally
	/// defined, for further details refer to the &lt;code&gt;Context&lt;/code&gt; class.
	/// @version 2001.0125
	/// </summary>
	public class ApplicationContext {
		/*
		* The Application attribute for the Id. This attribute specifies the locally unique attribute
		* allocated to an application instance.
		* @since C4-1.1
		*/
		public const System.String ID = "Application.Id";
		/*
		* The Application attribute for the name of the application. This attribute specifies the name
		* allocated to an application project.
		* @since C4-1.1
		*/
		public const System.String NAME = "Application.Name";
		/*
		* The Application attribute for the user's session. This attribute specifies the network wide
		* unique attribute allocated to an application instance.
		* @since C4-1.1
		*/
		public const System.String SESSION = "Application.Session";
	}
}
