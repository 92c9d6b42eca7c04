/*
 * Holds one GameCaster engine for the whole process, created and initialised once by the static
 * initializer. Every call does its engine work on a pool-thread task, so callers await it rather
 * than block. Starting hands over the game object and the save directory before setting the
 * streaming state to start. Stopping sets whether to keep the video before setting the state to
 * stop. Start and stop catch engine exceptions, log them and give false; SetGamecasterProperty
 * catches nothing, so its task faults instead.
 */
using Ixtelin.Kel.Model.FPS;
using System;
using System.Threading.Tasks;
using XSplitGameCasterLib;

namespace Ixtelin.Component.FPSServiceEx
{
    /// <summary>
    /// Holds the one GameCaster engine of the process and tells it what to do through its properties.
    /// </summary>
    public class XSplitGameCasterEx
    {
        public static XSplitGameCasterEx Instance { get; } = new XSplitGameCasterEx();

        private readonly IXSplitGameCaster gameCaster;

        private XSplitGameCasterEx()
        {
            gameCaster = new XSplitGameCaster();
            gameCaster.Init();
        }

        public Task SetGamecasterProperty(string name, string value)
        {
            return Task.Run(() =>
            {
                gameCaster[name] = value;
            });
        }

        public Task<bool> StartStreaming(XsplitGame xsplitGame, string saveDirectory)
        {
            return Task.Run(() =>
            {
                try
                {
                    gameCaster.set_Object("game", xsplitGame);
                    gameCaster[@"streaming\savedirectory"] = saveDirectory;
                    gameCaster[@"streaming\state"] = "start";
                    return true;
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("XSplitGameCaster StartStreaming ex:" + ex);
                    return false;
                }
            });
        }

        public Task<bool> StopStreamingAsync(bool isSaveVideo)
        {
            return Task.Run(() =>
            {
                try
                {
                    gameCaster[@"streaming\savevideo"] = isSaveVideo.ToString().ToLower();
                    gameCaster[@"streaming\state"] = "stop";
                    return true;
                }
                catch (Exception ex)
                {
                    FPSService.Instance.PrintLog("XSplitGameCaster StopStreaming ex:" + ex);
                    return false;
                }
            });
        }
    }
}
