/*
 * The streaming services a wrapper reports through its Plaform property.
 */
namespace Ixtelin.Kel.Model.FPS
{
    public enum StreamingPlatform
    {
        Custom,
        Hitbox,
        PandaTV
    }
}
