/*
 * Runs NVMESelfTestProvider against files in the test output folder and a fresh temporary folder
 * per test, with the test class itself as the collector. Before each test the constructor points
 * the environment variables at those files. Every Run in a test uses the same state.json, so a
 * later Run is compared against the earlier one. ListedProvider replaces the self-test read with a
 * fixed list, or with an exception when no list is set.
 */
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
        /// <summary>
        /// Folder of the test assembly, where wmi.json, drives.txt and the NVME library are
        /// expected.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Static because log4net is configured once, in the static constructor, so every test
        /// reads the same appender.
        /// </summary>
        private static readonly MemoryAppender Log = new MemoryAppender();
        /// <summary>
        /// A new random folder for each test instance, which Dispose deletes with everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly List<DataClass> _uploaded = new List<DataClass>();

        static ProviderTests()
        {
            // Attaches the appender to the repository of the provider's assembly, where that
            // assembly's loggers are looked up.
            log4net.Config.BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(NVMESelfTestProvider).Assembly), Log);
        }

        public ProviderTests()
        {
            Directory.CreateDirectory(_folder);
            // Makes Mono write event log entries as files under the temporary folder, which
            // EventLogged reads back.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "events"));
            Environment.SetEnvironmentVariable("WMI_STANDIN_FILE", Path.Combine(Bin, "wmi.json"));
            Environment.SetEnvironmentVariable("NVME_STANDIN_FILE", Path.Combine(Bin, "drives.txt"));
            // Log is shared by all tests, so it is emptied before each one.
            Log.Clear();
        }

        public void Dispose() => Directory.Delete(_folder, true);

        public void Collect(DataClass dataClass) => _uploaded.Add(dataClass);

        private string Logged => string.Join("\n", Log.GetEvents().Select(e => e.RenderedMessage));

        private string EventLogged => string.Join("\n", Directory.GetFiles(Path.Combine(_folder, "events"), "*", SearchOption.AllDirectories).Select(File.ReadAllText));

        private void Run(NVMESelfTestProvider provider)
        {
            provider.ProviderDataSourceFolder = Path.Combine(_folder, "NVMESelfTest");
            // The state file path is the same on every call, so repeated runs in one test see the
            // previous run's entries.
            provider.CollectNewDataClasses(new ProviderStateFile(Path.Combine(_folder, "state.json")), this);
        }

        private static List<NVMESelfTestDataClass> CollectFromStandInLibrary()
        {
            // Looks up the non-public overload that takes a by-reference string and a library
            // path, and invokes it directly rather than going through a full Run.
            MethodInfo collect = typeof(NVMESelfTestProvider).GetMethod("GetNVMESelfData", BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(string).MakeByRefType(), typeof(string) }, null);
            return (List<NVMESelfTestDataClass>)collect.Invoke(new NVMESelfTestProvider(), new object[] { null, Path.Combine(Bin, "NVME", "x64", "NVMEHealthInfox64.dll") });
        }

        private static NVMESelfTestDataClass Entry(string operation, int powerOnHour, int result, int? segment, int validDiagnostic, int? statusCode, int? statusCodeType, string failingLBA)
        {
            return new NVMESelfTestDataClass
            {
                DriveSN = "S4EWNX0R123456", TestOperation = operation, PowerOnHour = powerOnHour, Result = result, Segment = segment, ValidDiagnostic = validDiagnostic,
                StatusCode = statusCode, StatusCodeType = statusCodeType, FailingLBA = failingLBA, NSID = "1"
            };
        }

        [Fact]
        public void CollectsTheEntriesOfTheDrivesAtTheMinimumSpecVersion()
        {
            // The default drives.txt must yield exactly these three entries, in this order.
            Assert.Equal(new[]
            {
                Entry("Short", 1200, 0, null, 0, 0, 0, null),
                Entry("Extended", 1100, 7, 2, 1, 2, 0, "4096"),
                Entry("Short", 900, 0, null, 0, null, null, "0")
            }, CollectFromStandInLibrary());

            string drives = Path.Combine(_folder, "drives.txt");
            // Replaces the drive list with this single line, and the call must then return exactly
            // one entry.
            File.WriteAllText(drives, @"\\.\PHYSICALDRIVE0|S4EWNX0R123456|1.3|10|0|0|0|0|0|Short|0|1");
            Environment.SetEnvironmentVariable("NVME_STANDIN_FILE", drives);
            Assert.Single(CollectFromStandInLibrary());
        }

        [Fact]
        public void UploadsOnlyTheEntriesThatAreNewSinceTheLastRun()
        {
            var provider = new ListedProvider { Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7) } };
            Run(provider);
            Assert.Equal(2, _uploaded.Count);

            provider.Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7) };
            Run(provider);
            // The same two entries match what the state file kept, so none is handed on again.
            Assert.Equal(2, _uploaded.Count);

            provider.Entries = new List<NVMESelfTestDataClass> { DataClassTests.Entry(0), DataClassTests.Entry(7, "8192") };
            Run(provider);
            // Only the entry whose FailingLBA changed is new, so the Result 0 entry is not
            // uploaded a second time.
            Assert.Equal(DataClassTests.Entry(7, "8192"), _uploaded.Skip(2).Single());
        }

        [Fact]
        public void AnExceptionEndsTheRunWithAnEventLogWarning()
        {
            Run(new ListedProvider());
            // Entries is null, so the read throws, and the exception's message must end up in an
            // event log entry.
            Assert.Contains("Error while fetching NVME Data: no self-test log", EventLogged);
        }

        [Fact]
        public void BelowWindows10NothingIsCollected()
        {
            string wmi = Path.Combine(_folder, "wmi.json");
            // With this operating system version, the run must log the Windows 10 message and
            // upload nothing.
            File.WriteAllText(wmi, "{'Win32_OperatingSystem': [{'Version': '6.1.7601'}]}");
            Environment.SetEnvironmentVariable("WMI_STANDIN_FILE", wmi);
            Run(new NVMESelfTestProvider());
            Assert.Contains("Device has lower version than Windows 10", Logged);
            Assert.Empty(_uploaded);
        }

        [Fact]
        public void WithoutTheLibraryNothingIsCollected()
        {
            Run(new NVMESelfTestProvider());
            Assert.Contains("No Folder found at path", Logged);

            // With the folder present but the library file absent, the second run reaches the
            // library check and logs a different message.
            Directory.CreateDirectory(Path.Combine(_folder, "NVME", "x64"));
            Run(new NVMESelfTestProvider());
            Assert.Contains(@"No \NVMEHealthInfox64.dll found", Logged);
            Assert.Empty(_uploaded);
        }

        [Fact]
        public void AnUnsignedLibraryIsRefused()
        {
            Directory.CreateDirectory(Path.Combine(_folder, "NVME", "x64"));
            // The copy must fail the signature check, so the run stops with an event log entry and
            // uploads nothing.
            File.Copy(Path.Combine(Bin, "NVME", "x64", "NVMEHealthInfox64.dll"), Path.Combine(_folder, "NVME", "x64", "NVMEHealthInfox64.dll"));
            Run(new NVMESelfTestProvider());
            Assert.Contains("NVMEHealthInfox64.dll is not Signned", EventLogged);
            Assert.Empty(_uploaded);
        }

        private class ListedProvider : NVMESelfTestProvider
        {
            public List<NVMESelfTestDataClass> Entries { get; set; }

            /// <summary>
            /// When Entries is unset, the read throws an IOException instead of returning entries.
            /// </summary>
            protected override List<NVMESelfTestDataClass> GetNVMESelfData() => Entries ?? throw new IOException("no self-test log");
        }
    }
}
