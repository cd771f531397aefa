// Stand-in for the J# runtime (vjslib): java.lang.System: system properties (seeded from the .NET environment),
// currentTimeMillis, arraycopy with Java's exceptions, gc, load/loadLibrary.
namespace java.lang
{
    using global::System.IO;

    public sealed class System
    {
        private static java.util.Properties props = initProperties();

        public static readonly java.io.PrintStream @out = java.io.StreamOutputStream.console(false);
        public static readonly java.io.PrintStream err = java.io.StreamOutputStream.console(true);

        private System()
        {
        }

        private static java.util.Properties initProperties()
        {
            java.util.Properties p = new java.util.Properties();
            bool windows = Path.DirectorySeparatorChar == '\\';
            // These are the only properties set, while Java also defines others such as
            // java.class.path, for which getProperty returns null here.
            p.setProperty("java.version", "1.4");
            p.setProperty("java.vendor", "Microsoft Corp.");
            p.setProperty("java.home", Path.GetDirectoryName(typeof(object).Assembly.Location));
            p.setProperty("java.io.tmpdir", Path.GetTempPath());
            p.setProperty("os.name", windows ? "Windows" : global::System.Environment.OSVersion.Platform == global::System.PlatformID.MacOSX ? "Mac OS X" : "Linux");
            p.setProperty("os.version", global::System.Environment.OSVersion.Version.ToString());
            p.setProperty("os.arch", global::System.Environment.Is64BitProcess ? "amd64" : "x86");
            p.setProperty("user.name", global::System.Environment.UserName);
            p.setProperty("user.home", global::System.Environment.GetFolderPath(global::System.Environment.SpecialFolder.UserProfile));
            p.setProperty("user.dir", global::System.Environment.CurrentDirectory);
            p.setProperty("line.separator", global::System.Environment.NewLine);
            p.setProperty("file.separator", Path.DirectorySeparatorChar.ToString());
            p.setProperty("path.separator", Path.PathSeparator.ToString());
            p.setProperty("file.encoding", "Cp" + com.ms.vjsharp.lang.StringImpl.defaultEncoding().CodePage);
            return p;
        }

        public static string getProperty(string key)
        {
            checkKey(key);
            return props.getProperty(key);
        }

        public static string getProperty(string key, string def)
        {
            checkKey(key);
            return props.getProperty(key, def);
        }

        public static string setProperty(string key, string value)
        {
            checkKey(key);
            return (string)props.setProperty(key, value);
        }

        public static java.util.Properties getProperties()
        {
            return props;
        }

        /// <summary>Replaces the system properties; null restores the initial ones.</summary>
        public static void setProperties(java.util.Properties properties)
        {
            props = properties ?? initProperties();
        }

        private static void checkKey(string key)
        {
            if (key == null)
            {
                throw new NullPointerException("key can't be null");
            }
            if (key.Length == 0)
            {
                throw new IllegalArgumentException("key can't be empty");
            }
        }

        private static readonly global::System.DateTime epoch = new global::System.DateTime(1970, 1, 1, 0, 0, 0, global::System.DateTimeKind.Utc);

        public static long currentTimeMillis()
        {
            return (global::System.DateTime.UtcNow - epoch).Ticks / global::System.TimeSpan.TicksPerMillisecond;
        }

