using System;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.NVMESelfTest;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using Newtonsoft.Json;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects.Attributes;

namespace IXVEVO.TouchpointAnalyticsClient.DataClasses.NVMESelfTest
{
    /// <summary>
    /// Data class to hold NVME Self Test Data
    /// </summary>
    [DataClassKey("7.59")]
    public class NVMESelfTestDataClass : DataClass
    {
        /// <summary>
        /// Overrided method to get Data class version
        /// </summary>
        public override string ClassVersion => "1.0";

        /// <summary>
        /// Property to get DateTime to be returned
        /// </summary>
        public override DateTime DateTime { get; set; }

        /// <summary>
        /// Property to get Drive Serial Number
        /// </summary>
        [JsonProperty("1")]
        public String DriveSN { get; set; }

        /// <summary>
        /// Property to get Test Operation
        /// </summary>
        [JsonProperty("2")]
        public String TestOperation { get; set; }

        /// <summary>
        /// Property to get Power On Hour
        /// </summary>
        [JsonProperty("3")]
        public Int32 PowerOnHour { get; set; }

        /// <summary>
        /// Property to get Test Result
        /// </summary>
        [JsonProperty("4")]
        public Int32 Result { get; set; }

        /// <summary>
        /// Property to get Segment Number
        /// </summary>
        [JsonProperty("5")]
        public Int32? Segment { get; set; }

        /// <summary>
        /// Property to get Valid Diagnostic
        /// </summary>
        [JsonProperty("6")]
        public Int32 ValidDiagnostic { get; set; }

        /// <summary>
        /// Property to get Status Code
        /// </summary>
        [JsonProperty("7")]
        public Int32? StatusCode { get; set; }

        /// <summary>
        /// Property to get Status Code Type
        /// </summary>
        [JsonProperty("8")]
        public Int32? StatusCodeType { get; set; }

        /// <summary>
        /// Property to get Failing LBA
        /// </summary>
        [JsonProperty("9")]
        public String FailingLBA { get; set; }

        /// <summary>
        /// Property to get Namespace Identifier
        /// </summary>
        [JsonProperty("10")]
        public String NSID { get; set; }

        /// <summary>
        /// Base Override method
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        protected bool Equals(NVMESelfTestDataClass other)
        {
            // DateTime is not compared, so the same self-test entry read at two different times
            // counts as equal. Nullable fields compare by value, so null equals only null, and a
            // null string differs from an empty one.
            return string.Equals(DriveSN, other.DriveSN) && string.Equals(TestOperation, other.TestOperation) && PowerOnHour.Equals(other.PowerOnHour) && Result.Equals(other.Result) && Segment.Equals(other.Segment) && ValidDiagnostic.Equals(other.ValidDiagnostic) && StatusCode.Equals(other.StatusCode) && StatusCodeType.Equals(other.StatusCodeType) && string.Equals(FailingLBA, other.FailingLBA) && string.Equals(NSID, other.NSID);
        }

        /// <summary>
        /// Base Override method
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Exact type match: a subclass instance never equals a base instance, even with the
            // same field values.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((NVMESelfTestDataClass) obj);
        }

        /// <summary>
        /// Base Override method
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Overflow wraps here instead of throwing; 397 is the odd multiplier that mixes each
            // field into the running value.
            unchecked
            {
                var hashCode = (DriveSN != null ? DriveSN.GetHashCode() : 0);
                // Null and empty strings both hash to 0. Equals still tells them apart, which is
                // allowed: equal objects keep equal hashes, and unequal ones may collide.
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(TestOperation) ? TestOperation.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ PowerOnHour.GetHashCode();
                hashCode = (hashCode * 397) ^ Result.GetHashCode();
                // A null Nullable<int> hashes to 0, the same as a stored 0.
                hashCode = (hashCode * 397) ^ Segment.GetHashCode();
                hashCode = (hashCode * 397) ^ ValidDiagnostic.GetHashCode();
                hashCode = (hashCode * 397) ^ StatusCode.GetHashCode();
                hashCode = (hashCode * 397) ^ StatusCodeType.GetHashCode();
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(FailingLBA) ? FailingLBA.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (!string.IsNullOrEmpty(NSID) ? NSID.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
