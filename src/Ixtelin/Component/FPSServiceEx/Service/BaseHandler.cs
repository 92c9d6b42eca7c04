using Ixtelin.Component.FPSServiceEx.Models;
using System;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Service
{
    abstract class BaseHandler : IHandler
    {
        public abstract string Command { get; }

        /// <summary>
        /// A handler that throws is logged and gives no result, so the pipe keeps serving.
        /// </summary>
        public async Task<HandleResult> ExecuteAsync(int pid, string json)
        {
            try
            {
                return await DoExecuteAsync(pid, json);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog($"{Command} ex:{ex}");
                return null;
            }
        }

        protected abstract Task<HandleResult> DoExecuteAsync(int pid, string json);
    }
}
