/*
 * Holds one license's identifiers, validity window and key, and answers whether a given feature
 * name is covered by it. The window is kept as start, expiry and timeout, with expiry equal to
 * start plus timeout; each timestamp or timeout setter recomputes whichever of the other two it
 * does not take as input. A license is filled either from a string array laid out like the
 * parser's output (slots 1 to 10) or field by field. Subclasses supply the included-feature
 * handling, their extra XML, and the fallback match used when the feature ID itself does not
 * match.
 */
using System;
using System.Runtime.InteropServices;

using System.Globalization;

namespace lornevia.application.c4.services.LicenseGenerators
{
    public abstract class CLicense : ILicense, IDisposable
    {
        public override string getFeatureID()
        {
            return m_featureID;
        }

        /// <summary>
        /// Stored lowercased because isLicensed lowercases its input and then compares
        /// case-sensitively.
        /// </summary>
        public void setFeatureID(string id)
        {
            m_featureID = id.ToLower();
        }

        public override string getID()
        {
            return m_licenseID;
        }

        public void setID(string id)
        {
            m_licenseID = id;
        }

        public override string getConnectionID()
        {
            return m_connectID;
        }

        public void setConnectionID(string id)
        {
            m_connectID = id;
        }

        public override string getUserID()
        {
            return m_userID;
        }

        public void setUserID(string id)
        {
            m_userID = id;
        }

        public override string getHostID()
        {
            return m_hostID;
        }

        public void setHostID(string id)
        {
            m_hostID = id;
        }

        public override DateTime getStartTimestamp()
        {
            return m_start_timestamp;
        }

        /// <summary>
        /// Called only from Dispose(true); the timestamps and timeout are value types and keep
        /// their values.
        /// </summary>
        private void clearFields()
        {
            m_featureID = null;
            m_licenseID = null;
            m_connectID = null;
            m_userID = null;
            m_hostID = null;
            m_license_key = null;
        }

        /// <summary>
        /// DateTime.Parse reads the text with the current culture and throws FormatException on
        /// text it cannot read.
        /// </summary>
        public void setStartTimestamp(string str)
        {
            DateTime t = DateTime.Parse(str);
            setStartTimestamp(ref t);
        }

        /// <summary>
        /// Keeps the current timeout and moves expiry with the start, so a start set after an
        /// expiry discards that expiry; with a one-hour timeout and a 09:00 start, expiry becomes
        /// 10:00.
        /// </summary>
        public void setStartTimestamp(ref DateTime t)
        {
            m_start_timestamp = t;
            m_expiry_timestamp = m_start_timestamp.Add(m_timeout);
        }

        public override DateTime getExpiryTimestamp()
        {
            return m_expiry_timestamp;
        }

        public void setExpiryTimestamp(string str)
        {
            DateTime t = DateTime.Parse(str);
            setExpiryTimestamp(ref t);
        }

        /// <summary>
        /// Keeps start and derives the timeout as the tick difference; an expiry before start gives
        /// a negative timeout rather than an error.
        /// </summary>
        public void setExpiryTimestamp(ref DateTime t)
        {
            m_expiry_timestamp = t;
            m_timeout = new TimeSpan(m_expiry_timestamp.Ticks - m_start_timestamp.Ticks);
        }

        public void setTimestamps(string start, string end)
        {
            DateTime start_t = DateTime.Parse(start);
            DateTime end_t = DateTime.Parse(end);
            setTimestamps(ref start_t, ref end_t);
        }

        /// <summary>
        /// Sets both ends at once, so the result does not depend on the order in which start and
        /// expiry would otherwise be applied.
        /// </summary>
        public void setTimestamps(ref DateTime start, ref DateTime end)
        {
            m_start_timestamp = start;
            m_expiry_timestamp = end;
            m_timeout = new TimeSpan(m_expiry_timestamp.Ticks - m_start_timestamp.Ticks);
        }

        public TimeSpan getTimeout()
        {
            return m_timeout;
        }

        public void setTimeout(string str)
        {
            double seconds = Convert.ToDouble(str);
            TimeSpan t = TimeSpan.FromSeconds(seconds);
            setTimeout(ref t);
        }

        /// <summary>
        /// Keeps start and moves expiry, e.g. a 09:00 start with a 90-second timeout expires at
        /// 09:01:30.
        /// </summary>
        public void setTimeout(ref TimeSpan t)
        {
            m_timeout = t;
            m_expiry_timestamp = m_start_timestamp.Add(t);
        }

        public override double getTimeoutSeconds()
        {
            return m_timeout.TotalSeconds;
        }

        public override string getLicenseKey()
        {
            return m_license_key;
        }

