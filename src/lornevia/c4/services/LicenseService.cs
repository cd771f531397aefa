/*
 * Service for feature licensing: it checks whether a feature exists or is licensed, requests a
 * license with user data, and releases or renews one by its license string.
 */
namespace lornevia.c4.services
{
	using System;
	
	public interface LicenseService : Service
	{
		public const System.String SERVICE_NAME = "LicenseService";

		AsyncResult hasFeature(System.String feature);

		AsyncResult hasLicense(System.String feature);

		AsyncResult requestLicense(System.String feature, System.String userData);

		AsyncResult releaseLicense(System.String strLicense);

		AsyncResult renewLicense(System.String strLicense);
	}
} 