        /// <summary>Java's arraycopy: NullPointerException for a null array, ArrayStoreException for what isn't an array
        /// or doesn't fit, ArrayIndexOutOfBoundsException for a range outside either array; overlapping ranges copy
        /// as if through a temporary array.</summary>
        public static void arraycopy(object src, int srcPos, object dest, int destPos, int length)
        {
            if (src == null || dest == null)
            {
                throw new NullPointerException();
            }
            global::System.Array s = src as global::System.Array;
            global::System.Array d = dest as global::System.Array;
            if (s == null || d == null)
            {
                throw new ArrayStoreException("arraycopy: " + (s == null ? "source" : "destination") + " type is not an array");
            }
            global::System.Type st = s.GetType().GetElementType();
            global::System.Type dt = d.GetType().GetElementType();
            if ((st.IsPrimitive || dt.IsPrimitive) && st != dt && !sameSize(st, dt))
            {
                throw new ArrayStoreException("arraycopy: type mismatch");
            }
            if (srcPos < 0 || destPos < 0 || length < 0 || srcPos > s.Length - length || destPos > d.Length - length)
            {
                throw new ArrayIndexOutOfBoundsException("arraycopy: last source index " + ((long)srcPos + length)
                    + " out of bounds for length " + s.Length);
            }
            if (st == dt)
            {
                global::System.Array.Copy(s, srcPos, d, destPos, length);
                return;
            }
            if (st.IsPrimitive)
            {
                int size = global::System.Runtime.InteropServices.Marshal.SizeOf(st);
                global::System.Buffer.BlockCopy(s, srcPos * size, d, destPos * size, length * size);
                return;
            }
            if (src == dest && srcPos < destPos)
            {
                object[] temp = new object[length];
                global::System.Array.Copy(s, srcPos, temp, 0, length);
                s = temp;
                srcPos = 0;
            }
            for (int i = 0; i < length; i++)
            {
                object o = s.GetValue(srcPos + i);
                if (o != null && !dt.IsInstanceOfType(o))
                {
                    throw new ArrayStoreException("arraycopy: element type mismatch");
                }
                d.SetValue(o, destPos + i);
            }
        }

        /// <summary>sbyte and byte (and the other signed/unsigned pairs) are the same Java type in J#'s arrays.</summary>
        private static bool sameSize(global::System.Type a, global::System.Type b)
        {
            return a.IsPrimitive && b.IsPrimitive && a != typeof(bool) && b != typeof(bool) && a != typeof(char) && b != typeof(char)
                && a != typeof(float) && b != typeof(float) && a != typeof(double) && b != typeof(double)
                && global::System.Runtime.InteropServices.Marshal.SizeOf(a) == global::System.Runtime.InteropServices.Marshal.SizeOf(b);
        }

        public static void gc()
        {
            global::System.GC.Collect();
        }

        /// <summary>Checks that the native library file is there (the CLR loads it on its first call); a missing file
        /// is an UnsatisfiedLinkError.</summary>
        public static void load(string filename)
        {
            // Java's load rejects a relative path with UnsatisfiedLinkError and loads the library
            // at once, while this stub only checks that the file exists, relative paths included,
            // and loads nothing.
            if (!File.Exists(filename))
            {
                throw new UnsatisfiedLinkError("Can't load library: " + filename);
            }
        }

        /// <summary>Looks for the library (name.dll, or libname.so as the CLR finds it on Unix) beside the program, on
        /// the library path and in the system's library folders; UnsatisfiedLinkError when it is nowhere.</summary>
        public static void loadLibrary(string libname)
        {
            // Java searches only java.library.path and loads the library, but this stub ignores
            // that property, searches PATH, LD_LIBRARY_PATH and fixed Linux folders, and only
            // checks that a file is there.
            global::System.Collections.Generic.List<string> dirs = new global::System.Collections.Generic.List<string>();
            dirs.Add(global::System.AppDomain.CurrentDomain.BaseDirectory);
            foreach (string variable in new string[] { "PATH", "LD_LIBRARY_PATH" })
            {
                string value = global::System.Environment.GetEnvironmentVariable(variable);
                if (value != null)
                {
                    dirs.AddRange(value.Split(Path.PathSeparator));
                }
            }
            dirs.AddRange(new string[] { "/lib", "/usr/lib", "/usr/local/lib", "/usr/lib/x86_64-linux-gnu", "/lib/x86_64-linux-gnu" });
            foreach (string dir in dirs)
            {
                if (dir.Length == 0)
                {
                    continue;
                }
                // Java maps the name to one platform form (name.dll on Windows, libname.so on
                // Linux), but here all three spellings are accepted on any platform.
                foreach (string file in new string[] { libname + ".dll", "lib" + libname + ".so", libname + ".so" })
                {
                    if (File.Exists(Path.Combine(dir, file)))
                    {
                        return;
                    }
                }
            }
            throw new UnsatisfiedLinkError("no " + libname + " in java.library.path");
        }
    }
}
