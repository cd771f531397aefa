/*
 * Resolves the program's standard folders and turns relative or ${...}-templated paths into
 * absolute paths with forward slashes. Each folder getter reads a preference stored under Root and
 * falls back to a LocatorHelper default. The result is made absolute with java.io.File and then
 * normalized by formatPath. getAbsolutePath first expands ${name} references through expand, which
 * reads preferences or a supplied Properties set. It then either keeps a resource reference as is
 * or anchors a relative path at getApplicationPath.
 */
using System;
using System.Collections;
using System.IO;

using lornevia.util;

using com.ms.vjsharp.lang;

namespace lornevia.application.core.utilities
{
	public class Locator
    {
        ///
        /// An enumeration of standard known folders.
        ///
        public sealed class KnownFolder
        {
            /// <summary>
            /// These values are the same preference keys the getters below read, so a preference
            /// set under one of these names overrides that folder.
            /// </summary>
            public const System.String ApplicationPath = "ApplicationPath";
            public const System.String ApplicationDataPath = "ApplicationDataPath";
            public const System.String CommonProgramPath = "CommonProgramPath";
            public const System.String CommonDataPath = "CommonDataPath";
            public const System.String LogPath = "LogPath";
            /// the license
            public const System.String LicenseLocation = "licenselocation";
        }

        public const System.String APP_PATH_PREFERENCE = "ApplicationPath";

        public static System.String getCommonProgramPath()
        {
            System.String path = Preference.getString(java.lang.Class.FromType(typeof(Root)), "CommonProgramPath",
                lornevia.application.core.utilities.LocatorHelper.getCommonProgramPath());
            return formatPath((new java.io.File(path).getAbsolutePath()));
        }

        public static System.String getCommonDataPath()
        {
            System.String path = Preference.getString(java.lang.Class.FromType(typeof(Root)), "CommonDataPath",
                lornevia.application.core.utilities.LocatorHelper.getCommonDataPath());
            return formatPath((new java.io.File(path).getAbsolutePath()));
        }

        public static System.String getApplicationPath()
        {
            System.String path = Preference.getString(java.lang.Class.FromType(typeof(Root)), APP_PATH_PREFERENCE,
                lornevia.application.core.utilities.LocatorHelper.getBasePath());
            return formatPath((new java.io.File(path).getAbsolutePath()));
        }

        public static System.String getApplicationDataPath()
        {
            // The default is the application base path plus "/data". If the base path already ends
            // in a slash, formatPath later folds the doubled "//" back to "/".
            System.String path = Preference.getString(java.lang.Class.FromType(typeof(Root)), "ApplicationDataPath",
                lornevia.application.core.utilities.LocatorHelper.getBasePath() + 
                System.String.Concat("/data"));
            return formatPath((new java.io.File(path).getAbsolutePath()));
        }


        public static System.String getAbsolutePath(System.String relativePath)
        {

            System.String resolvedPath = "";
            // Templates are expanded before the resource and absolute checks, so a value such as
            // "${CommonDataPath}/x" becomes an absolute path before it is tested.
            relativePath = expand(relativePath);
            if (lornevia.application.core.utilities.ResourceHandler.isResource(relativePath))
            {
                resolvedPath = relativePath;
            }
            else
            {
                java.io.File file = new java.io.File(relativePath);
                if (file.isAbsolute())
                {
                    resolvedPath = file.getAbsolutePath();
                }
                else
                {
                    // A relative path is anchored at the application folder, for example
                    // "conf/a.xml" becomes "<application path>/conf/a.xml".
                    file = new java.io.File(
                        getApplicationPath() + System.String.Concat("/") + relativePath);
                    resolvedPath = file.getAbsolutePath();
                }
            }
            return formatPath((resolvedPath));
        }

