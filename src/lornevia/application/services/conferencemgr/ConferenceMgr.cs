/*
 * Keeps a per-instance logger and an Appender, and has a handler that logs and closes a conference
 * process that has exited. ConferenceInfo is a read-only record of a conference's name, reference
 * file, thumbnail and comments.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using com.ms.vjsharp.cor;
using com.ms.vjsharp.lang;
using java.lang;
using java.util;
using joedk.util;

namespace lornevia.application.services.conferencemgr {

    /// <summary>
    /// Manages conferences and the processes started for them.
    /// </summary>
    public class ConferenceMgr {
        private Appender appender;
		private Logger logger;

        /// <summary>
        /// Creates an instance of the ConferenceMgr.
        /// </summary>
        public ConferenceMgr()
        {
            appender = new Appender();
			// The logger is obtained from Log with this manager instance as its source.
			this.logger = Log.getLogger(this);
        }

        /// <summary>
        /// Handles the exit of the conference application process.
        /// </summary>
        private void exitConference(Object sender, EventArgs arg)
        {
            // Has the EventHandler shape used for process exit notifications. sender must be the
            // exited Process, or the cast throws InvalidCastException.
            logger.info("Conference application exited");
            Process child = (Process) sender; 
            
            // Close frees the resources held by the Process component; the child has already
            // exited, so nothing is terminated here.
            child.Close();
        }
        /// <summary>
        /// Type which contains meta information about a conference.
        /// </summary>
        [JavaFlags(41)]
        public class ConferenceInfo {
            /// <summary>
            /// The fields are set only in the constructor and have getters but no setters, so an
            /// instance keeps the values it was built with.
            /// </summary>
            private String conferenceName;
            private String referenceFile;
            private Image thumbnailImage;
            private String comments;
		
            public ConferenceInfo(String confName, String refFile, Image thumbnailImg, String comments)
            {
                this.conferenceName = confName;
                this.referenceFile = refFile;
                this.thumbnailImage = thumbnailImg;
                this.comments = comments;
            }
		
            public virtual String getConferenceName()
            {
                return conferenceName;
            }
		
            public virtual String getReferenceFile()
            {
                return referenceFile;
            }
		
            public virtual Image getThumbnailImage()
            {
                return this.thumbnailImage;
            }
		
            public virtual String getComments()
            {
                return comments;
            }
            /**
            @throws java.lang.CloneNotSupportedException
            @java.lang.Override */
            [JavaThrownExceptions("1;java/lang/CloneNotSupportedException;")]
            [JavaFlags(4227077)]
            public virtual object MemberwiseClone()
            {
                ObjectImpl.clone(this);
                return base.MemberwiseClone();

            }
            /**
            @java.lang.Override */
            [JavaFlags(4227073)]
            public override String ToString()
            {
                return ObjectImpl.jloToString(this);

            }

        } // Type: ConferenceInfo

    }
}
