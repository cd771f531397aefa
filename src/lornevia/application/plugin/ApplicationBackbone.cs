/*
 * Builds the application's shared services at startup and publishes each one in the process-wide
 * ContextBroker under an "@Application.*" key. initialize asks a Backbone.Factory for each key in
 * a fixed order and skips keys that are already bound. Each new object goes through register,
 * which binds it, starts it when it is a Service, and asks every registered listener whether
 * startup may go on. The backbone itself can be published under "@Application.Backbone" with
 * setInstance and read back with getInstance. Listeners must be added before initialize runs if
 * they are to hear of the registrations it makes.
 */
#region

using System;

using java.lang;
using java.util;
using java.util.prefs;

using lornevia.application.core.exceptions;
using lornevia.application.core.interfaces;
using lornevia.application.core.utilities;
using lornevia.application.data;
using lornevia.application.services.conferencemgr;
using lornevia.application.services.interactionmgr;
using lornevia.application.ui.splashscreen;
using lornevia.application.ui.utilities;
using lornevia.core;

using com.ms.vjsharp.cor;
#endregion

namespace lornevia.application.plugin
{
    /// <summary>
    /// The class holds only a logger and the listener list, while every service lives in
    /// ContextBroker. Two instances initialized one after the other therefore share bindings, and
    /// the second skips every key the first filled.
    /// </summary>
    [JavaInterfaces("1;lornevia/application/core/interfaces/Backbone;")]
    public class ApplicationBackbone : Backbone
    {
        #region Private Members

        /// <summary>
        /// Created in the constructor, so it is never null when the initializers run.
        /// </summary>
        private Logger logger;

        /// <summary>
        /// Registered Backbone.Listener objects, kept in insertion order with no duplicates or
        /// nulls; register notifies them in that order.
        /// </summary>
        private List multicaster;

        #endregion

        #region Constructors

        /// <summary>
        /// Builds no services. The listener list starts empty, so register notifies nobody until
        /// addListener is called.
        /// </summary>
        public ApplicationBackbone()
        {
            // The logger has to exist before anything else runs, because every initializer and
            // register write their progress through it.
            logger = Log.getLogger(this);
            logger.info("Backbone instantiation started.");

            // An ArrayList keeps listeners in the order they were added, and register walks them
            // in that order.
            multicaster = new ArrayList();

            logger.info("Backbone instantiation completed.");
        }

        #endregion

        #region Public Methods

        public static void setInstance(Backbone instance)
        {
            // The logger is looked up by the interface name because this method is static and has
            // no instance to pass.
            Logger logger = Log.getLogger(Class.FromType(typeof(Backbone)).getName());

            // isBound is checked first so that bindToObject is only asked for a key that exists.
            // The comparison is by reference.
            if (ContextBroker.isBound("@Application.Backbone"))
                if (instance != ContextBroker.bindToObject("@Application.Backbone"))
                    logger.warning("Singleton instance had previously been registered.");

            logger.info("Registering instance as singleton.");
            // The binding happens whether or not the warning above fired; the warning never blocks
            // it.
            ContextBroker.supersede("@Application.Backbone", instance);
        }

        /// <summary>
        /// Returns null when nothing has been published under the key, so callers must check. The
        /// cast throws if an object of another type was bound there.
        /// </summary>
        public static Backbone getInstance()
        {
            // Stays null when the key is unbound, which becomes the result.
            Backbone instance = null;

            if (ContextBroker.isBound("@Application.Backbone"))
                instance = (Backbone) ContextBroker.bindToObject("@Application.Backbone");

            return instance;
        }

        #endregion

        #region Initialization Methods

