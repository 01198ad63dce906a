/*
 * Reads the options, creates the data directory, builds a Host with the seed, can mark the device
 * offline, then runs the host's command loop on standard input and output. Exits with 0 after the
 * loop and 2 on a bad option.
 */
using System;
using System.Globalization;
using System.IO;

namespace Example
{
    /// <summary>The start: dotnet run --project example -- --data DIR [--seed N] [--offline], then typed commands on standard input.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = null;
            int seed = 0;
            bool offline = false;
            for (int i = 0; i < args.Length; i++)
            {
                // An option that takes a value needs an argument after it, or it falls through to
                // the usage error. A non-numeric seed ("--seed x") also ends there, leaving seed
                // at 0.
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else if (args[i] == "--seed" && i + 1 < args.Length
                         && int.TryParse(args[i + 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out seed))
                    i++;
                else if (args[i] == "--offline")
                    offline = true;
                else
                    return Usage("unknown or incomplete option " + args[i]);
            }
            if (data == null)
                return Usage("--data DIR is required");

            data = Path.GetFullPath(data);
            Directory.CreateDirectory(data);
            var host = new Host(data, seed);
            // The device has no internet connection (Application.internetReachability).
            if (offline)
                UnityEngine.StandIn.InternetReachable = false;
            host.Run(Console.In, Console.Out);
            // Pushes out any command output still buffered before the process exits.
            Console.Out.Flush();
            return 0;
        }

        static int Usage(string problem)
        {
            Console.Error.WriteLine("error: " + problem);
            Console.Error.WriteLine("usage: Example --data DIR [--seed N] [--offline]   (commands on standard input; see README.md)");
            // Exit code 2 marks a command-line mistake, apart from the 0 of a normal run.
            return 2;
        }
    }
}
