using System;
using System.Runtime.InteropServices;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.NVMESelfTest
{
    /// <summary>
    /// Structure to store NVME Self Test Health Info.
    /// </summary>
    public struct NVMESelfTestHealth
    {
        /// <summary>
        /// PowerOnHourST
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 PowerOnHourST;

        /// <summary>
        /// Result
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Result;

        /// <summary>
        /// Segment
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 Segment;

        /// <summary>
        /// ValidDiagnostic
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 ValidDiagnostic;

        /// <summary>
        /// StatusCode
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StatusCode;

        /// <summary>
        /// StatusCodeType
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 StatusCodeType;

        /// <summary>
        /// IsEntryUsed
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 IsEntryUsed;

        /// <summary>
        /// TestOperation
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string TestOperation;

        /// <summary>
        /// FailingLBA
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string FailingLBA;   

        /// <summary>
        /// NSID
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8)]
        public string NSID;
    }
}