        ///
        /// format the path
        ///
        public static System.String formatPath(System.String path)
        {
            // Backslashes become forward slashes first, so the later "//" and "/./" replacements
            // also work on Windows paths.
            System.String s1 = StringImpl.replace(path, '\\', '/');
            // A leading "//" (a UNC path) gets one extra "/" before "//" is replaced with "/". For
            // example, "\\srv\share\" becomes "//srv/share/" and then, once the trailing slash is
            // removed, "//srv/share".
            System.String s2 = ((!StringImpl.startsWith(s1, "//")) ? "" : "/") + 
                lornevia.application.core.utilities.StringUtil.replace(s1, "//", "/");
            System.String s3 = lornevia.application.core.utilities.StringUtil.replace(s2, "/./", "/");
            System.String s4 = s3;
            // A trailing "/." is cut off, so "C:/a/b/." becomes "C:/a/b".
            if (StringImpl.endsWith(s4, "/."))
            {
                s4 = StringImpl.substring(s3, 0, StringImpl.length(s3) - 2);
            }
            System.String s5 = s4;
            // Every trailing slash is removed, so a path that is only "/" becomes the empty
            // string.
            while (StringImpl.endsWith(s5, "/"))
            {
                s5 = StringImpl.substring(s5, 0, StringImpl.length(s5) - 1);
            }
            return s5;
        }

        ///
        /// Expands ${...} references from the preferences.
        ///
        public static System.String expand(System.String path)
        {
            return expand(path, null);
        }

        public static System.String expand(System.String path, java.util.Properties props)
        {
            // The list holds the keys that are being expanded right now. It is seeded with "root",
            // which is the key of the outermost call.
            return expand(new System.Collections.ArrayList(), "root", path, props);
        }

        private static System.String expand(System.Collections.ArrayList path, System.String key, System.String value,
            java.util.Properties props)
        {
            // Adding the key before any substitution lets a nested reference back to it be
            // detected. This stops a cycle such as a=${b}, b=${a} from recursing without end.
            path.Add(key);
            System.Text.StringBuilder buf = new System.Text.StringBuilder();
            while (true)
            {
                int pos = StringImpl.indexOf(value, "${");
                if (pos < 0)
                {
                    buf.Append(value);
                    break;
                }

                // If "${" is not followed by a closing "}", the rest of the text is copied
                // unchanged.
                int end = StringImpl.indexOf(value, '}', pos + 2);
                if (end < 0)
                {
                    buf.Append(value);
                    break;
                }

                System.String sub = StringImpl.substring(value, pos + 2, end);

                // If the reference is already on the current chain, the literal "${name}" and the
                // text before it are kept unexpanded, and scanning continues after the brace.
                if (path.Contains(sub))
                {
                    buf.Append(StringImpl.substring(value, 0, end + 1));
                    value = StringImpl.substring(value, end + 1);
                }
                else
                {
                    buf.Append(StringImpl.substring(value, 0, pos));
                    System.String replacement = null;
                    // Without a Properties set, the reference is looked up as a preference of
                    // Root. With a set, the lookup key is the preference path that Preference.path
                    // builds for Root and the name.
                    if (props == null)
                    {
                        replacement = ((System.Object)lornevia.util.Preference.getString(java.lang.Class.FromType(typeof(Root)), sub,
                            null)) as System.String;
                    }
                    else
                    {
                        replacement = props.getProperty(lornevia.util.Preference.path(java.lang.Class.FromType(typeof(Root)), sub));
                    }

                    // The replacement text is expanded recursively under its own name. For
                    // example, if ApplicationPath is "C:/app", then "${ApplicationPath}/logs"
                    // becomes "C:/app/logs".
                    if (replacement != null)
                    {
                        buf.Append(expand(path, sub, replacement, props));
                    }
                    // An undefined reference is dropped: "${missing}/x" becomes "/x".
                    value = StringImpl.substring(value, end + 1);
                }
            }
            // The key is removed on the way out, so sibling references to the same name further
            // along the string can still be expanded.
            path.Remove(key);
            return buf.ToString();
        }

        private const System.String prefix = "${";
        private static readonly int prefixSize = StringImpl.length(prefix);
        private const char suffix = '}';
        private const int suffixSize = 1;
    }
}
