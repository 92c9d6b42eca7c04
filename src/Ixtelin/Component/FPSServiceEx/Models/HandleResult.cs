namespace Ixtelin.Component.FPSServiceEx.Models
{
    /// <summary>
    /// What a handler sends back to the caller, under the command's own type.
    /// </summary>
    public class HandleResult
    {
    }
}
