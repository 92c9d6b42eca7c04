// Replacement for XSplitServicesFrameworkLib, the XSplit services COM library, which is not to be had here.
// A query is a bag of string properties; QuerySync posts them as a JSON object to
// {XSplitServicesUrl}/{service}/{method} and answers with a new query holding the answer's fields and its body
// as responseContent. A non-success answer throws, and reading a missing property throws, as the library does.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Configuration;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Text;

namespace XSplitServicesFrameworkLib
{
    public interface IXSplitServicesQuery
    {
        void SendCommEvent(string eventName, string data, string target);
    }

    public class XSplitServicesQuery : IXSplitServicesQuery
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private string service;

        public Dictionary<string, object> Interface { get; } = new Dictionary<string, object>();

        public string this[string name]
        {
            get { return properties[name]; }
            set { properties[name] = value; }
        }

        public XSplitServicesQuery QuerySync(string service, string method)
        {
            var url = $"{ConfigurationManager.AppSettings["XSplitServicesUrl"]}/{service}/{method}";
            using (var client = new HttpClient())
            {
                var content = new StringContent(JsonConvert.SerializeObject(properties), Encoding.UTF8, "application/json");
                var response = client.PostAsync(url, content).GetAwaiter().GetResult();
                var body = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                    throw new COMException($"{service}/{method}: {(int)response.StatusCode} {body}");
                var result = new XSplitServicesQuery();
                foreach (var field in JObject.Parse(body))
                    result[field.Key] = (string)field.Value;
                result["responseContent"] = body;
                // The chat interface stays bound to this service and this query's sign-in.
                if (method == "InitChat")
                {
                    var chat = new XSplitServicesQuery() { service = service };
                    foreach (var property in properties)
                        chat[property.Key] = property.Value;
                    result.Interface["chat"] = chat;
                }
                return result;
            }
        }

        public void SendCommEvent(string eventName, string data, string target)
        {
            this["event"] = eventName;
            this["data"] = data;
            this["target"] = target;
            QuerySync(service, "SendCommEvent");
        }
    }
}
