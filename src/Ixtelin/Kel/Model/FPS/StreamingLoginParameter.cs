/*
 * The user name and password given to a wrapper's GetAuthCodeAsync.
 */
namespace Ixtelin.Kel.Model.FPS
{
    public class StreamingLoginParameter
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
