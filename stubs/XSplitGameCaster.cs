// Stand-in for the XSplit GameCaster engine, a native COM server that is not to be had here: a bag of
// properties and objects that prints each property it is given, so a run shows what the engine was told.
using System;
using System.Collections.Generic;

namespace XSplitGameCasterLib
{
    public class XSplitGameCaster : IXSplitGameCaster
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly Dictionary<string, object> objects = new Dictionary<string, object>();

        public string Configuration { get; set; }

        public string this[string parameterName]
        {
            get { return properties[parameterName]; }
            set
            {
                properties[parameterName] = value;
                Console.WriteLine($"{parameterName} = {value}");
            }
        }

        public void Init()
        {
            Console.WriteLine("XSplitGameCaster stand-in initialized");
        }

        public object get_Object(string objectName)
        {
            return objects[objectName];
        }

        public void set_Object(string objectName, object ppUnk)
        {
            objects[objectName] = ppUnk;
        }
    }
}
