/*
 * Writes messages to System.Diagnostics Trace under the "Crystal" category.
 */
using System.Diagnostics;

namespace Alletor.Crystal.Tools
{
    public class CrystalLogger
    {
        public static void LogEvent(string message)
        {
            Trace.WriteLine(message, "Crystal");
        }
    }
}
