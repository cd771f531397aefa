/*
 * Declares license queries for applications and operations, plus text describing license
 * requirements.
 */
using System;
namespace lornevia.application.core.interfaces
{
	
	public interface LicenseManager
	{
		bool applicationLicensed(System.String application, bool generate);
		
		bool operationLicensed(System.String operation);
		
		System.String licenseRequirements();
	}
}
