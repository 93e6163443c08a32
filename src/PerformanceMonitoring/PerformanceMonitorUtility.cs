using log4net;
using System.Diagnostics;

namespace PerformanceMonitoring
{
    public static class PerformanceMonitorUtility
    {
        static readonly ILog _log = LogManager.GetLogger(typeof(PerformanceMonitorUtility));
        /// <summary>
        /// Read once at type initialization; later log level changes do not turn timing on or off.
        /// _log must stay declared above this, as static initializers run in textual order.
        /// </summary>
        static bool monitorPerformance = log?.IsDebugEnabled ?? false;
        static ILog log { get { return _log; } }

        public static Stopwatch StartWatch()
        {
            // Returns null when debug logging is off; EndWatchAndReport accepts that null.
            Stopwatch watch = null;
            if (monitorPerformance)
                watch = Stopwatch.StartNew();
            return watch;
        }

        private static void EndWatch(Stopwatch watch)
        {
            if (monitorPerformance)
                watch?.Stop();
        }

        public static void EndWatchAndReport(string identifier, Stopwatch watch)
        {
            if(monitorPerformance)
            {
                EndWatch(watch);
                ReportDiagnostics(identifier, watch);
            }
        }

        private static void ReportDiagnostics(string identifier, Stopwatch watch)
        {
            if (monitorPerformance)
            {
                if (watch != null)
                {
                    string msg = string.Format("{0} ms for {1}", watch.ElapsedMilliseconds, identifier);
                    log.Debug(msg);
                }
            }
        }
    }
}
