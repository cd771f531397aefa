namespace lornevia.c4.utilities.context {

	/// <summary>*
	/// Provides initialization and access to a &lt;code&gt;License&lt;/code&gt; context.
	/// &lt;p&gt;
	/// All attributes defined in this context are &lt;i&gt;Unfixed&lt;/i&gt; attributes and as such are locally
	/// defined, for further details refer to the &lt;code&gt;Context&lt;/code&gt; class.
	/// @version 2001.0125
	/// </summary>
	public class LicenseContext {
		/*
		* The License attribute for the  license type. This attribute specifies the license type allocated
		* to the end user. Typically for each installation or end user the license type is &lt;code&gt;NONE&lt;/code&gt;,
		* &lt;code&gt;DEVELOPMENT&lt;/code&gt;, &lt;code&gt;DEMONSTRATION&lt;/code&gt;, &lt;code&gt;TIME_LIMITED&lt;/code&gt;,
		* &lt;code&gt;MACHINE_LIMITED&lt;/code&gt;, &lt;code&gt;USER_LIMITED&lt;/code&gt; or &lt;code&gt;LICENSE_LIMITED&lt;/code&gt;..
		* @since C4-1.1
		*/
		public const System.String TYPE = "License.Type";
		/*
		* The License attribute for the server code. This attribute specifies the unique code allocated
		* to a service instance.
		* @since C4-1.1
		*/
		public const System.String SERVER_CODE = "License.ServerCode";
		/*
		* The License attribute for the mac address. This attribute specifies the mac address that is to
		* be used for validation on the local machine. Typically this needs to be the address of the
		* network card as it appears on the network, not the version that is returned by the java API.
		* @since C4-1.1
		*/
		public const System.String MAC_ADDR = "License.MacAddr";
		/*
		* The License attribute for the connect identifier. This attribute specifies the identifier used
		* to provide a licensed service globally unique handle.
		* @since C4-1.1
		*/
		public const System.String CONNECT_ID = "License.ConnectId";
		/*
		* The License attribute for the security token. This attribute specifies the security token
		* used for authenticating network connection requests.
		* @since C4-1.2
		*/
		public const System.String SECURITY_TOKEN = "License.SecurityToken";
		/*
		* The License attribute for the user identifier. This attribute specifies the user identifier
		* that the license is restricted to, this is an unsigned integer. This should only be set if
		* the license is restricted to running on one user account.
		* @since C4-1.1
		*/
		public const System.String USER_ID = "License.UserId";
		/*
		* The License attribute for the host identifier. This attribute specifies the host identifier
		* that the license is restricted to, this is an unsigned integer. This should only be set if
		* the license is restricted to running on one machine.
		* @since C4-1.1
		*/
		public const System.String HOST_ID = "License.HostId";
		/*
		* The License attribute for a feature. This attribute specifies the feature that the license
		* is to be associated with, this is an unsigned integer. This should be set multiple times,
		* allowing identification of multiple features.
		* @since C4-1.1
		*/
		public const System.String FEATURE = "License.Feature";
		/*
		* The License attribute for a list of features required. This attribute specifies the set of
		* features that the license is required to hold, this is a string representing a space separated list of
		* unsigned integers. This should be set multiple times, allowing identification of multiple features.
		* @since C4-1.3
		*/
		public const System.String FEATURES_REQUIRED = "License.RequiredFeatures";
		/*
		* The License attribute for a list of features optional. This attribute specifies the set of
		* features that the license is optionally required to hold, this is a string representing a
		* space separated list of
		* unsigned integers. This should be set multiple times, allowing identification of multiple features.
		* @since C4-1.3
		*/
		public const System.String FEATURES_OPTIONAL = "License.OptionalFeatures";
		/*
		* The License attribute for the location. This attribute specifies the location where the installed
		* code is run. Typically for the time limited license either the creation date of the license file
		* or the last access to this file should be recorded as this location.
		* @since C4-1.1
		*/
		public const System.String LOCATION = "License.LocalLocation";
		/*
		* The License attribute for the product name. This attribute server as a verification of the product
		* identity.
		* @since C4-1.1
		*/
		public const System.String PRODUCT_NAME = "License.ProductName";
		/*
		* The License attribute for the product family. This attribute identifies the type of the product.
		* The family can be used to restrcit the use of particular services to particular products.
		* @since C4-1.1
		*/
		public const System.String PRODUCT_FAMILY = "License.ProductFamily";
		/*
		* The License attribute for the company name. This attribute specifies the name of the company that
		* is producing the licenses.
		* @since C4-1.2
		*/
		public const System.String COMPANY_NAME = "License.CompanyName";
		/*
		* The License attribute for the company phone. This attribute specifies the phone number of the
		* company that is producing the licenses.
		* @since C4-1.2
		*/
		public const System.String COMPANY_PHONE = "License.CompanyPhone";
		/*
		* The License attribute for the company URL. This attribute specifies the URL of the company that
		* is producing the licenses.
		* @since C4-1.2
		*/
		public const System.String COMPANY_URL = "License.CompanyURL";
		/*
		* The License attribute for the company email address. This attribute specifies the email address
		* of the company that is producing the licenses.
		* @since C4-1.2
		*/
		public const System.String COMPANY_EMAIL = "License.CompanyEmail";
	}
}
