/*
 * A custom RTMP account: the server URL, stream key and share link that CustomRTMPWrapper writes
 * to the engine.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account
{
    public class CustomRTMPParameter
    {
        public string RtmpURL { get; set; }
        public string StreamKey { get; set; }
        public string ShareURL { get; set; }
    }
}
