namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    using Newtonsoft.Json;
    using System;
    using System.IO;

    /// <summary>
    /// Keeps a provider's last snapshot as the data class's JSON; no file means no snapshot yet.
    /// </summary>
    public class ProviderStateFile
    {
        private readonly string path;

        public ProviderStateFile(string path)
        {
            this.path = path;
        }

        public DataClass Read(Type dataClassType)
        {
            return File.Exists(this.path) ? (DataClass) JsonConvert.DeserializeObject(File.ReadAllText(this.path), dataClassType) : null;
        }

        public void Write(DataClass dataClass)
        {
            File.WriteAllText(this.path, JsonConvert.SerializeObject(dataClass));
        }
    }
}
