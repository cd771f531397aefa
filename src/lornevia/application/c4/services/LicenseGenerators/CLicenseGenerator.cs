/*
 * Builds licenses of a subclass-chosen type from XML, from a prepared string array, or as a copy
 * of another license. Each path creates an empty license through createLicense and fills it
 * through setLicenseInfo, which by default hands the array to CLicense.set. XML is first turned
 * into that array by the parser held in m_parser.
 */
using System;
using System.Runtime.InteropServices;


namespace lornevia.application.c4.services.LicenseGenerators
{
    public abstract class CLicenseGenerator : LicenseGenerator
    {
       

        protected abstract CLicense createLicense();

        protected abstract string generateKey(string[] data);

        public override ILicense generate(string xmlString)
        {
            CLicense l = createLicense();
            string[] strArray = parseLicense(xmlString);
            setLicenseInfo(strArray, l);
            return l;
        }

        public override ILicense generate(string[] data, string[] commands)
        {
            CLicense l = createLicense();
            // The generated key overwrites slot 10 of the caller's array before the license reads
            // it, so the caller sees the change.
            string str = generateKey(commands);
            data[10] = str;
            setLicenseInfo(data, l);
            return l;
        }

        public override ILicense generate(string[] data)
        {
            CLicense l = createLicense();
            setLicenseInfo(data, l);
            return l;
        }

        public override ILicense duplicateLicense(ILicense license, string newId, string connectId)
        {
            CLicense l = createLicense();
            l.setConnectionID(connectId);
            l.setFeatureID(license.getFeatureID());
            l.setHostID(license.getHostID());
            l.setIncludedFeatures(license.getIncludedFeatures());
            l.setLicenseKey(license.getLicenseKey());
            l.setUserID(license.getUserID());
            // The cast requires the source to be a CLicense. Its start time is not copied: the new
            // license keeps the start it got on creation, so the copied timeout runs from now.
            TimeSpan timeout = ((CLicense)license).getTimeout();
            l.setTimeout(ref timeout);
            // The new ID is the type prefix, a dot, then newId, e.g. "ELM.42"; the source license
            // ID is not used.
            l.setID(l.getType() + "." + newId);
            return l;
        }

        public override string[] parseUserData(string xmlUserData)
        {
            return parseData(xmlUserData);
        }

        protected virtual void setLicenseInfo(string[] data, CLicense license)
        {
            license.set(data);
        }

        protected virtual string[] parseLicense(string xmlString)
        {
            LicenseXMLParser p = m_parser;
            // Returns null once m_parser has been cleared, as Dispose does.
            return p != null ? p.parseLicense(xmlString) : null;
        }

        protected virtual string[] parseData(string xmlString)
        {
            LicenseXMLParser p = m_parser;
            return p != null ? p.parseUserData(xmlString) : null;
        }

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                try
                {
                    // Only the reference is dropped; the parser object itself is not disposed
                    // here.
                    m_parser = null;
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
        protected LicenseXMLParser m_parser = new StandardLicenseXMLParser();
    }
}
