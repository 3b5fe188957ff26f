/*
 * Three-valued certificate check outcome; Undefined is the enum's zero default.
 */
namespace CyvaVan.Module.Common.Certificates {
    public enum CertificateValidationResult {
        Undefined,
        Pass,
        Fail
    }
}
