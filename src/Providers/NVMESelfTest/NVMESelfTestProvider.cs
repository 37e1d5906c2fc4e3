using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IXVEVO.TouchpointAnalyticsClient.Commons;
using IXVEVO.TouchpointAnalyticsClient.Commons.Configuration;
using IXVEVO.TouchpointAnalyticsClient.Commons.Interfaces;
using IXVEVO.TouchpointAnalyticsClient.Commons.LogWrapper;
using IXVEVO.TouchpointAnalyticsClient.Commons.Objects;
using IXVEVO.TouchpointAnalyticsClient.Commons.Utils;
using IXVEVO.TouchpointAnalyticsClient.DataClasses.NVMESelfTest;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Security;
namespace IXVEVO.TouchpointAnalyticsClient.Providers.NVMESelfTest
{
    /// <summary>
    ///  A class to collect info for NVME Self Test Data
    /// </summary>
    public class NVMESelfTestProvider : Provider
    {
        #region Private Fields

        /// <summary>
        /// Log variable
        /// </summary>
        private static readonly ILog LOG = LogManager.GetLogger(typeof(NVMESelfTestProvider));

        /// <summary>
        /// Win32_DiskDrive
        /// </summary>
        private const string Win32_DiskDrive = "Win32_DiskDrive";

        /// <summary>
        /// Min Version
        /// </summary>
        private static readonly string _minVersion = null;

        /// <summary>
        /// The Ta configuration
        /// </summary>
        private static TaConfigurationFile _taConfigurationFile = null;

        /// <summary>
        /// LoadLibrary method.
        /// </summary>
        /// <param name="dllToLoad">The DLL to load</param>
        /// <returns>IntPtr.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr LoadLibrary(string dllToLoad);

        /// <summary>
        /// GetProcAddress method
        /// </summary>
        /// <param name="hModule">The h module</param>
        /// <param name="procedureName">Name of the procedure</param>
        /// <returns>IntPtr.</returns>
        [DllImport("kernel32.dll")]
        private static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// FreeLibray method
        /// </summary>
        /// <param name="hModule">The h module</param>
        /// <returns>IntPtr.</returns>
        [DllImport("kernel32.dll")]
        private static extern bool FreeLibrary(IntPtr hModule);
        #endregion

