/*
 * Sets out the contract for a license store that looks up features and packages, checks license
 * availability per feature, and adds, renews, lists and releases licenses, with feature
 * definitions supplied through loadFeatureSet and setup through initialize.
 */
using System.Collections.Generic;

namespace lornevia.application.c4.services.licensing.Data
{
    /**
    * An interface to a datasource. This interface supports storage of licenses and feature sets.
    */
    public interface ILicenseDataSource
    {
        bool hasFeature(string feature_id);

        lornevia.application.c4.services.licensing.Common.Feature getFeature(string feature_id);

        List<lornevia.application.c4.services.licensing.Common.Feature> getFeatureList();

        bool hasPackage(string package_id);

        lornevia.application.c4.services.licensing.Common.Package getPackage(string package_id);

        List<lornevia.application.c4.services.licensing.Common.Package> getPackageList();

        bool hasLicenseAvailable(string feature_id);

        lornevia.application.c4.services.LicenseGenerators.ILicense getLicense(string licenseId);

        /// <summary>
        /// The updateCounter flag is passed through unchanged, so each implementer decides what
        /// adding with or without it means.
        /// </summary>
        void addLicense(lornevia.application.c4.services.LicenseGenerators.ILicense license, bool updateCounter);

        void releaseLicense(string licenseId);

        lornevia.application.c4.services.LicenseGenerators.ILicense renewLicense(string licenseId);

        List<lornevia.application.c4.services.LicenseGenerators.ILicense> getLicenseList();

        /// <summary>
        /// This overload selects by a user id and host id pair, while the next one takes an array
        /// of identifiers.
        /// </summary>
        List<lornevia.application.c4.services.LicenseGenerators.ILicense> getLicenseList(string userid, string hostid);
        List<lornevia.application.c4.services.LicenseGenerators.ILicense> getLicenseList(string[] identifiers);

        void initialize();

        void loadFeatureSet(FeatureSet fs);

        void releaseExpiredLicenses();

        void releaseLicenses();

        /// <summary>
        /// This call is keyed by a connection id rather than a license id.
        /// </summary>
        void releaseConnection(string connectionId);

        void releaseLicensesUsed(string userid, string hostid);
    }
}
