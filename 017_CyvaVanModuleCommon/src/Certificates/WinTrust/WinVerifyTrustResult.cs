namespace CyvaVan.Module.Common.Certificates.WinTrust
{
    /// <summary>
    /// Backed by uint because these codes have the top bit set; 0x800B0001 is 2148204545, above
    /// int.MaxValue. An int status must be cast with unchecked to compare. A code outside this list
    /// can still be cast in; Enum.IsDefined is false for it and ToString gives only the number.
    /// </summary>
    public enum WinVerifyTrustResult : uint
    {
        /// <summary>The operation succeeded.</summary>
        Success = 0x00000000,

        /// <summary>
        /// The trust provider is not recognized on this system.
        /// </summary>
        ProviderUnknown = 0x800B0001,

        /// <summary>
        /// The trust provider does not support the specified action.
        /// </summary>
        ActionUnknown = 0x800B0002,

        /// <summary>
        /// The trust provider does not support the form specified for the subject.
        /// </summary>
        SubjectFormUnknown = 0x800B0003,

        /// <summary>
        /// The subject failed the specified verification action.
        /// </summary>
        SubjectNotTrusted = 0x800B0004,

        /// <summary>
        /// No signature was present in the subject.
        /// </summary>
        FileNotSigned = 0x800B0100,

        /// <summary>
        /// The subject was explicitly distrusted by the administrator. This store is the local computer Untrusted Certificates store.
        /// </summary>
        SubjectExplicitlyDistrusted = 0x800B0111,
        
        /// <summary>
        /// The digital signature of the object did not verify.
        /// </summary>
        SignatureOrFileCorrupt = 0x80096010,
        
        /// <summary>
        /// A certificate in the chain has expired.
        /// </summary>
        SubjectCertExpired = 0x800B0101,
        
        /// <summary>
        /// A certificate was explicitly revoked by its issuer.
        /// </summary>
        SubjectCertificateRevoked = 0x800B010C,

        /// <summary>
        /// A certification chain processed correctly; however, the root certificate was not trusted.
        /// </summary>
        UntrustedRoot = 0x800B0109
    }
}
