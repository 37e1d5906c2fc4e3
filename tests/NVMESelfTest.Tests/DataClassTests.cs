/*
 * Checks what NVMESelfTestDataClass serializes for upload and how its instances compare, and reads
 * a value from the shipped settings file through TaConfigurationFile. Entry builds one fixed entry
 * where only Result and FailingLBA vary, so the tests can make equal or differing pairs.
 */
using System;
using System.Reflection;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.NVMESelfTest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace NVMESelfTest.Tests
{
    public class DataClassTests
    {
        /// <summary>
        /// Every field except DateTime is fixed, so two calls with the same arguments differ only
        /// in the time they were built.
        /// </summary>
        internal static NVMESelfTestDataClass Entry(int result, string failingLBA = "4096")
        {
            return new NVMESelfTestDataClass
            {
                DriveSN = "SN1", DateTime = DateTime.Now, TestOperation = "Short", PowerOnHour = 1100, Result = result, Segment = 2,
                ValidDiagnostic = 1, StatusCode = 2, StatusCodeType = null, FailingLBA = failingLBA, NSID = "1"
            };
        }

        [Fact]
        public void UploadsUnderItsKeyVersionAndNumberedProperties()
        {
            Assert.Equal("7.59", typeof(NVMESelfTestDataClass).GetCustomAttribute<DataClassKeyAttribute>().Key);
            Assert.Equal("1.0", Entry(7).ClassVersion);
            JObject json = JObject.Parse(JsonConvert.SerializeObject(Entry(7)));
            // Compared one property at a time with DeepEquals, so properties outside this list are
            // not checked, and '8' must be present as an explicit null.
            JObject expected = JObject.Parse("{'1':'SN1','2':'Short','3':1100,'4':7,'5':2,'6':1,'7':2,'8':null,'9':'4096','10':'1'}");
            foreach (JProperty property in expected.Properties())
            {
                Assert.True(JToken.DeepEquals(property.Value, json[property.Name]), property.Name);
            }
        }

        [Fact]
        public void EqualityIgnoresTimeButTellsNullFromEmpty()
        {
            NVMESelfTestDataClass first = Entry(7), later = Entry(7);
            later.DateTime = first.DateTime.AddDays(1);
            Assert.Equal(first, later);
            Assert.Equal(first.GetHashCode(), later.GetHashCode());
            // A null FailingLBA and an empty one must count as different entries, so a change
            // between them makes the entry new again.
            Assert.NotEqual(Entry(7, null), Entry(7, ""));
        }

        [Fact]
        public void ShippedSettingIsReadByItsDottedKey()
        {
            Assert.Equal("1.3.0.0", TaConfigurationFile.Instance.ReadString("providers.NVMESelfTest.MinVersion"));
            Assert.Null(TaConfigurationFile.Instance.ReadString("providers.NVMESelfTest.Absent"));
        }
    }
}
