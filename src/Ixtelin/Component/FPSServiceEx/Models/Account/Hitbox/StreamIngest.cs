/*
 * One Hitbox ingest server: its location, its URL and its ping figures and count, all held as
 * strings.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    public class StreamIngest
    {
        public string IngestLocation { get; set; }
        public string IngestUrl { get; set; }
        public string AveragePing { get; set; }
        public string PingMin { get; set; }
        public string PingMax { get; set; }
        public string Count { get; set; }
    }
}
