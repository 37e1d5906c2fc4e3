namespace IXVEVO.TouchpointAnalyticsClient.Commons
{
    /// <summary>
    /// Event ids of the entries written to the Windows event log
    /// </summary>
    public enum WindowsEventCodes
    {
        /// <summary>
        /// Information or warning of the NVME providers
        /// </summary>
        EventInfoNVME,

        /// <summary>
        /// No NVME data found
        /// </summary>
        NoDataFoundNVME,

        /// <summary>
        /// Default error code of the NVME providers
        /// </summary>
        GenericInfoNVME
    }
}
