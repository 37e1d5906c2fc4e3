using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces
{
    /// <summary>
    /// Takes the data classes of the providers for upload; the client implements it
    /// </summary>
    public interface IDataClassCollector
    {
        /// <summary>
        /// Takes a data class for upload
        /// </summary>
        /// <param name="dataClass">The data class to upload</param>
        void Collect(DataClass dataClass);
    }
}
