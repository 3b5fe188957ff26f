namespace CyvaVan.Module.Common.Certificates.WinTrust {
    /// <summary>
    /// Specifies the user interface to display for the <see cref="WinTrust"/> function using <see cref="WinTrustData"/>.
    /// </summary>
    public enum WinTrustDataUIChoice : uint {
        /// <summary>
        /// Displays all UI.
        /// <para>
        /// Note It is preferable to set this value instead of WTD_UI_NONE for long operations, such as downloading
        /// content, or verifying an Authenticode signature in a file that has object linking and embedding (OLE)
        /// properties. Using all UI will allow a user interface to be
        /// displayed, which will let a user cancel the action.
        /// </para>
        /// </summary>
        All = 1,

        /// <summary>
        /// Do not display any user interface. If the subject fails verification, the return value will be
        /// TRUST_E_SUBJECT_NOT_TRUSTED. If the subject requires unsupported user interaction, the return value will be
        /// TRUST_E_ACTION_UNKNOWN. Examples of unsupported user interaction are displaying a dialog box and prompting
        /// for credentials.
        /// </summary>
        None = 2,

        /// <summary>
        /// Displays UI if there is a certificate chain error to allow the user to decide whether or not to accept a certificate
        /// chain.
        /// </summary>
        NoBad,

        /// <summary>
        /// Displays UI only if the trust chain verification succeeded.
        /// </summary>
        NoGood
    }
}