        /// <summary>
        /// Every initializeX method follows the same rule. An entry already bound is left as it is
        /// and counts as success. A null from the factory is only a warning and also counts as
        /// success. The method returns false only when a listener rejects the new registration.
        /// </summary>
        private bool initializeSplashScreen(Backbone.Factory factory)
        {
            // Starts as true so that the "already bound" and "factory returned null" paths let
            // startup continue.
            bool succeed = true;

            logger.info("Initializing SplashScreen...");

            // Checking the key first lets a caller bind its own object before initialize. That
            // object is kept as it is: it is not started again and listeners are not told about
            // it, because register is never called for it.
            if (!ContextBroker.isBound("@Application.SplashScreen"))
            {
                // The cast throws if the factory returns some other type for this key, and that
                // exception ends initialize.
                SplashScreenBasic splashScreen = (SplashScreenBasic) factory.construct("@Application.SplashScreen");

                if (splashScreen != null)
                {
                    // The result of register becomes this method's result. The info line after it
                    // is logged even when a listener refused.
                    succeed = this.register("@Application.SplashScreen", splashScreen);
                    logger.info("SplashScreen constructed and registered.");
                }
                else
                {
                    logger.warning("No SplashScreen available.");
                }
            }
            else
            {
                logger.info("SplashScreen already registered.");
            }

            return succeed;
        }
        
        private bool initializePreferences(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing Preferences...");

            if (!ContextBroker.isBound("@Application.Preferences"))
            {
                // The factory must return a java.util.prefs.Preferences for this key, or the cast
                // throws and initialize stops.
                Preferences preferences = (Preferences) factory.construct("@Application.Preferences");

                if (preferences != null)
                {
                    succeed = this.register("@Application.Preferences", preferences);
                    logger.info("Preferences constructed and registered.");
                }
                else
                {
                    logger.warning("No Preferences available.");
                }
            }
            else
            {
                logger.info("Preferences already registered.");
            }

            return succeed;
        }
        
        private bool initializeLogger(Backbone.Factory factory)
        {
            bool succeed = true;
            
            logger.info("Initializing Logger...");
            
            if (!ContextBroker.isBound("@Application.Logger"))
            {
                // Named localLogger so it does not hide the logger field, which keeps logging this
                // backbone's progress. The constructed logger is only bound and is not used here.
                Logger localLogger = (Logger) factory.construct("@Application.Logger");

                if (localLogger != null)
                {
                    succeed = this.register("@Application.Logger", localLogger);
                    logger.info("Logger constructed and registered.");
                }
                else
                {
                    logger.warning("No Logger available.");
                }
            }
            else
            {
                logger.info("Logger already registered.");
            }

            return succeed;
        }

        private bool initializePageMaker(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing PageMaker...");

            if (!ContextBroker.isBound("@Application.PageMaker"))
            {
                // initialize builds PageMaker before MainWindow. The BackboneFactory in this
                // document only makes a main window when a PageMaker is already bound, so this
                // order matters.
                PageMaker pageMaker = (PageMaker) factory.construct("@Application.PageMaker");

                if (pageMaker != null)
                {
                    succeed = this.register("@Application.PageMaker", pageMaker);
                    logger.info("PageMaker constructed and registered.");
                }
                else
                {
                    logger.warning("No PageMaker available.");
                }
            }
            else
            {
                logger.info("PageMaker already registered.");
            }

            return succeed;
        }
        
        private bool initializeApplication(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing Application...");

            if (!ContextBroker.isBound("@Application.Application"))
            {
                // Application, Database, DICOM and Filming are taken as plain Object, so no cast
                // can fail for these four keys.
                Object application = factory.construct("@Application.Application");

                if (application != null)
                {
                    succeed = this.register("@Application.Application", application);
                    logger.info("Application constructed and registered.");
                }
                else
                {
                    logger.warning("No Application available.");
                }
            }
            else
            {
                logger.info("Application already registered.");
            }

            return succeed;
        }
        
        private bool initializeDatabase(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing Database...");

            if (!ContextBroker.isBound("@Application.Database"))
            {
                // Any non-null object is accepted for the database key.
                Object database = factory.construct("@Application.Database");

                if (database != null)
                {
                    succeed = this.register("@Application.Database", database);
                    logger.info("Database constructed and registered.");
                }
                else
                {
                    logger.warning("No Database available.");
                }
            }
            else
            {
                logger.info("Database already registered.");
            }

            return succeed;
        }
        
