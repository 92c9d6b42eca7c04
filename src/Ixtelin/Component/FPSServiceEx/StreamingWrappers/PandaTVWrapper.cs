/*
 * Reuses CustomRTMPWrapper's RTMP behaviour under the PandaTV platform and changes only the
 * account label it reports.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Kel.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    [Export(typeof(IStreamingWrapper))]
    class PandaTVWrapper : CustomRTMPWrapper, IStreamingWrapper
    {
        public Ixtelin.Kel.Model.FPS.StreamingPlatform Plaform
        {
            get { return Kel.Model.FPS.StreamingPlatform.PandaTV; }
        }

        /// <summary>
        /// A base result of "Custom" is replaced with the platform's display name. Every other
        /// result, including null, passes through unchanged.
        /// </summary>
        public async Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            var result = await base.SetAccountInfoAsync(info);
            if (result.Result == "Custom")
                result.Result = "Panda.tv";
            return result;
        }
    }
}
