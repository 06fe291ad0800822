namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Management;

    /// <summary>
    /// The rows of a WMI query, read in full by the constructor so that a WMI failure throws there.
    /// </summary>
    public class ProviderDataQuery
    {
        private readonly IEnumerator<ManagementBaseObject> rows;

        public ProviderDataQuery(string query)
        {
            using (var searcher = new ManagementObjectSearcher(query))
            {
                this.rows = searcher.Get().Cast<ManagementBaseObject>().ToList().GetEnumerator();
            }
        }

        public bool MoveNext()
        {
            return this.rows.MoveNext();
        }

        public string ReadString(string name)
        {
            return (string) this.rows.Current[name];
        }

        public int ReadInt(string name)
        {
            return Convert.ToInt32(this.rows.Current[name]);
        }
    }
}
