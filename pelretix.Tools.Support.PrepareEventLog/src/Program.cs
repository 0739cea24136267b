/*
 * Command-line entry point that hands its two arguments, in order, to Log.PrepareEventLog.
 */
using pelretix.Libs.Diagnostics; 

namespace pelretix.Tools.Support.PrepareEventLog {
    internal class Program {
        private static void Main(string[] args) {
            if (args.Length == 2) {
                Log.PrepareEventLog(args[0], args[1]);
            } else {
                // Any other argument count does nothing but exit with -1.
                System.Environment.ExitCode = -1;
            }
        }
    }
}
