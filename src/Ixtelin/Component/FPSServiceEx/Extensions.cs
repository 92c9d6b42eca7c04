using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx
{
    public static class Extensions
    {
        /// <summary>
        /// True when the exception, or one it wraps, comes from reaching the network rather than from the answer.
        /// </summary>
        public static bool IsNetWorkError(this Exception ex)
        {
            for (var e = ex; e != null; e = e.InnerException)
            {
                if (e is HttpRequestException || e is WebException || e is SocketException)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reading a missing property of a query throws; this gives null instead.
        /// </summary>
        public static string TryGetProperty(this XSplitServicesQuery query, string name)
        {
            try
            {
                return query[name];
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
