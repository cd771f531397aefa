/*
 * License variant whose included features are one lowercased text, and an extra feature matches
 * when it occurs anywhere in that text. Its included features are not written into the license
 * XML.
 */
using System;
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed class SLMLicense : CLicense
    {
        private string m_includedFeatures = "";
        private static readonly string TYPE = "SLM";

        public SLMLicense(string[] data)
          : base(data)
        {
            m_includedFeatures = "";
            bool flag = false;
            try
            {
                setIncludedFeatures(data[9]);
                flag = true;
            }
            finally
            {
                if (!flag)
                {
                    base.Dispose(true);
                }
            }
        }

        public SLMLicense()
        {
        }

        private void clearFeatures()
        {
            m_includedFeatures = null;
        }

        public sealed override string getType()
        {
            return TYPE;
        }

        public sealed override string getIncludedFeatures()
        {
            return m_includedFeatures;
        }

        public sealed override void setIncludedFeatures(string str)
        {
            // Lowercased so it lines up with the lowercased key passed from isLicensed; a null
            // argument throws.
            m_includedFeatures = str.ToLower();
        }

        protected sealed override string derived_ToXMLString()
        {
            // No XML is added, so a license written with ToXMLString and parsed back has no
            // included features.
            return "";
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected sealed override bool derived_isLicensed(string key)
        {
            // Substring test, so "cam" matches within "cad;cam;", and so does any fragment of the
            // text such as "ad".
            return !(m_includedFeatures == null) && m_includedFeatures.Contains(key);
        }

        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                try
                {
                    clearFeatures();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
