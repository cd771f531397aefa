#region

using java.util.prefs;
using lornevia.application.core;
using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.services.interactionmgr;
using lornevia.application.ui.splashscreen;
using lornevia.application.ui.utilities;
using lornevia.core;
using com.ms.vjsharp.cor;


#endregion

namespace lornevia.application.plugin
{
    [JavaFlags(32)]
    [JavaInterfaces("1;lornevia/application/core/interfaces/Backbone+Factory;")]
    public class BackboneFactory : Backbone.Factory
    {
        #region Private Members
        private Logger logger;

        private object owner;

        private string name;
        #endregion

        #region Constructors
        /// <summary>
        /// The logger is keyed to owner rather than to this factory, so its messages carry the
        /// owner's logger name.
        /// </summary>
        public BackboneFactory(object owner, string name)
        {
            logger = Log.getLogger(owner);

            this.owner = owner;
            this.name = name;
        }
        #endregion
    }
    // End BackboneFactory
}
