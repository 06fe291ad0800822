namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

    /// <summary>
    /// Takes the data classes a provider collected; the client that loads providers hands it in.
    /// </summary>
    public interface IDataClassCollector
    {
        void Collect(DataClass dataClass);
    }
}