        private bool initializeDICOM(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing DICOM...");

            if (!ContextBroker.isBound("@Application.DICOM"))
            {
                // As with the database, nothing about the returned object's type is checked before
                // it is bound.
                Object dicom = factory.construct("@Application.DICOM");

                if (dicom != null)
                {
                    succeed = this.register("@Application.DICOM", dicom);
                    logger.info("DICOM constructed and registered.");
                }
                else
                {
                    logger.warning("No DICOM available.");
                }
            }
            else
            {
                logger.info("DICOM already registered.");
            }

            return succeed;
        }
        
        private bool initializeFilming(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing Filming...");

            if (!ContextBroker.isBound("@Application.Filming"))
            {
                // Filming is bound as whatever the factory returns, or skipped with a warning on
                // null.
                Object filming = factory.construct("@Application.Filming");

                if (filming != null)
                {
                    succeed = this.register("@Application.Filming", filming);
                    logger.info("Filming constructed and registered.");
                }
                else
                {
                    logger.warning("No Filming available.");
                }
            }
            else
            {
                logger.info("Filming already registered.");
            }

            return succeed;
        }
        
        private bool initializeDataBackbone(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing DataBackbone...");

            if (!ContextBroker.isBound("@Application.DataBackbone"))
            {
                // The key says DataBackbone, but the object must be a DataContext, or the cast
                // throws.
                DataContext dataBackbone = (DataContext) factory.construct("@Application.DataBackbone");

                if (dataBackbone != null)
                {
                    succeed = this.register("@Application.DataBackbone", dataBackbone);
                    logger.info("DataBackbone constructed and registered.");
                }
                else
                {
                    logger.warning("No DataBackbone available.");
                }
            }
            else
            {
                logger.info("DataBackbone already registered.");
            }

            return succeed;
        }
        
        private bool initializeWorkflow(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing Workflow...");

            if (!ContextBroker.isBound("@Application.Workflow"))
            {
                // The factory must return a Workflow for this key, or the cast throws; Workflow is
                // the last step initialize runs.
                Workflow workflow = (Workflow) factory.construct("@Application.Workflow");

                if (workflow != null)
                {
                    succeed = this.register("@Application.Workflow", workflow);
                    logger.info("Workflow constructed and registered.");
                }
                else
                {
                    logger.warning("No Workflow available.");
                }
            }
            else
            {
                logger.info("Workflow already registered.");
            }

            return succeed;
        }

        private bool initializeLicenseManager(Backbone.Factory factory)
        {
            // _this refers to this same object, so the method behaves like the other initializers.
            ApplicationBackbone _this = this;
            bool succeed = true;

            logger.info("Initializing LicenseManager...");

            if (!ContextBroker.isBound("@Application.LicenseManager"))
            {
                // A returned object that is not a LicenseManager makes the cast throw and stops
                // initialize.
                LicenseManager licenseManager = (LicenseManager) factory.construct("@Application.LicenseManager");

                if (licenseManager != null)
                {
                    succeed = _this.register("@Application.LicenseManager", licenseManager);
                    logger.info("LicenseManager constructed and registered.");
                }
                else
                {
                    logger.warning("No LicenseManager available.");
                }
            }
            else
            {
                logger.info("LicenseManager already registered.");
            }

            return succeed;
        }

        private bool initializeShutdownManager(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing ShutdownManager...");

            if (!ContextBroker.isBound("@Application.ShutdownManager"))
            {
                // A ShutdownManager that is also a Service is started inside register, before the
                // listeners are told.
                ShutdownManager shutdownManager = (ShutdownManager) factory.construct("@Application.ShutdownManager");

                if (shutdownManager != null)
                {
                    succeed = this.register("@Application.ShutdownManager", shutdownManager);
                    logger.info("ShutdownManager constructed and registered.");
                }
                else
                {
                    logger.warning("No ShutdownManager available.");
                }
            }
            else
            {
                logger.info("ShutdownManager already registered.");
            }

            return succeed;
        }
        
