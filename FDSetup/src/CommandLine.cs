/*
 * Parses the process arguments into flags for the main window, matching each option
 * case-insensitively in either dash or slash form. The default constructor skips argument zero,
 * which holds the program path, and defers to the array constructor, which tests can also call
 * directly.
 */
using System;
using System.IO;
using System.Linq;

namespace FDSetup
{
    // Options of the command line; Resource.Usage describes them.
    public class CommandLine
    {
        public bool ShowUsages { get; private set; }
        public bool SilentMode { get; private set; }
        public bool ForceInstallMode { get; private set; }
        public string PasswordFile { get; set; }

        // The copy of the password file kept for the firmware rollback (not an option).
        public string SavedPasswordFile { get; set; }

        public CommandLine() : this(Environment.GetCommandLineArgs().Skip(1).ToArray())
        {
        }

        public CommandLine(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                // ToLowerInvariant makes the match culture-neutral, so "/S" and "-s" both set
                // silent mode.
                switch (args[i].ToLowerInvariant())
                {
                    case "-s":
                    case "/s":
                        SilentMode = true;
                        break;
                    case "-f":
                    case "/f":
                        ForceInstallMode = true;
                        break;
                    case "-p":
                    case "/p":
                        // The option consumes the next argument as its path, so "/p key.bin"
                        // stores the full path resolved against the current directory. A trailing
                        // "/p" with nothing after it requests the usage text instead.
                        if (++i < args.Length)
                        {
                            PasswordFile = Path.GetFullPath(args[i]);
                        }
                        else
                        {
                            ShowUsages = true;
                        }
                        break;
                    // An unknown token does not stop parsing: later options are still read, but
                    // usage will be shown.
                    default:
                        Global.log.Information("Unknown option {0}", args[i]);
                        ShowUsages = true;
                        break;
                }
            }
        }
    }
}
