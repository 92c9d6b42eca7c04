/*
 * Turns the KeepAspectRatio command's text payload into a boolean, passes it to the shared
 * FPSService instance and reports success with an empty HandleResult.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Service;

namespace Ixtelin.Component.FPSServiceEx.Handler.ConsoleViewer
{
    /// <summary>
    /// Enable/Disable KeepAspectRatio 
    /// </summary>
    [Export(typeof(IHandler))]
    class KeepAspectRatio : BaseHandler
    {
        public override string Command => "KeepAspectRatio";

        protected override async Task<HandleResult> DoExecuteAsync(int pid, string json)
        {
            // Only "true" or "false" parse (case-insensitive, surrounding whitespace allowed); any
            // other payload returns null without calling the service.
            if (!bool.TryParse(json, out var isEnable)) return null;
            await FPSService.Instance.KeepAspectRatioAsync(isEnable);
            return new HandleResult();
        }
    }
}
