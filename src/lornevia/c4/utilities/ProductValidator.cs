/*
 * Validates a Product through a chain of asynchronous lookups: product information, then
 * identifier, name, version and location, then the product's certificate response, where each
 * listener stores one value and starts the next fetch. When the certificate text arrives,
 * validate() runs several checks. It confirms the static CA certificate is in a Root store,
 * extracts and imports the PEM block, and compares the issuer with the CA. It matches the common
 * name against the identifier and version, builds a two-element chain to the CA and calls
 * verifyAssembly. It then completes the `valid` result with true, or with false plus an error
 * message. Callers read the outcome from the result returned by isValid().
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;

namespace lornevia.c4.utilities {
    public partial class ProductValidator {
        private const string BEGIN_CERTIFICATE = "-----BEGIN CERTIFICATE-----";
        private const string END_CERTIFICATE = "-----END CERTIFICATE-----";
        /// <summary>
        /// CA certificate every product certificate is compared against; while it is null, validate
        /// fails at its first check.
        /// </summary>
        private static X509Certificate2 c4Certificate;

        private Product product;
        private Information information;
        private String identifier;
        private String name;
        private String version;
        private String location;
        private String certificate;
        private String error;
        /// <summary>
        /// Most recent pending lookup; each fill method overwrites it with the next step's result.
        /// </summary>
        private AsyncResult result;
        private SimpleResult valid;

        public ProductValidator(Product product) {
            if (product == null) {
                throw new java.lang.IllegalArgumentException(
                    "ProductValidator does not accept a null product.");
            }
            this.product = product;

            information = null;
            identifier = null;
            name = null;
            version = null;
            location = null;
            certificate = null;
            error = null;
            result = null;
            // Created before fillInformation because a lookup that is already complete may call
            // its listener at once, so the whole chain, including valid.complete, can run before
            // the constructor returns.
            valid = new SimpleResult(this);

            fillInformation();
        }

        public virtual Product getProduct() {
            return product;
        }

        /// <summary>
        /// Returns the same object on every call; its state becomes true or false once validate has
        /// run, and stays incomplete if any lookup in the chain never completes.
        /// </summary>
        public virtual AsyncResult isValid() {
            return valid;
        }

        public virtual String getError() {
            return error;
        }

        /// <summary>
        /// Starts the chain. The order is information, identifier, name, version, location,
        /// certificate, then validate, since each listener calls the next fill method.
        /// </summary>
        private void fillInformation() {
            result = product.getInformation();
            result.notify(new InformationListener(this));
        }


        public class InformationListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                outer.information = (Information)result2.getState();
                outer.fillIdentifier();
            }
            public InformationListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        private void fillIdentifier() {
            result = information.getProductIdentifier();
            result.notify(new IdentifierListener(this));
        }


        public class IdentifierListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                // Convert.ToString turns a null state into an empty string, which then fails to
                // match the certificate's identifier.
                outer.identifier = System.Convert.ToString(result2.getState());
                outer.fillName();
            }
            public IdentifierListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        private void fillName() {
            result = information.getProductName();
            result.notify(new NameListener(this));
        }


        public class NameListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                outer.name = System.Convert.ToString(result2.getState());
                outer.fillVersion();
            }
            public NameListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        private void fillVersion() {
            result = information.getProductVersion();
            result.notify(new VersionListener(this));
        }


        public class VersionListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                outer.version = System.Convert.ToString(result2.getState());
                outer.fillLocation();
            }
            public VersionListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        private void fillLocation() {
            result = information.getProductLocation();
            result.notify(new LocationListener(this));
        }


        public class LocationListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                outer.location = System.Convert.ToString(result2.getState());
                outer.fillCertificate();
            }
            public LocationListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        private void fillCertificate() {
            // The product's answer to validate is treated as certificate text and passed to
            // CertificateListener.
            result = product.validate("unused");
            result.notify(new CertificateListener(this));
        }


        public class CertificateListener : AsyncResult.Listener
        {
            ProductValidator outer;
            public virtual void complete(AsyncResult result2) {
                // A null state becomes an empty string here, which validate rejects as an empty
                // certificate.
                outer.certificate = System.Convert.ToString(result2.getState());
                outer.validate();
            }
            public CertificateListener(ProductValidator outer)
            {
                this.outer = outer;
            }
        }


        /// <summary>
        /// Every check reports failure by throwing; the outer catch turns any exception into the
        /// error text and valid.complete(false), so valid is completed on both paths.
        /// </summary>
        private void validate() {
            X509Certificate2 temporaryCertificate = null;
            try {
                // The C4 Certificate must be installed...
                if (c4Certificate == null) {
                    throw new java.lang.IllegalStateException(
                        "C4 Certificate is missing.");
                }
                // The CA must be found by thumbprint in a Root store, either the current user's or
                // the local machine's.
                if (!verify(c4Certificate, StoreName.Root)) {
                    throw new java.lang.IllegalStateException(
                        "C4 Certificate could not be verified in Root store.");
                }

                // The obtained certificate should turn out to be an X.509 certificate...
                if ((certificate == null) || (certificate.Length < 1)) {
                    throw new java.lang.NullPointerException(
                        "Product's certificate string is null or empty.");
                }
                // Uses the first occurrence of each delimiter. For "junk-----BEGIN
                // CERTIFICATE-----ABC-----END CERTIFICATE-----tail", begin is 4 and end is 34.
                int beginCertificateIndex = certificate.IndexOf(BEGIN_CERTIFICATE);
                int endCertificateIndex = certificate.IndexOf(END_CERTIFICATE);
                // Rejects text missing either delimiter, or text where the end marker comes before
                // or at the begin marker.
                if ((beginCertificateIndex < 0) || (endCertificateIndex < 0) ||
                        (beginCertificateIndex >= endCertificateIndex)) {
                    throw new java.lang.IllegalStateException(
                        "Certificate doesn't have proper begin or end delimiters.");
                }
                // Keeps text from the begin marker through the end of the end marker. In the
                // example above that is Substring(4, 34 + 25 - 4), so 55 characters, dropping
                // "junk" and "tail".
                certificate = certificate.Substring(beginCertificateIndex,
                    (endCertificateIndex + END_CERTIFICATE.Length) -
                    beginCertificateIndex);
                try {
                    temporaryCertificate = new X509Certificate2();
                    // Imports the PEM text as ASCII bytes; any import failure is logged with the
                    // text and rethrown as a non-X.509 error.
                    temporaryCertificate.Import(System.Text.Encoding.ASCII.GetBytes(certificate));
                } catch (System.Exception issue) {
                    System.Exception cause = issue;
                    Logger.getRootLogger().log("error", "Exception importing certificate [" +
                        certificate + "] (" + cause + ").");
                    throw new java.lang.IllegalStateException(
                        "Product's response to validation is not a X.509 certificate.");
                }

                // The certificate should have been issued by the C4 Certificate Authority (CA)...
                if (!String.Equals(temporaryCertificate.Issuer, c4Certificate.Subject)) {
                    throw new java.lang.IllegalStateException(
                        "Product's certificate was not issued by the C4 Certificate Authority.");
                }

                // The certificate's subject (a distinguished name) should have sub-components
                // of the form: <productIdentifier> <productVersion> [ <certificateType> ]...
                String commonName = getDistinguishedNameComponent(
                    temporaryCertificate.SubjectName, "2.5.4.3");
                // The common name is split on spaces. "ABC 1.2 wip" gives the identifier "ABC",
                // the version "1.2" and the type "wip"; parts past the third are ignored.
                String[] commonNameComponents = StringUtil.split(commonName, " ");
                if (commonNameComponents.Length < 2) {
                    throw new java.lang.IllegalStateException(
                        "Subject's common name not in the form " +
                        "\"<productIdentifier> <productVersion> [<certificateType>]\".");
                }
                if (!String.Equals(identifier, commonNameComponents[0])) {
                    throw new java.lang.IllegalStateException(
                        "Identifier (" + commonNameComponents[0] + ") does not match product " +
                        "identifier (" + identifier + ").");
                }
                if (!String.Equals(version, commonNameComponents[1])) {
                    throw new java.lang.IllegalStateException(
                        "Version (" + commonNameComponents[1] + ") does not match product " +
                        "version (" + version + ").");
                }
                // A third part only shows a warning, and validation goes on either way. "wip" is
                // matched ignoring case; any other value gets the unknown-type message.
                if (commonNameComponents.Length > 2) {
                    if (commonNameComponents[2].Equals("wip", StringComparison.InvariantCultureIgnoreCase)) {
                        // Making glaringly clear that this product is a work in progress...
                        Toolkit.getInstance().message("Warning", 
                            "Warning: " + name + " is a work in progress and should not be used in a clinical setting.");
                    } else {
                        // Mysterious extension to the certificate's subject... tell the user...
                        Toolkit.getInstance().message("Warning", 
                            "Warning: " + name + " has an unknown certificate type (" + commonNameComponents[2] +
                            ") check with Talvetro customer support for advice.");
                    }
                }

                // Build the certificate's chain and check it has been properly
                // validated against C4's Certificate Authority (CA)...
                X509Chain chain = new X509Chain();
                // Revocation is not checked, and expired or not-yet-valid times are ignored. The
                // CA is added to ExtraStore so the builder can find it.
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                chain.ChainPolicy.ExtraStore.Add(c4Certificate);
                bool chained = chain.Build(temporaryCertificate);
                // Requires exactly two chain elements, the product certificate and a CA whose
                // thumbprint matches c4Certificate ignoring case. A chain through an intermediate
                // certificate fails.
                if (!chained || (chain.ChainElements.Count != 2) ||
                        !String.Equals(chain.ChainElements[1].Certificate.Thumbprint,
                            c4Certificate.Thumbprint, StringComparison.OrdinalIgnoreCase)) {
                    throw new java.lang.IllegalStateException(
                        "Product's certificate failed verification against C4 Certificate Authority.");
                }

                // Run one additional check of the product's assembly against its certificate...
                verifyAssembly(temporaryCertificate);

                // Token certificate is legit and product is kosherized as a third-party product...
                valid.complete(true);
            } catch (System.Exception cause) {
                System.Exception issue = cause;
                // For example "Product Validation failed for (ABC): " followed by the exception's
                // text; the identifier may be empty or null if the chain stopped early.
                error = "Product Validation failed for (" + identifier + "): " + issue;
                valid.complete(false);
            } finally {
                if (temporaryCertificate != null) {
                    // Runs after both success and failure; tries to remove the imported
                    // certificate from the personal (My) store at both locations.
                    removeFromStore(temporaryCertificate, StoreName.My);
                }
            }
        }

        private static void removeFromStore(X509Certificate2 certificate,
            StoreName storeName) {
            // Tries CurrentUser, then LocalMachine; each attempt is independent, so a failure in
            // one does not stop the other.
            removeFromStore(certificate, storeName, StoreLocation.CurrentUser);
            removeFromStore(certificate, storeName, StoreLocation.LocalMachine);
        }

        private static void removeFromStore(X509Certificate2 certificate,
                StoreName storeName, StoreLocation storeLocation) {
            // Every exception, such as being refused write access to the store, is discarded.
            try {
                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
                store.Close();
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Tries LocalMachine first and falls back to CurrentUser; returns true if either add
        /// succeeded.
        /// </summary>
        private static bool addToStore(X509Certificate2 certificate,
                StoreName storeName) {
            bool added = addToStore(certificate, storeName,
                StoreLocation.LocalMachine);
            if (!added) {
                // Try CurrentUser...
                added = addToStore(certificate, storeName,
                    StoreLocation.CurrentUser);
            }
            return added;
        }

        private static bool addToStore(X509Certificate2 certificate,
                StoreName storeName, StoreLocation storeLocation) {
            bool added = false;
            try {
                X509Store store = new X509Store(storeName, storeLocation);
                store.Open(OpenFlags.ReadWrite);
                store.Add(certificate);
                store.Close();
                added = true;
            } catch (System.Exception) {
                added = false;
            }
            return added;
        }

        /// <summary>
        /// Checks CurrentUser first and LocalMachine only if the certificate is not found there.
        /// </summary>
        private static bool verify(X509Certificate2 certificate,
                StoreName storeName) {
            bool verified = verify(certificate, storeName,
                StoreLocation.CurrentUser);
            if (!verified) {
                // Try LocalMachine storeLocation...
                verified = verify(certificate, storeName,
                    StoreLocation.LocalMachine);
            }
            return verified;
        }

        private static bool verify(X509Certificate2 certificate,
                StoreName name, StoreLocation location) {
            bool verified = false;
            try {
                X509Store store = new X509Store(name, location);
                store.Open(OpenFlags.ReadOnly);
                // Matches by thumbprint with validOnly set to true, so a certificate that is
                // present but fails the platform's validity check counts as not found.
                X509CertificateCollection certificates =
                    store.Certificates.Find(
                        X509FindType.FindByThumbprint,
                        certificate.Thumbprint, true);
                store.Close();
                if (certificates.Count > 0) {
                    verified = true;
                }
            } catch (System.Exception cause) {
                // Any failure, such as a store that cannot be opened, is reported as not verified
                // rather than thrown.
                System.Exception ignored = cause;
                verified = false;
            }
            return verified;
        }

        private String getDistinguishedNameComponent(X500DistinguishedName distinguishedName,
            String componentOid) {
            AsnEncodedData codedData = new AsnEncodedData(componentOid,
                distinguishedName.RawData);
            String formattedData = codedData.Format(false);
            return formattedData;
        }
    }
}
