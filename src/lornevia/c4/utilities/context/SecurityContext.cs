namespace lornevia.c4.utilities.context {

	/// <summary>*
	/// Provides initialization and access to a &lt;code&gt;Security&lt;/code&gt; context.
	/// &lt;p&gt;
	/// All attributes defined in this context are &lt;i&gt;Unfixed&lt;/i&gt; attributes and as such are locally
	/// defined, for further details refer to the &lt;code&gt;Context&lt;/code&gt; class.
	/// @version 2001.0125
	/// </summary>
	public class SecurityContext {
		/*
		* The Security attribute for the token. This attribute specifies the security toen for the authenticating
		* network connections. Only connectors which can provide the same token as that used by the
		* network server will be allowed to connect.
		* @since C4-1.2
		*/
		public const System.String TOKEN = "Security.Token";
	}
}
