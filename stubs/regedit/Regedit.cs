// Stand-in for Windows' regedit.exe: "/e file key" exports a key (with its values and subkeys) of the registry that
// Mono keeps to a .reg file (REGEDIT5 text), and "/s file" imports such a file back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Microsoft.Win32;

static class Regedit
{
    const string Header = "Windows Registry Editor Version 5.00";

    static int Main(string[] args)
    {
        try
        {
            // Only an export of a named key is handled: Windows' regedit given "/e file" with no
            // key exports the whole registry, but this stub falls through to the usage text and
            // returns 1.
            if (args.Length >= 3 && args[0].Equals("/e", StringComparison.OrdinalIgnoreCase))
            {
                return Export(args[1], args[2]);
            }
            if (args.Length >= 2 && args[0].Equals("/s", StringComparison.OrdinalIgnoreCase))
            {
                Import(args[1]);
                return 0;
            }
            // Any other argument form ends here, including a bare file name, which Windows'
            // regedit would import after asking for confirmation.
            Console.Error.WriteLine("Usage: regedit /e <file.reg> <key> | regedit /s <file.reg>");
            return 1;
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("regedit: " + e.Message);
            return 1;
        }
    }

    static RegistryKey Root(string path, out string subPath)
    {
        int slash = path.IndexOf('\\');
        string hive = slash < 0 ? path : path.Substring(0, slash);
        subPath = slash < 0 ? "" : path.Substring(slash + 1);
        switch (hive.ToUpperInvariant())
        {
            case "HKEY_CURRENT_USER": case "HKCU": return Registry.CurrentUser;
            case "HKEY_LOCAL_MACHINE": case "HKLM": return Registry.LocalMachine;
            case "HKEY_CLASSES_ROOT": case "HKCR": return Registry.ClassesRoot;
            case "HKEY_USERS": case "HKU": return Registry.Users;
            case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
        }
        throw new ArgumentException("Unknown registry hive: " + hive);
    }

    static int Export(string file, string keyPath)
    {
        string sub;
        RegistryKey root = Root(keyPath, out sub);
        using (RegistryKey key = sub.Length == 0 ? root : root.OpenSubKey(sub))
        {
            if (key == null)
            {
                Console.Error.WriteLine("regedit: key not found: " + keyPath);
                return 1;
            }
            StringBuilder text = new StringBuilder(Header + "\r\n");
            Write(text, key, keyPath);
            File.WriteAllText(file, text.ToString(), Encoding.Unicode);
        }
        return 0;
    }

    static void Write(StringBuilder text, RegistryKey key, string path)
    {
        text.Append("\r\n[").Append(path).Append("]\r\n");
        foreach (string name in key.GetValueNames())
        {
            text.Append(name.Length == 0 ? "@" : Quote(name)).Append('=');
            object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
            switch (key.GetValueKind(name))
            {
                case RegistryValueKind.DWord:
                    text.Append("dword:").Append(((int)value).ToString("x8"));
                    break;
                case RegistryValueKind.QWord:
                    text.Append(Hex("hex(b):", BitConverter.GetBytes((long)value)));
                    break;
                case RegistryValueKind.Binary:
                    text.Append(Hex("hex:", (byte[])value));
                    break;
                case RegistryValueKind.MultiString:
                    text.Append(Hex("hex(7):", Encoding.Unicode.GetBytes(string.Join("\0", (string[])value) + "\0\0")));
                    break;
                case RegistryValueKind.ExpandString:
                    text.Append(Hex("hex(2):", Encoding.Unicode.GetBytes((string)value + "\0")));
                    break;
                // Kinds not listed above, such as a value of kind None, are written as a quoted
                // string of Convert.ToString's text, whereas Windows' regedit writes them as
                // hex(n): bytes with the kind's number.
                default:
                    text.Append(Quote(Convert.ToString(value, CultureInfo.InvariantCulture)));
                    break;
            }
            text.Append("\r\n");
        }
        foreach (string name in key.GetSubKeyNames())
        {
            using (RegistryKey child = key.OpenSubKey(name))
            {
                Write(text, child, path + "\\" + name);
            }
        }
    }

    static string Quote(string s)
    {
        return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }

