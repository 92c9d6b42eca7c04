/*
 * A Hitbox user's name and token. Two infos are equal when both strings match, and the hash joins
 * them with a newline, so "ab"+"c" and "a"+"bc" hash differently.
 */
namespace Ixtelin.Component.FPSServiceEx.Models.Account.Hitbox
{
    public class HitboxInfo
    {
        public string Name { get; set; }
        public string Token { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as HitboxInfo;
            return other != null && other.Name == Name && other.Token == Token;
        }

        public override int GetHashCode()
        {
            return (Name + "\n" + Token).GetHashCode();
        }
    }
}
