// Does the part of the client that loads the provider: NVMESelfTestProvider runs with the data
// source folder of the first argument and the state file of the second, and each data class
// that it hands on for upload is printed.
using System;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.Providers.NVMESelfTest;
using Newtonsoft.Json;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            log4net.Config.BasicConfigurator.Configure();
            var provider = new NVMESelfTestProvider { ProviderDataSourceFolder = args[0] };
            provider.CollectNewDataClasses(new ProviderStateFile(args[1]), new PrintingCollector());
        }

        private class PrintingCollector : IDataClassCollector
        {
            public void Collect(DataClass dataClass)
            {
                string key = dataClass.GetType().GetCustomAttribute<DataClassKeyAttribute>().Key;
                Console.WriteLine("{0} {1} {2}", key, dataClass.ClassVersion, JsonConvert.SerializeObject(dataClass));
            }
        }
    }
}
