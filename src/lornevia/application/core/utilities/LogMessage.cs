/*
 * Holds one log entry: its text, a typed numeric ID and an optional map of extra key/value pairs.
 * ToString renders all of it as one line. Each label in that line comes from a locale resource
 * lookup: the key's leading character is dropped and "Tag" is appended, so "#UserID" is looked up
 * as "UserIDTag". The resource manager is fetched from ContextBroker on first use and cached in a
 * static slot shared by all instances. The constructors differ only in how extras is filled: left
 * null, built from a flat key/value array, or taken as given.
 */
namespace lornevia.application.core.utilities
{
	using System;
	using java.lang;
	using System = global::System;
	using java.util;
	using lornevia.util;
	
	public class LogMessage : System.Object
	{
		private System.String text = null;
		private ID id = null;
		private Map extras = null;
		
		/// <summary>
		/// One-slot holder for the shared resource manager, also used as the lock in
		/// getLrmInstance; it stays null until the first ToString call needs a label.
		/// </summary>
		private static LocaleResourceManager[] lrm = new LocaleResourceManager[1];
		private static Class klass = Class.FromType(typeof(LogMessage));
		/// <summary>
		/// Class name passed as the resource file base for every label lookup.
		/// </summary>
		private static System.String fileBase = klass.getName();
		
		/// <summary>
		/// Typed integer IDs; ToString prints the numeric value through intValue, so Unspecified
		/// shows as 0 and SomeError as 2.
		/// </summary>
		public class ID : IntEnum
		{
			
			public static readonly ID Unspecified = new ID("Unspecified", 0);
			public static readonly ID SomeAudit = new ID("SomeAudit", 1);
			public static readonly ID SomeError = new ID("SomeError", 2);

            private ID(System.String name, int value):base(name, value)
            {
            }

            public override System.Object MemberwiseClone()
            {
                com.ms.vjsharp.lang.ObjectImpl.clone(this);
                return base.MemberwiseClone();
            }
		}
        /// <summary>
        /// Extras stays null here, so ToString prints only the message ID pair.
        /// </summary>
        public LogMessage(string text)
        {
            this.text = text;
            this.id = LogMessage.ID.Unspecified;
            this.extras = null;
        }
        public LogMessage(string text, LogMessage.ID id)
        {
            this.text = text;
            this.id = id;
            this.extras = null;
        }
        /// <summary>
        /// Extras arrive as alternating key, value entries. For {"#UserID","u1","#HostName",null}
        /// only #UserID is stored, because a pair with a null key or value is skipped. An odd
        /// length throws before anything is stored. For a repeated key the later pair replaces the
        /// earlier one.
        /// </summary>
        public LogMessage(string text, LogMessage.ID id, string[] extras)
        {
            this.text = text;
            this.id = id;
            this.extras = new HashMap();
            if (extras.Length % 2 != 0)
                throw new lornevia.application.core.exceptions.AppIllegalArgumentException("Must specify a value for each key provided in extras array.");
            for (int i = 0; i < extras.Length; i += 2)
            {
                if (extras[i] != null && extras[i + 1] != null)
                    this.extras.put(extras[i], extras[i + 1]);
            }
        }
        /// <summary>
        /// The caller's map is kept by reference, so later changes to it show up in ToString.
        /// </summary>
        public LogMessage(string text, LogMessage.ID id, Map extras)
        {
            this.text = text;
            this.id = id;
            this.extras = extras;
        }
        virtual public System.String getText()
		{
			return text;
		}
		virtual public ID getID()
		{
			return id;
		}
		virtual public Map getExtras()
		{
			return extras;
		}
		/// <summary>
		/// Builds output such as "Disk full ( &lt;MessageID label&gt; = 2; &lt;UserID label&gt; =
		/// u1;)", where each label is a resource string. Every key goes through Substring(1), so an
		/// empty key throws. The order of the extra pairs follows the map's iteration order.
		/// </summary>
		public override System.String ToString()
		{
			System.String temp = getText() + " ( " + getStringResource(Extras.MessageID.Substring(1) + "Tag") + " = "
			                     + Integer.toString(getID().intValue()) + ";";
			
			Map ht = getExtras();
			if (ht != null)
			{
				Iterator it = ht.keySet().iterator();
				while (it.hasNext())
				{
					System.Object key = it.next();
					temp = temp + " " + getStringResource(key.ToString().Substring(1) + "Tag") + " = " + ht.get(key) + ";";
				}
			}
			temp = temp + ")";
			
			return temp;
		}
		
