using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace IXVEVO.TouchpointAnalyticsClient.Commons.Configuration
{
    /// <summary>
    /// The settings file TaConfiguration.json beside this library
    /// </summary>
    public class TaConfigurationFile
    {
        /// <summary>
        /// The settings, read at first use
        /// </summary>
        private static readonly Lazy<TaConfigurationFile> _instance = new Lazy<TaConfigurationFile>(() => new TaConfigurationFile(
            Path.Combine(Path.GetDirectoryName(typeof(TaConfigurationFile).Assembly.Location), "TaConfiguration.json")));

        /// <summary>
        /// The settings as JSON
        /// </summary>
        private readonly JObject _settings;

        /// <summary>
        /// Reads the settings file
        /// </summary>
        /// <param name="path">Path of the settings file</param>
        private TaConfigurationFile(string path)
        {
            _settings = JObject.Parse(File.ReadAllText(path));
        }

        /// <summary>
        /// Returns the settings of this library
        /// </summary>
        public static TaConfigurationFile Instance => _instance.Value;

        /// <summary>
        /// Reads a setting by its dotted key, such as "providers.NVMESelfTest.MinVersion"
        /// </summary>
        /// <returns>The value, or null when the key is absent</returns>
        public string ReadString(string key)
        {
            return (string)_settings.SelectToken(key);
        }
    }
}
