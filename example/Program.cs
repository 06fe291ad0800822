namespace IXVEVO.TouchpointAnalyticsClient.Example
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
    using IXVEVO.TouchpointAnalyticsClient.Providers.OperatingSystem;
    using Newtonsoft.Json;
    using System;
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Does the client's part: runs one collection of the OS provider with a state file in the
    /// folder given as the argument, and prints what is collected.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            log4net.Config.BasicConfigurator.Configure();
            var provider = new OperatingSystemProvider();
            var stateFile = new ProviderStateFile(Path.Combine(args.Length > 0 ? args[0] : ".", provider.Name + ".json"));
            provider.CollectNewDataClasses(stateFile, new ConsoleCollector());
        }

        private class ConsoleCollector : IDataClassCollector
        {
            public void Collect(DataClass dataClass)
            {
                var key = dataClass.GetType().GetCustomAttribute<DataClassKeyAttribute>().Key;
                Console.WriteLine(key + " " + dataClass.ClassVersion + " " + JsonConvert.SerializeObject(dataClass));
            }
        }
    }
}