        #region Constructor
        /// <summary>
        /// Reads the minimum NVME spec version from the configuration
        /// </summary>
        static NVMESelfTestProvider()
        {           
            // Runs once per process, so the minimum version is read from configuration only at
            // first use of the type.
            _taConfigurationFile = TaConfigurationFile.Instance;    
            //Parse parameters
            _minVersion = _taConfigurationFile.ReadString("providers." + "NVMESelfTest" + ".MinVersion");
            if (_minVersion == null)
            {
                LOG.Info("Unable to get minversion value from config so using default values");
                // The default is already in the four-part form that ParseVersion produces.
                _minVersion = "1.3.0.0";
            }
            else
            {
                // A value Version.Parse cannot read throws inside the static constructor, which
                // surfaces as TypeInitializationException on every later use of the type.
                _minVersion = ParseVersion(_minVersion);
            }            
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Normalizes a version string to four parts
        /// </summary>
        /// <returns>The version with major, minor, build and revision</returns>
        private static string ParseVersion(string input)
        {
            Version v = Version.Parse(input);
            return string.Format("{0}.{1}.{2}.{3}", ((v.Major > 0) ? v.Major : 0),
                ((v.Minor > 0) ? v.Minor : 0),
                ((v.Build > 0) ? v.Build : 0),
                ((v.Revision > 0) ? v.Revision : 0));
        }

        /// <summary>
        /// Checks if device OS is Windows 10 or higher
        /// </summary>
        /// <returns>True if Device OS is Windows 10 or higher</returns>
        private bool IsOsWindows10OrHigher
        {
            get
            {
                string osVersion = string.Empty;
                //WMI query to get the OS
                var result = new ProviderDataQuery("SELECT Version FROM Win32_OperatingSystem");
                // Only the last row's Version is kept; with no rows the string stays empty and
                // fails the match below.
                while (result.MoveNext())
                {
                    osVersion = result.ReadString("Version");
                }

                //Get the regular expression pattern        
                Regex re = new Regex(@"[1][0-9][.]");
                // The pattern matches a 1, one digit and a dot anywhere in the text, e.g.
                // "10.0.19045" matches through "10.".
                if(re.Match(osVersion).Success)
                {
                    LOG.Debug(string.Format("Device OS OSDescription \"{0}\"", osVersion));
                    return true;
                }
                LOG.Debug(string.Format("Device OS OSDescription \"{0}\"", osVersion));
                return false;
            }
        }

        /// <summary>
        /// Method to get Nvme Dll Path
        /// </summary>
        /// <returns></returns>
        private string GetNVMEHealthInfoDllPath()
        {
            string nvmeHealthInfoDllPath = string.Empty;
            // Chosen from the OS bitness, not the bitness of this process.
            var osType = System.Environment.Is64BitOperatingSystem ? "x64" : "Win32";
            var dllName = @"\NVMEHealthInfo" + osType + ".dll";

            // Example: on a 64-bit OS with source folder C:\Data\NVMESelfTest this resolves to
            // C:\Data\NVME\x64\NVMEHealthInfox64.dll.
            var dllToLoad = this.ProviderDataSourceFolder + @"\" + osType;

            if (dllToLoad.Contains("NVMESelfTest"))
            {
                //Old path contains NVMESelfTest. Replaced it with NVME.
                dllToLoad = dllToLoad.Replace("NVMESelfTest", "NVME");
            }
            try
            {
                
                if (Directory.Exists(dllToLoad))
                {
                    //Folder found in Path
                    var nvmeHealthInfoDll = dllToLoad + dllName;

                    if (File.Exists(nvmeHealthInfoDll))
                    {
                        //Found NVMEHealthInfoDll in the path                         
                        LOG.Debug(string.Format("{0} found at path {1} ", dllName, nvmeHealthInfoDll));
                        nvmeHealthInfoDllPath = nvmeHealthInfoDll;
                    }
                    else
                    {
                       
                        LOG.Debug(string.Format("No {0} found at path {1} ", dllName, nvmeHealthInfoDll));
                    }
                }
                else
                {
                    LOG.Debug("No Folder found at path : " + dllToLoad);
                }
            }
            catch (Exception ex)
            {
                var errorString = "Error while fetching " + dllToLoad + dllName + " Path : " + ex.Message;
                LOG.Error(errorString, ex);
                EventLogUtils.WriteEntryInEvents(errorString, EventLogEntryType.Warning, WindowsEventCodes.EventInfoNVME);
            }
            // Empty means the file was not found or the lookup failed; the caller stops on empty.
            return nvmeHealthInfoDllPath;
        }

        /// <summary>
        /// Returns an instance of NVMESelfTest via the NVMEHealthInfo dll
        /// </summary>
        /// <returns>An instance of NVMESelfTest</returns>
        private NVMESelfTestHealthData GetNVMESelfDriverData(string driveName, out string errorString, ref string minVersionString, string nvmeHealthInfoDllPath)
        {
            // The default struct has DRIVEFOUND 0, so a load failure, missing export or exception
            // is read by the caller as no drive found.
            NVMESelfTestHealthData nvmeHealth = new NVMESelfTestHealthData();
            string error = string.Empty;

            try
            {                           
                // The library is loaded and released once per drive, not once per run.
                IntPtr dll = LoadLibrary(nvmeHealthInfoDllPath);

                if (dll != IntPtr.Zero)
                {
                    //Dll loaded successfully
                    LOG.Debug(string.Format("Dll loaded successfully at path {0} ", nvmeHealthInfoDllPath));
                    // If the export is absent, GetProcAddress returns zero and
                    // GetDelegateForFunctionPointer throws; the catch below logs it.
                    GetNvmeSelfTestDataSource getnvmeSelfTestData = (GetNvmeSelfTestDataSource)Marshal.GetDelegateForFunctionPointer(
                                                GetProcAddress(dll, "GetNvmeSelfTestDataSource"),
                                                typeof(GetNvmeSelfTestDataSource));

                    // The BStr strings and the ref struct are marshaled back into managed memory
                    // when this call returns, so they stay valid after FreeLibrary; the delegate
                    // itself must not be called after that.
                    getnvmeSelfTestData(driveName, out error, ref minVersionString, ref nvmeHealth);
                    bool freeResult = FreeLibrary(dll);
                    LOG.Debug("Free Libarry function retuned " + freeResult.ToString());
                }
                else
                {
                    LOG.Debug(string.Format("Dll not loaded successfully at path {0} ", nvmeHealthInfoDllPath));
                }
            }
            catch (Exception ex)
            {
                LOG.Error(ex.Message);
            }
            errorString = error; 
            return nvmeHealth;
        }

        /// <summary>
        /// Returns the list of NVME Drives
        /// </summary>
        /// <param name="errorValue">Last error occurred searching for Class</param>
        /// <param name="nvmeHealthInfoDllPath">Nvme Health Info Dll Path</param>
        /// <returns>object Returns the list of NVME Drives</returns>
        private List<NVMESelfTestDataClass> GetNVMESelfData(out string errorValue, string nvmeHealthInfoDllPath)
        {
            NVMESelfTestDataClass nvmeDataClass = null;
            List<NVMESelfTestHealth> nvmeSelfTestToUploadList = new List<NVMESelfTestHealth>();
            List<NVMESelfTestDataClass> nvmeSelfTestDataClassList = new List<NVMESelfTestDataClass>();

            errorValue = string.Empty;
            string driveError = string.Empty;
            // Shared across all drives by ref, so a value the library writes back is what the next
            // drive receives.
            string minVersionString = _minVersion;

            //WMI query to get the Name property
            var result = new ProviderDataQuery("select * from Win32_DiskDrive");
            string nvmeDriveName = string.Empty;

            while (result.MoveNext())
            {
                // Every disk drive is passed, not only NVMe ones; the DRIVEFOUND flag decides
                // which are kept.
                nvmeDriveName = result.ReadString("DeviceID");

                if (!string.IsNullOrWhiteSpace(nvmeDriveName))
                {
                    NVMESelfTestHealthData nvmeHealth = GetNVMESelfDriverData(nvmeDriveName, out driveError,ref minVersionString, nvmeHealthInfoDllPath);
                    // Errors from all drives are appended with no separator.
                    errorValue += driveError;

                    if (Convert.ToBoolean(nvmeHealth.DRIVEFOUND))
                    {
                        // Version.Parse throws on text it cannot read; that exception is not
                        // caught in this method and ends collection for all drives.
                        Version driveVersion = Version.Parse(ParseVersion(nvmeHealth.NVMESpecVersion));
                        // Compared with the configured value, not with the string the library may
                        // have written back.
                        Version minVersion = Version.Parse(_minVersion);

                        if (driveVersion.CompareTo(minVersion) > 0 || minVersion.Equals(driveVersion))
                        {
                            //Get only those who are in use and discard empty either default error count
                            nvmeSelfTestToUploadList = nvmeHealth.SelfTestData.Where(p => p.IsEntryUsed == 1).ToList();
                            // 20 is the fixed array length marshaled from the library.
                            LOG.Debug("Valid entries received (out of 20): " + nvmeSelfTestToUploadList.Count.ToString());
                            if (nvmeSelfTestToUploadList != null && nvmeSelfTestToUploadList.Count > 0)
                            {
                                foreach (var nvmeDriveData in nvmeSelfTestToUploadList)
                                {
                                    nvmeDataClass = new NVMESelfTestDataClass();
                                    nvmeDataClass.DriveSN = nvmeHealth.SN;
                                    // Local time at collection; it is not part of equality.
                                    nvmeDataClass.DateTime = DateTime.Now;
                                    nvmeDataClass.TestOperation = nvmeDriveData.TestOperation;
                                    nvmeDataClass.PowerOnHour = nvmeDriveData.PowerOnHourST;
                                    nvmeDataClass.Result = nvmeDriveData.Result;
                                    // Any other Result leaves Segment null even if the library
                                    // filled it.
                                    nvmeDataClass.Segment = ((nvmeDriveData.Result == 7 ? (int?)nvmeDriveData.Segment : null));
                                    nvmeDataClass.ValidDiagnostic = nvmeDriveData.ValidDiagnostic;
                                    // Negative codes from the library are stored as null.
                                    nvmeDataClass.StatusCode = (nvmeDriveData.StatusCode >= 0 ? (int?)nvmeDriveData.StatusCode : null);
                                    nvmeDataClass.StatusCodeType = (nvmeDriveData.StatusCodeType >= 0 ? (int?)nvmeDriveData.StatusCodeType : null);
                                    // Empty strings become null; the marshaled text field holds at
                                    // most 15 characters plus its terminator.
                                    nvmeDataClass.FailingLBA = (nvmeDriveData.FailingLBA != "" ? nvmeDriveData.FailingLBA : null);
                                    nvmeDataClass.NSID = (nvmeDriveData.NSID != "" ? nvmeDriveData.NSID : null);
                                    nvmeSelfTestDataClassList.Add(nvmeDataClass);
                                }
                            }
                            else
                            {
                                // Logged once for each qualifying drive that has no used entries.
                                var message = "No NVME Data found.";
                                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.NoDataFoundNVME);
                                LOG.Info(message);
                            }
                        }
                        else
                        {
                            LOG.Debug("NVME drive version " + driveVersion.ToString() + " not greater than equal to minimum version " + _minVersion + "  found at : " + nvmeDriveName);
                        }
                    }
                    else
                    {
                        LOG.Debug("NVME drive not found at : " + nvmeDriveName);
                    }
                }
            }
            return nvmeSelfTestDataClassList;
        }

