using java.util.prefs;

namespace lornevia.application.services.configuration 
{
    /// <summary>
    /// This class provides an implementation of the {@link java.util.prefs.PreferencesFactory}
    /// which returns a new implementation of {@link java.util.prefs.Preferences} as implemented by
    /// {@link PreferencesXML}.
    /// <para>
    /// This class has been implemented to allow the use of the java preferences
    /// API and still utilize the lorneVia meta-language preferences file but at the same
    /// time it does not break the standards API by adding custom methods to it. 
    /// </para>
    /// <para>
    /// The class is instantiated by the java platform via the definition of a system-wide
    /// property which contains the class name to instantiate. 
    /// </para>
    /// </summary>
    public class PreferencesFactoryXML : PreferencesFactory
    {
        /// <summary>
        /// This implementation of the systemRoot() method gets a reference to the
        /// system root node stored in PreferencesXML.systemRootNode and returns it.
        /// </summary>
        /// <returns>
        /// A java.util.prefs.Preferences Preferences instance for the system root node.
        /// </returns>
        public virtual Preferences systemRoot()
        {
            // Returns the node already held in PreferencesXML, so every call gives back the same
            // shared instance; it is null if PreferencesXML has not set it yet.
            return PreferencesXML.systemRootNode;
        }
		
		
        /// <summary>
        /// This implementation of the userRoot() method gets a reference to the
        /// default user node stored in PreferencesXML.userRootNode and returns it.
        /// </summary>
        /// <returns>
        /// A java.util.prefs.Preferences Preferences instance for the user root node.
        /// </returns>
        public virtual Preferences userRoot()
        {
            // Returns the same shared user root on every call, not a node per OS user; no copy or
            // new node is made here.
            return PreferencesXML.userRootNode;
        }


    }
}
