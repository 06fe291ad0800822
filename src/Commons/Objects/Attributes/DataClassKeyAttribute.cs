namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    using System;

    /// <summary>
    /// The key a data class is stored and sent under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKeyAttribute : Attribute
    {
        public DataClassKeyAttribute(string key)
        {
            this.Key = key;
        }

        public string Key { get; }
    }
}
