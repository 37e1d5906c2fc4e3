// Stand-in for WMI (System.Management), which Mono does not implement: only the members that
// ProviderDataQuery calls. A query is answered from the JSON file named by WMI_STANDIN_FILE,
// {"<WMI class>": [{"<property>": value, ...}, ...], ...}; the class is the word after FROM.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    /// <summary>
    /// Runs a query over the instances of the file
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string _query;

        public ManagementObjectSearcher(string query)
        {
            _query = query;
        }

        public ManagementObjectCollection Get()
        {
            string wmiClass = Regex.Match(_query, @"\bfrom\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            JObject classes = JObject.Parse(File.ReadAllText(Environment.GetEnvironmentVariable("WMI_STANDIN_FILE")));
            var instances = (classes[wmiClass] as JArray ?? new JArray()).Cast<JObject>();
            return new ManagementObjectCollection(instances.Select(i => new ManagementBaseObject(i)).ToList());
        }
    }

    /// <summary>
    /// The instances a query found
    /// </summary>
    public class ManagementObjectCollection
    {
        private readonly List<ManagementBaseObject> _instances;

        internal ManagementObjectCollection(List<ManagementBaseObject> instances)
        {
            _instances = instances;
        }

        public ManagementObjectEnumerator GetEnumerator()
        {
            return new ManagementObjectEnumerator(_instances.GetEnumerator());
        }

        public class ManagementObjectEnumerator
        {
            private List<ManagementBaseObject>.Enumerator _instances;

            internal ManagementObjectEnumerator(List<ManagementBaseObject>.Enumerator instances)
            {
                _instances = instances;
            }

            public ManagementBaseObject Current => _instances.Current;

            public bool MoveNext()
            {
                return _instances.MoveNext();
            }
        }
    }

    /// <summary>
    /// One instance of a WMI class
    /// </summary>
    public class ManagementBaseObject
    {
        private readonly JObject _properties;

        internal ManagementBaseObject(JObject properties)
        {
            _properties = properties;
        }

        public object this[string propertyName] =>
            ((JValue)_properties.GetValue(propertyName) ?? throw new KeyNotFoundException("Not found: " + propertyName)).Value;
    }
}
