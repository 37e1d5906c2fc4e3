using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects
{
    /// <summary>
    /// Base class of the data classes that are uploaded
    /// </summary>
    public abstract class DataClass
    {
        /// <summary>
        /// Returns the version of the data class
        /// </summary>
        public abstract string ClassVersion { get; }

        /// <summary>
        /// Time the data was collected
        /// </summary>
        public abstract DateTime DateTime { get; set; }
    }
}
