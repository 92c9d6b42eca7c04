using System;
using System.IO;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Lives in the domain that LoggerDomainWrapper creates and writes the debug log beside the program.
    /// </summary>
    public class Logger : MarshalByRefObject
    {
        private readonly string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FPSServiceEx.log");
        private readonly object syncRoot = new object();

        public void WriteLog(string message)
        {
            lock (syncRoot)
            {
                File.AppendAllText(logPath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} {message}{Environment.NewLine}");
            }
        }

        /// <summary>
        /// The service holds its logger for its whole run, so the proxy must not expire.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