        private bool initializeInteractionManager(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing InteractionManager...");

            if (!ContextBroker.isBound("@Application.InteractionManager"))
            {
                // The key is InteractionManager, but the type cast to is InteractionMgr.
                InteractionMgr interactionManager = (InteractionMgr) factory.construct("@Application.InteractionManager");

                if (interactionManager != null)
                {
                    succeed = this.register("@Application.InteractionManager", interactionManager);
                    logger.info("InteractionManager constructed and registered.");
                }
                else
                {
                    logger.warning("No InteractionManager available.");
                }
            }
            else
            {
                logger.info("InteractionManager already registered.");
            }

            return succeed;
        }
        
        private bool initializeColourManager(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing ColourManager...");

            if (!ContextBroker.isBound("@Application.ColourManager"))
            {
                // The returned object must be a ColourManager, or the cast throws.
                ColourManager colourManager = (ColourManager) factory.construct("@Application.ColourManager");

                if (colourManager != null)
                {
                    succeed = this.register("@Application.ColourManager", colourManager);
                    logger.info("ColourManager constructed and registered.");
                }
                else
                {
                    logger.warning("No ColourManager available.");
                }
            }
            else
            {
                logger.info("ColourManager already registered.");
            }

            return succeed;
        }
        
        private bool initializeMainWindow(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing MainWindow...");

            if (!ContextBroker.isBound("@Application.MainWindow"))
            {
                // With the BackboneFactory in this document, an unbound PageMaker makes this null,
                // which only logs a warning.
                MainWindow mainWindow = (MainWindow) factory.construct("@Application.MainWindow");

                if (mainWindow != null)
                {
                    succeed = this.register("@Application.MainWindow", mainWindow);
                    logger.info("MainWindow constructed and registered.");
                }
                else
                {
                    logger.warning("No MainWindow available.");
                }
            }
            else
            {
                logger.info("MainWindow already registered.");
            }

            return succeed;
        }
        