        /// <summary>
        /// Check Whether Dll File is Signed or Not
        /// </summary>
        /// <param name="nvmeHealthInfoDllPath">Nvme Health Info Dll Path</param>
        /// <returns></returns>
        private bool ExecutableIsSigned(string nvmeHealthInfoDllPath)
        {
            string message = string.Empty;
            FileInfo fileInfo = new FileInfo(nvmeHealthInfoDllPath);
            // The caller loads the library only when this returns true.
            bool isSignned = SecurityUtils.VerifyFileSignature(fileInfo, "s+xVuPmY5VsNWS51m3Y/WS4k1NvLefTTEsiQkAuoBQZbOGqVYtPyVpO3MnM8aP9pjwnWFEB9OYJUsWEbWbF2Cw==");
            if (!isSignned)
            {
                message = string.Format("{0} is not Signned found at \"{1}\".", fileInfo.Name, fileInfo.DirectoryName);
                LOG.Debug(message);
                EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Warning, WindowsEventCodes.EventInfoNVME);
                return isSignned;
            }
            message = string.Format("{0} is Signned Successfully found at \"{1}\".", fileInfo.Name, fileInfo.DirectoryName);
            LOG.Debug(message);
            EventLogUtils.WriteEntryInEvents(message, EventLogEntryType.Information, WindowsEventCodes.EventInfoNVME);
            return isSignned;
        }
        #endregion