        /// <summary>
        /// Null is stored as an empty string, which ToXMLString treats as having no key and so
        /// omits the key element.
        /// </summary>
        public void setLicenseKey(string key)
        {
            m_license_key = key != null ? key : "";
        }

        /// <summary>
        /// Reads slots 1 to 5 as license, connection, feature, user and host IDs, 6 to 8 as start,
        /// expiry and timeout seconds, 9 as the ';'-separated included features and 10 as the key,
        /// so the array needs at least 11 entries; the feature ID is stored without lowercasing.
        /// </summary>
        public virtual void set(string[] data)
        {
            m_licenseID = data[1];
            m_connectID = data[2];
            m_featureID = data[3];
            m_userID = data[4];
            m_hostID = data[5];

            // Defaults used when the timestamp slots do not describe a window: start now and a
            // one-hour timeout.
            m_start_timestamp = DateTime.Now;
            m_expiry_timestamp = DateTime.Now;
            m_timeout = new TimeSpan(1, 0, 0);

            m_license_key = data[10];
            setIncludedFeatures(data[9]);

            // An expiry outranks a timeout when both are present, and either one is used only
            // together with a start.
            bool timestampExists = !string.IsNullOrEmpty(data[6]);
            bool expiryExists = !string.IsNullOrEmpty(data[7]);
            bool timeoutExists = !string.IsNullOrEmpty(data[8]);
            if (timestampExists)
            {
                
                if (expiryExists)
                {
                    m_start_timestamp = DateTime.Parse(data[6]);
                    m_expiry_timestamp = DateTime.Parse(data[7]);
                    m_timeout = new TimeSpan(m_expiry_timestamp.Ticks - m_start_timestamp.Ticks);
                    return;
                }
                else if (timeoutExists)
                {
                    m_start_timestamp = DateTime.Parse(data[6]);
                    double seconds = Convert.ToDouble(data[8]);
                    m_timeout = TimeSpan.FromSeconds(seconds);
                    m_expiry_timestamp = m_start_timestamp.Add(m_timeout);
                    return;
                }
            }
            
             // Reached when start is missing or neither expiry nor timeout is given; any expiry or
             // timeout text is then ignored and the license runs from now to one hour later.
             m_expiry_timestamp = m_expiry_timestamp.Add(m_timeout);
            
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool hasExpired()
        {
            // Expired only once expiry is strictly earlier than the current local time, so at the
            // exact expiry instant the license still counts as live.
            DateTime dt = DateTime.Now;
            return m_expiry_timestamp.CompareTo(dt) < 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isValid()
        {
            // Valid needs non-empty license, connection and feature IDs and an unexpired window;
            // the user and host IDs and the key play no part.
            return (!string.IsNullOrEmpty(m_licenseID) && !string.IsNullOrEmpty(m_connectID) && !string.IsNullOrEmpty(m_featureID) && !hasExpired() ? 1 : 0) != 0;
        }

        public override void reset(TimeSpan ts)
        {
            // Rebuilding from components keeps whole milliseconds and drops any finer ticks of the
            // given span.
            m_timeout = new TimeSpan(ts.Days, ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
            reset();
        }

        public override void reset()
        {
            // Restarts the window from now with the current timeout; with the default
            // constructor's zero timeout the license expires at once.
            m_start_timestamp = DateTime.Now;
            m_expiry_timestamp = m_start_timestamp.Add(m_timeout);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isLicensed(string name_in, string version_in)
        {
            // Joins the parts with one space, e.g. "Viewer" and "2" become "Viewer 2", which the
            // single-argument overload then lowercases to "viewer 2".
            string s = string.Format("{0} {1}", name_in, version_in);
            return isLicensed(s);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public override bool isLicensed(string name_version_in)
        {
            if (!isValid())
            {
                return false;
            }

            // Lowercasing here lets the case-sensitive string.Equals match a feature ID that was
            // lowercased when set; a null argument throws at this call.
            string lower = name_version_in.ToLower();
            if (string.Equals(lower, m_featureID))
            {
                return true;
            }

            // Only when the feature ID itself does not match does the subclass check its included
            // features, using the already lowercased key.
            return derived_isLicensed(lower);
        }

       
        public override string ToXMLString()
        {

            // Writes the same element and attribute names that parseStandardLicense reads, so the
            // output can be parsed back into a license array.
            string str = string.Format("<license id = \"{0}\">", this.m_licenseID);
            str = str + string.Format("<connection id = \"{0}\" />", this.m_connectID);
            str = str + string.Format("<user id = \"{0}\" />", this.m_userID);
            str = str + string.Format("<host id = \"{0}\" />", this.m_hostID);
            str = str + string.Format("<feature id = \"{0}\" />", this.m_featureID);
            // Times are converted to UTC and written with the invariant culture as day,
            // abbreviated month, four-digit year, 24-hour time and the literal text GMT; the
            // backslash keeps M from being read as a month specifier.
            str = str + string.Format("<start value = \"{0}\" />", m_start_timestamp.ToUniversalTime().ToString("d MMM yyyy HH:mm:ss G\\MT", (IFormatProvider)CultureInfo.InvariantCulture));
            str = str + string.Format("<expiry value = \"{0}\" />", m_expiry_timestamp.ToUniversalTime().ToString("d MMM yyyy HH:mm:ss G\\MT", (IFormatProvider)CultureInfo.InvariantCulture));
            // Timeout goes out as total seconds in the current culture, e.g. 3600 for one hour,
            // which is the form set reads from slot 8.
            str = str + string.Format("<timeout value = \"{0}\" />", Convert.ToString(m_timeout.TotalSeconds));

            // The key sits in a CDATA section, so the parser reads it back as the key element's
            // first child.
            if (!string.IsNullOrEmpty(this.m_license_key))
            {
                str = str + string.Format("<key><![CDATA[{0}]]></key>", (object)this.m_license_key);
            }
            // Subclass XML is placed before the closing tag so that it lands inside the license
            // element.
            return str + (this.derived_ToXMLString() + "</license>");
        }

       
        public override string ToXMLSummaryString()
        {
            string str = "<license>";
            str = str + string.Format("<feature>{0}</feature>", (object)this.m_featureID);
            // Unlike ToXMLString, expiry here is local time in the current culture's default
            // format.
            str = str + string.Format("<expires>{0}</expires>", (object)this.m_expiry_timestamp.ToString());
            return str + "</license>";
        }

        /// <summary>
        /// Fills the same slots as set, except that the feature ID is lowercased and slot 9 is left
        /// for the subclass constructor to apply.
        /// </summary>
        protected CLicense(string[] data)
        {
            this.m_licenseID = data[1];
            this.m_connectID = data[2];
            this.m_featureID = data[3].ToLower();
            this.m_userID = data[4];
            this.m_hostID = data[5];
            this.m_start_timestamp = DateTime.Now;
            this.m_expiry_timestamp = DateTime.Now;
            this.m_timeout = new TimeSpan(1, 0, 0);
            this.m_license_key = data[10];
            bool flag1 = !string.IsNullOrEmpty(data[6]);
            bool flag2 = !string.IsNullOrEmpty(data[7]);
            bool flag3 = !string.IsNullOrEmpty(data[8]);
            if (flag1)
            {
               
                
                if (flag2)
                {
                    this.m_start_timestamp = DateTime.Parse(data[6]);
                    this.m_expiry_timestamp = DateTime.Parse(data[7]);
                    this.m_timeout = new TimeSpan(this.m_expiry_timestamp.Ticks - this.m_start_timestamp.Ticks);
                    return;
                }
                else if (flag3)
                {
                    this.m_start_timestamp = DateTime.Parse(data[6]);
                    double seconds = Convert.ToDouble(data[8]);
                    this.m_timeout = TimeSpan.FromSeconds(seconds);
                    this.m_expiry_timestamp = this.m_start_timestamp.Add(this.m_timeout);
                    return;
                }
            }
             // The same one-hour-from-now fallback as in set, used when the timestamp slots do not
             // describe a window.
             this.m_expiry_timestamp = this.m_expiry_timestamp.Add(this.m_timeout);
        }

        /// <summary>
        /// Every ID is empty and the timeout is zero, so isValid is false until the fields are
        /// filled in.
        /// </summary>
        protected CLicense()
        {
            this.m_licenseID = "";
            this.m_connectID = "";
            this.m_featureID = "";
            this.m_userID = "";
            this.m_hostID = "";
            this.m_start_timestamp = DateTime.Now;
            this.m_expiry_timestamp = DateTime.Now;
            this.m_timeout = new TimeSpan(0, 0, 0);
            this.m_license_key = "";
        }

        public abstract void setIncludedFeatures(string str);

        protected abstract string derived_ToXMLString();

        [return: MarshalAs(UnmanagedType.U1)]
        protected abstract bool derived_isLicensed(string key);

        /// <summary>
        /// Clears the stored IDs and key when disposing; subclasses clear their own feature data
        /// first and then call this.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool t)
        {
            if (t)
            {
                clearFields();
            }
        }

        /// <summary>
        /// Not virtual, so derived classes release their state only through Dispose(bool).
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        private string m_licenseID;
        private string m_connectID;
        private string m_featureID;
        private string m_userID;
        private string m_hostID;
        private DateTime m_start_timestamp;
        private DateTime m_expiry_timestamp;
        private TimeSpan m_timeout;
        private string m_license_key;
    }
}
