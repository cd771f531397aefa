// Stand-in for the Windows Script Host shell (IWshRuntimeLibrary.WshShell / WshShellClass / IWshShell3 of
// wshom.ocx): shortcut creation and the special folders that ShortcutInstaller asks for.
using System;
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShell3
    {
        /// <summary>A shortcut object for the path; nothing is written until its Save().</summary>
        object CreateShortcut(string PathLink);

        IWshCollection SpecialFolders { get; }
    }

    public interface WshShell : IWshShell3
    {
    }

    public class WshShellClass : WshShell
    {
        public virtual object CreateShortcut(string PathLink)
        {
            return new WshShortcut(PathLink);
        }

        public virtual IWshCollection SpecialFolders
        {
            get { return new SpecialFolderCollection(); }
        }
    }

    public interface IWshCollection
    {
        object Item(ref object Index);
    }

    /// <summary>
    /// The all-users folders ("AllUsersDesktop", "AllUsersPrograms", ...) and the current user's
    /// ("Desktop", "Programs", ...) by their shell names; a name the platform has no folder for
    /// throws, as the shell does for an unknown one.
    /// </summary>
    internal class SpecialFolderCollection : IWshCollection
    {
        public object Item(ref object Index)
        {
            string name = Convert.ToString(Index);
            Environment.SpecialFolder folder;
            switch (name)
            {
                case "AllUsersDesktop": folder = Environment.SpecialFolder.CommonDesktopDirectory; break;
                case "AllUsersPrograms": folder = Environment.SpecialFolder.CommonPrograms; break;
                case "AllUsersStartMenu": folder = Environment.SpecialFolder.CommonStartMenu; break;
                case "Desktop": folder = Environment.SpecialFolder.DesktopDirectory; break;
                case "Programs": folder = Environment.SpecialFolder.Programs; break;
                case "StartMenu": folder = Environment.SpecialFolder.StartMenu; break;
                default: throw new ArgumentException("Unknown special folder [" + name + "].");
            }
            string path = Environment.GetFolderPath(folder);
            if (string.IsNullOrEmpty(path))
            {
                throw new IOException("No folder for [" + name + "] on this platform.");
            }
            return path;
        }
    }
}
