/*
 * One trace source shared by the alerter; by default it passes only warnings and more severe
 * events.
 */
using System.Diagnostics;

namespace WebMon.StartUpTaskAlerter
{
    class Log
    {
        private static TraceSource traceSource = new TraceSource("WebMon.StartUpTaskAlerter", SourceLevels.Warning);

        public static TraceSource Trace
        {
            get { return traceSource; }
        }
    }
}
