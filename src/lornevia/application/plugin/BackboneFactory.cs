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

        #region Interface Backbone.Factory
        /// <summary>
        /// Makes the singleton of an "@Application.*" identifier. An alias registered under the
        /// identifier names the class to make instead of the default; the application is the
        /// owner, the main window a page of the page maker titled with the name. Identifiers with
        /// neither alias nor default give null, which the backbone skips.
        /// </summary>
        public virtual object construct(string identifier)
        {
            object singleton = null;
            string className = ProductUtil.getClass(identifier, null);

            if (className != null)
            {
                singleton = java.lang.Class.forName(className).newInstance();
            }
            else if (identifier == "@Application.Application")
            {
                singleton = owner;
            }
            else if (identifier == "@Application.SplashScreen")
            {
                singleton = new SplashScreenSimple();
            }
            else if (identifier == "@Application.Preferences")
            {
                singleton = Preferences.userRoot();
            }
            else if (identifier == "@Application.Logger")
            {
                // The application's own logger (log4net), which the interceptor that the product's
                // loggers go through falls back on when the host has no logging service.
                singleton = lornevia.application.services.logger.Logger4n.getRootLoggerInstance();
            }
            else if (identifier == "@Application.InteractionManager")
            {
                singleton = new InteractionMgr(null);
            }
            else if (identifier == "@Application.ColourManager")
            {
                singleton = new lornevia.application.services.colourmgr.ColourMgr();
            }
            else if (identifier == "@Application.ConferenceManager")
            {
                singleton = new lornevia.application.services.conferencemgr.ConferenceMgr();
            }
            else if (identifier == "@Application.ShutdownManager")
            {
                singleton = new ShutdownManagerDialog();
            }
            else if (identifier == "@Application.PageMaker")
            {
                singleton = new PageMakerCLR();
            }
            else if (identifier == "@Application.MainWindow")
            {
                if (ContextBroker.isBound("@Application.PageMaker"))
                {
                    singleton = ((PageMaker) ContextBroker.bindToObject("@Application.PageMaker")).createPage(name);
                }
            }

            logger.debug("Constructed [" + identifier + "] as [" + (singleton == null ? "nothing" : singleton.GetType().FullName) + "].");
            return singleton;
        }
        #endregion
    }
    // End BackboneFactory
}
