// Stand-in for the Windows Script Host shortcut (IWshRuntimeLibrary.IWshShortcut of wshom.ocx): Save() writes the
// shortcut to its path as a freedesktop desktop entry (Type=Application) naming the target, its arguments, icon,
// description and working directory.
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string Arguments { get; set; }
        string IconLocation { get; set; }
        string Description { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    internal class WshShortcut : IWshShortcut
    {
        private readonly string path;

        public WshShortcut(string path)
        {
            this.path = path;
            TargetPath = "";
            Arguments = "";
            IconLocation = "";
            Description = "";
            WorkingDirectory = "";
        }

        public string FullName { get { return path; } }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Writes (or overwrites) the shortcut file; its folder must exist, as for the shell.
        /// </summary>
        public void Save()
        {
            StringBuilder entry = new StringBuilder();
            entry.Append("[Desktop Entry]\n");
            entry.Append("Type=Application\n");
            entry.Append("Name=").Append(Path.GetFileNameWithoutExtension(path)).Append('\n');
            entry.Append("Comment=").Append(Description).Append('\n');
            entry.Append("Exec=").Append(Quote(TargetPath)).Append(Arguments.Length > 0 ? " " + Arguments : "").Append('\n');
            entry.Append("Path=").Append(WorkingDirectory).Append('\n');
            entry.Append("Icon=").Append(IconLocation).Append('\n');
            File.WriteAllText(path, entry.ToString());
        }

        private static string Quote(string value)
        {
            return value.IndexOf(' ') >= 0 ? "\"" + value.Replace("\"", "\\\"") + "\"" : value;
        }
    }
}
