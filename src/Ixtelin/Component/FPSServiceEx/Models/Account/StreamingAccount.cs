using Ixtelin.Kel.Model.FPS;

namespace Ixtelin.Component.FPSServiceEx.Models.Account
{
    /// <summary>
    /// The streaming account selected in the settings.
    /// </summary>
    public class StreamingAccount
    {
        public StreamingPlatform Platform { get; set; }
    }
}
