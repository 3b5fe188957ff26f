namespace CyvaVan.Module.Common.Certificates.WinTrust {
    /// <summary>
    /// Specifies the type of the <see cref="WinTrustData.UnionChoice"/> union member.
    /// </summary>
    public enum WinTrustDataChoice : uint {
        /// <summary>
        /// Use the <see cref="WinTrustFileInfo"/> file of the <see cref="WinTrustData.UnionChoice"/> object.
        /// </summary>
        File = 1,

        /// <summary>
        /// Use the <see cref="WinTrustCatalogInfo"/> catalog file of the <see cref="WinTrustData.UnionChoice"/> object.
        /// </summary>
        Catalog = 2,

        /// <summary>
        /// Use the <see cref="WinTrustBlobInfo"/> structure of the <see cref="WinTrustData.UnionChoice"/> object.
        /// </summary>
        Blob = 3,

        /// <summary>
        /// Use the <see cref="WinTrustSgnr"/> structure of the <see cref="WinTrustData.UnionChoice"/> object.
        /// </summary>
        Signer = 4,

        /// <summary>
        /// Use the <see cref="WinTrustCert"/> structure of the <see cref="WinTrustData.UnionChoice"/> object.
        /// </summary>
        Certificate = 5
    }
}
