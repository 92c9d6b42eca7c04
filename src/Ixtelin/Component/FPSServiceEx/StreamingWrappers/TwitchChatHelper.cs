/*
 * Runs a Twitch chat session through the XSplit services COM library. Start registers a callback
 * object, sends the channel name and account token in an InitChat query, and keeps the returned
 * chat interface for SendMessage. Connection events from the callback set IsConnecting and
 * IsConnected and call Start again after a socket or disconnect event. Communication events are
 * passed to FPSManagerWrapper as in-game chat notifications. Stop sets the stored info to null,
 * which makes later Start calls fail and turns off automatic reconnects.
 */
using Ixtelin.Component.FPSServiceEx.Models.Account;
using Ixtelin.Component.FPSServiceEx.Models.Native;
using Ixtelin.Component.FPSServiceEx.Native;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    public class TwitchChatHelper
    {
        /// <summary>
        /// A null value means the helper is stopped: Start returns false and the connection handler
        /// skips reconnecting.
        /// </summary>
        private TwitchInfo _info;
        private XSplitServicesMgr streamServiceMgr;
        private XSplitChatCallbackObj chatCallback;
        private XSplitServicesQuery chatQuery;
        private XSplitServicesQuery chatQueryResult;
        private IXSplitServicesQuery chatQueryResultInterface;
        private string _channelName;
        public bool IsConnected { get; private set; }
        public bool IsConnecting { get; private set; }
        public TwitchChatHelper(TwitchInfo info)
        {
            _info = info;
        }

        public Task<bool> Start(string channelName)
        {
            return Task.Run(() =>
            {
                // This guard stops a second overlapping session, and it also rejects any Start
                // after Stop because Stop nulls _info.
                if (this.IsConnected || this.IsConnecting || _info == null)
                    return false;
                _channelName = channelName;
                IsConnecting = true;
                streamServiceMgr = new XSplitServicesMgr();
                streamServiceMgr.Configuration = FPSService.Instance.XConfiguration;
                // Unhooking the previous callback stops a restart from running each handler twice
                // per event.
                if(chatCallback != null)
                {
                    chatCallback.CommEvent -= chatCBObj_CommEvent;
                    chatCallback.ConnEvent -= chatCallback_ConnEvent;
                }
                chatCallback = new XSplitChatCallbackObj();
                chatCallback.CommEvent += chatCBObj_CommEvent;
                chatCallback.ConnEvent += chatCallback_ConnEvent;
                chatQuery = new XSplitServicesQuery();
                // The callback goes in through the Interface indexer so the service can raise
                // ConnEvent and CommEvent on it.
                chatQuery.Interface["callback"] = chatCallback;
                chatQuery["username"] = channelName;
                chatQuery["password"] = "";
                chatQuery["access_token"] = _info?.Token;
                try
                {
                    // QuerySync blocks, which is why Start runs inside Task.Run. Returning true
                    // only means InitChat succeeded; IsConnected waits for a "connect" event with
                    // code "connected".
                    chatQueryResult = chatQuery.QuerySync("twitch", "InitChat");
                    chatQueryResultInterface = chatQueryResult.Interface["chat"] as IXSplitServicesQuery;
                    return true;
                }
                catch (Exception e)
                {
                    Debug.WriteLine($"TwitchChatHelper Initlize Error {e.HelpLink}");
                    // Clearing IsConnecting lets a later Start get past the guard and retry.
                    IsConnecting = false;
                    return false;
                }
            });
        }

        public Task Stop()
        {
            return Task.Run(() =>
            {
                _info = null;
                if (chatCallback != null)
                {
                    chatCallback.CommEvent -= chatCBObj_CommEvent;
                    chatCallback.ConnEvent -= chatCallback_ConnEvent;
                    // Both flags are cleared, so SendMessage returns false from now on.
                    IsConnected = IsConnecting = false;
                    if (chatQuery != null)
                        Marshal.ReleaseComObject(chatQuery);
                    chatQuery = null;
                }
            });
        }


        public Task<bool> SendMessage(string message)
        {
            return Task.Run(() =>
            {
                // Sending works only after the connect event sets IsConnected, not as soon as
                // Start returns true.
                if (this.IsConnected && chatQueryResultInterface != null)
                {
                    chatQueryResultInterface.SendCommEvent("message", message, "");
                    return true;
                }
                else
                    return false;
            });
        }

        private async void chatCallback_ConnEvent(object sender, Models.Native.ConnEventArgs e)
        {
            Debug.WriteLine($"chatCallback_ConnEvent-----------{e.Event}");
            switch (e.Event)
            {
                case "connect":
                    if ("connected".Equals(e.Code))
                    {
                        IsConnected = true;
                        IsConnecting = false;
                    }
                    break;
                case "socket":
                case "disconnect":
                    // A "socket" event clears the flags whatever its code. A "disconnect" event
                    // clears them only for code "disconnected", and otherwise the guard in Start
                    // makes the reconnect below return false.
                    if ("disconnected".Equals(e.Code) || e.Event == "socket")
                    {
                        IsConnected = false;
                        IsConnecting = false;
                    }
                    var streamingAccount = FPSConfigManager.GetSelectedStreamingAccount();
                    // With no selected account, reconnecting is skipped but the disconnect is
                    // still reported below.
                    if (streamingAccount == null)
                        break;

                    // After Stop, this returns before reconnecting and also skips the notification
                    // switch.
                    if (_info == null)
                        return;
                    await Start(_channelName);
                    break;
            }
            // A "connect" event with any code other than "connected" is reported as connecting.
            // Every other event name is reported as a disconnect.
            switch (e.Event)
            {
                case "connect":
                    if (e.Code == "connected")
                        await FPSManagerWrapper.NotifyIngameChatConnected();
                    else
                        await FPSManagerWrapper.NotifyIngameChatConnecting();
                    break;
                default:
                    await FPSManagerWrapper.NotifyInGameChatDisconnect();
                    break;
            }
        }

        /// <summary>
        /// The "join", "names" and "message" events become in-game notifications. "server", "mode"
        /// and any other event name are dropped.
        /// </summary>
        private async void chatCBObj_CommEvent(object sender, Models.Native.CommEventArgs e)
        {
            Debug.WriteLine($"chatCBObj_CommEvent-----------{e.Event}");
            switch (e.Event)
            {
                case "join":
                    await FPSManagerWrapper.NotifyIngameChatJoin(e.Sender, e.Target);
                    break;
                case "names":
                    await FPSManagerWrapper.NotifyIngameChatUserList(e.Data, e.Target);
                    break;
                case "message":
                    await FPSManagerWrapper.NotifyIngameChatMessage(e.Data, e.Sender, e.Target, null);
                    break;
                case "server":
                    break;
                case "mode":
                    break;
            }
        }
    }
}
