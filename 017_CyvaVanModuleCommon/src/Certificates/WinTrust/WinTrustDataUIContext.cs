namespace CyvaVan.Module.Common.Certificates.WinTrust {
    /// <summary>
    /// Specifies the user interface context to use during a verification of trust.
    /// </summary>
    public enum WinTrustDataUIContext : uint {
        /// <summary>
        /// Execution is occurring. The UI displayed should reflect that the verification of trust is a necessary step for execution.
        /// </summary>
        Execute = 0,

        /// <summary>
        /// Installation is occurring. The UI displayed should reflect the verification of trust is a necessary step for obtaining content.
        /// </summary>
        Install
    }
}
