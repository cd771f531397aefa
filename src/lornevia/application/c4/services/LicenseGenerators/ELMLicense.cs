/*
 * License variant whose included features are a list of separate IDs, so an extra feature matches
 * only as a whole entry. The list is built by splitting the ';'-separated text from slot 9 or from
 * setIncludedFeatures. It is written back as the same text by getIncludedFeatures and emitted as
 * an included_features element in the license XML.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public sealed class ELMLicense : CLicense
    {
        private List<string> m_includedFeaturesList;
        private static readonly string TYPE = "ELM";

        public ELMLicense(string[] data)
          : base(data)
        {
            m_includedFeaturesList = null;

            // If splitting slot 9 throws, the base fields are cleared before the exception leaves
            // the constructor.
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

        public ELMLicense()
        {
            m_includedFeaturesList = null;
        }

        private void clearFeatures()
        {
            m_includedFeaturesList = null;
        }

        public sealed override string getType()
        {
            return TYPE;
        }

        public sealed override string getIncludedFeatures()
        {
            string str = "";
            // Every entry is followed by ';', e.g. [a, b] gives "a;b;"; an empty or unset list
            // gives an empty string.
            if (m_includedFeaturesList != null && m_includedFeaturesList.Count > 0)
            {
                foreach (string item in m_includedFeaturesList)
                {
                    str = str + string.Format("{0};", item);
                }
            }
            return str;
        }

        public sealed override void setIncludedFeatures(string str)
        {
            if (m_includedFeaturesList == null)
            {
                m_includedFeaturesList = new List<string>();
            }
            // Replaces rather than adds, so earlier entries are dropped on every call.
            m_includedFeaturesList.Clear();
            if (!string.IsNullOrEmpty(str))
            {
                string[] separator = new string[] { ";" };
                // Empty pieces are removed, so "a;;b;" yields a and b; entries keep their case.
                string[] features_array = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                if (0 < features_array.Length)
                {
                    do
                    {
                        m_includedFeaturesList.Add(features_array[i]);
                        i++;
                    } while (i < features_array.Length);
                }
            }
        }

        protected sealed override string derived_ToXMLString()
        {
            string str = "";
            if (m_includedFeaturesList != null && m_includedFeaturesList.Count > 0)
            {
                object[] args = new object[0];
                // One feature child per entry, the shape parseStandardLicense reads back into slot
                // 9; nothing is written for an empty list.
                str = str + string.Format("<included_features>", args);
                foreach (string feature_id in m_includedFeaturesList)
                {
                    str = str + string.Format("<feature id=\"{0}\" />", feature_id);
                }
                object[] s = new object[0];
                str = str + string.Format("</included_features>", s);
            }
            return str;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        protected sealed override bool derived_isLicensed(string key)
        {
            // Exact, case-sensitive match of the lowercased key against a whole entry; an unset
            // list matches nothing.
            return !(m_includedFeaturesList == null) && m_includedFeaturesList.Contains(key);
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
