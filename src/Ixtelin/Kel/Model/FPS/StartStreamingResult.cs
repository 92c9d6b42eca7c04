/*
 * The outcome of a start request; each wrapper decides which failure applies.
 */
namespace Ixtelin.Kel.Model.FPS
{
    public enum StartStreamingResult
    {
        Success,
        Failed_With_NotParameter,
        Failed_With_JustNeedLogin
    }
}
