namespace CyvaVan.Module.Common.Certificates {
    /// <summary>
    /// The result of a signature check kept for the process's lifetime; Undefined until the
    /// check has run.
    /// </summary>
    public class CertificateValidationCache {
        public CertificateValidationResult Result { get; set; }
    }
}
