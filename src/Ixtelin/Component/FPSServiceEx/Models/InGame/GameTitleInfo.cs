/*
 * The status text and game name that a stream's title is set from.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.InGame
{
    public class GameTitleInfo
    {
        public string Status { get; set; }
        public string GameName { get; set; }
    }
}
