// Stand-in for WMI (System.Management), which these machines lack: answers "SELECT * FROM <Class>"
// from the JSON repository file that the environment variable WMI_REPOSITORY names, an object
// mapping each class name to an array of instances (property name to value).
namespace System.Management
{
    using System.Collections;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json.Linq;

    public class ManagementException : SystemException
    {
        internal ManagementException(string message) : base(message)
        {
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only SELECT * FROM <Class> is answered, and a missing repository file also throws
            // Invalid class; real WMI takes any WQL.
            var match = Regex.Match(this.queryString, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            var path = Environment.GetEnvironmentVariable("WMI_REPOSITORY");
            var instances = match.Success && File.Exists(path)
                ? JObject.Parse(File.ReadAllText(path)).GetValue(match.Groups[1].Value, StringComparison.OrdinalIgnoreCase) as JArray
                : null;

            if (instances == null)
            {
                throw new ManagementException("Invalid class");
            }

            return new ManagementObjectCollection(instances.Select(instance => new ManagementBaseObject((JObject) instance)).ToArray());
        }

        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly ManagementBaseObject[] objects;

        internal ManagementObjectCollection(ManagementBaseObject[] objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return this.objects.GetEnumerator();
        }
    }

    public class ManagementBaseObject
    {
        private readonly JObject properties;

        internal ManagementBaseObject(JObject properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                // Integers come back as long, not in their WMI types such as UInt32.
                var value = this.properties.GetValue(propertyName, StringComparison.OrdinalIgnoreCase) as JValue;
                return value != null ? value.Value : throw new ManagementException("Not found");
            }
        }
    }
}
