/*
 * Starts the pipe service, then blocks the main thread forever so the process stays up while the
 * pipe serves; only Ctrl+C or killing the process ends it.
 */
using System;
using System.Threading;

namespace Ixtelin.Component.FPSServiceEx
{
    class Program
    {
        static void Main(string[] args)
        {
            FPSService.Instance.Start();
            Console.WriteLine($"FPSServiceEx serves the named pipe {FPSService.PipeName}; Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
