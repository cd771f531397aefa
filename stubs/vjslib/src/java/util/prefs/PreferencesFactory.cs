// Stand-in for the J# runtime (vjslib): java.util.prefs.PreferencesFactory, the maker of the preference trees.
namespace java.util.prefs
{
    public interface PreferencesFactory
    {
        Preferences systemRoot();

        Preferences userRoot();
    }
}
