/*
 * A Hitbox game category, held as its id and its display name.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    public class HitboxGame
    {
        public string Category_id { get; set; }
        public string Category_name { get; set; }
    }
}
