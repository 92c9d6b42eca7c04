/*
 * Creates a Logger inside a new application domain that copies the current domain's setup, and
 * returns a proxy to it, or null if it can't be created. The new domain's assembly-load,
 * unhandled-exception, process-exit and first-chance-exception events are all subscribed to
 * handlers that do nothing.
 */
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Security.Policy;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Subscribing this object's instance methods to another domain's events sends the delegates,
    /// and this object with them, across the domain boundary, which requires it to be serializable.
    /// </summary>
    [Serializable]
    class LoggerDomainWrapper
    {
        internal Logger IntitlizeDebugLog(string logName)
        {
            // Each call creates a new domain, unloaded here only when the logger can't be made in
            // it, so repeated calls keep adding domains to the process.
            AppDomain newDomain = AppDomain.CreateDomain($"{logName}Domain", null, AppDomain.CurrentDomain.SetupInformation);
            newDomain.AssemblyLoad += Domain_AssemblyLoad;
            newDomain.UnhandledException += Domain_UnhandledException;
            newDomain.ProcessExit += Domain_ProcessExit;
            newDomain.FirstChanceException += Domain_FirstChanceException;
            try
            {
                // The type is found by its full name in this same assembly, which is loaded again
                // into the new domain; the as cast yields null rather than throwing if the result
                // isn't a Logger.
                return newDomain.CreateInstanceAndUnwrap(Assembly.GetExecutingAssembly().FullName,
                    "Ixtelin.Component.FPSServiceEx.Logger") as Logger;
            }
            catch (Exception e)
            {
                AppDomain.Unload(newDomain);
                return null;
            }
        }

        private void Domain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
        }

        private void Domain_ProcessExit(object sender, EventArgs e)
        {
        }

        private void Domain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
        }

        private void Domain_AssemblyLoad(object sender, AssemblyLoadEventArgs args)
        {
        }

        
    }
}
