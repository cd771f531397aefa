// Stand-in for the J# runtime (vjslib): java.io.File, an abstract path name over System.IO. As in Java, the path is
// normalised (one separator between names, none at the end but for the root); '/' and '\' both count as separators,
// so the paths the code builds with either work under Mono and Windows alike.
namespace java.io
{
    using System;

    public class File : Serializable
    {
        public static readonly char separatorChar = System.IO.Path.DirectorySeparatorChar;
        public static readonly string separator = separatorChar.ToString();

        private static readonly bool windows = separatorChar == '\\';
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly string path;

        public File(string pathname)
        {
            if (pathname == null)
            {
                throw new java.lang.NullPointerException();
            }
            path = normalize(pathname);
        }

        public File(string parent, string child)
        {
            if (child == null)
            {
                throw new java.lang.NullPointerException();
            }
            path = parent == null ? normalize(child) : resolve(normalize(parent), normalize(child));
        }

        public File(File parent, string child)
        {
            if (child == null)
            {
                throw new java.lang.NullPointerException();
            }
            path = parent == null ? normalize(child) : resolve(parent.path, normalize(child));
        }

        private static string normalize(string p)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(p.Length);
            int start = 0;
            if (windows && p.Length >= 2 && isSeparator(p[0]) && isSeparator(p[1]))
            {
                sb.Append(separatorChar).Append(separatorChar);
                start = 2;
            }
            bool lastSep = false;
            for (int i = start; i < p.Length; i++)
            {
                char c = p[i];
                if (isSeparator(c))
                {
                    if (!lastSep)
                    {
                        sb.Append(separatorChar);
                    }
                    lastSep = true;
                }
                else
                {
                    sb.Append(c);
                    lastSep = false;
                }
            }
            if (lastSep && sb.Length > prefixLength(sb.ToString()))
            {
                sb.Length--;
            }
            return sb.ToString();
        }

        private static bool isSeparator(char c)
        {
            // On Unix, Java treats only '/' as a separator and a backslash as an ordinary name
            // character; here both separate names on every platform.
            return c == '/' || c == '\\';
        }

        private static string resolve(string parent, string child)
        {
            if (parent.Length == 0)
            {
                return normalize(separator + child);
            }
            if (child.Length == 0)
            {
                return parent;
            }
            return normalize(parent + separator + child);
        }

        /// <summary>The length of the root part: "/" (1), "\\" of a UNC name (2), "C:" (2) or "C:\" (3).</summary>
        private static int prefixLength(string p)
        {
            if (!windows)
            {
                return p.Length > 0 && p[0] == '/' ? 1 : 0;
            }
            if (p.Length >= 2 && p[1] == ':' && char.IsLetter(p[0]))
            {
                return p.Length >= 3 && p[2] == '\\' ? 3 : 2;
            }
            if (p.StartsWith("\\\\"))
            {
                return 2;
            }
            return p.StartsWith("\\") ? 1 : 0;
        }

        public virtual string getName()
        {
            int index = path.LastIndexOf(separatorChar);
            int prefix = prefixLength(path);
            if (index < prefix)
            {
                return path.Substring(prefix);
            }
            return path.Substring(index + 1);
        }

        public virtual string getParent()
        {
            int index = path.LastIndexOf(separatorChar);
            int prefix = prefixLength(path);
            if (index < prefix)
            {
                if (prefix > 0 && path.Length > prefix)
                {
                    return path.Substring(0, prefix);
                }
                return null;
            }
            return path.Substring(0, index);
        }

        public virtual File getParentFile()
        {
            string p = getParent();
            return p == null ? null : new File(p);
        }

        public virtual string getPath()
        {
            return path;
        }

        public virtual bool isAbsolute()
        {
            int prefix = prefixLength(path);
            return windows ? (prefix == 3 || path.StartsWith("\\\\")) : prefix == 1;
        }

        public virtual string getAbsolutePath()
        {
            if (isAbsolute())
            {
                return path;
            }
            return resolve(normalize(Environment.CurrentDirectory), path);
        }

        public virtual string getCanonicalPath()
        {
            try
            {
                // Path.GetFullPath resolves "." and ".." from the text alone, so, unlike Java's
                // getCanonicalPath, this does not follow symbolic links.
                return normalize(System.IO.Path.GetFullPath(getAbsolutePath()));
            }
            catch (Exception e)
            {
                if (e is ArgumentException || e is NotSupportedException || e is System.IO.IOException
                    || e is System.Security.SecurityException)
                {
                    throw new IOException(e.Message, e);
                }
                throw;
            }
        }

