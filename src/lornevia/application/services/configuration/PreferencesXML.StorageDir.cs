namespace lornevia.application.services.configuration
{
   public partial class PreferencesXML
   {
        /// <summary>
        /// The preference files lie in the application's data folder, in the folder that
        /// getPreferencesDir names.
        /// </summary>
        private const string STORAGE_DIR = "data/";

        /// <summary> The folder of the preference files under STORAGE_DIR: the configuration folder. </summary>
        private static string getPreferencesDir()
        {
            return "config";
        }
   }
}
