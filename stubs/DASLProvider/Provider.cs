// Stand-in for the firmware settings provider that FDSetup's DASLWrapper calls: it reads the
// machine's firmware settings and checks the firmware administrator password.
// Its state comes from DASLProvider.ini beside this assembly, one "name=value" a line:
//   Error=<code>       every call fails with this code (7 = firmware settings not supported here)
//   <setting>=<value>  a firmware setting; a password setting holds its password ("" = not set)
// Without the file the provider counts as not installed (code 6).
using System;
using System.Collections.Generic;
using System.IO;

namespace DASLProvider
{
    public static class Provider
    {
        public const int Success = 0;
        public const int PasswordMismatch = 1;
        public const int NotInstalled = 6;

        public static string SettingsFile
        {
            get { return Path.Combine(Path.GetDirectoryName(typeof(Provider).Assembly.Location), "DASLProvider.ini"); }
        }

        public static int IsPasswordSet(string name, out bool isSet)
        {
            Dictionary<string, string> settings;
            int rc = Read(out settings);
            string value;
            isSet = rc == Success && settings.TryGetValue(name, out value) && value.Length > 0;
            return rc;
        }

        public static int CheckPassword(string name, string password)
        {
            Dictionary<string, string> settings;
            int rc = Read(out settings);
            string value;
            if (rc == Success && !(settings.TryGetValue(name, out value) && value == (password ?? string.Empty)))
            {
                rc = PasswordMismatch;
            }
            return rc;
        }

        private static int Read(out Dictionary<string, string> settings)
        {
            settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(SettingsFile))
            {
                return NotInstalled;
            }

            foreach (string line in File.ReadAllLines(SettingsFile))
            {
                int pos = line.IndexOf('=');
                if (pos > 0 && !line.StartsWith("#"))
                {
                    settings[line.Substring(0, pos).Trim()] = line.Substring(pos + 1);
                }
            }

            string error;
            return settings.TryGetValue("Error", out error) ? int.Parse(error.Trim()) : Success;
        }
    }
}
