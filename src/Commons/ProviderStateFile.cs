using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Keeps a provider's data classes of the last run as JSON in a file
    /// </summary>
    public class ProviderStateFile
    {
        /// <summary>
        /// Path of the state file
        /// </summary>
        private readonly string _path;

        /// <summary>
        /// Creates the state file of a provider at the path the client gives
        /// </summary>
        /// <param name="path">Path of the state file</param>
        public ProviderStateFile(string path)
        {
            _path = path;
        }

        /// <summary>
        /// Reads the data classes of the last run; none on a first run
        /// </summary>
        internal List<T> Read<T>()
        {
            return File.Exists(_path) ? JsonConvert.DeserializeObject<List<T>>(File.ReadAllText(_path)) : new List<T>();
        }

        /// <summary>
        /// Keeps the data classes of this run
        /// </summary>
        internal void Write<T>(List<T> dataClasses)
        {
            File.WriteAllText(_path, JsonConvert.SerializeObject(dataClasses));
        }
    }
}