    static string Hex(string prefix, byte[] bytes)
    {
        string[] parts = new string[bytes.Length];
        for (int i = 0; i < bytes.Length; i++)
        {
            parts[i] = bytes[i].ToString("x2");
        }
        // The whole list stays on one line, whereas Windows' regedit wraps long hex lists over
        // several lines ending in a backslash (Import joins such lines back together).
        return prefix + string.Join(",", parts);
    }

    static void Import(string file)
    {
        RegistryKey key = null;
        List<string> lines = new List<string>();
        string pending = null;
        foreach (string raw in File.ReadAllLines(file))
        {
            string line = pending == null ? raw.TrimEnd() : pending + raw.Trim();
            pending = null;
            if (line.EndsWith("\\") && !line.StartsWith("["))
            {
                pending = line.Substring(0, line.Length - 1);
                continue;
            }
            lines.Add(line);
        }
        foreach (string line in lines)
        {
            if (line.Length == 0 || line == Header || line.StartsWith(";"))
            {
                continue;
            }
            if (line.StartsWith("["))
            {
                if (key != null)
                {
                    key.Close();
                    key = null;
                }
                string path = line.Substring(1, line.LastIndexOf(']') - 1);
                string sub;
                if (path.StartsWith("-"))
                {
                    RegistryKey root = Root(path.Substring(1), out sub);
                    root.DeleteSubKeyTree(sub, false);
                }
                else
                {
                    RegistryKey root = Root(path, out sub);
                    key = sub.Length == 0 ? root : root.CreateSubKey(sub);
                }
                continue;
            }
            if (key == null)
            {
                continue;
            }
            string name;
            int at = ParseName(line, out name);
            string data = line.Substring(at + 1);
            if (data == "-")
            {
                key.DeleteValue(name, false);
            }
            else if (data.StartsWith("\""))
            {
                key.SetValue(name, Unquote(data), RegistryValueKind.String);
            }
            else if (data.StartsWith("dword:"))
            {
                key.SetValue(name, unchecked((int)uint.Parse(data.Substring(6), NumberStyles.HexNumber)), RegistryValueKind.DWord);
            }
            else if (data.StartsWith("hex"))
            {
                int colon = data.IndexOf(':');
                string kind = data.Substring(0, colon);
                byte[] bytes = Bytes(data.Substring(colon + 1));
                switch (kind)
                {
                    case "hex(b)":
                        key.SetValue(name, BitConverter.ToInt64(bytes, 0), RegistryValueKind.QWord);
                        break;
                    case "hex(7)":
                        key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0').Split('\0'), RegistryValueKind.MultiString);
                        break;
                    case "hex(2)":
                        key.SetValue(name, Encoding.Unicode.GetString(bytes).TrimEnd('\0'), RegistryValueKind.ExpandString);
                        break;
                    // Any other hex(n) form, such as hex(0) or hex(4), is stored as Binary,
                    // whereas Windows' regedit stores the bytes under kind n.
                    default:
                        key.SetValue(name, bytes, RegistryValueKind.Binary);
                        break;
                }
            }
        }
        if (key != null)
        {
            key.Close();
        }
    }

    /// <summary>Reads the value name (@ for the default value) and gives the index of the '=' after it.</summary>
    static int ParseName(string line, out string name)
    {
        if (line.StartsWith("@"))
        {
            name = "";
            return line.IndexOf('=');
        }
        int i = 1;
        StringBuilder s = new StringBuilder();
        while (i < line.Length && line[i] != '"')
        {
            if (line[i] == '\\' && i + 1 < line.Length)
            {
                i++;
            }
            s.Append(line[i]);
            i++;
        }
        name = s.ToString();
        return line.IndexOf('=', i);
    }

    static string Unquote(string data)
    {
        string name;
        ParseName(data + "=", out name);
        return name;
    }

    static byte[] Bytes(string hex)
    {
        if (hex.Trim().Length == 0)
        {
            return new byte[0];
        }
        string[] parts = hex.Split(',');
        byte[] bytes = new byte[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            bytes[i] = byte.Parse(parts[i].Trim(), NumberStyles.HexNumber);
        }
        return bytes;
    }
}
