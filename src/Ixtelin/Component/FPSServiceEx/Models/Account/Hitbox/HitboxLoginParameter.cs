/*
 * The user name and password of a Hitbox sign-in request.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    public class HitboxLoginParameter
    {
        public string login { get; set; }
        public string pass { get; set; }
    }
}
