/*
 * Defines the contract that each streaming platform wrapper implements: account setup and login,
 * starting and stopping a stream for a game, setting its title, and running chat. Calls that reach
 * the platform return tasks, while ShareLink, Plaform, GetLoginUrl, CanStreaming and Deauthorize
 * are synchronous.
 */
using Ixtelin.Component.FPSServiceEx.Models;
using Ixtelin.Component.FPSServiceEx.Models.InGame;
using Ixtelin.Kel.Model.FPS;
using System;
using System.Threading.Tasks;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    public interface IStreamingWrapper
    {
        Task<NetworkResult<string>> SetAccountInfoAsync(object info);

        string ShareLink { get; }

        StreamingPlatform Plaform { get; }

        Task<StartStreamingResult> StartStreamingAsync(XsplitGame xsplitGame, object customParameter = null);

        Task<bool> StopStreamingAsync();

        Task<NetworkResult<bool>> SetTitleAsync(GameTitleInfo info);

        Task<NetworkResult<Tuple<string, bool>>> GetAuthCodeAsync(StreamingLoginParameter parameter);

        string GetLoginUrl();

        Task<NetworkResult<object>> GetAccountInfoAsync(object parameter);

        bool CanStreaming();

        /// <summary>
        /// Chat is opened with InitChatAsync and closed with CloseChatAsync.
        /// </summary>
        Task<bool> InitChatAsync();
        Task CloseChatAsync();
        Task<bool> SendChatMessageAsync(string msg);
        void Deauthorize();
    }
}