        #region Public Properties        
        /// <summary>
        /// Returns the name of provider
        /// </summary>
        public override string Name => "NVMESelfTest";

        /// <summary>
        /// Returns data class NVMESelfTestDataClass
        /// </summary>
        public override Type DataClassType => typeof(NVMESelfTestDataClass);

        /// <summary>
        /// Overrided method to get Default Error Code
        /// </summary>
        public override WindowsEventCodes DefaultErrorCode => WindowsEventCodes.GenericInfoNVME;
        #endregion

        #region Protected Methods
        /// <summary>
        /// Collects the NVME self test entries of all drives found
        /// </summary>
        /// <returns>The list of NVME self test data classes</returns>
        protected virtual List<NVMESelfTestDataClass> GetNVMESelfData()
        {          
            // Every early exit returns null, never an empty list; the caller checks for both.
            List<NVMESelfTestDataClass> nvmeDataClasses = null;

            //Check the version of Windows 10
            if (IsOsWindows10OrHigher)
            {
                //Get NVME Dll Path
                string nvmeHealthInfoDll = GetNVMEHealthInfoDllPath();
                if (string.IsNullOrEmpty(nvmeHealthInfoDll))
                {
                    // Dll not found. No need to check further.
                    return nvmeDataClasses;
                }

                //Check whether dll is Signed or not
                if (!ExecutableIsSigned(nvmeHealthInfoDll))
                {
                    return nvmeDataClasses;
                }
               
                string errorString;
                nvmeDataClasses = GetNVMESelfData(out errorString, nvmeHealthInfoDll);
              
                // Library errors only go to the log; they do not stop the entries already
                // collected from being returned.
                if (!string.IsNullOrWhiteSpace(errorString))
                    LOG.Warn(errorString);
               
                return nvmeDataClasses;
            }
            else
            {
                LOG.Debug("Device has lower version than Windows 10");
                return nvmeDataClasses;
            }           
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Collects the data and starts upload(s) for this provider.
        /// The upload(s) is/are started through the dataClassCollector object.
        /// </summary>
        /// <param name="providerStateFile">The provider state file in case shares are necessary</param>
        /// <param name="dataClassCollector">The dataClassCollector responsible of uploading</param>
        public override void CollectNewDataClasses(ProviderStateFile providerStateFile, IDataClassCollector dataClassCollector)
        {
            // Any exception ends this run with an event-log warning; nothing is rethrown to the
            // caller.
            try
            {
                var nvmeDataClasses = GetNVMESelfData();              
                // Null or empty means nothing to upload, so CollectOnlyNewDataclasses is not
                // called.
                if (nvmeDataClasses != null && nvmeDataClasses.Count > 0)
                {
                    CollectOnlyNewDataclasses(nvmeDataClasses, providerStateFile, dataClassCollector);
                }                
            }
            catch (Exception exp)
            {
                var lastError = "Error while fetching NVME Data: " + exp.Message;
                LOG.Error(lastError, exp);
                EventLogUtils.WriteEntryInEvents(lastError, EventLogEntryType.Warning, WindowsEventCodes.EventInfoNVME);
            }
        }

        /// <summary>
        /// Function pointer for the Dll.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        [return: MarshalAs(UnmanagedType.BStr)]
        private delegate string GetNvmeSelfTestDataSource(
            string driveName,
            [MarshalAs(UnmanagedType.BStr)] out string error,
            [MarshalAs(UnmanagedType.BStr)] ref string minVersion,
            ref NVMESelfTestHealthData nvmeHealth);
        #endregion
    }
}
