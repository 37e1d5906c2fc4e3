using System;
using System.Runtime.InteropServices;

namespace IXVEVO.TouchpointAnalyticsClient.Providers.NVMESelfTest
{
    /// <summary>
    /// Structure to store NVME Self Test Health Info.
    /// </summary>
    public struct NVMESelfTestHealthData
    {
        /// <summary>
        /// DRIVEFOUND
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public Int32 DRIVEFOUND;

        /// <summary>
        /// SerialNumber
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 24)]
        public string SN;

        /// <summary>
        /// NVMESpecVersion
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string NVMESpecVersion;

        /// <summary>
        /// SelfTestData
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
        public NVMESelfTestHealth[] SelfTestData;
    }
}
