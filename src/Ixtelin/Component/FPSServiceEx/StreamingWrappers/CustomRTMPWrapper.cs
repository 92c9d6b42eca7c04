/*
 * An IStreamingWrapper for a plain RTMP server, exported through MEF. SetAccountInfoAsync stores
 * the parameter that every other member reads. Without one, ShareLink is null, CanStreaming is
 * false and StartStreamingAsync fails before touching the engine. A start writes the service name
 * and the three account values to the engine, then starts it with the save directory from the
 * settings. Deauthorize drops the account. The title, sign-in and chat members give fixed false,
 * null or finished results, and never flag a network error.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Kel.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    /// Streams to any RTMP server; the account is the server's URL, stream key and share link. It has no
    /// title, sign-in or chat.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    class CustomRTMPWrapper : IStreamingWrapper
    {
        private CustomRTMPParameter _parameter;

        public Ixtelin.Kel.Model.FPS.StreamingPlatform Plaform
        {
            get { return Kel.Model.FPS.StreamingPlatform.Custom; }
        }

        public string ShareLink
        {
            get { return _parameter?.ShareURL; }
        }

        public Task<NetworkResult<string>> SetAccountInfoAsync(object info)
        {
            // The "as" cast gives null for any other type, such as a HitboxInfo, and that also
            // clears an earlier account. On success the result is the text "Custom", otherwise
            // null.
            _parameter = info as CustomRTMPParameter;
            return Task.FromResult(new NetworkResult<string>(_parameter == null ? null : "Custom"));
        }

        public Task<NetworkResult<object>> GetAccountInfoAsync(object parameter)
        {
            // The argument is ignored; the stored account, or null, is returned.
            return Task.FromResult(new NetworkResult<object>(_parameter));
        }

        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null)
        {
            // Checked first, so without an account no engine property is changed.
            if (_parameter == null)
                return StartStreamingResult.Failed_With_NotParameter;
            // These four properties are written before StartStreaming sets the streaming state to
            // start, so they are in place when the state changes.
            await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\service-name", "custom");
            await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\streamname", _parameter.StreamKey);
            await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\rtmpurl", _parameter.RtmpURL);
            await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\sharelink", _parameter.ShareURL);
            // AllConfig re-reads the file on every call. Without the file, the save directory is
            // the user's Videos folder.
            var videoConfig = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;
            var startOk = await XSplitGameCasterEx.Instance.StartStreaming(xsplitGame, videoConfig.VideoSaveDirectory);
            // StartStreaming gives false only when the engine threw, and that case is reported as
            // Failed_With_JustNeedLogin.
            return startOk ? StartStreamingResult.Success : StartStreamingResult.Failed_With_JustNeedLogin;
        }

        public Task<bool> StopStreamingAsync()
        {
            // Passing false sets the engine's savevideo property to "false" before it stops.
            return XSplitGameCasterEx.Instance.StopStreamingAsync(false);
        }

        public bool CanStreaming()
        {
            return _parameter != null;
        }

        public void Deauthorize()
        {
            _parameter = null;
        }

        public Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info)
        {
            return Task.FromResult(new NetworkResult<bool>(false));
        }

        public Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            return Task.FromResult(new NetworkResult<Tuple<string, bool>>(null));
        }

        public string GetLoginUrl()
        {
            return null;
        }

        public Task<bool> InitChatAsync()
        {
            return Task.FromResult(false);
        }

        public Task CloseChatAsync()
        {
            return Task.CompletedTask;
        }

        public Task<bool> SendChatMessageAsync(string msg)
        {
            return Task.FromResult(false);
        }
    }
}
