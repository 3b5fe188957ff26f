namespace CyvaVan.Module.Common.Certificates.WinTrust {
    /// <summary>
    /// Specifies the certificate revocation check for the <see cref="WinTrust"/> function using <see cref="WinTrustData"/>.
    /// </summary>
    public enum WinTrustDataRevocationChecks : uint {
        /// <summary>
        /// Certificate revocation will not be checked.
        /// </summary>
        None = 0,

        /// <summary>
        /// Certificates in the trust chain will be checked for revocation, always checking to the root certificate.
        /// </summary>
        WholeChain,
    }
}
