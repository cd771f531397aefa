using lornevia.c4.utilities;

namespace lornevia.application.plugin
{
	/// <summary>
	/// Hands licence work to the generator of the licence type (ELM is the only one) and opens
	/// the licence manager's registration, where a key obtained from the company is installed.
	/// </summary>
	public sealed class LicenseFactory
	{
		private static readonly LicenseFactory factory = new LicenseFactory();

		private readonly java.util.Map generators;

		private LicenseFactory()
		{
			generators = new java.util.HashMap();
			generators.put(ELMLicense.TYPE, new ELMLicenseGenerator());
		}

		public static LicenseFactory instance()
		{
			return factory;
		}

		/// <summary>
		/// The generator of the type; an empty or missing type means ELM, an unknown one throws.
		/// </summary>
		public LicenseGenerator getGenerator(System.String type)
		{
			System.String key = (type == null || type.Trim().Length == 0) ? ELMLicense.TYPE : type.Trim();
			LicenseGenerator generator = (LicenseGenerator) generators.get(key);
			if (generator == null)
			{
				throw new java.lang.IllegalArgumentException("Unknown license type [" + type + "].");
			}
			return generator;
		}

		public License createLicense(System.String xmlLicense, System.String type)
		{
			return getGenerator(type).generate(xmlLicense);
		}

		/// <summary>
		/// The licence of checkout data (its type at 0), its key read from the licence files in
		/// location.
		/// </summary>
		public License createLicense(System.String[] data, System.String location)
		{
			return getGenerator(data[0]).generate(data, location);
		}

		public License createInvalidLicense(System.String[] data)
		{
			return getGenerator(data[0]).generateInvalid(data);
		}

		public System.String getServerCode(System.String type, System.String hostname)
		{
			return getGenerator(type).generateServerCode(hostname);
		}

		/// <summary>
		/// Shows the licence manager's registration for the licence context (its local licence
		/// folder, feature, product name and company address) and waits until it is closed.
		/// </summary>
		public void registerLicense(lornevia.c4.Context context)
		{
			System.String location = Result.resolveAsString(context.get("License.LocalLocation"));
			System.String feature = Result.resolveAsString(context.get("License.Feature"));
			System.String email = Result.resolveAsString(context.get("License.CompanyEmail"));
			lornevia.util.LicenseElmUi registration = new lornevia.util.LicenseElmUi();
			if (location != null && location.Length > 0)
			{
				registration.setLocation(location);
			}
			if (feature != null && feature.Length > 0)
			{
				registration.setRequired(new System.String[] { feature });
			}
			if (email != null && email.Length > 0)
			{
				registration.setAddress(email);
			}
			System.Windows.Forms.Form form = new System.Windows.Forms.Form();
			form.Text = Result.resolveAsString(context.get("License.ProductName"));
			form.ClientSize = registration.Size;
			registration.Dock = System.Windows.Forms.DockStyle.Fill;
			form.Controls.Add(registration);
			form.ShowDialog();
			form.Dispose();
		}
	}
}
