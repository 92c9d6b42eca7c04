/*
 * Wraps a chat connection to a Hitbox channel, obtained from the services component. Start builds
 * a query from the stored name and token, runs InitChat synchronously and keeps the chat interface
 * it returns; IsConnected is true only when that interface was found. SendChatMessage forwards
 * text through the interface while connected. Stop drops both the interface and the account, so a
 * stopped helper can never start again and a new instance is needed.
 */
using Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox;
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using XSplitServicesFrameworkLib;

namespace Ixtelin.Component.FPSServiceEx.StreamingWrappers
{
    /// <summary>
    /// Joins the signed-in user's own channel chat through the services component and sends messages to it.
    /// </summary>
    public class HitboxChatHelper
    {
        private HitboxInfo _info;
        private IXSplitServicesQuery chatQueryResultInterface;
        public bool IsConnected { get; private set; }

        public HitboxChatHelper(HitboxInfo info)
        {
            _info = info;
        }

        public bool Start(bool autoReconnect)
        {
            // When already connected, or when there is no account, no query is made; a second
            // Start does not reconnect.
            if (this.IsConnected || _info == null)
                return false;
            var chatQuery = new XSplitServicesQuery();
            chatQuery["username"] = _info.Name;
            chatQuery["authtoken"] = _info.Token;
            // Lowered to "true" or "false", because bool.ToString capitalises.
            chatQuery["autoreconnect"] = autoReconnect.ToString().ToLower();
            try
            {
                // This call blocks the calling thread until the service answers. Any exception is
                // caught below and gives false, with IsConnected left as it was.
                var chatQueryResult = chatQuery.QuerySync("hitbox", "InitChat");
                // The "as" cast gives null if the returned object is not a query interface, and
                // then the helper counts as not connected.
                chatQueryResultInterface = chatQueryResult.Interface["chat"] as IXSplitServicesQuery;
                IsConnected = chatQueryResultInterface != null;
                return IsConnected;
            }
            catch (Exception e)
            {
                Debug.WriteLine($"HitboxChatHelper Initlize Error {e}");
                return false;
            }
        }

        public Task Stop()
        {
            return Task.Run(() =>
            {
                _info = null;
                IsConnected = false;
                chatQueryResultInterface = null;
            });
        }

        public Task<bool> SendChatMessage(string message)
        {
            return Task.Run(() =>
            {
                if (this.IsConnected && chatQueryResultInterface != null)
                {
                    // Each message goes out as a "message" event with an empty target.
                    chatQueryResultInterface.SendCommEvent("message", message, "");
                    return true;
                }
                else
                    return false;
            });
        }
    }
}
