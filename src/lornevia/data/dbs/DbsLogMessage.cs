/*
 * Holds a log message: its text, a numeric ID and an optional map of extra fields keyed by
 * '#'-prefixed names. Extras arrive either as an alternating key/value array, which is copied into
 * a new HashMap, or as a map that is stored as given. ToString renders the text, the ID and each
 * extra, labelling each one with a localized string. Those labels come from a resource manager
 * that is bound lazily on first use and then shared by all instances.
 */
using java.util;
using lornevia.core;
using lornevia.util;

namespace lornevia.data.dbs
{
    public class DbsLogMessage
    {
        /// <summary>
        /// The constructor is private, so only the three values declared here exist; ToString
        /// prints their integer value (0, 1 or 2) as the message ID.
        /// </summary>
        public class ID : IntEnum
        {
            public static readonly ID Unspecified = new ID("Unspecified", 0);
            public static readonly ID SomeAudit = new ID("SomeAudit", 1);
            public static readonly ID SomeError = new ID("SomeError", 2);

            private ID(string name, int value)
                : base(name, value)
            {
            }
        }
        /// <summary>
        /// These constants serve as keys in the extras map, and each must keep its leading '#',
        /// because ToString strips the first character to build the resource key. For example,
        /// "#PatientID" becomes "PatientIDTag".
        /// </summary>
        public class Extras
        {
            public const string LevelText = "#LevelText";
            public const string PerformanceLength = "#PerformanceLength";
            public const string UserID = "#UserID";
            public const string HostName = "#HostName";
            public const string MessageID = "#MessageID";
            public const string StackTrace = "#StackTrace";
            public const string Action = "#Action";
            public const string PatientName = "#PatientName";
            public const string PatientID = "#PatientID";
            public const string StudyDescription = "#StudyDescription";
            public const string OldPatientName = "#OldPatientName";
            public const string OldPatientID = "#OldPatientID";
            public const string OldStudyDescription = "#OldStudyDescription";
            public const string StudyUid = "#StudyUid";
            public const string SeriesId = "#SeriesId";
            public const string OldStudyStatus = "#OldStudyStatus";
            public const string NewStudyStatus = "#NewStudyStatus";
            public const string DicomSource = "#DicomSource";
            public const string DicomDestination = "#DicomDestination";
            public const string ApplicationName = "#ApplicationName";
            public const string ApplicationVersion = "#ApplicationVersion";
            public Extras()
            {
            }
        }
        // AuditActions
        public class AuditActions
        {
            /// <summary>
            /// Plain action names that lack the '#' prefix carried by the Extras keys.
            /// </summary>
            public static readonly string Start = "Start";
            public static readonly string Exit = "Exit";
            public static readonly string Load = "Load";
            public static readonly string Print = "Print";
            public static readonly string ModifyReviewStatus = "ModifyReviewStatus";
            public static readonly string ModifyProtectedStatus = "ModifyProtectedStatus";
            public static readonly string Registration = "Registration";
            public static readonly string SecondaryCapture = "SecondaryCapture";
            public static readonly string PresentationState = "PresentationState";
            public static readonly string ReadWithoutView = "ReadWithoutView";
            public static readonly string DcTransfer = "DcTransfer";
            public static readonly string UndeliveredTransfer = "UndeliveredTransfer";
            public static readonly string Install = "Install";
            public static readonly string Uninstall = "Uninstall";
            public static readonly string Delete = "Delete";
            public static readonly string Update = "Update";
            public static readonly string Clean = "Clean";

            public AuditActions()
            {
            }
        }
        /// <summary>
        /// Extras stay null, so ToString prints only the text and the ID. For example, text "Saved"
        /// yields "Saved ( &lt;label&gt; = 0;)".
        /// </summary>
        public DbsLogMessage(string text)
        {
            this.text = text;
            id = ID.Unspecified;
            extras = null;
        }

        public DbsLogMessage(string text, ID id)
        {
            this.text = text;
            this.id = id;
            extras = null;
        }

        /// <summary>
        /// The map is allocated before the length check, and a null array throws as soon as its
        /// Length is read.
        /// </summary>
        public DbsLogMessage(string text, ID id, string[] extras)
        {
            this.text = text;
            this.id = id;
            this.extras = new HashMap();
            // Extras come as key, value pairs, so an odd count is rejected; pairs with a null key
            // or value are silently dropped.
            if (extras.Length % 2 != 0)
                throw new java.lang.IllegalArgumentException("Must specify a value for each key provided in extras array.");
            for (int i = 0; i < extras.Length; i += 2)
            {
                // A later duplicate key overwrites an earlier one.
                if (extras[i] != null && extras[i + 1] != null)
                    this.extras.put(extras[i], extras[i + 1]);
            }
        }

        /// <summary>
        /// The map is kept by reference, so later changes made by the caller appear in ToString; a
        /// null map means no extras.
        /// </summary>
        public DbsLogMessage(string text, ID id, Map extras)
        {
            this.text = text;
            this.id = id;
            this.extras = extras;
        }

        public virtual string getText()
        {
            return text;
        }

        public virtual ID getID()
        {
            return id;
        }

        /// <summary>
        /// Returns the stored map itself rather than a copy, so callers can alter what ToString
        /// prints.
        /// </summary>
        public virtual Map getExtras()
        {
            return extras;
        }

        public override string ToString()
        {
            // Each extras key drops its leading '#' and gets "Tag" appended to form the resource
            // key, so "#MessageID" looks up "MessageIDTag".
            string all = getText() + " ( " + getStringResource(Extras.MessageID.Substring(1) + "Tag") + " = " + java.lang.Integer.toString(getID().intValue()) + ";";
            // Extras print in the map's iteration order, which a HashMap does not fix, so their
            // order can vary between runs.
            Map e = getExtras();
            if (e != null)
            {
                for (Iterator i = e.keySet().iterator(); i.hasNext(); )
                {
                    object key = i.next();
                    // Every key must start with a character to drop and every value must be
                    // non-null, or this line throws.
                    all = all + " " + getStringResource(key.ToString().Substring(1) + "Tag") + " = " + e.get(key).ToString() + ";";
                }
            }
            all += ")";
            return all;
        }

        private static string getStringResource(string key)
        {
            // Resources are looked up under this class and its full name as the file base, so
            // every label key must exist in that resource set.
            return getLrmInstance().getStringResource(klass, fileBase, key);
        }

        private static LocaleResourceManager getLrmInstance()
        {
            // Double-checked lookup under a lock on the holder array so the manager is bound only
            // once across threads.
            if (lrm[0] == null)
            {
                lock (lrm)
                {
                    if (lrm[0] == null)
                        lrm[0] = (LocaleResourceManager)ContextBroker.bindToObject("#LocaleResourceManager");
                }
            }
            return lrm[0];
        }

        private string text;
        private ID id;
        private Map extras;
        /// <summary>
        /// A one-element array serves as both the holder for the lazily bound manager and the lock
        /// object, which lets the lock exist before the manager does.
        /// </summary>
        private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
        private static java.lang.Class klass = java.lang.Class.FromType(typeof(DbsLogMessage));
        /// <summary>
        /// This is the fully qualified class name, computed once when the class is initialized and
        /// reused for every lookup.
        /// </summary>
        private static string fileBase = klass.getName();
    }
}
