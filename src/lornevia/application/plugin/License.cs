/*
 * Declares the contract for a license object: its type and identifiers, expiry and validity, a
 * timeout, name/version checks, its key, its included features and an XML form.
 */
namespace lornevia.application.plugin
{
    public interface License
    {
        string getType();

        string getFeatureID();

        string getLicenseID();

        string getConnectionID();

        string getUserID();

        string getHostID();

        bool hasExpired();

        bool isValid();

        double getTimeoutSeconds();

        /// <summary>
        /// One overload takes a single combined string and the other takes the name and version as
        /// separate arguments.
        /// </summary>
        bool isLicensed(string name_version_in);

        bool isLicensed(string name_in, string version_in);

        string getLicenseKey();

        string getIncludedFeatures();

        string ToXMLString();
    }
}