        private bool initializeConferenceManager(Backbone.Factory factory)
        {
            bool succeed = true;

            logger.info("Initializing ConferenceManager...");

            if (!ContextBroker.isBound("@Application.ConferenceManager"))
            {
                // The key is ConferenceManager, and the cast is to ConferenceMgr.
                ConferenceMgr conferenceManager = (ConferenceMgr) factory.construct("@Application.ConferenceManager");

                if (conferenceManager != null)
                {
                    succeed = this.register("@Application.ConferenceManager", conferenceManager);
                    logger.info("ConferenceManager constructed and registered.");
                }
                else
                {
                    logger.warning("No ConferenceManager available.");
                }
            }
            else
            {
                logger.info("ConferenceManager already registered.");
            }

            return succeed;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Binds the instance, starts it if it is a Service, then tells every listener. The binding
        /// and the start have already happened before any listener can refuse, so a rejected entry
        /// stays registered and running.
        /// </summary>
        private bool register(String singleton, Object instance)
        {
            // Starts as true, so a registration with no listeners, or with only approving ones,
            // succeeds.
            bool succeed = true;

            // The initializers call register only after isBound returned false, so this binds a
            // key that was empty.
            ContextBroker.supersede(singleton, instance);

            // The service is started before the listeners hear of it, so a listener always sees a
            // running service.
            if (instance is Service) ((Service) instance).start();

            // Listeners are called in the order they were added.
            java.util.Iterator iter = multicaster.iterator();
            while (iter.hasNext())
            {
                // Every listener is told even after one has refused; only the first refusal is
                // logged. With no listeners the result is always true.
                if (!((Backbone.Listener) iter.next()).occurred(singleton))
                {
                    // The flag makes the abort warning appear once per registration, however many
                    // listeners refuse.
                    if (succeed)
                    {
                        logger.warning("Backbone initialization aborting...");
                        succeed = false;
                    }
                }
            }

            // False here makes initialize return before building any later service.
            return succeed;
        }

        #endregion

        #region Interface Backbone

        #region Methods

        /// <summary>
        /// A null listener or one already in the list is ignored, so each listener is notified at
        /// most once per registration.
        /// </summary>
        public virtual void addListener(Backbone.Listener listener)
        {
            // Ignoring null keeps register's cast and call from failing on an empty entry.
            if (listener != null)
            {
                // contains compares with equals, so an equal listener counts as already added.
                if (multicaster.contains(listener) == false)
                {
                    // Appending here makes this listener the last one called in register.
                    multicaster.add(listener);
                }
            }
        }

        /// <summary>
        /// A null listener or one not in the list is ignored.
        /// </summary>
        public virtual void removeListener(Backbone.Listener listener)
        {
            // A null argument does nothing.
            if (listener != null)
            {
                // Removing a listener that was never added does nothing.
                if (multicaster.contains(listener) == true)
                {
                    // Because addListener refuses duplicates, this removes the only matching
                    // entry.
                    multicaster.remove(listener);
                }
            }
        }

        /// <summary>
        /// A null provider throws. The factory it returns goes through the same null check in the
        /// overload below.
        /// </summary>
        public virtual void initialize(Backbone.FactoryProvider provider)
        {
            // The check runs before getFactory, so a null provider fails before any service is
            // built.
            if (provider == null)
            {
                throw new AppIllegalArgumentException("Must specify a provider.");
            }

            // If the provider returns a null factory, the overload below throws.
            initialize(provider.getFactory());
        }

        /// <summary>
        /// Runs the steps in a fixed order and returns at the first step a listener rejects; later
        /// services are not built. Application comes first and Workflow last. Reordering the steps
        /// changes what listeners see as already bound when each notification arrives.
        /// </summary>
        public virtual void initialize(Backbone.Factory factory)
        {

            // A null factory throws before anything is logged or bound.
            if (factory == null)
            {
                throw new AppIllegalArgumentException("Must specify a factory.");
            }

            // Each initializer logs its own start. This line marks the start of the whole run.
            logger.info("Initializing Application Backbone.");

            // Nothing is rolled back on an early return: services registered in earlier steps stay
            // bound and started.
            if (!this.initializeApplication(factory))
                return;

            // SplashScreen comes right after Application, so it is bound before the remaining
            // services are built.
            if (!this.initializeSplashScreen(factory))
                return;

            // Preferences are bound before Logger and every later service.
            if (!this.initializePreferences(factory))
                return;

            // The logger service is bound only at this fourth step, so the three objects built
            // before it cannot find it in ContextBroker while the factory makes them.
            if (!this.initializeLogger(factory))
                return;

            // Database, DICOM and Filming follow in that order and are all bound before
            // DataBackbone.
            if (!this.initializeDatabase(factory))
                return;

            if (!this.initializeDICOM(factory))
                return;

            if (!this.initializeFilming(factory))
                return;

            // DataBackbone comes after the three data services above it.
            if (!this.initializeDataBackbone(factory))
                return;

            // The managers follow: interaction, colour, conference, license, then shutdown.
            if (!this.initializeInteractionManager(factory))
                return;

            if (!this.initializeColourManager(factory))
                return;

            if (!this.initializeConferenceManager(factory))
                return;

            // LicenseManager is built after the conference manager and before the shutdown
            // manager.
            if (!this.initializeLicenseManager(factory))
                return;

            if (!this.initializeShutdownManager(factory))
                return;

            // PageMaker has to come before MainWindow, because the BackboneFactory in this
            // document makes the main window from the bound page maker.
            if (!this.initializePageMaker(factory))
                return;

            // MainWindow is the second-to-last step, so every service except Workflow is already
            // bound when it is built.
            if (!this.initializeMainWindow(factory))
                return;

            // Workflow is last. Its result only decides an early return, and the method ends here
            // anyway.
            if (!this.initializeWorkflow(factory))
                return;
        }

        #endregion

        #endregion

    }
}
