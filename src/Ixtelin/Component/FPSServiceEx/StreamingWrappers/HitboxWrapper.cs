/*
 * Connects the app's streaming-wrapper interface to one platform's account API through
 * HitboxApiWrapper. A token is turned into a HitboxInfo by SetAccountInfo or SetAccountInfoAsync
 * and cached in _info; CanStreaming, StartStreamingAsync, title updates and chat all work from
 * that cached account. StartStreamingAsync therefore needs an account to be set first. It fetches
 * ingest data, writes it to XSplitGameCasterEx as custom RTMP properties, starts the caster and
 * then sends the last known game title. Title updates are skipped when the status and game name
 * match the cached _title, and chat runs through a single HitboxChatHelper that InitChatAsync
 * replaces whenever it is not connected.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Kel.Model.FPS;
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    /// Exported through MEF under IStreamingWrapper, so it is discovered as one of the available
    /// wrappers.
    /// </summary>
    [Export(typeof(IStreamingWrapper))]
    class HitboxWrapper : IStreamingWrapper
    {
        /// <summary>
        /// Current account. Null means logged out: CanStreaming returns false and
        /// StartStreamingAsync fails at once.
        /// </summary>
        private HitboxInfo _info;
        private CustomRTMPParameter _streamingInfo;
        /// <summary>
        /// Last title sent, kept so that repeat calls with the same Status and GameName can return
        /// without an API call.
        /// </summary>
        private GameTitleInfo _title;
        /// <summary>
        /// Built by InitChatAsync from whatever _info holds at that moment.
        /// </summary>
        private HitboxChatHelper chatHelper = null;
        public Ixtelin.Kel.Model.FPS.StreamingPlatform Plaform
        {
            get { return Kel.Model.FPS.StreamingPlatform.Hitbox; }
        }

        public string ShareLink { get; private set; }

        /// <summary>
        /// Chat is stopped before the account is cleared. The chatHelper reference itself is kept.
        /// </summary>
        public async void Deauthorize()
        {
            await CloseChatAsync();
            _info = null;
        }

        /// <summary>
        /// Any non-null parameter is used as a token through ToString. Only the result is returned,
        /// and the network-error flag is dropped.
        /// </summary>
        public async Task<object> GetAccountInfo(object parameter)
        {
            if (parameter == null)
                return null;
            var token = parameter.ToString();
            return (await HitboxApiWrapper.GetUserInfo(token)).Result;
        }

        /// <summary>
        /// Same lookup as GetAccountInfo, but the network-error flag is passed on. A null parameter
        /// returns the type's default value.
        /// </summary>
        public async Task<NetworkResult<object>> GetAccountInfoAsync(object parameter)
        {
            if (parameter == null)
                return default(NetworkResult<object>);
            var token = parameter.ToString();
            var temp = await HitboxApiWrapper.GetUserInfo(token);
            return  new NetworkResult<object>(temp.Result,temp.IsNetworkErr);
        }

        /// <summary>
        /// The bool is true exactly when a token came back. For example, a rejected password gives
        /// (null, false).
        /// </summary>
        public async Task<Tuple<string, bool>> GetAuthCode(object data)
        {
            var parameter = data as StreamingLoginParameter;
            if (parameter == null)
                return null;
            var temp = await GetToken(new HitboxLoginParameter() { login = parameter.UserName, pass = parameter.Password });
            return new Tuple<string, bool>(temp.Result, temp.Result != null);
        }

        /// <summary>
        /// A null parameter reports no network error instead of returning a default value.
        /// </summary>
        public async Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter)
        {
            if (parameter == null)
                return new NetworkResult<Tuple<string, bool>>(null, false);
            var temp = await GetToken(new HitboxLoginParameter() { login = parameter.UserName, pass = parameter.Password });
            return new NetworkResult<Tuple<string, bool>>(new Tuple<string, bool>(temp.Result, temp.Result != null), temp.IsNetworkErr);
        }

        /// <summary>
        /// A missing login or password returns without any network call.
        /// </summary>
        public async Task<NetworkResult<string>> GetToken(object data)
        {
            var parameter = data as HitboxLoginParameter;
            if (parameter == null || string.IsNullOrEmpty(parameter.login) || string.IsNullOrEmpty(parameter.pass))
                return default(NetworkResult<string>);
            return await HitboxApiWrapper.GetToken(parameter);
        }

        public string GetLoginUrl()
        {
            return HitboxApiWrapper.GetLoginUrl();
        }
        /// <summary>
        /// info is dynamic, so it needs Name and Token members. A binder failure lands in the catch
        /// block and gives null.
        /// </summary>
        public async Task<string> SetAccountInfo(dynamic info)
        {
            try
            {
                var tempInfo = new HitboxInfo() { Name = info.Name, Token = info.Token };
                // Cache hit: an equal account whose name is already known is returned without a
                // lookup.
                if (_info != null && _info.Equals(tempInfo) && _info.Name != null)
                    return _info.Name;
                // _info is replaced even when the lookup fails, so a failed call also drops the
                // previous account. A result that is not a HitboxInfo counts as a failure.
                _info = await GetAccountInfo(tempInfo.Token) as HitboxInfo;
                if (_info == null)
                    return null;
                ShareLink = string.Format("http://www.hitbox.tv/{0}", _info.Name);
                return _info.Name;
            }
            catch(Exception ex) {
                FPSService.Instance.PrintLog("Hitbox SetAccountInfo ex:" + ex);
                return null;
            }
        }

        /// <summary>
        /// Works like SetAccountInfo but separates network failures from other failures, both for
        /// lookup results and for thrown exceptions.
        /// </summary>
        public async Task<NetworkResult<string>> SetAccountInfoAsync(dynamic info)
        {
            try
            {
                var tempInfo = new HitboxInfo() { Name = info.Name, Token = info.Token };
                if (_info != null && _info.Equals(tempInfo) && _info.Name != null)
                    return new NetworkResult<string>(_info.Name, false);
                var temp = await GetAccountInfoAsync(tempInfo.Token);
                _info = temp.Result as HitboxInfo;
                if (_info == null)
                    return new NetworkResult<string>(null, temp.IsNetworkErr);
                ShareLink = string.Format("http://www.hitbox.tv/{0}", _info.Name);
                return new NetworkResult<string>(_info.Name, false);
            }
            catch (Exception ex)
            {
                FPSService.Instance.PrintLog("Hitbox SetAccountInfo ex:" + ex);
                // Only exceptions that IsNetWorkError classifies set the network flag. Any other
                // exception gives the default value.
                if(ex.IsNetWorkError())
                    return new NetworkResult<string>(null, true);
                return default(NetworkResult<string>);
            }
        }

        /// <summary>
        /// _title is stored before the API call. After a failed update, an identical later call
        /// returns true without retrying.
        /// </summary>
        public async Task<bool> SetTitle(GameTitleInfo title)
        {
            if (_title != null && title != null)
            {
                if (_title.Status == title.Status && _title.GameName == title.GameName)
                {
                    return true;
                }
            }
            _title = title;
            return (await HitboxApiWrapper.UpdateTitle(_info, title.Status, title.GameName)).Result;
        }

        public async Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo title)
        {
            if (_title != null && title != null)
            {
                if (_title.Status == title.Status && _title.GameName == title.GameName)
                {
                    return new NetworkResult<bool>(true, false);
                }
            }
            _title = title;
            return await HitboxApiWrapper.UpdateTitle(_info, title.Status, title.GameName);
        }

        /// <summary>
        /// The steps run in a fixed order: ingest lookup, ShareLink fallback, caster properties,
        /// account check, then start. The properties are written before the account check, so they
        /// stay set even when the check fails.
        /// </summary>
        public async Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null)
        {
            if (_info == null)
                return StartStreamingResult.Failed_With_NotParameter;
            
            var ingest = await HitboxApiWrapper.GetUserStreamingest(_info.Name, _info.Token);
            if (ingest == null)
                return StartStreamingResult.Failed_With_NotParameter;

            if (string.IsNullOrEmpty(ShareLink))
                ShareLink = string.Format("http://www.hitbox.tv/{0}", _info.Name);

            // The ingest URL becomes the RTMP endpoint and the stream path becomes the key.
            _streamingInfo = new CustomRTMPParameter()
            {
                RtmpURL = ingest.StreamDefaultIngestUrl,
                StreamKey = ingest.StreamPath,
                ShareURL = ShareLink
            };
            await SetStreamingInfo(_streamingInfo);
            var account = await FPSService.Instance.GetSelectedStreamingAccount();
            if (account == null)
            {
                Debug.WriteLine("HitboxStreaming failed,becasuse there have no account");
                return StartStreamingResult.Failed_With_JustNeedLogin;
            }
            var videoConfig = FPSConfigManager.AllConfig.CaptureConfig.VideoCaptureConfig;
            // The configured video save directory is passed to the caster together with the game.
            var startOk = await XSplitGameCasterEx.Instance.StartStreaming(xsplitGame, videoConfig.VideoSaveDirectory);
            if (startOk)
            {
                var currentGameInfo = FPSService.Instance.LastGameTitleInfo;
                // The title update is started without awaiting it. Success is returned whatever
                // its outcome.
                SetTitle(currentGameInfo);
                return StartStreamingResult.Success;
            }
            // A missing account and a failed start both report Failed_With_JustNeedLogin.
            return StartStreamingResult.Failed_With_JustNeedLogin;
        }

        public async Task<bool> StopStreamingAsync()
        {
            return await XSplitGameCasterEx.Instance.StopStreamingAsync(false);
        }

        public bool CanStreaming()
        {
            return _info != null;
        }

        /// <summary>
        /// All three values must be non-empty. Otherwise nothing is written and the caster keeps
        /// its earlier settings. The service name is switched to custom before the custom fields
        /// are set.
        /// </summary>
        private async Task SetStreamingInfo(CustomRTMPParameter info)
        {
            if (info == null) return;
            if (!string.IsNullOrEmpty(info.StreamKey) && !string.IsNullOrEmpty(info.RtmpURL) && !string.IsNullOrEmpty(info.ShareURL))
            {
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\service-name", "custom");
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\streamname", info.StreamKey);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\rtmpurl", info.RtmpURL);
                await XSplitGameCasterEx.Instance.SetGamecasterProperty(@"streaming\custom\sharelink", info.ShareURL);
            }
        }

        /// <summary>
        /// A connected helper is reused. Otherwise the old one is stopped and a new one is built
        /// from the current _info. Start returns synchronously.
        /// </summary>
        public async Task<bool> InitChatAsync()
        {
            if (this.chatHelper == null || !chatHelper.IsConnected)
            {
                if (this.chatHelper != null)
                {
                    await chatHelper.Stop();
                }
                this.chatHelper = new HitboxChatHelper(_info);
                return this.chatHelper.Start(true);
            }
            return true;
        }

        /// <summary>
        /// Returns false until InitChatAsync has created a helper.
        /// </summary>
        public async Task<bool> SendChatMessageAsync(string msg)
        {
            if (this.chatHelper == null)
                return false;
            return await this.chatHelper.SendChatMessage(msg);
        }

        /// <summary>
        /// Does nothing when no helper exists. The stopped helper stays in chatHelper.
        /// </summary>
        public async Task CloseChatAsync()
        {
            if (this.chatHelper == null)
                return;
            await this.chatHelper.Stop();
        }
    }

}
