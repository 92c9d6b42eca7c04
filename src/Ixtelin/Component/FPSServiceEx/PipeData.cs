/*
 * One pipe message: the type that picks a handler, and the JSON text that handler receives.
 */
namespace Ixtelin.Component.FPSServiceEx
{
    public class PipeData
    {
        public string Type { get; set; }
        public string DataInfo { get; set; }
    }
}
