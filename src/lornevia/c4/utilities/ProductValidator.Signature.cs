using System;
using System.Security.Cryptography.X509Certificates;

namespace lornevia.c4.utilities {
    public partial class ProductValidator {
        /// <summary>
        /// The C4 Certificate Authority's certificate ships as the "C4.cer" resource of this
        /// assembly. Without it c4Certificate stays null and every product is refused.
        /// </summary>
        static ProductValidator() {
            System.IO.Stream stream = typeof(ProductValidator).Assembly.GetManifestResourceStream("C4.cer");
            if (stream != null) {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);
                stream.Close();
                c4Certificate = new X509Certificate2(data);
            }
        }

        /// <summary>
        /// The product's assembly must lie in the product's location and be signed (Authenticode)
        /// with the product's own certificate.
        /// </summary>
        private void verifyAssembly(X509Certificate2 productCertificate) {
            String assemblyPath = product.GetType().Assembly.Location;
            if ((location != null) && (location.Length > 0) &&
                    !System.IO.Path.GetFullPath(assemblyPath).StartsWith(System.IO.Path.GetFullPath(location),
                        StringComparison.OrdinalIgnoreCase)) {
                throw new java.lang.IllegalStateException(
                    "Product's assembly (" + assemblyPath + ") is not in the product's location (" + location + ").");
            }
            X509Certificate2 signer;
            try {
                signer = new X509Certificate2(X509Certificate.CreateFromSignedFile(assemblyPath));
            } catch (System.Exception) {
                throw new java.lang.IllegalStateException(
                    "Product's assembly (" + assemblyPath + ") is not signed.");
            }
            if (!String.Equals(signer.Thumbprint, productCertificate.Thumbprint, StringComparison.OrdinalIgnoreCase)) {
                throw new java.lang.IllegalStateException(
                    "Product's assembly (" + assemblyPath + ") is not signed with the product's certificate.");
            }
        }
    }
}
