/*
 * The path is copied to unmanaged memory and referenced from a file-info block. A pointer to that
 * block goes inside the trust data passed to WinVerifyTrust. Only a Success result maps to Pass.
 * Both unmanaged blocks are freed on every path.
 */
using System;
using System.Runtime.InteropServices;
using CyvaVan.Module.Common.Certificates.WinTrust;

namespace CyvaVan.Module.Common.Certificates {
    /// <summary>
    /// Checks the Authenticode signature of a file with WinVerifyTrust. A file that is not signed
    /// by a trusted signer, or a system without the trust provider, fails the check.
    /// </summary>
    public class CertificateValidator {
        /// <summary>
        /// The action id handed to WinVerifyTrust, which selects the generic Authenticode
        /// verification policy.
        /// </summary>
        private static readonly Guid GenericVerifyV2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

        /// <summary>
        /// The sequential layout is marshalled as declared, so field order and sizes must match the
        /// native structures. StructSize tells the API which layout it receives.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustFileInfo {
            public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
            public IntPtr FilePath;
            public IntPtr File = IntPtr.Zero;
            public IntPtr KnownSubject = IntPtr.Zero;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class WinTrustData {
            public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
            public IntPtr PolicyCallbackData = IntPtr.Zero;
            public IntPtr SIPClientData = IntPtr.Zero;
            public WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
            /// <summary>
            /// With no revocation checks, a revoked certificate is not detected here.
            /// </summary>
            public WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.None;
            public WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
            public IntPtr FileInfoPtr;
            /// <summary>
            /// With StateAction Ignore, no state handle is kept, so no second call is needed to
            /// close one.
            /// </summary>
            public WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
            public IntPtr StateData = IntPtr.Zero;
            public string URLReference = null;
            public uint ProvFlags = 0;
            public WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;
        }

        [DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
        private static extern WinVerifyTrustResult WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid actionId, [In] WinTrustData data);

        public CertificateValidationResult GetValidationResult(string path) {
            var fileInfo = new WinTrustFileInfo { FilePath = Marshal.StringToCoTaskMemAuto(path) };
            var fileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            try {
                // The block is newly allocated, so there is nothing old to delete first.
                Marshal.StructureToPtr(fileInfo, fileInfoPtr, false);
                var result = WinVerifyTrust(IntPtr.Zero, GenericVerifyV2, new WinTrustData { FileInfoPtr = fileInfoPtr });
                // Any other result, such as an unsigned or untrusted file, is reported as Fail.
                return result == WinVerifyTrustResult.Success ? CertificateValidationResult.Pass : CertificateValidationResult.Fail;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) {
                return CertificateValidationResult.Fail;
            }
            finally {
                Marshal.FreeCoTaskMem(fileInfo.FilePath);
                Marshal.FreeCoTaskMem(fileInfoPtr);
            }
        }
    }
}
