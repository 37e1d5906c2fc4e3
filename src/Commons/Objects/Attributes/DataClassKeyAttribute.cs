using System;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes
{
    /// <summary>
    /// Holds the key of a data class
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataClassKeyAttribute : Attribute
    {
        /// <summary>
        /// Creates the attribute with the key of the data class
        /// </summary>
        /// <param name="key">The key, such as "7.59"</param>
        public DataClassKeyAttribute(string key)
        {
            Key = key;
        }

        /// <summary>
        /// The key of the data class
        /// </summary>
        public string Key { get; }
    }
}
