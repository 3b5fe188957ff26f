namespace CyvaVan.Module.Common.Certificates.WinTrust {
    /// <summary>
    /// Specifies the handle to the state data for the <see cref="WinTrust"/> function using <see cref="WinTrustData"/>.
    /// </summary>
    public enum WinTrustDataStateAction : uint {
        /// <summary>
        /// Ignores the state data. A <c>stateData</c> handle will not be created.
        /// </summary>
        Ignore = 0,

        /// <summary>
        /// If a handle is not specified in the <see cref="WinTrustData.StateData"/> field, a valid <c>stateData</c>
        /// handle is created. Otherwise, the value in <see cref="WinTrustData.StateData"/> is used.
        /// </summary>
        Verify,

        /// <summary>
        /// Frees all state data. This value is always supported for the WinTrustActionGenericVerifyV2 action, but may
        /// be unsupported for other action identifiers.
        /// </summary>
        Close,
        /// <summary>
        /// AutoCache takes 3 and AutoCacheFlush takes 4 by implicit numbering after Close;
        /// inserting or reordering members above them shifts these values.
        /// </summary>
        AutoCache,
        AutoCacheFlush
    }
}
