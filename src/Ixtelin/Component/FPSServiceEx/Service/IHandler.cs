using Ixtelin.Component.FPSServiceEx.Models;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.Service
{
    /// <summary>
    /// A pipe command: the service runs the handler whose Command equals the message's type.
    /// </summary>
    public interface IHandler
    {
        string Command { get; }

        Task<HandleResult> ExecuteAsync(int pid, string json);
    }
}
