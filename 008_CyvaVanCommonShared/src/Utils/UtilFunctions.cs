using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CyvaVan.Common.Shared.Utils
{
    public static class UtilFunctions
    {
        /// <summary>
        /// Provides local data folder path.
        /// </summary>
        public static string GetLocalFolderPath()
        {
            // CommonApplicationData is shared by all users of the machine. The image, firmware and
            // software update folders are all built under this path.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "CLink4");
        }

        /// <summary>
        /// Provides local static/dynamic images folder path.
        /// </summary>
        public static string GetCaseImagesFolderPath()
        {
            return Path.Combine(GetLocalFolderPath(), "CaseImages");
        }

        /// <summary>
        /// Provides local Firmware updates packages folder path.
        /// </summary>
        public static string GetFirmwareUpdateFolderPath()
        {
            return Path.Combine(GetLocalFolderPath(), "FirmwareUpdates");
        }

        /// <summary>
        /// Provides local Software updates packages folder path.
        /// </summary>
        public static string GetSoftwareUpdateFolderPath()
        {
            return Path.Combine(GetLocalFolderPath(), "SoftwareUpdates");
        }

        /// <summary>
        /// Grants the world SID read, write, append, execute, delete and attribute rights, but not
        /// ChangePermissions or TakeOwnership. Any failure, such as a missing directory or
        /// insufficient rights, is swallowed, so callers cannot tell whether the rule was applied.
        /// </summary>
        public static void SetDirectoryAllAccessRule(string directoryName)
        {
            try
            {
                DirectorySecurity sec = Directory.GetAccessControl(directoryName);

                // Using this instead of the "Everyone" string means we work on non-English systems.
                SecurityIdentifier everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
                // With ObjectInherit, ContainerInherit and PropagationFlags.None, the rule covers
                // the directory itself plus all files and subfolders at every depth.
                sec.AddAccessRule(new FileSystemAccessRule(everyone, FileSystemRights.ReadData | FileSystemRights.WriteData | FileSystemRights.AppendData |
                    FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile |
                    FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.Delete | FileSystemRights.ReadPermissions | 
                    FileSystemRights.Synchronize, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                // AddAccessRule only changes the in-memory copy. Nothing takes effect until it is
                // written back here.
                Directory.SetAccessControl(directoryName, sec);
            }
            catch(Exception)
            {
            }
        }
    }
}
