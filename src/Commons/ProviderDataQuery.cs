using System.Management;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// A WMI query whose rows are read one after the other
    /// </summary>
    public class ProviderDataQuery
    {
        /// <summary>
        /// The rows of the query
        /// </summary>
        private readonly ManagementObjectCollection.ManagementObjectEnumerator _rows;

        /// <summary>
        /// Runs a WMI query
        /// </summary>
        /// <param name="query">The query, such as "SELECT Version FROM Win32_OperatingSystem"</param>
        public ProviderDataQuery(string query)
        {
            _rows = new ManagementObjectSearcher(query).Get().GetEnumerator();
        }

        /// <summary>
        /// Steps to the next row
        /// </summary>
        /// <returns>False when there are no more rows</returns>
        public bool MoveNext()
        {
            return _rows.MoveNext();
        }

        /// <summary>
        /// Reads a property of the current row
        /// </summary>
        public string ReadString(string property)
        {
            return _rows.Current[property]?.ToString();
        }
    }
}
