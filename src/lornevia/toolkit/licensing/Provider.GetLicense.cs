namespace lornevia.toolkit.licensing {

    using java.lang.@ref;
    using java.util;

    public partial class Provider {
        /// <summary>
        /// Grants the feature at the given version. A license of this provider that is still
        /// valid for the same feature and version is shared (its use count goes up); otherwise a
        /// new license is authorized by the native provider. Returns null when the provider
        /// refuses the feature. The caller releases the returned license when done.
        /// </summary>
        public virtual License getLicense(string feature, int major, int minor) {
            for (Iterator it = licences.iterator(); it.hasNext();) {
                License l = (License) ((WeakReference) it.next()).get();
                if (l != null && l.provider() == this && l.equals(feature, major, minor)) {
                    return l.obtain();
                }
            }
            License license = new License(this, feature, major, minor);
            if (!license.valid()) {
                return null;
            }
            licences.add(new WeakReference(license));
            // The heartbeat keeps the granted licenses alive with the licence manager.
            dn.start();
            return license.obtain();
        }
    }
}
