/*
 * Turns any object into JSON text with Newtonsoft's default settings.
 */
using Newtonsoft.Json;

namespace Ixtelin.Component.FPSServiceEx
{
    public static class JsonHelper
    {
        public static string JsonSerialize(object data)
        {
            return JsonConvert.SerializeObject(data);
        }
    }
}