		private static System.String getStringResource(System.String key)
		{
			return getLrmInstance().getStringResource(klass, fileBase, key);
		}
		
		/// <summary>
		/// Double-checked lazy binding: the second null test inside the lock stops two threads that
		/// both saw an empty slot from binding twice.
		/// </summary>
		private static LocaleResourceManager getLrmInstance()
		{
			if (lrm[0] == null)
			{
				lock (lrm)
				{
					if (lrm[0] == null)
					{
						lrm[0] = (LocaleResourceManager) lornevia.core.ContextBroker.bindToObject("#LocaleResourceManager");
					}
				}
			}
			
			LocaleResourceManager newLRM = lrm[0];
			return newLRM;
		}

        public new virtual System.Object MemberwiseClone()
        {
            com.ms.vjsharp.lang.ObjectImpl.clone(this);
            return base.MemberwiseClone();
        }

        /// <summary>
        /// Extra keys, each starting with '#'; ToString strips that first character to build the
        /// label resource key.
        /// </summary>
        public class Extras: System.Object
		{
			public const System.String LevelText = "#LevelText";
			public const System.String PerformanceLength = "#PerformanceLength";
			public const System.String UserID = "#UserID";
			public const System.String HostName = "#HostName";
			public const System.String MessageID = "#MessageID";
            public const System.String StackTrace = "#StackTrace";
			public const System.String Action = "#Action";
			public const System.String PatientName = "#PatientName";
			public const System.String PatientID = "#PatientID";
			public const System.String StudyDescription = "#StudyDescription";
			public const System.String OldPatientName = "#OldPatientName";
			public const System.String OldPatientID = "#OldPatientID";
			public const System.String OldStudyDescription = "#OldStudyDescription";
			public const System.String StudyUid = "#StudyUid";
			public const System.String SeriesId = "#SeriesId";
			public const System.String OldStudyStatus = "#OldStudyStatus";
			public const System.String NewStudyStatus = "#NewStudyStatus";
			public const System.String DicomSource = "#DicomSource";
			public const System.String DicomDestination = "#DicomDestination";
			public const System.String ApplicationName = "#ApplicationName";
			public const System.String ApplicationVersion = "#ApplicationVersion";
			
			public new virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
		/// <summary>
		/// Action names kept as plain strings with no '#' prefix, so they serve as values rather
		/// than as extra keys.
		/// </summary>
		public class AuditActions: System.Object
		{
			public static readonly System.String Start = "Start";
			public static readonly System.String Exit = "Exit";
			public static readonly System.String Load = "Load";
			public static readonly System.String Print = "Print";
			public static readonly System.String ModifyReviewStatus = "ModifyReviewStatus";
			public static readonly System.String ModifyProtectedStatus = "ModifyProtectedStatus";
			public static readonly System.String Registration = "Registration";
			public static readonly System.String SecondaryCapture = "SecondaryCapture";
			public static readonly System.String PresentationState = "PresentationState";
			public static readonly System.String ReadWithoutView = "ReadWithoutView";
			public static readonly System.String DcTransfer = "DcTransfer";
			public static readonly System.String UndeliveredTransfer = "UndeliveredTransfer";
			public static readonly System.String Install = "Install";
			public static readonly System.String Uninstall = "Uninstall";
			public static readonly System.String Delete = "Delete";
			public static readonly System.String Update = "Update";
			
			public new virtual System.Object MemberwiseClone()
			{
				com.ms.vjsharp.lang.ObjectImpl.clone(this);
				return base.MemberwiseClone();
			}
			
			public override System.String ToString()
			{
				return com.ms.vjsharp.lang.ObjectImpl.jloToString(this);
			}
		}
	}
}
