using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.NVMESelfTest;
using IXVEVO.TouchpointAnalyticsClient.Providers.NVMESelfTest;
using log4net.Appender;
using Xunit;

// The tests share the stand-ins' environment variables and the log.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NVMESelfTest.Tests
{
    public class ProviderTests : IDataClassCollector, IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly MemoryAppender Log = new MemoryAppender();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<DataClass> _uploaded = new List<DataClass>();

        static ProviderTests()
        {
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(NVMESelfTestProvider).Assembly), Log);
        }

        public ProviderTests()
        {
            Directory.CreateDirectory(_folder);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "events"));
            Log.Clear();
        }

        public void Dispose() => Directory.Delete(_folder, true);

        public void Collect(DataClass dataClass) => _uploaded.Add(dataClass);

        private string Logged => string.Join("\n", Log.GetEvents().Select(e => e.RenderedMessage));

        private string EventLogged => string.Join("\n", Directory.GetFiles(Path.Combine(_folder, "events"), "*", SearchOption.AllDirectories).Select(File.ReadAllText));

        private void Run(NVMESelfTestProvider provider)
        {
            provider.ProviderDataSourceFolder = Path.Combine(_folder, "NVMESelfTest");
            provider.CollectNewDataClasses(new ProviderStateFile(Path.Combine(_folder, "state.json")), this);
        }

        [Fact]
        public void UploadsOnlyTheEntriesThatAreNewSinceTheLastRun()
        {
            var provider = new ListedProvider { Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7) } };
            Run(provider);
            Assert.Equal(2, _uploaded.Count);

            provider.Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7) };
            Run(provider);
            Assert.Equal(2, _uploaded.Count);

            provider.Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7, "8192") };
            Run(provider);
            Assert.Equal(DataClassTests.Entry(7, "8192"), _uploaded.Skip(2).Single());
        }

        [Fact]
        public void AnExceptionEndsTheRunWithAnEventLogWarning()
        {
            Run(new ListedProvider());
            Assert.Contains("Error while fetching NVME Data: no self-test log", EventLogged);
        }

        private class ListedProvider : NVMESelfTestProvider
        {
            public List<NVMESelfTestDataClass> Entries { get; set; }

            protected override List<NVMESelfTestDataClass> GetNVMESelfData() => Entries ?? throw new IOException("no self-test log");
        }
    }
}
