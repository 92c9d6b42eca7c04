/*
 * A user's default ingest URL, stream path and response code, all held as strings.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    public class UserStreamingest2
    {
        public string StreamDefaultIngestUrl { get; set; }
        public string StreamPath { get; set; }
        public string ResponseCode { get; set; }
    }
}
