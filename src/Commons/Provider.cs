using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Base class of the providers that the client loads and calls
    /// </summary>
    public abstract class Provider
    {
        /// <summary>
        /// Returns the name of provider
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Returns the type of the data class the provider collects
        /// </summary>
        public abstract Type DataClassType { get; }

        /// <summary>
        /// Returns the event code of the provider's errors
        /// </summary>
        public abstract WindowsEventCodes DefaultErrorCode { get; }

        /// <summary>
        /// Folder of the provider's data sources, set by the client
        /// </summary>
        public string ProviderDataSourceFolder { get; set; }

        /// <summary>
        /// Collects the data and starts upload(s) for this provider.
        /// </summary>
        /// <param name="providerStateFile">The provider state file</param>
        /// <param name="dataClassCollector">The dataClassCollector responsible of uploading</param>
        public abstract void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector);

        /// <summary>
        /// Hands the collector the data classes that the state file did not keep from the last run,
        /// then keeps this run's data classes in the state file.
        /// </summary>
        protected void CollectOnlyNewDataclasses<T>(List<T> dataClasses, ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector) where T : DataClass
        {
            List<T> lastRun = providerStateFile.Read<T>();
            foreach (T dataClass in dataClasses.Where(d => !lastRun.Contains(d)))
            {
                dataClassCollector.Collect(dataClass);
            }
            providerStateFile.Write(dataClasses);
        }
    }
}
