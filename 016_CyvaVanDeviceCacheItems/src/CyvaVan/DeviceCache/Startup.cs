/*
 * Reads command-line options: "-test" and "-testall" set flags when present anywhere in the
 * arguments, and the argument after "-pause" becomes the pause value, which defaults to 1000.
 */
namespace CyvaVan.DeviceCache
{
    using System;
    using System.Linq;

    internal class Startup
    {
        public const string TestModeOptionName = "-test";
        public const string TestAllModeOptionName = "-testall";        
        private const string PauseArgumentName = "-pause";

        private bool isTestMode;
        private bool isTestAllMode;
        private int pause;

        internal Startup(string[] args)
        {
            ParseArgs(args);
        }

        private void ParseArgs(string[] args)
        {
            var arguments = args.ToList();
            if (arguments.IndexOf(TestModeOptionName) >= 0)
            {
                isTestMode = true;
            }

            if (arguments.IndexOf(TestAllModeOptionName) >= 0)
            {
                isTestAllMode = true;
            }

            // For the arguments {"-pause", "500"} the index is 0 + 1 = 1, and since the length 2
            // is greater than 1, pause becomes 500. When "-pause" is absent, IndexOf gives -1 + 1
            // = 0, the string stays empty and 1000 is used; the same happens when "-pause" is the
            // last argument or is followed by text that is not a number.
            var pauseArgumentIndex = args.ToList().IndexOf(PauseArgumentName) + 1;
            var pauseString = pauseArgumentIndex > 0 && args.Length > pauseArgumentIndex ? args[pauseArgumentIndex] : string.Empty;
            if (!int.TryParse(pauseString, out pause))
            {
                pause = 1000;
            }
        }
    }
}