        public virtual File getCanonicalFile()
        {
            return new File(getCanonicalPath());
        }

        public virtual bool exists()
        {
            return System.IO.File.Exists(path) || System.IO.Directory.Exists(path);
        }

        public virtual bool isFile()
        {
            return System.IO.File.Exists(path);
        }

        public virtual bool isDirectory()
        {
            return System.IO.Directory.Exists(path);
        }

        public virtual bool canRead()
        {
            // Java checks that the file can actually be read; this stub returns true for anything
            // that exists.
            return exists();
        }

        public virtual bool canWrite()
        {
            // Java checks real write access; here a directory always counts as writable, and a
            // file counts as writable only when its read-only attribute is clear.
            if (System.IO.Directory.Exists(path))
            {
                return true;
            }
            return System.IO.File.Exists(path)
                && (System.IO.File.GetAttributes(path) & System.IO.FileAttributes.ReadOnly) == 0;
        }

        public virtual bool setReadOnly()
        {
            try
            {
                if (!exists())
                {
                    return false;
                }
                System.IO.File.SetAttributes(path, System.IO.File.GetAttributes(path) | System.IO.FileAttributes.ReadOnly);
                return true;
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>The time of the last change in milliseconds since 1970 (UTC), or 0 when it doesn't exist.</summary>
        public virtual long lastModified()
        {
            if (!exists())
            {
                return 0L;
            }
            DateTime t = System.IO.Directory.Exists(path)
                ? System.IO.Directory.GetLastWriteTimeUtc(path)
                : System.IO.File.GetLastWriteTimeUtc(path);
            return (long)(t - epoch).TotalMilliseconds;
        }

        public virtual long length()
        {
            return System.IO.File.Exists(path) ? new System.IO.FileInfo(path).Length : 0L;
        }

        /// <summary>Deletes a file or an empty directory.</summary>
        public virtual bool delete()
        {
            try
            {
                if (System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.Delete(path, false);
                    return true;
                }
                if (System.IO.File.Exists(path))
                {
                    System.IO.File.Delete(path);
                    return true;
                }
                return false;
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>The names in this directory, or null when it isn't one.</summary>
        public virtual string[] list()
        {
            if (!System.IO.Directory.Exists(path))
            {
                return null;
            }
            try
            {
                string[] entries = System.IO.Directory.GetFileSystemEntries(path.Length == 0 ? "." : path);
                for (int i = 0; i < entries.Length; i++)
                {
                    entries[i] = System.IO.Path.GetFileName(entries[i]);
                }
                return entries;
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                return null;
            }
        }

        public virtual string[] list(FilenameFilter filter)
        {
            string[] names = list();
            if (names == null || filter == null)
            {
                return names;
            }
            System.Collections.Generic.List<string> accepted = new System.Collections.Generic.List<string>();
            foreach (string name in names)
            {
                if (filter.accept(this, name))
                {
                    accepted.Add(name);
                }
            }
            return accepted.ToArray();
        }

        public virtual File[] listFiles()
        {
            return toFiles(list());
        }

        public virtual File[] listFiles(FilenameFilter filter)
        {
            return toFiles(list(filter));
        }

        private File[] toFiles(string[] names)
        {
            if (names == null)
            {
                return null;
            }
            File[] files = new File[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                files[i] = new File(this, names[i]);
            }
            return files;
        }

        public virtual bool mkdir()
        {
            try
            {
                if (exists())
                {
                    return false;
                }
                string parent = getParent();
                if (parent != null && !System.IO.Directory.Exists(parent))
                {
                    return false;
                }
                System.IO.Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>Makes this directory and any missing parents; false when it exists already or can't be made.</summary>
        public virtual bool mkdirs()
        {
            try
            {
                if (exists())
                {
                    return false;
                }
                System.IO.Directory.CreateDirectory(path);
                return System.IO.Directory.Exists(path);
            }
            catch (Exception e)
            {
                if (!IOHelper.isIOFailure(e))
                {
                    throw;
                }
                return false;
            }
        }

        public virtual bool equals(object obj)
        {
            return Equals(obj);
        }

        public override bool Equals(object obj)
        {
            File other = obj as File;
            return other != null
                && string.Equals(path, other.path, windows ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        public override int GetHashCode()
        {
            // The hash comes from .NET's string hash rather than Java's String.hashCode, so the
            // number differs from Java's File.hashCode for the same path.
            return (windows ? path.ToLowerInvariant() : path).GetHashCode() ^ 1234321;
        }

        public override string ToString()
        {
            return path;
        }
    }
}
